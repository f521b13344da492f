/*
 * Static accessors for session and configuration values kept in Unity PlayerPrefs, one key per
 * property, so the values outlive the app run and are shared by all code that uses the class.
 * Getters return a default when the key is absent: 0 for ints, an empty string for most strings,
 * "0" for amount-like strings, and false for flags except geoFencingActivo, which defaults to
 * true. Flags are stored as ints, and only 1 reads as true. Setters write straight to PlayerPrefs
 * and never call Save. DeviceIdentifier is computed once and then cached. clearCybenoTvState
 * resets four related values together.
 */
using UnityEngine;
using System;


namespace Scripts.DataModels
{
	public  static class Session
	{
		// Vars de Configuracion
		public static int codPais {get{ return PlayerPrefs.HasKey("codPais") ? PlayerPrefs.GetInt("codPais") : 0; }
															// Unset reads as 0, so 0 stands for "no country
															// chosen" in any comparison.
															set{ PlayerPrefs.SetInt("codPais", value); } }
		public static string tiempoBloqueado {get{ return PlayerPrefs.HasKey("tiempoBloqueado") ? PlayerPrefs.GetString("tiempoBloqueado") : string.Empty; }
																	// Stored as a string, not a number; unset reads as
																	// empty.
																	set{ PlayerPrefs.SetString("tiempoBloqueado", value); } }
		public static string t_parametroDeshabilitarBoton {get { return PlayerPrefs.HasKey("t_parametroDeshabilitarBoton") ? PlayerPrefs.GetString("t_parametroDeshabilitarBoton") :string.Empty;}
															set {PlayerPrefs.SetString("t_parametroDeshabilitarBoton", value);}}

		//Vars de Usuario
		public static int codEquipo {get{ return PlayerPrefs.HasKey("codEquipo") ? PlayerPrefs.GetInt("codEquipo") : 0; }
															// Unset reads as 0.
															set{ PlayerPrefs.SetInt("codEquipo", value); } }
		public static string telefono {get{ return PlayerPrefs.HasKey("telefono") ? PlayerPrefs.GetString("telefono") : string.Empty; }
														 set{ PlayerPrefs.SetString("telefono", value); }}
		public static bool SesionConMC {
			// Any stored value other than 1 reads as false. For example, a stored 2 returns false.
			get { return PlayerPrefs.HasKey("SesionConMC") ? PlayerPrefs.GetInt ("SesionConMC").Equals (1) : false; }
			// Writes 1 for true and 0 for false, so a stored false is indistinguishable from a
			// missing key when read.
			set { PlayerPrefs.SetInt ("SesionConMC", (value == true) ? 1 : 0); }
		}
		public static bool tieneCuentaEnELREVAN {
			get { 
				// Same 1/0 flag encoding under the key "tieneCuentaEnELREVAN".
				return PlayerPrefs.HasKey ("tieneCuentaEnELREVAN") ? PlayerPrefs.GetInt ("tieneCuentaEnELREVAN").Equals (1) : false;
			}
			set { PlayerPrefs.SetInt ("tieneCuentaEnELREVAN", (value == true) ? 1 : 0); }
		}
		public static string contrasena {get{ return PlayerPrefs.HasKey("contrasena") ? PlayerPrefs.GetString("contrasena") : string.Empty; }
																// Written exactly as given, under the key
																// "contrasena".
																set{ PlayerPrefs.SetString("contrasena", value); } }
		public static bool logueado {get{ return PlayerPrefs.HasKey("logueado") ? PlayerPrefs.GetInt("logueado").Equals(1) : false; }
															// Same flag encoding; unset means logged out.
															set{ PlayerPrefs.SetInt("logueado", (value == true) ? 1 : 0); } }
		public static string email { get{return PlayerPrefs.HasKey("email") ? PlayerPrefs.GetString("email").ToLowerInvariant() : string.Empty;} 
												   set{ PlayerPrefs.SetString("email", value.ToLowerInvariant()); }}
		/// <summary>
		/// Same lowercasing as email, so the setter also throws on null.
		/// </summary>
		public static string ofertas { get { return PlayerPrefs.HasKey("ofertas") ? PlayerPrefs.GetString( "ofertas" ).ToLowerInvariant() : string.Empty; }
													set { PlayerPrefs.SetString( "ofertas", value.ToLowerInvariant() ); } }

