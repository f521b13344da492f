namespace Scripts.DataModels
{
	/// <summary>
	/// Line types by Session.codEquipo (2 is postpaid, 10 hybrid).
	/// </summary>
	public enum DataFijaPrefijo
	{
		Prepago = 3
	}
}
