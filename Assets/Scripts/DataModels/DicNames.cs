namespace Scripts.DataModels
{
	/// <summary>
	/// Names of the labels read by the offers pages; each value is the label name itself.
	/// </summary>
	public static class DicNames
	{
		public const string misOfertas = "misOfertas";
		public const string noCoincidencias = "noCoincidencias";
		public const string botonSolicitarBono = "botonSolicitarBono";
		public const string botonSolicitarCambio = "botonSolicitarCambio";
		public const string botonRechazar = "botonRechazar";
		public const string confirmacionBono = "confirmacionBono";
		public const string confirmacionCambio = "confirmacionCambio";
		public const string mensajeConfirmacionBono = "mensajeConfirmacionBono";
		public const string mensajeConfirmacionCambioPlan = "mensajeConfirmacionCambioPlan";
		public const string errorOfertaAceptada = "errorOfertaAceptada";
		public const string mensajeCargando = "mensajeCargando";
	}
}