		//Vars de TC
		public static string token {get{return PlayerPrefs.HasKey("token") ? PlayerPrefs.GetString("token") : string.Empty;} 
													   // Unset reads as an empty string.
													   set{PlayerPrefs.SetString("token", value);}}
		public static string codPrestacion {get{return PlayerPrefs.HasKey("codPrestacion") ? PlayerPrefs.GetString("codPrestacion") : string.Empty;} 
																   set{PlayerPrefs.SetString("codPrestacion", value);}}
		public static string codPlan {get{return PlayerPrefs.HasKey("codPlan") ? PlayerPrefs.GetString("codPlan") : string.Empty;} 
															 set{PlayerPrefs.SetString("codPlan", value);}}
		public static string numAbonado {get{return PlayerPrefs.HasKey("numAbonado") ? PlayerPrefs.GetString("numAbonado") : string.Empty;} 
																   set{PlayerPrefs.SetString("numAbonado", value);}}
		public static string nombre {get{return PlayerPrefs.HasKey("nombre") ? PlayerPrefs.GetString("nombre") : string.Empty;} 
													  // Uses the key "nombre", which is separate from
													  // "nombreSimple" and "apellido" below.
													  set{PlayerPrefs.SetString("nombre", value);}}

		public static string nombreSimple {get { return PlayerPrefs.HasKey("nombreSimple") ? PlayerPrefs.GetString("nombreSimple") : string.Empty; }
															 set { PlayerPrefs.SetString("nombreSimple", value); }}
		public static string apellido {get{return PlayerPrefs.HasKey("apellido") ? PlayerPrefs.GetString("apellido") : string.Empty;} 
														set{PlayerPrefs.SetString("apellido", value);}}
		public static string codSituacion {get{return PlayerPrefs.HasKey("codSituacion") ? PlayerPrefs.GetString("codSituacion") : string.Empty;} 
															   set{PlayerPrefs.SetString("codSituacion", value);}}
		public static string codCliente {get{return PlayerPrefs.HasKey("codCliente") ? PlayerPrefs.GetString("codCliente") : string.Empty;} 
														  set{PlayerPrefs.SetString("codCliente", value);}}
		public static string codCuenta {get{return PlayerPrefs.HasKey("codCuenta") ? PlayerPrefs.GetString("codCuenta") : string.Empty;} 
														 set{PlayerPrefs.SetString("codCuenta", value);}}
		/// <summary>
		/// Flag stored as 1/0; unset reads as false.
		/// </summary>
		public static bool recordarContrasena {get{return PlayerPrefs.HasKey("recordarContrasena") ? PlayerPrefs.GetInt("recordarContrasena").Equals(1) : false;} 
																   set{PlayerPrefs.SetInt("recordarContrasena",value == true ? 1 : 0);}}
		public static bool esUsuarioEmpresas {get{return PlayerPrefs.HasKey("esUsuarioEmpresas") ? PlayerPrefs.GetInt("esUsuarioEmpresas").Equals(1) : false;} 
																	set{PlayerPrefs.SetInt("esUsuarioEmpresas", value == true ? 1 : 0);}}

		public static string numeroPiloto {get{return PlayerPrefs.HasKey("numeroPiloto") ? PlayerPrefs.GetString("numeroPiloto") : string.Empty;} 
															set{PlayerPrefs.SetString("numeroPiloto", value);}}

		public static string DeviceIdentifier {
			get {
				// Starts empty, so the Android loop below runs at least once.
				string identifier = string.Empty;

				// The first read computes and stores the identifier. Every later read returns the
				// stored copy, even if SystemInfo would now report another value.
				if(!PlayerPrefs.HasKey("deviceIdentifier"))
				{
					if(Platform.ActualRunningPlatform == Platform.RunningPlatform.Android)
					{
						// On Android the identifier is read again until it contains a
						// non-whitespace character.
						while(identifier.Trim().Length == 0)
						{
							identifier = SystemInfo.deviceUniqueIdentifier.ToUpperInvariant();
						}
					}
					else
					{
						// Other platforms read it once, so whatever comes back, blank included, is
						// cached.
						identifier = SystemInfo.deviceUniqueIdentifier.ToUpperInvariant();
					}

					// There is no setter, so this is the only place the key is written through
					// this class.
					PlayerPrefs.SetString("deviceIdentifier", identifier);
				}
				else
				{
					identifier = PlayerPrefs.GetString("deviceIdentifier");
				}

				return identifier;
			}
		}

