/*
 * Defines the JSON body for a data-sharing distribution. RootObject carries the caller's identity
 * fields, a distributionTypeId and a list of Distribucion entries. Each entry names a target phone
 * and subscriberId, a quota with its quotaType, and the bonusId of the bolsa to draw from. The
 * outer class only serves as a container, and ValidaBolsasAfectadasJsonModel reuses Distribucion.
 */
using UnityEngine;
using Scripts.JsonModels.Operacion;

namespace Scripts.JsonModels.Operacion.DataSharing.Post
{
	public class RealizarDistribucionJsonModel
	{
		public RealizarDistribucionJsonModel ()
		{
		}
		
        public class Distribucion
        {
            public Distribucion()
            {
            }

            public string phone { get; set; }
			/// <summary>
			/// codigo del OPDS2
			/// </summary>
            public string subscriberId { get; set; }
            public string quota { get; set; }
            public string quotaType { get; set; }
			/// <summary>
			/// id la bolsa a afectar
			/// </summary>
            public string bonusId { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {
            }

            public string version { get; set; }
            public string codPais { get; set; }
            public string numTelefono { get; set; }
            public string canal { get; set; }
    		public string token { get; set; }
            public string distributionTypeId { get; set; }
            public System.Collections.Generic.List<Distribucion> distribucion { get; set; }
        }
	}
}
