/*
 * Builds a scrollable submenu page whose entries depend on the SubMenusItems value passed to
 * create. AwakeContent prepares three option models whose names become the text of fixed entries.
 * create asks getArrayItems for the chosen group's entries, each an EtiquetasModel filtered by
 * label text, permissions and session flags, and adds one SubMenuItem per entry in ascending
 * orden. Each item carries its EtiquetasModel in menuPlaceHolder. A tap on the pagosRecurrentes
 * entry runs mostrarPopUp, which chains two requests before opening a popup; any other tap runs
 * cambioPagina, which opens a roaming FAQ page or follows the label's own GoToPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Gui3D.Controls;
using Scripts.Controls;
using Gui3D.Base;
using Scripts.JsonModels.Operacion;
using Scripts.Pages;
using Scripts.DataModels;
using LitJson;
using Scripts.MyLibs;

namespace Scripts.Pages
{
    public class SubMenuPage : MyPage
    {
        /// <summary>
        /// Every value has its own branch in getArrayItems. A value added here without a branch
        /// yields an empty list, so the page would show only the top spacer.
        /// </summary>
        public enum SubMenusItems
        {
            ConsultaServicios,
            RecargasYPagos,
            ReferidosMenu,
            AyudaMain,
            MisSaldosYFacturas,
            TiendasYPagos,
            SubMenuMiCuentaSaldos,
            ConsultasWhatsApp,
            RoamingMain,
            ConfigurarRecurrencias,
            SoporteDTH
        }


        /// <summary>
        /// Only their nombre is read, as the visible text of the faqs, tiendas and puntosPago
        /// entries. If create ran before AwakeContent, getArrayItems would throw a
        /// NullReferenceException for AyudaMain or TiendasYPagos once the matching permission check
        /// passed.
        /// </summary>
        private TipoOpcionesModel faq;
        private TipoOpcionesModel tiendas;
        private TipoOpcionesModel pp;

        /// <summary>
        /// Runs once per page instance. The integer arguments differ (2 for faq, 1 for the others),
        /// and their meaning lies in TipoOpcionesModel.
        /// </summary>
        public override void AwakeContent()
        {
            faq = new TipoOpcionesModel("Preguntas Frecuentes", 2);
            tiendas = new TipoOpcionesModel("Tiendas", 1);
            pp = new TipoOpcionesModel("Puntos de pago", 1);
        }
        
        /// <summary>
        /// The title goes to init first. Then a Menu sized to the page receives a top spacer
        /// followed by the entries, and the Menu becomes a child of the page.
        /// </summary>
        public void create(SubMenusItems item, string tituloPagina)
        {
            init(tituloPagina);

            Menu scrollMenu = MyGameObject.Instantiate<Menu>();
            scrollMenu.ActualDimentions = this.ActualDimentions;

            // getArrayItems already sorts by orden; the OrderBy below repeats the sort and gives
            // the same order.
            List<EtiquetasModel> pantalla = getArrayItems(item);

            // The spacer is MARGIN_TOP_FORMS in every dimension. It is added before the loop so it
            // stays above all entries.
            EmptySpace espace5 = MyGameObject.Instantiate<EmptySpace>();
            espace5.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            scrollMenu.Add(espace5);
            
            // OrderBy is stable, so entries that share an orden value keep the order in which
            // getArrayItems added them.
            foreach (EtiquetasModel etiquetaO in pantalla.OrderBy(i => i.orden))
            {
                SubMenuItem smItem = MyGameObject.Instantiate<SubMenuItem>();
                smItem.create(etiquetaO.valor, null, SubMenuItem.SubMenuItemColor.White, null);
                // Both handlers read the label back from sender.menuPlaceHolder. Without this
                // assignment, cambioPagina could not find its target.
                smItem.menuPlaceHolder = etiquetaO;
                // The comparison is exact and case-sensitive. Only pagosRecurrentes opens the
                // cards and subscriptions popup; every other entry, optRoaming entries included,
                // goes to cambioPagina.
                if (etiquetaO.nombre.Equals("pagosRecurrentes"))
                    smItem.TapEvent += mostrarPopUp;
                else
                    smItem.TapEvent += cambioPagina;

                scrollMenu.Add(smItem);
            }

            this.AddChildren(scrollMenu);
            this.correctCenter(false);
        }
        
        /// <summary>
        /// Returns the visible entries of one group, sorted ascending by orden. Most entries are
        /// loaded by screen code and label name, and each is kept only if its trimmed text is
        /// non-empty and its extra checks pass, so a group can come back empty. A few entries are
        /// built in place with a fixed orden and no text check.
        /// </summary>
        private List<EtiquetasModel> getArrayItems(SubMenusItems item)
        {
            List<EtiquetasModel> list = new List<EtiquetasModel>();

            // A blank label text hides an item, so a label can be switched off through its text.
            // Items in this branch are also gated by a permission check, except
            // programarRecurrencias (text only) and misFormasPago (ELREVAN account flag).
            if (item == SubMenusItems.RecargasYPagos)
            {
                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "misFormasPago");
                if (eTemp.valor.Trim().Length > 0 && Session.tieneCuentaEnELREVAN)
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "recargaSOS");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("recargaSOS"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.recargas, "compraSaldo");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.recargas, "ultimasRecargas");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("ultimasRecargas"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.saldoPrepago, "botonPasaSaldo");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonPasaSaldo"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "historialPagos");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("historialPagos"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "programarRecurrencias");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);

                // recurrenciasSuscritas is also listed under ConsultaServicios with identical
                // checks, so both groups can show it.
                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "recurrenciasSuscritas");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("recurrenciasSuscritas"))
                    list.Add(eTemp);

            }
            else if (item == SubMenusItems.MisSaldosYFacturas)
            {
                // saldoPrepago here needs only non-empty text, while saldoPostpago also needs its
                // permission.
                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPrepago");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpago");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("saldoPostpago"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("tituloFacturasNoCiclicas"))
                    list.Add(eTemp);

                // smartControl needs all three conditions. Because && stops early, the permission
                // lookup runs only when the text is non-empty and Session.aplicaPortabilidadSaldos
                // is true.
                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "smartControl");
                if (eTemp.valor.Trim().Length > 0 && Session.aplicaPortabilidadSaldos && PermisosEmpresas.tienePermisoEtiqueta("smartControl"))
                    list.Add(eTemp);
            }
            else if (item == SubMenusItems.ConsultaServicios)
            {
                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "recurrenciasSuscritas");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("recurrenciasSuscritas"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.miCuenta, "botonServicios");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonServicios"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "misServicios");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("misServicios"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "numerosFavoritos");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("numerosFavoritos"))
                    list.Add(eTemp);

                // botonTuGo is gated by Session.aplicaTugo alone, with no permission check.
                eTemp = new EtiquetasModel(CodPantalla.miCuenta, "botonTuGo");
                if (eTemp.valor.Trim().Length > 0 && Session.aplicaTugo)
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "botonPlanesAlaMedida");
                if (eTemp.valor.Trim().Length > 0 && Session.aplicaPlanMedida && PermisosEmpresas.tienePermisoEtiqueta("botonPlanesAlaMedida"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "botonDataSharing");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonDataSharing"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.contratacionDTH, "botonContratarCybenoTv");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonContratarCybenoTv"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "codigoCybeno");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("codigoCybeno"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.compraPaquetes, "botonVerHistorial");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonVerHistorial"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "debitoautomatico");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("debitoautomatico"))
                    list.Add(eTemp);
            }
            else if (item == SubMenusItems.ReferidosMenu)
            {
                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.referidos, "botonIngresoReferido");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.referidos, "botonConsultaReferidos");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);
            }
            else if (item == SubMenusItems.AyudaMain)
            {
                // The faqs entry has orden 1 and takes its text from faq.nombre. It appears
                // whenever the permission passes, because no text check is applied to it.
                if (PermisosEmpresas.tienePermisoEtiqueta("faqs"))
                    list.Add(new EtiquetasModel() { nombre = "faqs", valor = faq.nombre, orden = 1 });

                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "tiendasYPagos");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "redesSociales");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "numerosAfiliados");
                // numerosAfiliados also requires Session.logueado, so a logged-out session never
                // sees it.
                if (eTemp.valor.Trim().Length > 0 && Session.logueado && PermisosEmpresas.tienePermisoEtiqueta("numerosAfiliados"))
                    list.Add(eTemp);

                // acercaDe is always added, with fixed text and orden 100. After sorting it
                // follows every loaded label whose orden is below 100; for example, orden 5 comes
                // first and orden 100 keeps insertion order.
                list.Add(new EtiquetasModel() { nombre = "acercaDe", valor = "Acerca de...", orden = 100 });
            }
            else if (item == SubMenusItems.TiendasYPagos)
            {
                // tiendas (orden 1) and puntosPago (orden 2) are built in place. tiendasRA sorts
                // by its own loaded orden, so a value of 0 would place it ahead of both.
                if (PermisosEmpresas.tienePermisoEtiqueta("tiendas"))
                    list.Add(new EtiquetasModel() { nombre = "tiendas", valor = tiendas.nombre, orden = 1 });

                if (PermisosEmpresas.tienePermisoEtiqueta("puntosPago"))
                    list.Add(new EtiquetasModel() { nombre = "puntosPago", valor = pp.nombre, orden = 2 });

                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "tiendasRA");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("tiendasRA"))
                    list.Add(eTemp);
            }
            else if (item == SubMenusItems.SubMenuMiCuentaSaldos)
            {
                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpago");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("saldoPostpago"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPrepago");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);
            }
            else if (item == SubMenusItems.ConsultasWhatsApp)
            {
                // Both WhatsApp entries sit behind the single consultasWhatsApp permission;
                // without it the list is empty.
                if (PermisosEmpresas.tienePermisoEtiqueta("consultasWhatsApp"))
                {
                    EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "botonAgregarWhatsApp");
                    if (eTemp.valor.Trim().Length > 0)
                        list.Add(eTemp);

                    eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "botonEnvioWhatsApp");
                    if (eTemp.valor.Trim().Length > 0)
                        list.Add(eTemp);
                }
            }
            else if (item == SubMenusItems.RoamingMain)
            {
                // A new TipoOpcionesModel is built on every call. Each child in hijos becomes an
                // entry named optRoaming with no text or permission filter, and its codOpcion is
                // kept in codEtiqueta so cambioPagina can rebuild the option.
                TipoOpcionesModel roaming = new TipoOpcionesModel("Roaming", 2);
                foreach (OpcionesModel opcionesModel in roaming.hijos)
                    list.Add(new EtiquetasModel() { codEtiqueta = opcionesModel.codOpcion, nombre = "optRoaming", valor = opcionesModel.etiqueta, orden = opcionesModel.orden });
            }
            else if (item == SubMenusItems.ConfigurarRecurrencias)
            {
                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "recargasRecurrentes");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("recargasRecurrentes"))
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.subMenuPage, "pagosRecurrentes");
                if (eTemp.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagosRecurrentes"))
                    list.Add(eTemp);
            }
            else if (item == SubMenusItems.SoporteDTH)
            {
                EtiquetasModel eTemp = new EtiquetasModel(CodPantalla.contratacionDTH, "soporteWhatsAppDHT");
                if (eTemp.valor.Trim().Length > 0 )
                    list.Add(eTemp);

                eTemp = new EtiquetasModel(CodPantalla.contratacionDTH, "soporteFacebookDTH");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);

                // compraEquipoDTH, cambioViviendaDTH and cancelarSuscripcionDTH each repeat the
                // same test: logged in, esCybenoTv not ordenServicio, and tipoClienteDTH exactly
                // "PREPAGADO". Because && stops early, tipoClienteDTH is compared only after the
                // first two conditions hold.
                if (Session.logueado && Session.esCybenoTv != esCybenoTvState.ordenServicio && Session.tipoClienteDTH.Equals("PREPAGADO"))
                {
                    eTemp = new EtiquetasModel(CodPantalla.contratacionDTH, "compraEquipoDTH");
                    if (eTemp.valor.Trim().Length > 0)
                        list.Add(eTemp);
                }

                eTemp = new EtiquetasModel(CodPantalla.contratacionDTH, "reporteAveriasDTH");
                if (eTemp.valor.Trim().Length > 0)
                    list.Add(eTemp);

                if (Session.logueado && Session.esCybenoTv != esCybenoTvState.ordenServicio && Session.tipoClienteDTH.Equals("PREPAGADO"))
                {
                    eTemp = new EtiquetasModel(CodPantalla.contratacionDTH, "cambioViviendaDTH");
                    if (eTemp.valor.Trim().Length > 0)
                        list.Add(eTemp);
                }

                if (Session.logueado && Session.esCybenoTv != esCybenoTvState.ordenServicio && Session.tipoClienteDTH.Equals("PREPAGADO"))
                {
                    eTemp = new EtiquetasModel(CodPantalla.contratacionDTH, "cancelarSuscripcionDTH");
                    if (eTemp.valor.Trim().Length > 0)
                        list.Add(eTemp);
                }
                // botonCobroRecurrente drops the PREPAGADO condition, so it shows for any
                // logged-in session whose esCybenoTv is not ordenServicio.
                if (Session.logueado && Session.esCybenoTv != esCybenoTvState.ordenServicio)
                {
                    eTemp = new EtiquetasModel(CodPantalla.miCuenta, "botonCobroRecurrente");
                    if (eTemp.valor.Trim().Length > 0)
                        list.Add(eTemp);
                }
            }
            // Entries added in place carry fixed orden values, while loaded labels carry their
            // own. Sorting here merges the two kinds into one sequence.
            return list.OrderBy(x => x.orden).ToList();
        }

        /// <summary>
        /// Fetches the user's registered cards, then the recurring-payment data, and opens
        /// PopupModificarRecurrentes with both. postTemp is built once from Session and serialized
        /// separately for each request. Its token is refreshed from Session inside the first
        /// callback before the second serialization, so the second request carries whatever
        /// Session.token holds when the first one completes.
        /// </summary>
        private void mostrarPopUp(MyGameObject sender, EventArgs e)
        {
            RequestConsultarTarjetasAfiliadas.PostRootObject postTemp = new RequestConsultarTarjetasAfiliadas.PostRootObject();
            postTemp.canal = "ELREVAN";
            // codArea is the numeric code written as text; for example, 507 becomes "507".
            postTemp.codArea = Session.codPais.ToString();
            postTemp.correoElectronico = Session.email;
            postTemp.numTelefono = Session.telefono;
            postTemp.token = Session.token;
            postTemp.version = Session.versionApps;

            // The card lookup depends on the country code. Code 507 uses
            // RequestConsultarTarjetasAfiliadas and passes its result to the popup unchanged.
            // Every other code uses the PGP request and converts its cards first.
            if (Session.codPais == 507)
            {
                // The variable is declared before assignment so the callback can refer to the
                // request and read its rootObject once the response arrives.
                RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate()
                {
                    postTemp.token = Session.token;

                    RequestConsultarPagoRecurrente request = null;
                    request = new RequestConsultarPagoRecurrente(Urls.getUrlConsultarCobroRecurrente(),
                     delegate()
                    {
                        PopupModificarRecurrentes popUpExplicaComprarSaldo2 = MyGameObject.Instantiate<PopupModificarRecurrentes>();
                        // Both rootObjects are cast to their concrete RootObject types and passed
                        // to the popup as they are.
                        popUpExplicaComprarSaldo2.create((RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject, (RequestConsultarPagoRecurrente.RootObject)request.rootObject);
                    }, JsonMapper.ToJson(postTemp), new EtiquetasModel(CodPantalla.suscripcionesPagoRecurrente, "mensajeCargando").valor);
                }, JsonMapper.ToJson(postTemp), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }
            else
            {
                RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate()
                {
                    // Each TarjetaRegistrada is copied field by field. Note the renames: destoken
                    // becomes mascara, num_tarjeta becomes numeroTarjeta, and emisor becomes
                    // tipoTarjeta.
                    List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();
                    RequestConsultarTarjetasAfiliadasPGP.RootObject rootObject = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
                    postTemp.token = Session.token;
                    // When the response is null or lists no cards, the recurring-payment request
                    // is never sent and no popup opens.
                    if (rootObject != null && rootObject.tarjetaRegistrada != null && rootObject.tarjetaRegistrada.Count > 0)
                    {
                        foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in rootObject.tarjetaRegistrada)
                        {
                            TarjetaTokenizadaModel tokenMod = new TarjetaTokenizadaModel();
                            tokenMod.estado = tarjeta.estado;
                            tokenMod.mascara = tarjeta.destoken;
                            tokenMod.numeroTarjeta = tarjeta.num_tarjeta;
                            tokenMod.tcppusuariotokenid = tarjeta.tcppusuariotokenid;
                            tokenMod.tipoTarjeta = tarjeta.emisor;
                            tokenMod.token = tarjeta.token;
                            tarjetasTokenizadas.Add(tokenMod);
                        }
                        RequestConsultarPagoRecurrente request = null;
                        request = new RequestConsultarPagoRecurrente(Urls.getUrlConsultarCobroRecurrente(),
                         delegate()
                         {
                             PopupModificarRecurrentes popUp = MyGameObject.Instantiate<PopupModificarRecurrentes>();
                             popUp.create(tarjetasTokenizadas, (RequestConsultarPagoRecurrente.RootObject)request.rootObject);
                         }, JsonMapper.ToJson(postTemp), new EtiquetasModel(CodPantalla.suscripcionesPagoRecurrente, "mensajeCargando").valor);
                    }
                }, JsonMapper.ToJson(postTemp), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }
        }


        /// <summary>
        /// optRoaming entries are turned back into an OpcionesModel from codEtiqueta and valor,
        /// with an empty descripcion, and are shown in a PantallaTipoFAQ of type Roaming with a
        /// horizontal slide. Every other entry navigates through its own EtiquetasModel.GoToPage.
        /// </summary>
        private void cambioPagina(MyGameObject sender, EventArgs e)
        {
            // The cast relies on menuPlaceHolder holding an EtiquetasModel, which create sets on
            // every item it builds.
            EtiquetasModel _pagina = (EtiquetasModel)sender.menuPlaceHolder;
            if (_pagina.nombre.Equals("optRoaming"))
            {
                OpcionesModel roaming = new OpcionesModel(){
                    codOpcion = _pagina.codEtiqueta,
                    etiqueta = _pagina.valor,
                    descripcion = string.Empty
                };
                     
                PantallaTipoFAQ pagina = MyGameObject.Instantiate<PantallaTipoFAQ>();
                pagina.create(roaming, PantallaTipoFAQ.tiposFaqs.Roaming);
                Navigation.navigateForwardTo(pagina, Navigation.Effect.HorizontalSlide);
            }
            else
                _pagina.GoToPage();
        }
    }
}