		/// <summary>
		/// The property is esPostpagoPrepagado, but the key is "postpagoPrepagado"; raw PlayerPrefs
		/// access must use the key.
		/// </summary>
		public static bool esPostpagoPrepagado{get{return PlayerPrefs.HasKey("postpagoPrepagado") ? PlayerPrefs.GetInt("postpagoPrepagado").Equals(1) : false;} 
																   set{PlayerPrefs.SetInt("postpagoPrepagado", value == true ? 1 : 0);}}

		public static string descPlan {get{return PlayerPrefs.HasKey("descPlan") ? PlayerPrefs.GetString("descPlan") : string.Empty;} 
														 // string.Format turns a null value into an empty
														 // string, so this setter stores "" instead of
														 // failing on null.
														 set{PlayerPrefs.SetString("descPlan", string.Format("{0}", value));}}
		public static bool aplicaPortabilidadSaldos {get{return PlayerPrefs.HasKey("aplicaPortabilidadSaldos") ? PlayerPrefs.GetInt("aplicaPortabilidadSaldos").Equals(1) : false;} 
																		 set{PlayerPrefs.SetInt("aplicaPortabilidadSaldos", value == true ? 1 : 0);}}
		public static bool aplicaBloqueoNavegacion {get{return PlayerPrefs.HasKey("aplicaBloqueoNavegacion") ? PlayerPrefs.GetInt("aplicaBloqueoNavegacion").Equals(1) : false;} 
																	set{PlayerPrefs.SetInt("aplicaBloqueoNavegacion", value == true ? 1 : 0);}}

		public static string versionApps {get{return PlayerPrefs.HasKey("versionApps") ? PlayerPrefs.GetString("versionApps") : string.Empty;} 
															set{PlayerPrefs.SetString("versionApps", value);}}

		public static bool aplicaTugo {get{return PlayerPrefs.HasKey("aplicaTugo") ? PlayerPrefs.GetInt("aplicaTugo").Equals(1) : false;} 
													   set{PlayerPrefs.SetInt("aplicaTugo", value == true ? 1 : 0);}}
		public static string costoPasaSaldo {get{return PlayerPrefs.HasKey("costoPasaSaldo") ? PlayerPrefs.GetString("costoPasaSaldo") : string.Empty;} 
																 set{PlayerPrefs.SetString("costoPasaSaldo", value);}}
		public static string codBolsaPasoSaldo {get{return PlayerPrefs.HasKey("codBolsaPasoSaldo") ? PlayerPrefs.GetString("codBolsaPasoSaldo") : string.Empty;} 
																	set{PlayerPrefs.SetString("codBolsaPasoSaldo", value);}}
		/// <summary>
		/// Unset reads as "0" rather than empty, like the other amount-like strings below.
		/// </summary>
		public static string recargaMinima {get{return PlayerPrefs.HasKey("recargaMinima") ? PlayerPrefs.GetString("recargaMinima") : "0";} 
																set{PlayerPrefs.SetString("recargaMinima", value);}}
		public static string recargaMaxima {get{return PlayerPrefs.HasKey("recargaMaxima") ? PlayerPrefs.GetString("recargaMaxima") : "0";} 
																set{PlayerPrefs.SetString("recargaMaxima", value);}}
		/// <summary>
		/// Write-only: reading it back means asking PlayerPrefs for "pushToken" directly.
		/// </summary>
		public static string pushToken {set{PlayerPrefs.SetString("pushToken", value);}}

		/// <summary>
		/// The one flag that defaults to true: geofencing counts as on until false is stored.
		/// </summary>
		public static bool geoFencingActivo {get{return PlayerPrefs.HasKey("geoFencingActivo") ? PlayerPrefs.GetInt("geoFencingActivo").Equals(1) : true;} 
																   set{PlayerPrefs.SetInt("geoFencingActivo", value == true ? 1 : 0);}}

		public static bool forzarIngresoPin {get{return PlayerPrefs.HasKey("forzarIngresoPin") ? PlayerPrefs.GetInt("forzarIngresoPin").Equals(1) : false;} 
																   set{PlayerPrefs.SetInt("forzarIngresoPin", value == true ? 1 : 0);}}

		/// <summary>
		/// Unset reads as "0".
		/// </summary>
		public static string idAlertaFacturas {get{return PlayerPrefs.HasKey("idAlertaFacturas") ? PlayerPrefs.GetString("idAlertaFacturas") : "0";} 
														  set{PlayerPrefs.SetString("idAlertaFacturas", value);}}

