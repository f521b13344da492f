namespace Scripts.DataModels
{
	/// <summary>
	/// Country code values with a meaning of their own.
	/// </summary>
	public static class Paises
	{
		/// <summary>
		/// Session.codPais before any country is chosen.
		/// </summary>
		public const int NINGUNO = 0;
	}
}
