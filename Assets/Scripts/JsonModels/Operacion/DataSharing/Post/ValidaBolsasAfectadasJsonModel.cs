/*
 * Defines two JSON bodies for checking which bolsas a distribution touches.
 * DistribucionManualRootObject lists plain phone numbers, while DistribucionAutomaticaRootObject
 * lists full RealizarDistribucionJsonModel.Distribucion entries. Both send the bolsas back in the
 * BonusList shape that RequestDataSharingObtenerInfo parses, so any change to BonusList changes
 * both request bodies.
 */
using UnityEngine;

namespace Scripts.JsonModels.Operacion.DataSharing.Post
{
		public class ValidaBolsasAfectadasJsonModel
		{
			public ValidaBolsasAfectadasJsonModel ()
			{
			}

			//PARA BOLSAS MANUALES

			public class DistribucionManualRootObject
			{
				public DistribucionManualRootObject()
				{
				}
				
				public string version { get; set; }
				public string codPais { get; set; }
				public string numTelefono { get; set; }
				public string canal { get; set; }
				public string token { get; set; }
				/// <summary>
				/// Holds phone numbers only, with no quota per number.
				/// </summary>
				public System.Collections.Generic.List<string> telefonos { get; set; }
				public System.Collections.Generic.List<RequestDataSharingObtenerInfo.BonusList> bolsas { get; set; }
			}

			//PARA BOLSAS AUTOMATICAS Y ADICIONALES

			public class DistribucionAutomaticaRootObject
			{
				public DistribucionAutomaticaRootObject()
				{
				}
				
				public string version { get; set; }
				public string codPais { get; set; }
				public string numTelefono { get; set; }
				public string canal { get; set; }
				public string token { get; set; }
				public System.Collections.Generic.List<RealizarDistribucionJsonModel.Distribucion> distribucion { get; set; }
				public System.Collections.Generic.List<RequestDataSharingObtenerInfo.BonusList> bolsas { get; set; }
			}
		}
}