		public static int codCiclo {get{ return PlayerPrefs.HasKey("codCiclo") ? PlayerPrefs.GetInt("codCiclo") : 0; }
												   // Unset reads as 0.
												   set{PlayerPrefs.SetInt("codCiclo", value); }}

		/// <summary>
		/// Unset reads as "0".
		/// </summary>
		public static string montoMinRecargaSOS {get{return PlayerPrefs.HasKey("montoMinRecargaSOS") ? PlayerPrefs.GetString("montoMinRecargaSOS") : "0";} 
																	 set{PlayerPrefs.SetString("montoMinRecargaSOS", value);}}
		public static string montoMaxRecargaSOS {get{return PlayerPrefs.HasKey("montoMaxRecargaSOS") ? PlayerPrefs.GetString("montoMaxRecargaSOS") : "0";} 
																	 set{PlayerPrefs.SetString("montoMaxRecargaSOS", value);}}

        /// <summary>
        /// Same 1/0 flag encoding; unset reads as false.
        /// </summary>
        public static bool aplicaPlanMedida {get{return PlayerPrefs.HasKey("aplicaPlanMedida") ? PlayerPrefs.GetInt ("aplicaPlanMedida").Equals (1) : false;}
																set{PlayerPrefs.SetInt ("aplicaPlanMedida", value == true ? 1 : 0);}}
        public static bool esFullStack {get{return PlayerPrefs.HasKey("esFullStack") ? PlayerPrefs.GetInt ("esFullStack").Equals (1) : false;}
                                                                set{PlayerPrefs.SetInt ("esFullStack", value == true ? 1 : 0);}}

        public static esCybenoTvState esCybenoTv
        {
            // The enum is stored as its int value and cast back without a range check, so a stored
            // int with no matching member yields an unnamed enum value. Unset reads as noCybenoTv.
            get { return PlayerPrefs.HasKey("esCybenoTv") ? (esCybenoTvState)PlayerPrefs.GetInt ("esCybenoTv") : esCybenoTvState.noCybenoTv; }
            set { PlayerPrefs.SetInt ("esCybenoTv", (int)value); }
        }

		/// <summary>
		/// Unset reads as "0". After clearCybenoTvState the key exists and holds "", so the value
		/// then reads as "" and not "0".
		/// </summary>
		public static string ventaId {get{return PlayerPrefs.HasKey("ventaId") ? PlayerPrefs.GetString("ventaId") : "0";} 
															set{PlayerPrefs.SetString("ventaId", value);}}

		public static string tipoClienteDTH {get{return PlayerPrefs.HasKey("tipoClienteDTH") ? PlayerPrefs.GetString("tipoClienteDTH") : string.Empty;} 
															set{PlayerPrefs.SetString("tipoClienteDTH", value);}}

		public static string ordenServicio {get{return PlayerPrefs.HasKey("ordenServicio") ? PlayerPrefs.GetString("ordenServicio") : string.Empty;} 
															set{PlayerPrefs.SetString("ordenServicio", value);}}

		public static string estadoOrdenServicio {get{return PlayerPrefs.HasKey("estadoOrdenServicio") ? PlayerPrefs.GetString("estadoOrdenServicio") : string.Empty;} 
															set{PlayerPrefs.SetString("estadoOrdenServicio", value);}}

		/// <summary>
		/// Keys separate from "codPlan", so setting one of these leaves codPlan unchanged.
		/// </summary>
		public static string codPlanAA {get{return PlayerPrefs.HasKey("codPlanAA") ? PlayerPrefs.GetString("codPlanAA") : string.Empty;} 
															set{PlayerPrefs.SetString("codPlanAA", value);}}

		public static string codPlanSCL {get{return PlayerPrefs.HasKey("codPlanSCL") ? PlayerPrefs.GetString("codPlanSCL") : string.Empty;} 
															set{PlayerPrefs.SetString("codPlanSCL", value);}}

        /// <summary>
        /// Resets the enum to noCybenoTv and empties the three related strings. The keys stay
        /// present, so the string getters then return "" rather than their unset defaults.
        /// </summary>
        public static void clearCybenoTvState()
        {
            esCybenoTv = esCybenoTvState.noCybenoTv;
			ventaId = string.Empty;
			ordenServicio = string.Empty;
			tipoClienteDTH = string.Empty;
        }
	}
}
