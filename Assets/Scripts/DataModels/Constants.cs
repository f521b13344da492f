namespace Scripts.DataModels
{
	public static class Constants
	{
		/// <summary>
		/// Channel of a configuration row (column canal of etiquetas): the ELREVAN catalogue is
		/// stored as 0 and any other catalogue (EMPRESAS) as 1.
		/// </summary>
		public enum CanalConfignacion
		{
			pir = 0,
			empresas = 1
		}
	}
}
