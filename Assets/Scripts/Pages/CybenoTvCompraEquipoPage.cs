/*
 * Builds a page where the user picks how many simple and hybrid decoders to buy, then sends the
 * purchase paid either in cash or by card. create() lays out one row per decoder type, each with a
 * price box and a quantity dropdown. When both rows exist, each dropdown's options are capped by
 * the other's choice so the two never add up past the available count. Tapping the button checks
 * the quantities and fills a RequestCompraEquipoDTH body from Session values. It then asks how to
 * pay: cash posts the purchase at once, while card payment first loads the affiliated cards, opens
 * PagoGenericoPage, copies the card authorization into the charge record and only then posts the
 * same purchase body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using static CCText;
using Gui3D.Base;
using Gui3D.Controls;
using RequestCompraEquipoDTH = JsonModels.Operacion.RequestCompraEquipoDTH;
using LitJson;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;
using Scripts.Pages;

namespace Scripts.Pages
{
    /// <summary>
    /// Page that holds the decoder quantity form; all of its UI and request flow is built inside
    /// create().
    /// </summary>
    public class CybenoTvCompraEquipoPage : MyPage
    {
        /// <summary>
        /// Set only on the card-payment path, once the affiliated-card lookup succeeds; a new
        /// PagoGenericoPage replaces it every time that path runs.
        /// </summary>
        PagoGenericoPage pagoPage;

        public CybenoTvCompraEquipoPage()
        {
        }

        /// <summary>
        /// Either decoder may be null, in which case its row and dropdown are left out. disponibles
        /// is the combined maximum of both types; with the default 0 each dropdown offers only "0",
        /// and any purchase attempt ends at the errorCantidadDecos notice.
        /// </summary>
        public void create(
            Scripts.JsonModels.Operacion.RequestObtenerDecos.Deco decoSimple,
            Scripts.JsonModels.Operacion.RequestObtenerDecos.Deco decoHibrido,
            int disponibles = 0
        )
        {
            // All labels on this page, including the error and success messages, are read from the
            // contratacionDTH screen's label set.
            PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);

            // The trimmed compraEquipoDTH label becomes the page title and is reused later as the
            // title passed to the payment page.
            init(pantalla.getEtiqueta("compraEquipoDTH").valor.Trim());

            var container = MyGameObject.Instantiate<Gui3D.Controls.Menu>();
            // The container takes the page's size, so the width fractions below are relative to
            // the page width.
            container.ActualDimentions = ActualDimentions;

            // Content uses 92% of the page width; each decoder box takes 60% of that and leaves a
            // right gap of 4% before its dropdown.
            float width = 0.92f;

            var topTitle = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            // The description title uses the full content width.
            topTitle.create(pantalla.getEtiqueta("descripcionCompraEquipo").valor, ActualDimentions.x * width, 0f, 0f);
            topTitle.FontColor = MyColors.blue;
            topTitle.MarginProperty.Top = 0.1f;
            container.Add(topTitle);

            var bottomTitle = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            // Second heading, added below the first one and above the decoder rows.
            bottomTitle.create(pantalla.getEtiqueta("etiquetaDecosAdicionales").valor, ActualDimentions.x * width, 0f, 0f);
            bottomTitle.FontColor = MyColors.blue;
            bottomTitle.MarginProperty.Top = 0.1f;
            container.Add(bottomTitle);

            // These stay null when the matching decoder is null; the coupling, request building
            // and tap handler all check them before use.
            SingleSpriteDropDown txtSimple = null;
            SingleSpriteDropDown txtHibrido = null;
            // One variable is used for both rows; each row is added to the container before it is
            // reassigned, so both rows still appear.
            HorizontalStack hsSimple = null;

            if (decoSimple != null)
            {
                hsSimple = MyGameObject.Instantiate<HorizontalStack>();

                var deco1 = MyGameObject.Instantiate<CuadroDeco>();
                // The price text is the currency prefix followed by the price with two decimals,
                // e.g. moneda "X" and precio 15.5 give "X15.50"; string.Format with no arguments
                // returns that text unchanged.
                deco1.create(ActualDimentions.x * width * 0.6f, MyColors.barGray, decoSimple.titulo, decoSimple.descripcion, decoSimple.moneda + string.Format(decoSimple.precio.ToString("0.00")));
                deco1.Selected = false;
                deco1.MarginProperty.Right = ActualDimentions.x * width * 0.04f;
                hsSimple.AddChildren(deco1);

                // Options run from "0" to disponibles with key equal to label, e.g. disponibles 2
                // gives "0", "1", "2".
                List<BaseDropDown.DropDownOption> list = new List<BaseDropDown.DropDownOption>();
                list.Add(new BaseDropDown.DropDownOption("0", "0"));
                for (int i = 1; i <= disponibles; i++)
                {
                    list.Add(new BaseDropDown.DropDownOption(i.ToString(), i.ToString()));
                }
                
                // Starts on "0", so nothing is selected for purchase until the user changes it.
                txtSimple = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(
                    list,
                    "0",
                    null, BaseDropDown.ButtonConfiguration.SmallWhite
                );
                txtSimple.labelColor = MyColors.barGray;
                txtSimple.textAlignment = AlignmentMode.Left;
                txtSimple.MarginProperty.Left = 0.03f;
                hsSimple.AddChildren(txtSimple);

                hsSimple.MarginProperty.Top = 0.1f;
                container.Add(hsSimple);
            }

            if (decoHibrido != null)
            {
                // The hybrid row repeats the layout of the simple row, with its own box and
                // dropdown.
                hsSimple = MyGameObject.Instantiate<HorizontalStack>();

                var deco2 = MyGameObject.Instantiate<CuadroDeco>();
                deco2.create(ActualDimentions.x * width * 0.6f, MyColors.barGray, decoHibrido.titulo, decoHibrido.descripcion, decoHibrido.moneda + string.Format(decoHibrido.precio.ToString("0.00")));
                deco2.Selected = false;
                deco2.MarginProperty.Right = ActualDimentions.x * width * 0.04f;
                hsSimple.AddChildren(deco2);

                List<BaseDropDown.DropDownOption> list = new List<BaseDropDown.DropDownOption>();
                list.Add(new BaseDropDown.DropDownOption("0", "0"));
                for (int i = 1; i <= disponibles; i++)
                {
                    list.Add(new BaseDropDown.DropDownOption(i.ToString(), i.ToString()));
                }
                
                txtHibrido = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(
                    list,
                    "0",
                    null, BaseDropDown.ButtonConfiguration.SmallWhite
                );
                txtHibrido.labelColor = MyColors.barGray;
                txtHibrido.textAlignment = AlignmentMode.Left;
                txtHibrido.MarginProperty.Left = 0.03f;
                hsSimple.AddChildren(txtHibrido);

                hsSimple.MarginProperty.Top = 0.1f;
                container.Add(hsSimple);
            }

            // The two dropdowns are linked only when both rows exist; with a single row, that row
            // alone is bounded by disponibles.
            if (txtHibrido != null && txtSimple != null)
            {
                txtHibrido.ValueChangedEvent += delegate (SingleSpriteDropDown sender) {
                    // Skips the update while the changed dropdown has no key, so int.Parse below
                    // only sees keys built by this page, which are always numeric.
                    if (string.IsNullOrEmpty(txtHibrido.chosenKey)) return;
                    var currentValue = txtSimple.chosenKey;
                    var options = new Dictionary<string, string>();
                    options.Add("0", "0");
                    // Simple options become 0 through disponibles minus the hybrid count; e.g.
                    // disponibles 3 and hybrid 2 leave "0" and "1". If the difference is zero or
                    // negative the loop does not run and only "0" remains.
                    for (int i = 1; i <= disponibles - int.Parse(txtHibrido.chosenKey); i++)
                    {
                        options.Add(i.ToString(), i.ToString());
                    }
                    // The current simple choice is kept if it is still allowed; otherwise it falls
                    // back to "0". E.g. with simple at "2", a hybrid change to 2 of 3 resets
                    // simple to "0".
                    if (currentValue != null && options.ContainsKey(currentValue))
                    {
                        txtSimple.setOptions(options, currentValue);
                    }
                    else
                    {
                        txtSimple.setOptions(options, "0");
                    }
                };

                // Mirror of the handler above: the simple choice caps the hybrid options in the
                // same way.
                txtSimple.ValueChangedEvent += delegate (SingleSpriteDropDown sender) {
                    if (string.IsNullOrEmpty(txtSimple.chosenKey)) return;
                    var currentValue = txtHibrido.chosenKey;
                    var options = new Dictionary<string, string>();
                    options.Add("0", "0");
                    for (int i = 1; i <= disponibles - int.Parse(txtSimple.chosenKey); i++)
                    {
                        options.Add(i.ToString(), i.ToString());
                    }
                    if (currentValue != null && options.ContainsKey(currentValue))
                    {
                        txtHibrido.setOptions(options, currentValue);
                    }
                    else
                    {
                        txtHibrido.setOptions(options, "0");
                    }
                };
            }

            var boton = MyGameObject.Instantiate<MyColorButton>();
            boton.create(pantalla.getEtiqueta("botonAceptarEquipo").valor, MyColorButton.ButtonColor.Green, 0.47f);
            boton.setFontSize(0.07f);
            // All work after validation is nested in callbacks, and the shared postRoot and cobro
            // objects are filled in stages until one of the three purchase requests serializes
            // them.
            boton.TapEvent += (sender, e) =>
            {
                // TryParse leaves these at 0 when a key is missing or not numeric, and missing
                // rows also count as 0.
                int chosenHibrido = 0;
                int chosenSimple = 0;
                if (txtHibrido != null)
                    int.TryParse(txtHibrido.ChosenKey, out chosenHibrido);
                if (txtSimple != null)
                    int.TryParse(txtSimple.ChosenKey, out chosenSimple);

                // This check covers the sum even where the dropdowns could not limit it. E.g.
                // disponibles 3 with 2 hybrid and 2 simple gives 4 > 3, and the errorDecos text is
                // shown with @valor replaced by "3".
                if (chosenHibrido + chosenSimple > disponibles)
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "errorDecos").valor.Replace("@valor", disponibles.ToString()), "Aceptar", "Cybeno");
                    return;
                }

                // At least one decoder must be chosen; a total of zero shows errorCantidadDecos
                // instead.
                if (chosenHibrido + chosenSimple > 0)
                {
                    // Purchase body: identity, token and app version come from Session, and the
                    // channel is a fixed value.
                    var postRoot = new RequestCompraEquipoDTH.PostRootObject();
                    postRoot.codPais = Session.codPais.ToString();
                    postRoot.numTelefono = Session.telefono;
                    postRoot.version = Session.versionApps;
                    postRoot.token = Session.token;
                    postRoot.canal = "ELREVAN";
                    postRoot.dthVentaId = Session.ventaId;
                    postRoot.usuario = Session.email;

                    // Body for the affiliated-card lookup. It is built before the payment method
                    // is known but is only sent on the card path.
                    var postConsulta = new Scripts.JsonModels.Operacion.RequestConsultarTarjetasAfiliadas.PostRootObject();
                    postConsulta.canal = "ELREVAN";
                    postConsulta.codArea = Session.codPais.ToString();
                    postConsulta.correoElectronico = Session.email;
                    postConsulta.numTelefono = Session.telefono;
                    postConsulta.token = Session.token;
                    postConsulta.version = Session.versionApps;

                    // The charge record is linked into postRoot before it is filled, so the fields
                    // set later, including those set inside the payment callbacks, are part of the
                    // body when it is serialized.
                    var cobro = new RequestCompraEquipoDTH.NotificaCobro();
                    postRoot.notificaCobro = cobro;
                    cobro.codCliente = Session.codCliente;
                    // Twelve digits from the local clock: two each for year, month, day, hour,
                    // minute and second.
                    cobro.fechaPro = DateTime.Now.ToString("yyMMddHHmmss");

                    // The list gets one entry per unit, simple decoders first and hybrid ones
                    // after; e.g. 2 simple and 1 hybrid give three entries.
                    List<RequestCompraEquipoDTH.Deco> decos = new List<RequestCompraEquipoDTH.Deco>();
                    postRoot.decos = decos;

                    // Starting charge type, kept on the card path; the cash path replaces it with
                    // "E".
                    cobro.tipoCobro = "C";

                    // Decos simples
                    if (txtSimple != null)
                    {
                        for (int i = 0; i < chosenSimple; i++)
                        {
                            var deco = new RequestCompraEquipoDTH.Deco();
                            deco.codArticulo = decoSimple.cod_articulo.ToString();
                            deco.codMoneda = decoSimple.cod_moneda;
                            deco.codPlanTarif = decoSimple.cod_plan_tarif;
                            // The simple price is written as a whole number, e.g. 15.4 becomes
                            // "15".
                            deco.impTarifa = decoSimple.precio.ToString("0");
                            deco.tipoDeco = decoSimple.tipo_deco;
                            deco.tipoEquipo = decoSimple.tipo_equipo;
                            deco.usuario = decoSimple.usuario;

                            decos.Add(deco);
                        }
                    }

                    // Decos hibridos
                    if (txtHibrido != null)
                    {
                        for (int i = 0; i < chosenHibrido; i++)
                        {
                            var deco = new RequestCompraEquipoDTH.Deco();
                            deco.codArticulo = decoHibrido.cod_articulo.ToString();
                            deco.codMoneda = decoHibrido.cod_moneda;
                            deco.codPlanTarif = decoHibrido.cod_plan_tarif;
                            // The hybrid price is written with the invariant culture and keeps its
                            // decimals, e.g. 15.4 becomes "15.4".
                            deco.impTarifa = decoHibrido.precio.ToString(CultureInfo.InvariantCulture);
                            deco.tipoDeco = decoHibrido.tipo_deco;
                            deco.tipoEquipo = decoHibrido.tipo_equipo;
                            deco.usuario = decoHibrido.usuario;

                            decos.Add(deco);
                        }
                    }

                    // Total is count times unit price for each type, e.g. 2 simple at 15.5 plus 1
                    // hybrid at 20 gives 51.
                    double totalAPagar = (decoSimple != null ? chosenSimple * decoSimple.precio : 0) + (decoHibrido != null ? chosenHibrido * decoHibrido.precio : 0);

                    // Written as a whole number for the charge record, while the unrounded total
                    // is what the payment page receives.
                    cobro.monto = totalAPagar.ToString("0");

                    // A true answer (msgPagoEfectivo) selects cash; false (msgPagoInmediato)
                    // selects online card payment.
                    var question1MB = MyMessageBox.Question(
                        new EtiquetasModel(CodPantalla.contratacionDTH, "msgSeleccionMetodoPago").valor,
                        new EtiquetasModel(CodPantalla.contratacionDTH, "msgPagoEfectivo").valor,
                        new EtiquetasModel(CodPantalla.contratacionDTH, "msgPagoInmediato").valor
                    );

                    question1MB.Callback += delegate (bool responseTipoPago) {
                        // Pago efectivo
                        if (responseTipoPago)
                        {
                            // The cash purchase is sent with charge type "E" and without any
                            // resolution, authorization or card fields.
                            cobro.tipoCobro = "E";

                            // Passed the purchase URL, a success callback, the serialized body and
                            // a loading label; on success a notice is shown and closing it returns
                            // to the bootstrap page index when back navigation is possible.
                            var request = new RequestCompraEquipoDTH(
                                Urls.getUrlCompraEquipoAdicional(),
                                () =>
                                {
                                    var msgBox = MyMessageBox.Notification(pantalla.getEtiqueta("compraDecosExitosa").valor, "Aceptar", "Cybeno");
                                    msgBox.Callback += delegate (bool response) {
                                        if (Navigation.CanNavigateBack)
                                            Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                    };
                                },
                                JsonMapper.ToJson(postRoot),
                                pantalla.getEtiqueta("etiquetaRealizandoCompra").valor
                            );
                        }
                        // Pagar online
                        else
                        {
                            // Consultar las tarjetas afiliadas --> la pantalla de pago --> hacer el cobro
                            RequestConsultarTarjetasAfiliadasPGP requestTarjetasPGP = null;
                            // The variable is declared null first because C# does not let a lambda
                            // in its own initializer read it otherwise; the success callback reads
                            // rootObject from it.
                            requestTarjetasPGP = new RequestConsultarTarjetasAfiliadasPGP(
                                Urls.getUrlObtenerTarjetasAfiliadasPGP(),
                                () =>
                                {
                                    var rsptAfiliadas = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetasPGP.rootObject;

                                    // The payment page reports back through pagoCorrectoCallback,
                                    // and the runtime type of the result tells which kind of card
                                    // was used.
                                    pagoPage = MyGameObject.Instantiate<PagoGenericoPage>();
                                    pagoPage.pagoCorrectoCallback = delegate (object resultado, object args) {
                                        // A null result ends the flow, so no purchase is sent.
                                        if(resultado == null)
                                        {
                                            return;
                                        }
                                        // Pago con tarjeta registrada
                                        if (resultado.GetType().Equals(typeof(RequestPagoTarjetaAfiliadaDTH.RootObject)))
                                        {
                                            var resp = (RequestPagoTarjetaAfiliadaDTH.RootObject)resultado;
                                            // The resolution and authorization come from the
                                            // affiliated-card charge response.
                                            cobro.codResolucion = resp.respAcreditacion.codResolucion;
                                            cobro.desResolucion = resp.respAcreditacion.desResolucion;
                                            cobro.numAut = resp.respAcreditacion.autorizacion;

                                            var tc = (TarjetaTokenizadaModel)args;
                                            // Stores the last four characters of the card number,
                                            // so the number must have at least four characters.
                                            cobro.pan = tc.numeroTarjeta.Substring(tc.numeroTarjeta.Length - 4);

                                            // The body is serialized only after cobro holds the
                                            // card result, so those fields go out with the
                                            // purchase.
                                            var request = new RequestCompraEquipoDTH(
                                                Urls.getUrlCompraEquipoAdicional(),
                                                () =>
                                                {
                                                    var msgBox = MyMessageBox.Notification(pantalla.getEtiqueta("compraDecosExitosa").valor, "Aceptar", "Cybeno");
                                                    msgBox.Callback += delegate (bool response) {
                                                        if (Navigation.CanNavigateBack)
                                                            Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                                    };
                                                },
                                                JsonMapper.ToJson(postRoot),
                                                pantalla.getEtiqueta("etiquetaRealizandoCompra").valor
                                            );
                                        }
                                        // Pago por tarjeta no registrada
                                        else if(resultado.GetType().Equals(typeof(string)))
                                        {
                                            // For an unregistered card the result is a string, and
                                            // a log id is taken from it to look up the payment.
                                            var r = resultado as string;
                                            if(!string.IsNullOrEmpty(r))
                                            {
                                                var idLog = MyHelpers.getLogId(r);
                                                // An empty id or "-1" stops the flow without looking
                                                // up the payment or sending a purchase.
                                                if (!string.IsNullOrEmpty(idLog) && !idLog.Equals("-1"))
                                                {
                                                    RequestInfoPagoPGP requestInfoPago = null;
                                                    requestInfoPago = new RequestInfoPagoPGP(
                                                        Urls.getUrlObtenerInfoPagoPGP(idLog),
                                                        () =>
                                                        {

                                                            // The payment-info response supplies every card
                                                            // field, including pan, which is copied as given.
                                                            var rspPago = requestInfoPago.rootObject as RequestInfoPagoPGP.RootObject;
                                                            cobro.codResolucion = rspPago.respuestaCobroPGP.codResolucion;
                                                            cobro.desResolucion = rspPago.respuestaCobroPGP.desResolucion;
                                                            cobro.numAut = rspPago.respuestaCobroPGP.numAut;
                                                            cobro.pan = rspPago.respuestaCobroPGP.pan;

                                                            // The purchase is built in the same way as on the
                                                            // other two paths, once the payment details are
                                                            // filled in.
                                                            var request = new RequestCompraEquipoDTH(
                                                                Urls.getUrlCompraEquipoAdicional(),
                                                                () =>
                                                                {
                                                                    var msgBox = MyMessageBox.Notification(pantalla.getEtiqueta("compraDecosExitosa").valor, "Aceptar", "Cybeno");
                                                                    msgBox.Callback += delegate (bool response) {
                                                                    if (Navigation.CanNavigateBack)
                                                                        Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                                                };
                                                                },
                                                                JsonMapper.ToJson(postRoot),
                                                                pantalla.getEtiqueta("etiquetaRealizandoCompra").valor
                                                            );
                                                        },
                                                        pantalla.getEtiqueta("etiquetaRealizandoCobro").valor
                                                    );
                                                }
                                            }
                                        }
                                    };
                                    // The currency comes from a type actually chosen: if
                                    // chosenSimple is 0, chosenHibrido must be positive after the
                                    // check above, so decoHibrido is not null. Both button labels
                                    // use botonPagarContado.
                                    pagoPage.create(
                                        rsptAfiliadas,
                                        pantalla.getEtiqueta("compraEquipoDTH").valor.Trim(),
                                        pantalla.getEtiqueta("tituloMenuPagoDeServicio").valor,
                                        string.Empty,
                                        pantalla.getEtiqueta("etiquetaTarjetasSinRegistro").valor,
                                        pantalla.getEtiqueta("etiquetaTarjetasRegistradas").valor,
                                        pantalla.getEtiqueta("botonPagarContado").valor,
                                        pantalla.getEtiqueta("botonPagarContado").valor,
                                        pantalla.getEtiqueta("etiquetaTarjetaDefault").valor,
                                        pantalla.getEtiqueta("etiquetaTarjetaAfiliada").valor,
                                        pantalla.getEtiqueta("montoADebitar").valor,
                                        chosenSimple > 0 ? decoSimple.moneda : decoHibrido.moneda,
                                        totalAPagar,
                                        pantalla.getEtiqueta("errorEmisorTarjeta").valor,
                                        pantalla.getEtiqueta("errorNombreTarjeta").valor,
                                        pantalla.getEtiqueta("confirmarVenta").valor,
                                        true,
                                        false
                                    );
                                    // The payment page is opened only after the affiliated cards
                                    // have loaded and the page has been configured.
                                    Navigation.navigateForwardTo(pagoPage);
                                },
                                JsonMapper.ToJson(postConsulta),
                                pantalla.getEtiqueta("cargandoTarjetas").valor
                            );
                        }
                    };
                }
                else
                {
                    MyMessageBox.Notification(pantalla.getEtiqueta("errorCantidadDecos").valor, "Aceptar", "Cybeno");
                }
            };
            // The button goes below the decoder rows with space above and below it.
            boton.MarginProperty.Top = 0.1f;
            boton.MarginProperty.Bottom = 0.1f;
            container.Add(boton);

            // The container is attached after all rows and the button are in it, and correctCenter
            // then positions the filled page.
            this.AddChildren(container);
            correctCenter();
        }
    }
}
