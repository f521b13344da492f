/*
 * Represents one configurable text label stored in the local iBoxDB "etiquetas" table, identified
 * by screen, name, country and channel, and turns a label's name into an icon path or a navigation
 * action. The lookup constructor reads a row into a new instance. GoToPage itself builds many
 * temporary instances to fetch loading texts, prompts and links, so each of those reads goes to
 * the database. Most GoToPage branches create a request object whose callback casts the request's
 * rootObject, creates a page and pushes it through Navigation. Session values such as country,
 * user type, phone and token decide which query, endpoint, gate and page a branch uses.
 * insertOrUpdate and deleteAll keep the table in step with downloaded data, using the same
 * four-value key.
 */
using LitJson;
using Scripts.Controls;
using Scripts.Data;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.JsonModels.Operacion.DataSharing;
using Scripts.MyLibs;
using Scripts.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Scripts.DataModels
{
    /// <summary>
    /// A persisted row of the etiquetas table. The key is the tuple (codEtiqueta, codPais,
    /// codEquipo, canal): SelectKey and Delete pass those four values in that order, and
    /// insertOrUpdate counts rows by the same four. A lookup by screen and name is done in the
    /// constructor, not through the key.
    /// </summary>
    public class EtiquetasModel
    {
        /// <summary>
        /// Tabla de base de datos que utiliza esta clase
        /// </summary>
        private static String TABLENAME = "etiquetas";
        #region Variables
        /// <summary>
        /// Clave de la etiqueta
        /// </summary>
        public int codEtiqueta { get; set; }
        /// <summary>
        /// Clave de la configuracion que utiliza esta etiqueta
        /// </summary>
        public int codPais { get; set; }
        /// <summary>
        /// Clave del equipo en la configuracion
        /// </summary>
        public int codEquipo { get; set; }
        /// <summary>
        /// Clave del a plantalla a la que se asigna la etiqueta
        /// </summary>
        public int codPantalla { get; set; }
        /// <summary>
        /// Nombre o clave asignada a la etiqueta
        /// </summary>
        public String nombre { get; set; }
        /// <summary>
        /// Valor asignado a la etiqueta
        /// </summary>
        public String valor { get; set; }
        /// <summary>
        /// Orden asiganado a la etiqueta
        /// </summary>
        public int orden { get; set; }
        /// <summary>
        /// Clave de la pantalla para comparar
        /// </summary>
        public String nombrePantalla { get; set; }

        /// <summary>
        /// Channel part of the four-value key. The lookup constructor compares it with the int
        /// values of Constants.CanalConfignacion.pir and CanalConfignacion.empresas, and deleteAll
        /// filters on it. The lookup constructor never copies it from the matched row, so on a
        /// looked-up instance it stays 0.
        /// </summary>
        public int canal { get; set; }

        /// <summary>
        /// Indica si la etiqueta es visible en el menu lateral
        /// </summary>
        public String activoLateral { get; set; }
        /// <summary>
        /// Indica el estado de la etiqueta
        /// </summary>
        public String activo { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// Constructor del objeto encargado de almacenar un etiqueta
        /// </summary>
        /// <param name="codPais"></param>
        /// <param name="nombre"></param>
        public EtiquetasModel(CodPantalla pantalla, int codPais, String nombre)
        {

            // The CodPantalla enum value is converted to a boxed int, so the query parameter has
            // the same int type as the codPantalla property it is compared with.
            object codPantallaObj = Convert.ChangeType(pantalla, typeof(int));
            try
            {
                // Everything from getting the connection to the last query sits inside one try. An
                // exception at any point is logged, whatever fields were copied so far remain, and
                // nombre and valor are still normalized below.
                iBoxDB.LocalServer.DB.AutoBox conexion = iBoxConnector.getConnection();

                // A codPais of 0 means no country filter. The else branch matches only on screen,
                // name and channel, so a row from any country can be chosen, and codPais is then
                // taken from that row.
                if (codPais != 0)
                {
					// Each matching row is copied into this instance in turn. When several rows
					// match, the values of the last row returned are kept. When none match, the
					// fields keep their defaults, and nombre and valor become empty further down.
					foreach (EtiquetasModel e in conexion.Select<EtiquetasModel>(
						@"from etiquetas 
								where codPantalla == ? & 
									  nombre == ? &
									  codPais == ? &
									  canal == ?",
						codPantallaObj, 
						nombre,
						codPais,
						(int)Constants.CanalConfignacion.pir
					)
					)
                    {
                        // Only the name, value, order, code, country and the two flags are copied.
                        // codPantalla, codEquipo, canal and nombrePantalla stay at their defaults
                        // on an instance built this way.
                        this.nombre = e.nombre;
                        this.valor = e.valor;
                        this.orden = e.orden;
                        this.codEtiqueta = e.codEtiqueta;
                        this.codPais = e.codPais;
                        this.activoLateral = e.activoLateral;
                        this.activo = e.activo;
                    }
                    // Business users get a second pass on the empresas channel, and any match
                    // there overrides nombre, valor, orden, codEtiqueta and codPais from the pir
                    // pass. Example: a pir row with valor "A" and an empresas row with valor "B"
                    // leave valor "B". This pass does not copy activoLateral or activo, so those
                    // keep whatever the pir pass set.
                    if (Session.esUsuarioEmpresas)
                    {
            			foreach (EtiquetasModel e in conexion.Select<EtiquetasModel>(
			@"from etiquetas 
					where codPantalla == ? & 
						  nombre == ? &
						  codPais == ? &
   						  canal == ?",
			codPantallaObj,
			nombre,
			codPais,
			(int)Constants.CanalConfignacion.empresas
			)
			)
			            {
							this.nombre = e.nombre;
							this.valor = e.valor;
							this.orden = e.orden;
							this.codEtiqueta = e.codEtiqueta;
							this.codPais = e.codPais;
						}
					}
                }
                else
                {
					// Same two-pass lookup without the country condition. codPais on the instance
					// then reflects the matched row rather than the argument, which is 0 on this
					// path.
					foreach (EtiquetasModel e in conexion.Select<EtiquetasModel>(
	   					@"from etiquetas 
								where codPantalla == ? & 
								 	  nombre == ? &
									  canal == ?",
	   					codPantallaObj, 
					    nombre,
					    (int)Constants.CanalConfignacion.pir
					)
					)
					{
						// Unlike the country branch, this pass copies neither activoLateral nor
						// activo, so on this path both stay null.
						this.nombre = e.nombre;
						this.valor = e.valor;
						this.orden = e.orden;
						this.codEtiqueta = e.codEtiqueta;
						this.codPais = e.codPais;
					}
					// The empresas override is applied here too, again only to the five fields
					// below, and again only for business users.
					if (Session.esUsuarioEmpresas)
					{
						foreach (EtiquetasModel e in conexion.Select<EtiquetasModel>(
							@"from etiquetas 
									where codPantalla == ? & 
									 	  nombre == ? &
										  canal == ?",
							codPantallaObj, 
						    nombre,
						    (int)Constants.CanalConfignacion.empresas
						)
						)
						{
							this.nombre = e.nombre;
							this.valor = e.valor;
							this.orden = e.orden;
							this.codEtiqueta = e.codEtiqueta;
							this.codPais = e.codPais;
						}
					}
                }
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so a caller always gets an object back. It
                // can only tell that a lookup failed because valor ends up empty.
                MyHelpers.WriteLog(e);
            }
            // Normalizing nombre and valor to empty lets callers run nombre.Equals and
            // valor.Trim().Length without null checks. GoToPage relies on this everywhere: a label
            // whose trimmed valor has length 0 is treated as not configured, and that decides
            // menus and prompts.
            if (this.nombre == null)
                this.nombre = string.Empty;
            if (this.valor == null)
                this.valor = string.Empty;
        }

        /// <summary>
        /// Looks the label up for the current session country. If Session.codPais is 0, the lookup
        /// searches every country, as the main constructor does for a zero country.
        /// </summary>
        public EtiquetasModel(CodPantalla pantalla, String nombre) : this(pantalla, Session.codPais, nombre) { }

        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public EtiquetasModel()
        {

        }

        /// <summary>
        /// Entrega un icono asiglado a la etiqueta
        /// </summary>
        public String getIcono()
		{
			// Maps a label name to a texture path using exact, case-sensitive comparisons. Names
			// grouped in one branch share an icon, and any name that matches no branch falls back
			// to the novedades icon. nombre must not be null: the lookup constructor ensures this,
			// but the parameterless constructor does not.
			if (nombre.Equals("miCuenta"))
				return "Textures/ElrevanTextures/Icons/IconMiCuenta";
			else if (nombre.Equals("referidos") ||
			         nombre.Equals("botonIngresoReferido") ||
			         nombre.Equals("botonConsultaReferidos"))
                return "Textures/ElrevanTextures/Icons/iconReferidos";
            else if (nombre.Equals("buzonNotificaciones"))
                return "Textures/ElrevanTextures/Icons/iconNotificaciones";
			else if (nombre.Equals("misConsumos") ||
			         nombre.Equals("graficasConsumos"))
                return "Textures/ElrevanTextures/Icons/iconMisConsumos";
			else if (nombre.Equals("consultaServicios") ||
			         nombre.Equals("botonServicios") ||
			         nombre.Equals("misServicios") ||
			         nombre.Equals("numerosFavoritos") ||
			         nombre.Equals("ultimasLlamadas") ||
			         nombre.Equals("botonTuGo") ||
			         nombre.Equals("botonDataSharing") ||
			         nombre.Equals("botonPlanesAlaMedida"))
                return "Textures/ElrevanTextures/Icons/iconConsultas";
            else if (nombre.Equals("novedades"))
                return "Textures/ElrevanTextures/Icons/iconNovedades";
            else if (nombre.Equals("roaming"))
                return "Textures/ElrevanTextures/Icons/iconRoaming";
			else if (nombre.Equals("misComprasYPagos") ||
			         nombre.Equals("botonPasaSaldo") ||
			         nombre.Equals("recargaSOS") ||
			         nombre.Equals("compraSaldo") ||
			         nombre.Equals("pagoFactura") ||
			         nombre.Equals("ultimasRecargas") ||
			         nombre.Equals("recargasRecurrentes") ||
			         nombre.Equals("compraUnica") ||
			         nombre.Equals("pagoUnico") ||
			         nombre.Equals("historialPagos") ||
			         nombre.Equals("programarRecurrencias") ||
			         nombre.Equals("recurrenciasSuscritas"))
                return "Textures/ElrevanTextures/Icons/iconComprar";
			else if (nombre.Equals("misSaldos") ||
			         nombre.Equals("tituloFacturasNoCiclicas") ||
			         nombre.Equals("saldoPostpago") ||
			         nombre.Equals("saldoPrepago") ||
			         nombre.Equals("smartControl") ||
			         nombre.Equals("misSaldosYFacturas"))
                return "Textures/ElrevanTextures/Icons/iconSaldoPrepago";
			else if (nombre.Equals("paquetes") ||
			         nombre.Equals("botonCompra") ||
			         nombre.Equals("botonRegalarPaquetes"))
                return "Textures/ElrevanTextures/Icons/iconPaquetes";
            else if (nombre.Equals("consultasAbiertas"))
                return "Textures/ElrevanTextures/Icons/iconEnvioConsultas";
			else if (nombre.Equals("tiendasYPagos") ||
			         nombre.Equals("redesSociales") ||
			         nombre.Equals("configuraciones") ||
			         nombre.Equals("numerosAfiliados") ||
			         nombre.Equals("faqs") ||
			         nombre.Equals("tiendas") ||
			         nombre.Equals("puntosPago") ||
			         nombre.Equals("ayuda"))
                return "Textures/ElrevanTextures/Icons/iconAyuda";
			else if (nombre.Equals("consultasWhatsApp") ||
			         nombre.Equals("botonAgregarWhatsApp") ||
			         nombre.Equals("botonEnvioWhatsApp"))
                return "Textures/ElrevanTextures/Icons/iconWhatsApp";
            else if (nombre.Equals("misBeneficios"))
                return "Textures/ElrevanTextures/Icons/iconBeneficios";
            else if (nombre.Equals("misOfertas"))
                return "Textures/ElrevanTextures/Icons/iconMisOfertas";
            else
                return "Textures/ElrevanTextures/Icons/iconNovedades";
        }

        /// <summary>
        /// Guarda o actualiza la informacion de la etiqueta
        /// </summary>
        public void insertOrUpdate()
        {
            // Upserts by the four-value key. If no row has the same codEtiqueta, codPais,
            // codEquipo and canal, this object is inserted as is. Otherwise the stored row is
            // loaded and its mutable fields are overwritten from this object.
            try
            {
                iBoxDB.LocalServer.DB.AutoBox conexion = iBoxConnector.getConnection();
                // The count uses exactly the same four values, in the same order, that SelectKey
                // uses below, so a count above zero means SelectKey will find the row.
                if (conexion.SelectCount(@" from etiquetas where 
												codEtiqueta == ? & 
												codPais == ? & 
												codEquipo == ? & 
												canal == ? ",
				                         codEtiqueta,
				                         codPais,
				                         codEquipo,
				                         canal
				                        ) == 0)
                {
                    // Insert stores every property of this object, including codPantalla,
                    // codEquipo and nombrePantalla, which the update branch never rewrites.
                    conexion.Insert(TABLENAME, this);
                }
                else
                {
					EtiquetasModel buscar = conexion.SelectKey<EtiquetasModel>(
						TABLENAME, 
						codEtiqueta,
						codPais,
						codEquipo,
						canal
					);
                    // Only these fields are written back. codPantalla, codEquipo and
                    // nombrePantalla keep their stored values. The copied codEtiqueta, codPais and
                    // canal equal the stored ones, because the row was found by them.
                    buscar.nombre = this.nombre;
                    buscar.valor = this.valor;
                    buscar.orden = this.orden;
                    buscar.codEtiqueta = this.codEtiqueta;
                    buscar.codPais = this.codPais;
                    buscar.canal = this.canal;
                    buscar.activoLateral = this.activoLateral;
                    buscar.activo = this.activo;
                    conexion.Update(TABLENAME, buscar);
                }
            }
            catch (Exception e)
            {
                // Unlike the lookup constructor, this method rethrows. The new exception's message
                // is "INSERT" followed by the original exception text, so a failed save reaches
                // the caller.
                throw new Exception("INSERT" + e.ToString());
            }
        }

        /// <summary>
        /// Borra todas las etiquetas
        /// </summary>
        /// <param name="nombre_pantalla"></param>
        public static void deleteAll(String nombre_pantalla, int codPais, int canal)
        {
            // Removes every row that matches one screen name, country and channel. It filters on
            // the string nombrePantalla, not on the numeric codPantalla the lookup constructor
            // uses, so a row is removed only if its nombrePantalla was stored.
            try
            {
                iBoxDB.LocalServer.DB.AutoBox conexion = iBoxConnector.getConnection();
                foreach (EtiquetasModel e in conexion.Select<EtiquetasModel>(
							@"from etiquetas 
									where codPais == ? &
										  nombrePantalla == ? &
										  canal == ?",
							codPais,
							nombre_pantalla,
							canal
						)
				)
                {
                    // Each matching row is deleted by its full four-value key taken from that row,
                    // in the same order as the table key.
                    conexion.Delete(TABLENAME, e.codEtiqueta, e.codPais, e.codEquipo, e.canal);
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not thrown, so a caller cannot tell whether the delete ran.
                MyHelpers.WriteLog(e);
            }
        }

        /// <summary>
        /// Redirecciona una pagina en base al nombre de la etiqueta
        /// </summary>
        public void GoToPage()
        {
            // Dispatches on nombre with exact string comparisons, and a name that matches no
            // branch does nothing. Most branches declare the request variable as null and assign
            // it on the next statement. This lets the callback lambda capture the variable and
            // read its rootObject when the request calls it back, since the lambda cannot refer to
            // the variable inside its own initializer.
            if (nombre.Equals("miCuenta"))
            {
                RequestMiCuenta request = null;
                // The last argument is the text shown while loading. It is itself read from the
                // label table under the menuPrincipal screen, so an unconfigured key yields an
                // empty loading text.
                request = new RequestMiCuenta(
                    Urls.getUrlMiCuenta(),
                    () =>
                    {
                        // rootObject is converted with "as", so a response object of another type
                        // reaches page.create as null rather than throwing here.
                        MiCuenta page = MyGameObject.Instantiate<MiCuenta>();
                        page.create(request.rootObject as JsonModels.Operacion.RequestMiCuenta.RootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.menuPrincipal, "miCuentaLoading").valor
				);
            }
			else if (nombre.Equals("referidos"))
			{
				// Submenu branches pass a SubMenusItems value that picks the submenu, together
				// with this label's own valor.
				SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
				page.create(SubMenuPage.SubMenusItems.ReferidosMenu, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
			}
            else if (nombre.Equals("buzonNotificaciones"))
            {
                RequestBuzonNotificaciones request = null;
                request = new RequestBuzonNotificaciones(
                    Urls.getUrlBuzonNotificaciones(),
                    () =>
                    {
                        BuzonNotificaciones page = MyGameObject.Instantiate<BuzonNotificaciones>();
                        page.create(request.rootObject as JsonModels.Actualizacion.RequestBuzonNotificaciones.RootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.menuPrincipal, "buzonNotificacionesLoading").valor
				);
            }
            else if (nombre.Equals("misConsumos"))
            {
				RequestMisConsumos request = null;
                // This request takes two extra arguments, true and false, after the loading text.
                // Other branches pass only true or nothing there.
                request = new RequestMisConsumos(
                    Urls.getUrlMisConsumos(),
                    () =>
                    {
                        MisConsumosPage page = MyGameObject.Instantiate<MisConsumosPage>();
                        page.create(request.rootObject as RequestMisConsumos.RootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.menuPrincipal, "misConsumosLoading").valor,
				    true,
				    false
				);
            }
            else if (nombre.Equals("consultaServicios"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.ConsultaServicios, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if(nombre.Equals("misOfertas"))
            {
                RequestOfertaPersonalizada request = null;
                // The offers response decides between a detail page and a list page.
                request = new RequestOfertaPersonalizada(
                    Urls.getUrlObtenerOfertaPersonalizada(),
                    () =>
                    {
                        RequestOfertaPersonalizada.RootObject rootO =
                            (RequestOfertaPersonalizada.RootObject)request.rootObject;
                        
                        // Exactly one offer opens its detail page directly. Zero offers, several
                        // offers, a null list or a null response all go to the list page, which
                        // then receives rootO as it is. Both paths first store the response with
                        // Bootstrap.almacenarOfertasEnCache.
                        if((rootO != null) && (rootO.retorno != null) && (rootO.retorno.Count == 1))
                        {
                            Bootstrap.almacenarOfertasEnCache(rootO);
                            MisOfertasDetallePage page = MyGameObject.Instantiate<MisOfertasDetallePage>();
                            page.create(rootO.retorno.FirstOrDefault());
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                        }
                        else
                        {
                            Bootstrap.almacenarOfertasEnCache(rootO);
                            MisOfertasPage page = MyGameObject.Instantiate<MisOfertasPage>();
                            page.create(rootO);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                        }
                    },
					new EtiquetasModel(CodPantalla.menuPrincipal, "misOfertasCargando").valor
				);
            }
            else if(nombre.Equals("novedades"))
            {
                // Pages that need no data are created and pushed at once, with no request.
                NovedadesMain page = MyGameObject.Instantiate<NovedadesMain>();
                page.create();
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if(nombre.Equals("roaming"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.RoamingMain, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if(nombre.Equals("ayuda"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.AyudaMain, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("misComprasYPagos"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.RecargasYPagos, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("botonServicios"))
            {
                // The loading text for this branch comes from the miCuenta screen, not
                // menuPrincipal. Which screen a key is read from matters, because the lookup
                // matches on codPantalla.
                RequestServiciosAdicionales requestServicios = null;
                requestServicios = new RequestServiciosAdicionales(
                    Urls.getUrlServiciosAdicionales(),
                    () =>
                    {
                        RequestServiciosAdicionales.RootObject rootObj =
                            (RequestServiciosAdicionales.RootObject)requestServicios.rootObject;
                        ServiciosAdicionales page = MyGameObject.Instantiate<ServiciosAdicionales>();
                        page.create(rootObj);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.miCuenta, "botonServiciosLoading").valor
				);
            }
            else if (nombre.Equals("misServicios"))
            {
                RequestConsultaServicios requestOperacion = null;
                // This branch is named misServicios, but its loading text is read under the key
                // consultaServiciosLoading.
                requestOperacion = new RequestConsultaServicios(
                    Urls.getUrlConsultaServicios(),
                    () =>
                    {
                        RequestConsultaServicios.RootObject rootObj =
                            (RequestConsultaServicios.RootObject)requestOperacion.rootObject;
                        ConsultaServicios page = MyGameObject.Instantiate<ConsultaServicios>();
                        page.create(rootObj);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.menuPrincipal, "consultaServiciosLoading").valor
				);
            }
            else if (nombre.Equals("numerosFavoritos"))
            {
                RequestNumerosFavoritos requestOperacion = null;
                requestOperacion = new RequestNumerosFavoritos(
                    Urls.getUrlNumerosFavoritos(),
                    () =>
                    {
                        RequestNumerosFavoritos.RootObject rootObj =
                            (RequestNumerosFavoritos.RootObject)requestOperacion.rootObject;
                        NumerosFavoritos page = MyGameObject.Instantiate<NumerosFavoritos>();
                        page.create(rootObj);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.menuPrincipal, "numerosFavoritosLoading").valor
				);
            }
            else if (nombre.Equals("ultimasLlamadas"))
            {
                RequestUltimasLlamadas requestOperacion = null;
                requestOperacion = new RequestUltimasLlamadas(
                    Urls.getUrlUltimasLlamadas(),
                    () =>
                    {
                        RequestUltimasLlamadas.RootObject rootObj =
                            (RequestUltimasLlamadas.RootObject)requestOperacion.rootObject;
                        UltimasLlamadas page = MyGameObject.Instantiate<UltimasLlamadas>();
                        page.create(rootObj);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.menuPrincipal, "ultimasLlamadasLoading").valor
				);
            }
            else if (nombre.Equals("misSaldos"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.MisSaldosYFacturas, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("tituloFacturasNoCiclicas"))
            {
                // Reuses the postpaid balance request type and response root with the non-cycle
                // invoices URL, and shows the miCuentaLoading text while it runs.
                RequestSaldoPostpago request = null;
                request = new RequestSaldoPostpago(
                    Urls.getUrlFacturasNoCiclo(),
                    () =>
                    {
                        RequestSaldoPostpago.RootObject rootObj =
                            (RequestSaldoPostpago.RootObject)request.rootObject;
                        FacturasNoCiclicasPage page = MyGameObject.Instantiate<FacturasNoCiclicasPage>();
                        page.create(rootObj);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    }, 
					new EtiquetasModel(CodPantalla.menuPrincipal, "miCuentaLoading").valor,
				    true
				);
            }
            else if (nombre.Equals("saldoPostpago"))
            {
                // Nicaragua users whose session is marked esPostpagoPrepagado use a separate
                // endpoint and response type. Everyone else uses the regular postpaid balance.
                // Both results go to SaldoPostpago.create, which accepts either root type.
                if (Session.codPais == (int)CODIGO_PAIS.NICARAGUA && Session.esPostpagoPrepagado)
                {
                    RequestSaldoPostpagoPrepagado requestOperacion = null;
                    requestOperacion = new RequestSaldoPostpagoPrepagado(
                        Urls.getUrlSaldoPostpagoPrepagado(),
                        () =>
                        {
                            RequestSaldoPostpagoPrepagado.RootObject rootObj =
                                (RequestSaldoPostpagoPrepagado.RootObject)requestOperacion.rootObject;
                            SaldoPostpago page = MyGameObject.Instantiate<SaldoPostpago>();
                            page.create(rootObj);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                        },
						new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpagoLoading").valor,
					    true
					);
                }
                else
                {
                    RequestSaldoPostpago requestOperacion = null;
                    requestOperacion = new RequestSaldoPostpago(
                        Urls.getUrlSaldoPostpago(),
                        () =>
                        {
                            RequestSaldoPostpago.RootObject rootObj =
                                (RequestSaldoPostpago.RootObject)requestOperacion.rootObject;
                            SaldoPostpago page = MyGameObject.Instantiate<SaldoPostpago>();
                            page.create(rootObj);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                        },
						new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpagoLoading").valor,
					    true
					);
                }
            }
            else if (nombre.Equals("saldoPrepago"))
            {
                RequestSaldoPrepago requestOperacion = null;
                requestOperacion = new RequestSaldoPrepago(
                    Urls.getUrlSaldoPrepago(),
                    () =>
                    {
                        RequestSaldoPrepago.RootObject rootObj =
                            (RequestSaldoPrepago.RootObject)requestOperacion.rootObject;
                        SaldoPrepago page = MyGameObject.Instantiate<SaldoPrepago>();
                        page.create(rootObj);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    }, 
					new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPrepagoLoading").valor,
				    true
				);
            }
            else if (nombre.Equals("botonPasaSaldo"))
            {
                // Fetches the prepaid balance, then works out the amount the balance-transfer page
                // starts with, based on the configured transfer bag.
                RequestSaldoPrepago requestOperacion = null;
                requestOperacion = new RequestSaldoPrepago(
                    Urls.getUrlSaldoPrepago(),
                    () =>
                    {
                        RequestSaldoPrepago.RootObject rootObj =
                            (RequestSaldoPrepago.RootObject)requestOperacion.rootObject;
                        // montoNumeros is whatever MyHelpers.obtenerNumeroRegExp returns for the
                        // formatted total. The text in front of it is treated as the currency part
                        // and kept in monto.
                        String montoSaldo = String.Format("{0}", rootObj.saldoTotal);
                        String montoNumeros = MyHelpers.obtenerNumeroRegExp(montoSaldo);
                        String monto = String.Empty;
                        try
                        {
                            // If the numeric part is not found in the text, only the first
                            // character is kept. Otherwise everything before its first occurrence
                            // is kept. Example: "$150.00" with numeric part "150.00" gives IndexOf
                            // 1, so monto is "$". Any exception, such as from Substring on empty
                            // text, is swallowed and leaves monto empty.
                            if (montoSaldo.IndexOf(montoNumeros, StringComparison.InvariantCulture) == -1)
                            {
                                monto = montoSaldo.Substring(0, 1);
                            }
                            else
                            {
                                monto = montoSaldo.Substring(0, montoSaldo.IndexOf(montoNumeros, StringComparison.InvariantCulture));
                            }
                        }
                        catch (Exception)
                        {

                        }
                        // puedeCompartir becomes true as soon as one bag has a non-blank codBolsa,
                        // and the loop stops there. A null bag list leaves it false.
                        Boolean puedeCompartir = false;
                        if (rootObj.bolsas != null)
                        {
                            foreach(RequestSaldoPrepago.Bolsa b in rootObj.bolsas)
                            {
                                if(b.codBolsa != null && b.codBolsa.Trim().Length > 0)
                                {
                                    puedeCompartir = true;
                                    break;
                                }
                            }
                        }
                        String saldoTotal = montoSaldo;
                        // The default shown amount is the currency part plus " 0.00". With monto
                        // "$" it becomes "$ 0.00". It changes only when one of the cases below
                        // applies.
                        montoSaldo = String.Format("{0} 0.00", monto);
                        // If the session's transfer bag code is blank or "-1", the full balance
                        // text is shown. Otherwise, if some bag has a code, the saldo of the bag
                        // whose code equals the session's is shown. If no such bag exists or its
                        // saldo is null, the zero amount stays. Session.codBolsaPasoSaldo must not
                        // be null, because Trim is called on it.
                        if (Session.codBolsaPasoSaldo.Trim().Length == 0 || Session.codBolsaPasoSaldo.Equals("-1"))
                        {
                            montoSaldo = saldoTotal;
                        }   
                        else if(puedeCompartir)
                        {
                            // The match uses string ==, so it is an exact, case-sensitive
                            // comparison. The first bag with that code wins.
                            RequestSaldoPrepago.Bolsa bolsaPasaSaldo =
                                rootObj.bolsas.FirstOrDefault(
                                    bolsa => (bolsa.codBolsa == Session.codBolsaPasoSaldo)
                                );
                            if ((bolsaPasaSaldo != null) && (bolsaPasaSaldo.saldo != null))
                            {
                                montoSaldo = bolsaPasaSaldo.saldo;
                            }
                        }
                        PasaSaldoPage page = MyGameObject.Instantiate<PasaSaldoPage>();
                        page.create(montoSaldo);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    }, 
					new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPrepagoLoading").valor,
				    true
				);
            }
            else if (nombre.Equals("recargaSOS"))
            {
                RecargasSOS page = MyGameObject.Instantiate<RecargasSOS>();
                page.create();
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("smartControl"))
            {
				// The Smart Control page opens only when the response carries saldoDatosPortar.
				// Otherwise the callback ends without navigating or showing a message. objeto
				// itself is not null-checked.
				RequestGetSaldoDatoPortar requestOperacion = null;
				requestOperacion = new RequestGetSaldoDatoPortar(
					Urls.getUrlSaldoDatosPortar(),
					() =>
					{
						RequestGetSaldoDatoPortar.RootObject objeto = (RequestGetSaldoDatoPortar.RootObject)requestOperacion.rootObject;
						if (objeto.saldoDatosPortar != null)
						{
							SmartControl page = MyGameObject.Instantiate<SmartControl>();
							page.create(objeto);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
						}
					}, 
					new EtiquetasModel(CodPantalla.menuPrincipal, "smartControlLoading").valor
				);
			}
            else if (nombre.Equals("compraSaldo"))
            {
                // The card-list request body is built from session values and serialized with
                // LitJson's JsonMapper before it is passed to a request. The same shape is reused
                // in several later branches.
                var tarjetasRegistradasPostRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject()
                {
                    canal = "ELREVAN",
                    codArea = Session.codPais.ToString(),
                    correoElectronico = Session.email,
                    numTelefono = Session.telefono,
                    token = Session.token,
                    version = Session.versionApps
                };

                // The order of steps differs by country. Panama queries registered cards first and
                // checks the account gate inside the callback. Other countries check the gate
                // first and only start the PGP card query if it passes.
                if (Session.codPais == (int)CODIGO_PAIS.PANAMA)
                {
                    RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(
                        Urls.getUrlConsultarTarjetasAfiliadas(),
                        () =>
                        {
							// A non-blank "tarjetasSinRegistro" label on the compraSaldo screen
							// lets the flow go on without an account. The account prompt appears
							// only when the account flag on Session is false, SesionConMC is true,
							// and that label is blank.
							var tarjetasNoRegistradas = new EtiquetasModel(CodPantalla.compraSaldo, "tarjetasSinRegistro").valor.Trim().Length > 0;
							if (!Session.tieneCuentaEnELREVAN &&
							    Session.SesionConMC && 
							    !tarjetasNoRegistradas)
							{
								// Shows a yes/no question using the barraNavegacion label.
								// Accepting opens user registration prefilled with the session
								// phone number. Declining does nothing, so the user stays where
								// they were.
								var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
								ventanaConfirmacion.Callback += delegate (bool response)
								{
									if (response)
									{
										var page = MyGameObject.Instantiate<RegistroUsuario>();
										page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
										Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
									}
								};
							}
							else
							{
								CompraSaldo page = MyGameObject.Instantiate<CompraSaldo>();
								page.create((RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
								Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
							}

                        },
                        JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
                        new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
                    );
                }
                else
                {
					// Same gate as the Panama branch, but evaluated before any network request is
					// made.
					var tarjetasNoRegistradas = new EtiquetasModel(CodPantalla.compraSaldo, "tarjetasSinRegistro").valor.Trim().Length > 0;
					if (!Session.tieneCuentaEnELREVAN &&
					    Session.SesionConMC && 
					    !tarjetasNoRegistradas)
					{
						var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
						ventanaConfirmacion.Callback += delegate (bool response)
						{
							if (response)
							{
								var page = MyGameObject.Instantiate<RegistroUsuario>();
								page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
								Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
							}
						};
					}
					else
					{
						// Non-Panama countries load cards from the PGP endpoint, and
						// CompraSaldo.create receives that root type instead of the Panama one.
						RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
						tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(
							Urls.getUrlObtenerTarjetasAfiliadasPGP(),
							() =>
							{
								CompraSaldo page = MyGameObject.Instantiate<CompraSaldo>();
								page.create((RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject);
								Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
							},
							JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
							new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
						);
					}
                }
            }
            else if (nombre.Equals("pagoFactura"))
            {
                // Bill payment has three paths. Nicaragua postpaid-prepaid fetches that balance
                // and adapts it to the regular postpaid shape. Otherwise the regular postpaid
                // balance is fetched, and Panama then uses the afiliadas card endpoint while other
                // countries use PGP. In every path the card list is fetched only after the account
                // gate passes.
                var tarjetasRegistradasPostRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject()
                {
                    canal = "ELREVAN",
                    codArea = Session.codPais.ToString(),
                    correoElectronico = Session.email,
                    numTelefono = Session.telefono,
                    token = Session.token,
                    version = Session.versionApps
                };
                if (Session.codPais == (int)CODIGO_PAIS.NICARAGUA && Session.esPostpagoPrepagado)
                {
                    RequestSaldoPostpagoPrepagado requestOperacion = null;
                    requestOperacion = new RequestSaldoPostpagoPrepagado(
                        Urls.getUrlSaldoPostpagoPrepagado(),
                        () =>
                        {
                            RequestSaldoPostpagoPrepagado.RootObject rootObj =
                                (RequestSaldoPostpagoPrepagado.RootObject)requestOperacion.rootObject;
                            // Builds a regular postpaid root holding only saldoPagar, formatted as
                            // "moneda montoPagar". Example: "C$" and "100.00" give "C$ 100.00".
                            // Every other field keeps its default. This relies on saldoPospagoPrep
                            // being present in the response.
                            RequestSaldoPostpago.RootObject rootObj2 = new RequestSaldoPostpago.RootObject();
                            rootObj2.saldoPagar = String.Format("{0} {1}",
                                                       rootObj.saldoPospagoPrep.moneda,
                                                       rootObj.saldoPospagoPrep.montoPagar);

							// The gate label here is read from the pagoFactura screen, not
							// compraSaldo, so the two flows can be configured apart.
							var tarjetasNoRegistradas = new EtiquetasModel(CodPantalla.pagoFactura, "tarjetasSinRegistro").valor.Trim().Length > 0;
							if (!Session.tieneCuentaEnELREVAN &&
							    Session.SesionConMC && 
							    !tarjetasNoRegistradas)
							{
								var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
								ventanaConfirmacion.Callback += delegate (bool response)
								{
									if (response)
									{
										var page = MyGameObject.Instantiate<RegistroUsuario>();
										page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
										Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
									}
								};
							}
							else
							{
								RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
								tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(
									Urls.getUrlObtenerTarjetasAfiliadasPGP(),
									() =>
									{
										PagoFactura page = MyGameObject.Instantiate<PagoFactura>();
										page.create(rootObj2, (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject);
										Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
									},
									JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
									new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
								);
							}
                        },
						new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpagoLoading").valor, 
						true
					);
                }
                else
                {
                    RequestSaldoPostpago requestOperacion = null;
                    requestOperacion = new RequestSaldoPostpago(
                        Urls.getUrlSaldoPostpago(),
                        () =>
                        {
                            RequestSaldoPostpago.RootObject rootObj =
                                (RequestSaldoPostpago.RootObject)requestOperacion.rootObject;
                            // After the postpaid balance arrives, Panama and the other countries
                            // differ only in which card endpoint and root type reach
                            // PagoFactura.create.
                            if (Session.codPais == (int)CODIGO_PAIS.PANAMA)
                            {
								var tarjetasNoRegistradas = new EtiquetasModel(CodPantalla.pagoFactura, "tarjetasSinRegistro").valor.Trim().Length > 0;
								if (!Session.tieneCuentaEnELREVAN &&
								    Session.SesionConMC && 
								    !tarjetasNoRegistradas)
								{
									var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
									ventanaConfirmacion.Callback += delegate (bool response)
									{
										if (response)
										{
											var page = MyGameObject.Instantiate<RegistroUsuario>();
											page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
											Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
										}
									};
								}
								else
								{
									RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
									tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(
										Urls.getUrlConsultarTarjetasAfiliadas(),
										() =>
										{
											PagoFactura page = MyGameObject.Instantiate<PagoFactura>();
											page.create(rootObj, (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
											Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
										},
										JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
										new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
									);
								}
                            }
                            else
							{
								var tarjetasNoRegistradas = new EtiquetasModel(CodPantalla.pagoFactura, "tarjetasSinRegistro").valor.Trim().Length > 0;
								if (!Session.tieneCuentaEnELREVAN &&
								    Session.SesionConMC && 
								    !tarjetasNoRegistradas)
								{
									var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
									ventanaConfirmacion.Callback += delegate (bool response)
									{
										if (response)
										{
											var page = MyGameObject.Instantiate<RegistroUsuario>();
											page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
											Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
										}
									};
								}
								else
								{
									RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
									tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(
										Urls.getUrlObtenerTarjetasAfiliadasPGP(),
										() =>
										{
											PagoFactura page = MyGameObject.Instantiate<PagoFactura>();
											page.create(rootObj, (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject);
											Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
										},
										JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
										new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
									);
								}
							}
						},
						new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpagoLoading").valor, 
						true
					);
				}
            }
			else if (nombre.Equals("ultimasRecargas"))
			{
				RequestUltimasRecargas requestOperacion = null;
				// Shows the recent top-ups, with the loading text read from the recargas screen.
				requestOperacion = new RequestUltimasRecargas(
					Urls.getUrlUltimasRecargas(),
					() =>
					{
						RequestUltimasRecargas.RootObject rootObj =
							(RequestUltimasRecargas.RootObject)requestOperacion.rootObject;
						UltimasRecargas page = MyGameObject.Instantiate<UltimasRecargas>();
						page.create(rootObj);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
					},
					new EtiquetasModel(CodPantalla.recargas, "ultimasRecargasLoading").valor
				);
			}
            else if (nombre.Equals("botonIngresoReferido"))
            {
                RequestConsultaBeneficios request = null;
                // For the referral branches, country, phone and token are put into the URL by the
                // Urls helper instead of being sent as a JSON body.
                request = new RequestConsultaBeneficios(
                    Urls.getUrlConsultaBeneficios(Session.codPais, Session.telefono, Session.token),
                    () =>
                    {
                        var page = MyGameObject.Instantiate<IngresoReferidos>();
                        page.create((JsonModels.Operacion.RequestConsultaBeneficios.RootObject)request.rootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.referidos, "ingresoReferidoLoading").valor
				);
            }
            else if (nombre.Equals("botonConsultaReferidos"))
            {
                RequestConsultaReferidos request = null;
                request = new RequestConsultaReferidos(
                    Urls.getUrlConsultaReferidos(Session.codPais, Session.telefono, Session.token),
                    () =>
                    {
                        var page = MyGameObject.Instantiate<ConsultaReferidos>();
                        page.create((RequestConsultaReferidos.RootObject)request.rootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
					new EtiquetasModel(CodPantalla.referidos, "consultaReferidosLoading").valor
				);
            }
            else if (nombre.Equals("tiendasYPagos"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.TiendasYPagos, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("redesSociales"))
            {
                RedesSociales page = MyGameObject.Instantiate<RedesSociales>();
                page.create();
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("configuraciones"))
            {
                Configuraciones page = MyGameObject.Instantiate<Configuraciones>();
                page.create();
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("numerosAfiliados"))
            {
                // Loads the affiliated numbers for the session email and country.
                RequestObtenerNumerosAfiliados requestActualizacion = null;
                requestActualizacion = new RequestObtenerNumerosAfiliados(
                    Urls.getUrlObtenerNumeros(Session.email, Session.codPais.ToString()),
                    () =>
                    {
                        var objeto = (RequestObtenerNumerosAfiliados.RootObject)requestActualizacion.rootObject;
                        // Only error -9502 with a description triggers the notice and logout path.
                        // Any other response, including a null objeto, opens NumerosAfiliados with
                        // that object. The notice text is the description followed by " MSJ: " and
                        // the code.
                        if ((objeto != null) &&
                            (objeto.cod_error != 0) && (objeto.descripcionError != null) &&
                            (objeto.cod_error == -9502))
                        {
                            var ventanaAviso = MyMessageBox.Notification(objeto.descripcionError + " MSJ: " + objeto.cod_error, "Aceptar", "Cybeno", null);
                            ventanaAviso.Callback += delegate (bool response)
                            {
                                if (response)
                                {
                                    // The logout coroutine is started through Coroutiner, because
                                    // this class is not a MonoBehaviour and cannot start
                                    // coroutines itself. It runs only when the user accepts the
                                    // notice.
                                    Coroutiner.StartCoroutine(Bootstrap.Script.logout());
                                }
                            };
                        }
                        else
                        {
                            NumerosAfiliados page = MyGameObject.Instantiate<NumerosAfiliados>();
                            page.create(objeto);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);

                        }
                    },
					new EtiquetasModel(CodPantalla.configuracion, "loading").valor
				);
            }
            else if (nombre.Equals("acercaDe"))
            {
                AcercaDe page = MyGameObject.Instantiate<AcercaDe>();
                page.create();
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("faqs"))
            {
                // Builds an OpcionesModel from a TipoOpcionesModel, copying its code and name and
                // setting an empty description, as the FAQ page expects. The tiendas and
                // puntosPago branches build the same shape.
                TipoOpcionesModel faqs = new TipoOpcionesModel("Preguntas Frecuentes", 2);
                OpcionesModel opcionesFaqs = new OpcionesModel();
                opcionesFaqs.codOpcion = faqs.codTipoOpcion;
                opcionesFaqs.etiqueta = faqs.nombre;
                opcionesFaqs.descripcion = string.Empty;
                PantallaTipoFAQ page = MyGameObject.Instantiate<PantallaTipoFAQ>();
                page.create(opcionesFaqs, PantallaTipoFAQ.tiposFaqs.PreguntasFrecuentes);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("tiendas"))
            {
                // The stores page is created inside the Loading box callback, so the box is on
                // screen while it is built. puntosPago builds the same page directly, without a
                // box.
                MyMessageBox.Loading("Cargando", delegate (Type t)
                {
                    TipoOpcionesModel tiendas = new TipoOpcionesModel("Tiendas", 1);
                    OpcionesModel opcionesTiendas = new OpcionesModel();
                    opcionesTiendas.codOpcion = tiendas.codTipoOpcion;
                    opcionesTiendas.etiqueta = tiendas.nombre;
                    opcionesTiendas.descripcion = string.Empty;
                    PantallaTipoTienda page = MyGameObject.Instantiate<PantallaTipoTienda>();
                    page.create(opcionesTiendas);
					Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);

                }, null, "Cybeno", false);
            }
            else if (nombre.Equals("puntosPago"))
            {
                TipoOpcionesModel puntosPago = new TipoOpcionesModel("Puntos de pago", 1);
                OpcionesModel opcionesPuntosPago = new OpcionesModel();
                opcionesPuntosPago.codOpcion = puntosPago.codTipoOpcion;
                opcionesPuntosPago.etiqueta = puntosPago.nombre;
                opcionesPuntosPago.descripcion = string.Empty;
                PantallaTipoTienda page = MyGameObject.Instantiate<PantallaTipoTienda>();
                page.create(opcionesPuntosPago);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("tiendasRA"))
            {
				// Passes an app identifier and a store page address to MyHelpers.OpenApp.
				MyHelpers.OpenApp(
					"com.ralvenor.miRA",
					"https://play.google.com/store/apps/details?id=com.ralvenor.miRA"
				);
            }
            else if (nombre.Equals("misSaldosYFacturas"))
            {
                // Decides between the combined balances submenu and jumping straight to a single
                // balance screen. The submenu opens if the non-cycle invoices label is configured
                // and permitted for business users. Failing that, it opens if portability applies
                // and the smartControl label is configured. Failing that, it opens if both the
                // postpaid and prepaid labels are configured. Otherwise the method calls GoToPage
                // on whichever balance label exists.
                EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas");
                if (etiqueta.valor.Trim().Length > 0 &&
                    PermisosEmpresas.tienePermisoEtiqueta("tituloFacturasNoCiclicas"))
                {
                    SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                    page.create(SubMenuPage.SubMenusItems.MisSaldosYFacturas, this.valor);
					Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                }
                else
                {
                    if (Session.aplicaPortabilidadSaldos)
                    {
                        etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "smartControl");
                        if (etiqueta.valor.Trim().Length > 0)
                        {
                            SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                            page.create(SubMenuPage.SubMenusItems.MisSaldosYFacturas, this.valor);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                            // Returning here keeps the postpaid and prepaid checks below from
                            // running after the submenu has already been pushed.
                            return;
                        }
                    }

                    EtiquetasModel etiqueta1 = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpago");
                    EtiquetasModel etiqueta2 = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPrepago");
                    if (etiqueta1.valor.Trim().Length > 0 &&
                        etiqueta2.valor.Trim().Length > 0)
                    {
                        SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                        page.create(SubMenuPage.SubMenusItems.MisSaldosYFacturas, this.valor);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    }
                    else if (etiqueta1.valor.Trim().Length > 0)
                    {
                        // Recursion: etiqueta1 has nombre "saldoPostpago", so GoToPage runs that
                        // branch, including its Nicaragua split.
                        etiqueta1.GoToPage();
                    }
                    else
                    {
                        // Reached when the postpaid label is blank. It goes to the prepaid balance
                        // even if the prepaid label is blank too, because the lookup leaves nombre
                        // as "saldoPrepago" whenever a row is found.
                        etiqueta2.GoToPage();
                    }
                }
			}
			else if (nombre.Equals("botonDataSharing"))
			{
				// Runs two requests in a row. A subscribed user gets the distribution info and its
				// page. A user who is not subscribed gets the configured inactive-component
				// message.
				RequestDataSharingEstaSuscrito requestSuscrito = null;
				requestSuscrito = new RequestDataSharingEstaSuscrito(
					Urls.getUrlDataSharingEstaSuscrito(),
					() =>
					{
						var objeto = (RequestDataSharingEstaSuscrito.RootObject)requestSuscrito.rootObject;
						if (objeto.estaSuscrito)
						{
							RequestDataSharingObtenerInfo requestInfo = null;
							requestInfo = new RequestDataSharingObtenerInfo(
								Urls.getUrlDataSharingObtenerInfo(),
								() =>
								{
									// The info callback checks for a missing response before
									// casting, unlike the outer callback, which reads estaSuscrito
									// directly.
									if (requestInfo != null && requestInfo.rootObject != null)
									{
										var objeto2 = (RequestDataSharingObtenerInfo.RootObject)requestInfo.rootObject;
										Scripts.Pages.DataSharing.MostrarDistribucionPage page =
										MyGameObject.Instantiate<Scripts.Pages.DataSharing.MostrarDistribucionPage>();
										page.create(objeto2);
										Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
									}
								},
								new EtiquetasModel(CodPantalla.dataSharing, "mensajeCargando").valor
							);
						}
						else
						{
							Regex regularExp = new Regex("(?<pre>(.*?))(?<url>(?:https?://|www\\.)\\S+)(?<post>(\\s?\\w*.*\\s?))");
							MatchCollection matchURL = regularExp.Matches(new EtiquetasModel(CodPantalla.dataSharing, "mensajeComponenteInactivo").valor);
							// A message without an address is shown as is. The label is read a
							// second time for this.
							if (matchURL.Count > 0)
							{
								String mensaje = string.Empty;
								mensaje += matchURL[0].Groups["pre"].Value;
								mensaje += "\n" + matchURL[0].Groups["url"].Value;
								if (matchURL[0].Groups["post"].Value.Trim().Length > 0)
								{
									mensaje += "\n" + matchURL[0].Groups["post"].Value;
								}
								MyMessageBox.Notification(mensaje, "Aceptar", "Cybeno", matchURL[0].Groups["url"].Value);
							}
							else
							{
								MyMessageBox.Notification(new EtiquetasModel(CodPantalla.dataSharing, "mensajeComponenteInactivo").valor, "Aceptar", "Cybeno", null);
							}
						}
					},
					new EtiquetasModel(CodPantalla.dataSharing, "mensajeCargando").valor
				);
			}
			else if (nombre.Equals("botonCompra") || 
					 nombre.Equals("botonRegalarPaquetes") || 
                     nombre.Equals("paquetes") ||
                    nombre.Equals("compraPaquetesDTH"))
            {
                // If the local package catalog already has entries, the package types page opens
                // at once. Otherwise the catalog for the session country is downloaded first, and
                // the page opens in that request's callback.
                if (PaquetesModel.getPaquetes(null, 0).Count > 0)
                {
                    TiposPaquetesPage page = MyGameObject.Instantiate<TiposPaquetesPage>();
                    page.create();
					Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                }
                else
                {
                    // The catalog request object is not kept, because only its callback is needed.
                    new CatalogoActualizacionPaquetes(
                        Urls.getUrlActualizacionPaquetes(Session.codPais),
                        () =>
                        {
                            TiposPaquetesPage page = MyGameObject.Instantiate<TiposPaquetesPage>();
                            page.create();
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                        }
                    );
                }
            }
            else if (nombre.Equals("botonPlanesAlaMedida"))
            {
                PlanesAlaMedidaMain page = MyGameObject.Instantiate<PlanesAlaMedidaMain>();
                page.create(this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("consultasWhatsApp"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.ConsultasWhatsApp, valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("botonAgregarWhatsApp"))
            {
                try
                {
                    EtiquetasModel agregarWhatsApp = new EtiquetasModel(CodPantalla.subMenuPage, "urlEnrolamientoWhatsApp");
                    if(!agregarWhatsApp.valor.StartsWith("http"))
                    {
                        agregarWhatsApp.valor = "http://" + agregarWhatsApp.valor;
                    }
                    EtiquetasModel avisoCobro = new EtiquetasModel(CodPantalla.subMenuPage, "avisoCobro");
                    // A blank charge notice opens the link right away. Otherwise the user must
                    // accept the notice first. Any exception in this branch is swallowed.
                    if(avisoCobro.valor.Trim().Length == 0)
					{
						Application.OpenURL(agregarWhatsApp.valor);
					}
					else
					{
						MyMessageBox mensaje = MyMessageBox.Question(avisoCobro.valor);
						mensaje.Callback += delegate (bool response)
						{
							if (response)
							{
								Application.OpenURL(agregarWhatsApp.valor);
							}
						};
					}
                    
                }
                catch (Exception)
                {

                }
            }
            else if (nombre.Equals("botonEnvioWhatsApp"))
            {
                try
                {
                    // Gets Unity's current Android activity from UnityPlayer and calls the
                    // plugin's static OpenWhatsApp with that activity and the configured message.
                    // Any failure of these Java calls is swallowed without a message.
                    AndroidJavaClass whatsAppHelperAndroidJavaClass = new AndroidJavaClass("com.wellevik.unityplugins.WhatsAppHelper");
                    AndroidJavaClass unityPlayerAndroidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activityAndroidJavaObject = unityPlayerAndroidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
                    whatsAppHelperAndroidJavaClass.CallStatic(
						"OpenWhatsApp",
						activityAndroidJavaObject,
						new EtiquetasModel(CodPantalla.subMenuPage, "mensajeContactoWhatsApp").valor
					);
                }
                catch (Exception)
                {

                }
            }
            else if (nombre.Equals("misBeneficios"))
            {
                BeneficiosPage page = MyGameObject.Instantiate<BeneficiosPage>();
                page.create();
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if (nombre.Equals("botonMisFormasDePago"))
            {
                // Unlike compraSaldo, the gate in this branch checks only the account flag and
                // SesionConMC, with no tarjetasSinRegistro label.
                var tarjetasRegistradasPostRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject()
                {
                    canal = "ELREVAN",
					codArea = Session.codPais.ToString(),
                    correoElectronico = Session.email,
                    numTelefono = Session.telefono,
                    token = Session.token,
                    version = Session.versionApps
                };
                if (Session.codPais == (int)CODIGO_PAIS.PANAMA)
                {
                    if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
                    {
                        var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                        ventanaConfirmacion.Callback += delegate (bool response)
                        {
                            if (response)
                            {
                                var page = MyGameObject.Instantiate<RegistroUsuario>();
                                page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
								Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                            }
                        };
                    }
                    else
                    {
                        RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                        tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(
                            Urls.getUrlConsultarTarjetasAfiliadas(),
                            () =>
                            {
								// Prepaid DTH sessions need one more request, for automatic debit,
								// before the page opens. The page then receives both the cards and
								// the debit result. Other sessions pass null for the debit part.
								if(Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH))
								{
									// peticion de consulta de debito automatico para dth
									RequestConsultaDebitoAutomaticoDTH requestDA = null;
									requestDA = new RequestConsultaDebitoAutomaticoDTH(
										Urls.getUrlObtenerDebitoAutomaticoDTH(),
										() =>
										{
											var daDTH = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
											MisFormasPagoPage page = MyGameObject.Instantiate<MisFormasPagoPage>();
											// The afiliadas root is read from the outer request
											// the lambda captured, which has already completed by
											// the time this inner callback runs.
											page.create((RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject, daDTH);
											Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
										},
										postData: RequestConsultaDebitoAutomaticoDTH.getPostRootString(),
										loadingLabel: new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor
									);
								}
								else
								{
									MisFormasPagoPage page = MyGameObject.Instantiate<MisFormasPagoPage>();
									page.create((RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject, null);
									Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
								}
                            },
                            JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
                            new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
                        );
                    }
                }
                else
                {
					if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
					{
						var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
						ventanaConfirmacion.Callback += delegate (bool response)
						{
							if (response)
							{
								var page = MyGameObject.Instantiate<RegistroUsuario>();
								page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
								Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
							}
						};
					}
					else
					{
						RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
						tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(
							Urls.getUrlObtenerTarjetasAfiliadasPGP(),
							() =>
							{
								if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH))
								{
									// peticion de consulta de debito automatico para dth
									RequestConsultaDebitoAutomaticoDTH requestDA = null;
									requestDA = new RequestConsultaDebitoAutomaticoDTH(
										Urls.getUrlObtenerDebitoAutomaticoDTH(),
										() =>
										{
											var daDTH = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
											var tarjetasRegistradasRoot = 
												(RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
											MisFormasPagoPage page = MyGameObject.Instantiate<MisFormasPagoPage>();
											page.create(tarjetasRegistradasRoot, daDTH);
											Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
										},
										postData: RequestConsultaDebitoAutomaticoDTH.getPostRootString(),
										loadingLabel: new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor
									);
								}
								else
								{
									// PGP cards are mapped one by one into TarjetaTokenizadaModel:
									// destoken becomes mascara, emisor becomes tipoTarjeta and
									// num_tarjeta becomes numeroTarjeta. A null root or an empty
									// list still opens the page, with an empty list.
									var tarjetasModelList = new List<TarjetaTokenizadaModel>();
									var tarjetasRegistradasRoot = 
										(RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
									if (tarjetasRegistradasRoot != null &&
										tarjetasRegistradasRoot.tarjetaRegistrada != null &&
										tarjetasRegistradasRoot.tarjetaRegistrada.Count > 0)
									{
										foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta
										         in tarjetasRegistradasRoot.tarjetaRegistrada)
										{
											var tarjTokenizada = new TarjetaTokenizadaModel()
											{
												estado = tarjeta.estado,
												mascara = tarjeta.destoken,
												numeroTarjeta = tarjeta.num_tarjeta,
												tcppusuariotokenid = tarjeta.tcppusuariotokenid,
												tipoTarjeta = tarjeta.emisor,
												token = tarjeta.token
											};
											tarjetasModelList.Add(tarjTokenizada);
										}
									}

									MisFormasPagoPage page = MyGameObject.Instantiate<MisFormasPagoPage>();
									page.create(tarjetasModelList, null);
									Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
								}
							},
							JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
							new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
						);
					}
                }

            }
            else if (nombre.Equals("recurrenciasSuscritas"))
            {
                // The subscription list request reuses the card-list body shape as its JSON body.
                var tarjetasRegistradasPostRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject()
                {
                    canal = "ELREVAN",
                    codArea = Session.codPais.ToString(),
                    correoElectronico = Session.email,
                    numTelefono = Session.telefono,
                    token = Session.token,
                    version = Session.versionApps
                };

                RequestObtenerListadoSuscripcionesRecargas request = null;
                request = new RequestObtenerListadoSuscripcionesRecargas(
                    Urls.getUrlConsultarRecargasRecurrentes(),
                    () =>
                    {
                        SuscripcionesRecargas page = MyGameObject.Instantiate<SuscripcionesRecargas>();
                        page.create((RequestObtenerListadoSuscripcionesRecargas.RootObject)request.rootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
                    JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
                    new EtiquetasModel(CodPantalla.suscripcionRecargas, "mensajeCargando").valor
                );
            }
            else if(nombre.Equals("debitoautomatico"))
			{
				// Automatic debit shows the same account gate first, then loads cards by country
				// and opens MisFormasPagoPage with a list of the mapped cards.
				if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
				{
					var ventanaConfirmacion = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
					ventanaConfirmacion.Callback += delegate (bool response)
					{
						if (response)
						{
							var page = MyGameObject.Instantiate<RegistroUsuario>();
							page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
						}
					};
				}
				else
				{
					var tarjetasRegistradasPostRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject()
					{
						canal = "ELREVAN",
						codArea = Session.codPais.ToString(),
						correoElectronico = Session.email,
						numTelefono = Session.telefono,
						token = Session.token,
						version = Session.versionApps
					};
					var postData = JsonMapper.ToJson(tarjetasRegistradasPostRootObject);
			
					// The list is created outside the callbacks and captured by them. It is filled
					// when the response arrives and then handed to the page.
					var tarjetasNuevas = new List<TarjetaTokenizadaModel>();
					if (Session.codPais == (int)CODIGO_PAIS.PANAMA)
					{
						RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
						tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(
							Urls.getUrlConsultarTarjetasAfiliadas(),
							() =>
							{
								var tarjetasRegistradasRoot = 
										(RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;
								// The Panama mapping fills nombreTitular, while the PGP mapping
								// below fills tcppusuariotokenid instead. Neither mapping
								// null-checks the root before reading its card list.
								if (tarjetasRegistradasRoot.tarjetas != null && tarjetasRegistradasRoot.tarjetas.Count > 0)
								{
									foreach (var tarjeta in tarjetasRegistradasRoot.tarjetas)
									{
										var tarjTokenizada = new TarjetaTokenizadaModel()
										{
											estado = tarjeta.estado,
											mascara = tarjeta.mascaraTarjeta,
											nombreTitular = tarjeta.nombreTitular,
											numeroTarjeta = tarjeta.numeroTarjeta,
											tipoTarjeta = tarjeta.tipoTarjeta,
											token = tarjeta.tokenTarjeta
										};
										tarjetasNuevas.Add(tarjTokenizada);
									}
								}
								// The page is built inside a second Loading box callback, after
								// the card request's own loading text has been shown.
								MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate (Type t)
								{
									MisFormasPagoPage page = MyGameObject.Instantiate<MisFormasPagoPage>();
									page.create(tarjetasNuevas, null);
									Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);

								}, null, "Cybeno", false);
							},
							postData,
							new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
						);
					}
					else
					{
						RequestConsultarTarjetasAfiliadasPGP requestPGP = null;
						requestPGP = new RequestConsultarTarjetasAfiliadasPGP(
							Urls.getUrlObtenerTarjetasAfiliadasPGP(),
							() =>
							{
								var tarjetasRegistradasRoot = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestPGP.rootObject;
								if (tarjetasRegistradasRoot.tarjetaRegistrada != null && tarjetasRegistradasRoot.tarjetaRegistrada.Count > 0)
								{
									foreach (var tarjeta in tarjetasRegistradasRoot.tarjetaRegistrada)
									{
										var tarjTokenizada = new TarjetaTokenizadaModel()
										{
											tcppusuariotokenid = tarjeta.tcppusuariotokenid,
											estado = tarjeta.estado,
											mascara = tarjeta.destoken,
											numeroTarjeta = tarjeta.num_tarjeta,
											tipoTarjeta = tarjeta.emisor,
											token = tarjeta.token
										};
										tarjetasNuevas.Add(tarjTokenizada);
									}
								}
								MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate (Type t)
								{
									MisFormasPagoPage page = MyGameObject.Instantiate<MisFormasPagoPage>();
									page.create(tarjetasNuevas, null);
									Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);

								}, null, "Cybeno", false);
							},
							postData,
							new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
						);
					}
				}
			}
            else if (nombre.Equals("historialPagos"))
            {
                // The history request body also carries the session's own phone as the destination
                // number.
                var requestHistorialPagos = new RequestConsultarHistoricoPagos.PostRootObject()
                {
					canal = "ELREVAN",
                    codArea = Session.codPais.ToString(),
                    correoElectronico = Session.email,
                    numTelefono = Session.telefono,
                    token = Session.token,
                    version = Session.versionApps,
                    numTelefonoDestino = Session.telefono
                };

                RequestConsultarHistoricoPagos request = null;
                request = new RequestConsultarHistoricoPagos(
                    Urls.getUrlConsultarHistoricoPagos(),
                    () =>
                    {
                        HistorialPagosPage page = MyGameObject.Instantiate<HistorialPagosPage>();
                        page.create((RequestConsultarHistoricoPagos.RootObject)request.rootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
                    JsonMapper.ToJson(requestHistorialPagos),
                    new EtiquetasModel(CodPantalla.historialPagos, "mensajeCargando").valor
                );
            }
            else if (nombre.Equals("programarRecurrencias"))
            {
                SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
                page.create(SubMenuPage.SubMenusItems.ConfigurarRecurrencias, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }
            else if(nombre.Equals("recargasRecurrentes"))
			{
				var tarjetasRegistradasPostRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject()
				{
					canal = "ELREVAN",
					codArea = Session.codPais.ToString(),
					correoElectronico = Session.email,
					numTelefono = Session.telefono,
					token = Session.token,
					version = Session.versionApps
				};

				// Panama passes the raw afiliadas root to OpcionesSuscripcion. Other countries map
				// the PGP cards to TarjetaTokenizadaModel first. The two create overloads take
				// their arguments in different orders.
				if (Session.codPais == (int)CODIGO_PAIS.PANAMA)
				{
					RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
					tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(
						Urls.getUrlConsultarTarjetasAfiliadas(),
						() =>
						{
							OpcionesSuscripcion page = MyGameObject.Instantiate<OpcionesSuscripcion>();
							// The null is cast to Suscripcion so that the compiler can choose
							// between the create overloads.
							page.create(false, (RequestObtenerListadoSuscripcionesRecargas.Suscripcion)null, (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
						},
						JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
						new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
					);
				}
				else
				{
					RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
					tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(
						Urls.getUrlObtenerTarjetasAfiliadasPGP(),
						() =>
						{
							var tarjetasNuevas = new List<TarjetaTokenizadaModel>();
							var tarjetasRegistradasRoot = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
							if (tarjetasRegistradasRoot != null &&
								tarjetasRegistradasRoot.tarjetaRegistrada != null && 
								tarjetasRegistradasRoot.tarjetaRegistrada.Count > 0)
							{
								foreach(var tarjeta in tarjetasRegistradasRoot.tarjetaRegistrada)
								{
									var tarjTokenizada = new TarjetaTokenizadaModel()
									{
										estado = tarjeta.estado,
										mascara = tarjeta.destoken,
										numeroTarjeta = tarjeta.num_tarjeta,
										tcppusuariotokenid = tarjeta.tcppusuariotokenid,
										tipoTarjeta = tarjeta.emisor,
										token = tarjeta.token
									};
									tarjetasNuevas.Add(tarjTokenizada);
								}
							}
							OpcionesSuscripcion page = MyGameObject.Instantiate<OpcionesSuscripcion>();
							page.create(tarjetasNuevas, false, (RequestObtenerListadoSuscripcionesRecargas.Suscripcion)null);
							Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
						},
						JsonMapper.ToJson(tarjetasRegistradasPostRootObject),
						new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
					);
				}
			}
            else if (nombre.Equals("codigoCybeno"))
			{
                RequestConsultarCodigoCybeno requestCodigoCybeno = null;
                // Loads the code for the codigoCybeno label and opens its page with the response.
                requestCodigoCybeno = new RequestConsultarCodigoCybeno(
					Urls.getUrlConsultarCodigoCybeno(),
                    () =>
                    {
						CodigoCybenoPage page = MyGameObject.Instantiate<CodigoCybenoPage>();
                        page.create((RequestConsultarCodigoCybeno.RootObject)requestCodigoCybeno.rootObject);
						Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
                    new EtiquetasModel(CodPantalla.codigoCybenoPage, "mensajeCargando").valor
                );
			}
            else if (nombre.Equals("botonContratarCybenoTv"))
            {
                RequestObtenerTiposPlanDTH planesRequest = null;
                // Loads the plan types, then opens the first stage of the contracting flow with a
                // new empty form passed by ref. The navigation uses no transition effect.
                planesRequest = new RequestObtenerTiposPlanDTH(
                    Urls.getUrlTiposPlanes(true),
                    () =>
                    {
                        var planesRoot = planesRequest.rootObject as RequestObtenerTiposPlanDTH.RootObject;
                        var objetos = FormsDataRegistroDTH.getNewForm();
                        CybenoTvStage01Page page = MyGameObject.Instantiate<CybenoTvStage01Page>();
                        page.create(ref objetos, planesRoot, CybenoTvStage01Page.OpType.Contratacion);
                        Navigation.navigateForwardTo(page, Navigation.Effect.None);
                    },
                    loadingLabel: new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoPlanes").valor
                );
            }
            else if (nombre.Equals("compraPaquetesDTH"))
            {
                RequestObtenerTiposPlanDTH planesRequest = null;
                planesRequest = new RequestObtenerTiposPlanDTH(
                    Urls.getUrlTiposPlanes(true),
                    () =>
                    {
                        var planesRoot = planesRequest.rootObject as RequestObtenerTiposPlanDTH.RootObject;
                        var objetos = FormsDataRegistroDTH.getNewForm();
                        CybenoTvStage01Page page = MyGameObject.Instantiate<CybenoTvStage01Page>();
                        page.create(ref objetos, planesRoot, CybenoTvStage01Page.OpType.NuevoPlan);
                        Navigation.navigateForwardTo(page, Navigation.Effect.None);
                    },
                    loadingLabel: new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoPlanes").valor
                );
            }
            else if (nombre.Equals("soporteDTH"))
			{
				SubMenuPage page = MyGameObject.Instantiate<SubMenuPage>();
				page.create(SubMenuPage.SubMenusItems.SoporteDTH, this.valor);
				Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
			}

			else if (nombre.Equals("compraEquipoDTH"))
			{
				// This branch shows its own Loading box and destroys it in the callback, because
				// the info request is given no loading text. The decos request then shows its own
				// text.
				MyMessageBox box = MyMessageBox.Loading(
                    new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaObteniendoInfo").valor,
					null, null, "Cybeno", false
				);
				RequestObtenerInfoClienteBackgroundDTH requestInfo = null;
				requestInfo = new RequestObtenerInfoClienteBackgroundDTH(
					Urls.getUrlInfoClienteDTH(),
					() => {
						box.destroy();

						RequestObtenerInfoClienteBackgroundDTH.RootObject rObj = 
							(RequestObtenerInfoClienteBackgroundDTH.RootObject)requestInfo.rootObject;
						RequestObtenerDecos requestDecos = null;
						requestDecos = new RequestObtenerDecos(
							Urls.getUrlDecosDTH(true),
							() => { 
								var objeto = (RequestObtenerDecos.RootObject)requestDecos.rootObject;
								Int32 maxDecos = 0;
								// If cantidadMaxima does not parse, maxDecos stays 0, the count
								// check fails and the errorMaxDecos notice is shown. Example: a
								// maximum of "3" with 1 contracted deco opens the purchase page
								// with 2 remaining.
								Int32.TryParse(objeto.cantidadMaxima, out maxDecos);
								if(rObj.decosContratados.Count < maxDecos)
								{
									RequestObtenerDecos.Deco decoHD = null;
									RequestObtenerDecos.Deco decoSD = null;
									// Only decos with tipo_equipo "A" are considered. tipo_deco
									// "Z" goes to decoHD and "H" goes to decoSD. A later match
									// replaces an earlier one, and either slot may stay null when
									// passed to the page.
									foreach (RequestObtenerDecos.Deco deco in objeto.decos)
									{
										if (deco.tipo_equipo.Equals("A"))
										{
											if(deco.tipo_deco.Equals("Z"))
											{
												decoHD = deco;
											}
											else if (deco.tipo_deco.Equals("H"))
											{
												decoSD = deco;
											}
										}
									}
									CybenoTvCompraEquipoPage page = MyGameObject.Instantiate<CybenoTvCompraEquipoPage>();
									page.create(decoHD, decoSD, maxDecos - rObj.decosContratados.Count);
									Navigation.navigateForwardTo(page, Navigation.Effect.None);
								}
								else
								{
									var infotxt = new EtiquetasModel(CodPantalla.contratacionDTH, "errorMaxDecos").valor;
									MyMessageBox.Notification(infotxt, "Aceptar", "Cybeno", null);
								}
							},
							loadingLabel: new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoDecos").valor
						);
					}
				);
				
            }

			else if (nombre.Equals("soporteWhatsAppDHT"))
			{
				// These support branches only open a configured address, using
				// MyHelpers.OpenBrowser with false as the second argument.
				MyHelpers.OpenBrowser(new EtiquetasModel(CodPantalla.contratacionDTH, "linkSoporteWhatsApp").valor, false);
			}

			else if (nombre.Equals("soporteFacebookDTH"))
			{
				MyHelpers.OpenBrowser(new EtiquetasModel(CodPantalla.contratacionDTH, "linkSoporteFacebook").valor, false);
			}

			else if (nombre.Equals("reporteAveriasDTH"))
			{
				MyHelpers.OpenBrowser(new EtiquetasModel(CodPantalla.contratacionDTH, "linkReporteAverias").valor, false);
			}
            
			else if (nombre.Equals("cancelarSuscripcionDTH"))
            {
                MyHelpers.OpenBrowser(new EtiquetasModel(CodPantalla.contratacionDTH, "linkCancelarSuscripcion").valor, false);
            }

			else if (nombre.Equals("cambioViviendaDTH"))
			{

				// Chains two requests, regions and then the relocation price. The page is built
				// only in the inner callback, where both roots are available.
				FormsDataRegistroDTH form = FormsDataRegistroDTH.getNewForm();
                RequestObtenerRegionesDTH regionesRequest = null;
                regionesRequest = new RequestObtenerRegionesDTH(
                    Urls.getUrlRegionDTH(true),
                    () => {
                        RequestObtenerPrecioCambioViviendaPrepagadoDTH rqPrecioCambio = null;
                        rqPrecioCambio = new RequestObtenerPrecioCambioViviendaPrepagadoDTH(
                            Urls.getUrlPrecioCambioViviendaPrepagadoDTH(),
                            () => {
                                var reponseRoot = regionesRequest.rootObject as RequestObtenerRegionesDTH.RootObject;
                                CybenoTvStage02Page page =
MyGameObject.Instantiate<CybenoTvStage02Page>();

                                RequestObtenerPrecioCambioViviendaPrepagadoDTH.RootObject precioCambio = (RequestObtenerPrecioCambioViviendaPrepagadoDTH.RootObject)rqPrecioCambio.rootObject;
                                // precioCambio is assigned before create is called. The page
                                // receives the form by ref and no value in its third argument.
                                page.precioCambio = precioCambio.costoCambioVivienda;

                                page.create(
                                    ref form,
                                    reponseRoot,
                                    null,
                                    CybenoTvStage01Page.OpType.CambioDireccion);
                                Navigation.navigateForwardTo(
                                    page,
                                    Navigation.Effect.HorizontalSlide);
                            },
                            new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoRegiones").valor
                        );
                    },
                    new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoRegiones").valor
                );

			}
            else if (nombre.Equals("botonCobroRecurrente"))
            {
                // peticion para obtener historial de pagos
                RequestHistorialPagosRecurrentes requestPagos = null;
                // Loads the recurring payment history and opens it without a transition effect.
                requestPagos = new RequestHistorialPagosRecurrentes(
                    Urls.getUrlHistorialPagos(),
                    () => {
                        var objeto = (RequestHistorialPagosRecurrentes.RootObject)requestPagos.rootObject;
                        HistorialPagosRecurrentesPage page =
                    MyGameObject.Instantiate<HistorialPagosRecurrentesPage>();
                        page.create(objeto);
                        Navigation.navigateForwardTo(page, Navigation.Effect.None);
                    },
                    loadingLabel: new EtiquetasModel(CodPantalla.miCuenta, "cargandoPagos").valor
                );
            }
            else if (nombre.Equals("botonVerHistorial"))
            {
                RequestSuscripcionPaquetes requestSuscripcionPaquetes = null;
                requestSuscripcionPaquetes = new RequestSuscripcionPaquetes(
                    Urls.getUrlSuscripcionPaquetes(),
                    () =>
                    {
                        var objeto = (RequestSuscripcionPaquetes.RootObject)requestSuscripcionPaquetes.rootObject;
                        ConsultaPaquetesRecurrentesPage page = MyGameObject.Instantiate<ConsultaPaquetesRecurrentesPage>();
                        // This page is filled through createListadoPaquetes rather than create.
                        page.createListadoPaquetes(objeto);
                        Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                    },
                    loadingLabel: new EtiquetasModel(CodPantalla.compraPaquetes, "comprasRecurrentesLoading").valor
                );
            }
        }

        #endregion
    }
}
