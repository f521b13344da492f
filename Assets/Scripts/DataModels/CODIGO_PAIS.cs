namespace Scripts.DataModels
{
	/// <summary>
	/// Countries by their dialling code, the value kept in Session.codPais.
	/// </summary>
	public enum CODIGO_PAIS
	{
		NICARAGUA = 505,
		PANAMA = 507
	}
}
