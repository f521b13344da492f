/*
 * Plain property bag for a tokenized card record, with no behavior; unset fields stay null, 0 or
 * false.
 */
using System;

namespace Scripts.DataModels
{
	public class TarjetaTokenizadaModel
	{
		public TarjetaTokenizadaModel()
		{
		}

		public int tcppusuariotokenid { get; set; }
		public String numeroTarjeta { get; set; }
		public String token { get; set; }
		public String mascara { get; set; }
		public String estado { get; set; }
		public String tipoTarjeta { get; set; }
		public String nombreTitular { get; set; }
		public String fechaVencimiento { get; set; }
		public bool esDebitoAutomatico { get; set; }
	}
}
