/*
 * Runs the lump-sum payment step of a DTH sale: it shows the amount to debit and offers two ways
 * to pay, a card type charged through a payment gateway page in a MyWebView (left tab) or an
 * already registered tokenized card (right tab). One of the two public create overloads turns a
 * server card list into TarjetaTokenizadaModel items and hands them to the private create, which
 * builds the whole layout. The shared pay handler confirms the amount, registers the user first
 * when needed, then calls generarVentaConPgp or generarVenta; each charges the card and then posts
 * the sale body from getVentaRoot, whose reply verificarVenta reads. The fields monto,
 * tarjetasTokenizadas, pantalla, webView, requestVenta and intentoPgp carry state between these
 * steps, so create must run before any navigation callback or tap handler.
 */
using System;
using System.Text;
using Gui3D.Controls;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Scripts.Controls;
using System.Linq;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.Pages
{
    /// <summary>
    /// Page for paying a DTH purchase in one payment. It reads session data when the user is logged
    /// in and the FormsDataRegistroDTH singleton when not.
    /// </summary>
    public class CybenoTvPagoContadoPage : MyPage
    {
        /// <summary>
        /// Labels of the contratacionDTH screen. It is set at the start of the private create and
        /// read by every later handler and callback, so none of them work before create has run.
        /// </summary>
        private PantallaModel pantalla;
        /// <summary>
        /// Hosts the payment gateway page. Only
        /// create(RequestConsultarTarjetasAfiliadasPGP.RootObject, double, bool) makes it, so the
        /// gateway path in generarVentaConPgp depends on that overload having been used.
        /// </summary>
        private MyWebView webView;

        /// <summary>
        /// Its active tab decides which payment path ButtonPagarTapEvent takes: Right uses a
        /// registered card, Left uses the gateway.
        /// </summary>
        private TabbedController tabbedController;
        /// <summary>
        /// Left panel: card-type drop-down and pay button for the gateway path.
        /// </summary>
        private VerticalStack vsLeft;
        /// <summary>
        /// Right panel: registered-card drop-down, pay button and, when logged in, the button that
        /// opens the payment-methods page.
        /// </summary>
        private VerticalStack vsRight;
        /// <summary>
        /// Keys and labels are both the card-type nombre from TarjetasModel; the chosen key is sent
        /// to the gateway URL.
        /// </summary>
        private  SingleSpriteDropDown tarjetaLeft;
        /// <summary>
        /// Keys are card tokens, labels are masks, and each option carries its
        /// TarjetaTokenizadaModel, which generarVenta reads back through ChosenObject.
        /// </summary>
        private  SingleSpriteDropDown tarjetaRight;
        /// <summary>
        /// Amount to charge. It is shown with the current culture and sent in URLs with two
        /// decimals in the invariant culture.
        /// </summary>
        private double monto;
        /// <summary>
        /// Every card with a non-null estado from the last card list, inactive ones included; only
        /// active ones reach the drop-down. This list is what MisFormasPagoPage receives.
        /// </summary>
        private List<TarjetaTokenizadaModel> tarjetasTokenizadas;
        /// <summary>
        /// Kept as a field because verificarVenta takes no arguments and reads the reply through
        /// this request's rootObject.
        /// </summary>
        private RequestVentaContadoDTH requestVenta;
        private RequestConsultarTarjetasAfiliadas.RootObject rootTarjetasAfiliadas;
        private RequestConsultarTarjetasAfiliadasPGP.RootObject rootTarjetasAfiliadasPGP;
        /// <summary>
        /// Kept as a field so the completion callback of the account-creation request can read its
        /// rootObject.
        /// </summary>
        private RequestCrearUsuario requestUsuario;
        /// <summary>
        /// Counts gateway attempts; each OnCompleted handler compares its own number with this one.
        /// </summary>
        private int intentoPgp;

        public CybenoTvPagoContadoPage()
        {
            
        }

        /// <summary>
        /// On first arrival, shows the top-bar icon again for users who are not logged in.
        /// </summary>
        public override void navigatedToPage ()
        {
            base.navigatedToPage ();

            if (!Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// On coming back to this page, restores the top-bar icon for users who are not logged in
        /// and reloads the registered cards, since they may have changed on a page opened from
        /// here. The right drop-down and the tarjetasTokenizadas field are replaced with the new
        /// list.
        /// </summary>
        public override void navigatedBackToPage ()
        {
            base.navigatedBackToPage ();

            if (!Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }


            // The 507 country code uses the non-PGP card service with session data only. Every
            // other code uses the PGP service, with registration-form data when nobody is logged
            // in.
            if (Session.codPais == 507)
            {
                // Declared as null first so the completion lambda can capture the variable and
                // read the finished request's rootObject.
                RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;

                var requestConsultarTarjetasAfiliadas = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                requestConsultarTarjetasAfiliadas.canal = "ELREVAN";
                requestConsultarTarjetasAfiliadas.codArea = Session.codPais.ToString();
                requestConsultarTarjetasAfiliadas.correoElectronico = Session.email;
                requestConsultarTarjetasAfiliadas.numTelefono = Session.telefono;
                requestConsultarTarjetasAfiliadas.token = Session.token;
                requestConsultarTarjetasAfiliadas.version = Session.versionApps;
                var requestConsultarTarjetasAfiliadasString = JsonMapper.ToJson(requestConsultarTarjetasAfiliadas);

                // The request gets the URL, a completion callback, the JSON body and a loading
                // text; the callback reads the request's own result.
                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), () =>
                    {
                        rootTarjetasAfiliadas = tarjetasRegistradasRequest.rootObject as RequestConsultarTarjetasAfiliadas.RootObject;

                        var keysTarjetasAfiliadas = new List<BaseDropDown.DropDownOption>();
                        var tarjetasTokenizadasAfiliadas = new List<TarjetaTokenizadaModel>();

                        // A null or empty card list leaves both lists empty, and the drop-down is
                        // then reset with an empty key, which later makes the pay button show
                        // errorNombreTarjeta.
                        if (rootTarjetasAfiliadas.tarjetas != null && rootTarjetasAfiliadas.tarjetas.Count > 0)
                        {
                            // Cards with a null estado are left out completely. Inactive ones are
                            // kept in the model list but not offered for payment.
                            foreach (var tarjeta in rootTarjetasAfiliadas.tarjetas.Where(x => x.estado != null))
                            {
                                var t = new TarjetaTokenizadaModel
                                {
                                    estado = tarjeta.estado,
                                    mascara = tarjeta.mascaraTarjeta,
                                    nombreTitular = tarjeta.nombreTitular,
                                    numeroTarjeta = tarjeta.numeroTarjeta,
                                    tipoTarjeta = tarjeta.tipoTarjeta,
                                    token = tarjeta.tokenTarjeta,
                                };
                                tarjetasTokenizadasAfiliadas.Add(t);
                                // ToUpperInvariant makes the check case-insensitive, so "activa"
                                // and "Activa" both count as active.
                                if (tarjeta.estado.ToUpperInvariant().Equals("ACTIVA"))
                                {
                                    keysTarjetasAfiliadas.Add(new BaseDropDown.DropDownOption(tarjeta.tokenTarjeta, tarjeta.mascaraTarjeta, t));
                                }
                            }
                        }

                        // Replacing the field means the payment-methods page opened later receives
                        // this refreshed list.
                        tarjetasTokenizadas = tarjetasTokenizadasAfiliadas;
                        // The first active card becomes the default choice; setKey then selects
                        // the same key. With no active card both calls get an empty key.
                        tarjetaRight.setOptions(keysTarjetasAfiliadas, keysTarjetasAfiliadas.Count > 0 ? keysTarjetasAfiliadas[0].key : string.Empty, null, tarjetaRight.configuration);
                        tarjetaRight.setKey(keysTarjetasAfiliadas.Count > 0 ? keysTarjetasAfiliadas[0].key : string.Empty);
                    }, requestConsultarTarjetasAfiliadasString, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }
            else
            {
                var requestParameters = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                requestParameters.canal = "ELREVAN";
                requestParameters.codArea = Session.codPais.ToString();
                // Without a login there is no session email or phone, so the contact data typed in
                // the registration form is used.
                requestParameters.correoElectronico = Session.logueado ? Session.email : FormsDataRegistroDTH.getInstance().cuentaCorreo;
                requestParameters.numTelefono = Session.logueado ? Session.telefono : FormsDataRegistroDTH.getInstance().cuentaNumeroContacto;
                // The session token is sent only for a logged-in user; otherwise the field stays
                // at its default.
                if (Session.logueado)
                {
                    requestParameters.token = Session.token;
                }
                requestParameters.version = Session.versionApps;

                RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;

                requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(),
                    () =>
                    {
                        // Same handling as the 507 branch, but the PGP reply names its fields
                        // differently.
                        rootTarjetasAfiliadasPGP = requestTarjetas.rootObject as RequestConsultarTarjetasAfiliadasPGP.RootObject;

                        var keysTarjetasAfiliadas = new List<BaseDropDown.DropDownOption>();
                        var tarjetasTokenizadasAfiliadas = new List<TarjetaTokenizadaModel>();

                        if (rootTarjetasAfiliadasPGP.tarjetaRegistrada != null && rootTarjetasAfiliadasPGP.tarjetaRegistrada.Count > 0)
                        {
                            foreach (var tarjeta in rootTarjetasAfiliadasPGP.tarjetaRegistrada.Where(x => x.estado != null))
                            {
                                // PGP field mapping: destoken becomes the mask, emisor the card
                                // type, and fecha_vence the expiry date; no holder name is given.
                                var t = new TarjetaTokenizadaModel();

                                t.estado = tarjeta.estado;
                                t.numeroTarjeta = tarjeta.num_tarjeta;
                                t.tipoTarjeta = tarjeta.emisor;
                                t.token = tarjeta.token;
                                t.mascara = tarjeta.destoken;
                                t.fechaVencimiento = tarjeta.fecha_vence;

                                tarjetasTokenizadasAfiliadas.Add(t);

                                if (tarjeta.estado.ToUpperInvariant().Equals("ACTIVA"))
                                {
                                    keysTarjetasAfiliadas.Add(new BaseDropDown.DropDownOption(tarjeta.token, tarjeta.destoken, t));
                                }
                            }
                        }

                        tarjetasTokenizadas = tarjetasTokenizadasAfiliadas;
                        tarjetaRight.setOptions(keysTarjetasAfiliadas, keysTarjetasAfiliadas.Count > 0 ? keysTarjetasAfiliadas[0].key : string.Empty, null, tarjetaRight.configuration);
                        tarjetaRight.setKey(keysTarjetasAfiliadas.Count > 0 ? keysTarjetasAfiliadas[0].key : string.Empty);

                    }, JsonMapper.ToJson(requestParameters), pantalla.getEtiqueta("cargandoTarjetas").valor);
            }

        }

        public override void navigatedBackFromPage (bool destroy)
        {
            base.navigatedBackFromPage (destroy);

            if (!Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }
        }

        public override void navigatedFromPage()
        {
            base.navigatedFromPage ();

            if (!Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Entry point when the cards come from the PGP service. It first creates the MyWebView
        /// child the gateway path needs, stores the amount and the raw reply, then converts every
        /// card without filtering; active-card filtering happens later when the right drop-down is
        /// filled.
        /// </summary>
        public void create(RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasAfiliadasRootObject, double monto, bool val)
        {

            var tarjetas = new GameObject("MyWebView");
            tarjetas.transform.parent = this.transform;
            webView = tarjetas.AddComponent<MyWebView>();

            this.monto = monto;
            rootTarjetasAfiliadasPGP = tarjetasAfiliadasRootObject;

            var tarjetasTokenizadasAfiliadas = new List<TarjetaTokenizadaModel>();

            // A null reply or an empty list gives an empty model list, so the page still builds
            // and the registered-card drop-down has no options.
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetaRegistrada != null && tarjetasAfiliadasRootObject.tarjetaRegistrada.Count > 0)
            {
                foreach (var tarjeta in tarjetasAfiliadasRootObject.tarjetaRegistrada)
                {
                    var t = new TarjetaTokenizadaModel
                    {
                        estado = tarjeta.estado,
                        mascara = tarjeta.destoken,
                        numeroTarjeta = tarjeta.num_tarjeta,
                        tipoTarjeta = tarjeta.emisor,
                        token = tarjeta.token,
                        fechaVencimiento = tarjeta.fecha_vence,
                    };
                    tarjetasTokenizadasAfiliadas.Add(t);
                }
            }

            create(tarjetasTokenizadasAfiliadas);
        }

        /// <summary>
        /// Entry point when the cards come from the non-PGP service. It creates no MyWebView, so
        /// only the registered-card path can work after this overload.
        /// </summary>
        public void create(RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject, double monto)
        {

            this.monto = monto;
            rootTarjetasAfiliadas = tarjetasAfiliadasRootObject;

            var tarjetasTokenizadasAfiliadas = new List<TarjetaTokenizadaModel>();

            // A null reply or an empty list gives an empty model list; every card is mapped,
            // including ones with a null or inactive estado.
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetas != null && tarjetasAfiliadasRootObject.tarjetas.Count > 0)
            {
                foreach (var tarjeta in tarjetasAfiliadasRootObject.tarjetas)
                {
                    var t = new TarjetaTokenizadaModel
                    {
                        estado = tarjeta.estado,
                        mascara = tarjeta.mascaraTarjeta,
                        nombreTitular = tarjeta.nombreTitular,
                        numeroTarjeta = tarjeta.numeroTarjeta,
                        tipoTarjeta = tarjeta.tipoTarjeta,
                        token = tarjeta.tokenTarjeta,
                    };
                    tarjetasTokenizadasAfiliadas.Add(t);
                }
            }

            create(tarjetasTokenizadasAfiliadas);
        }

        /// <summary>
        /// Builds the whole page: title, tab selector, debit amount, and the two panels inside one
        /// wrapper. Which panel is visible depends on login state and on the active tab.
        /// </summary>
        private void create(List<TarjetaTokenizadaModel> tarjetasTokenizadas)
        {

            // Must come first: every label lookup below, and every later handler, reads pantalla.
            pantalla = new PantallaModel(CodPantalla.contratacionDTH);
            init(pantalla.getEtiqueta("tituloPagina").valor.Trim());

            this.tarjetasTokenizadas = tarjetasTokenizadas;

            // Root container sized to the page; all sections are added to it from top to bottom.
            var vsRoot = MyGameObject.Instantiate<Menu>();
            vsRoot.ActualDimentions = this.ActualDimentions;

            var lineH = 0.07f;
            var fontSize = 0.07f;

            // Empty Holder
            var emptySpaceHolder = MyGameObject.Instantiate<EmptySpace>();
            // Fixed-height strip at the top that holds the step indicator.
            emptySpaceHolder.ActualDimentions = new Vector3(vsRoot.ActualDimentions.x, 0.4f);
            vsRoot.Add(emptySpaceHolder);

            // MC - Circles
            var mcCircles = MyGameObject.Instantiate<CircleNavigationControl>();
            mcCircles.create(5, 5);
            mcCircles.transform.localScale = Vector3.one * 0.75f;
            emptySpaceHolder.AddChildren(mcCircles);

            // Titulo
            var tituloLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            tituloLabel.create(pantalla.getEtiqueta("tituloCreditoMensualidad").valor, this.ActualDimentions.x * 0.8f);
            tituloLabel.create("Pago de Servicios", this.ActualDimentions.x * 0.9f);
            tituloLabel.AligmentMode = CCText.AlignmentMode.Left;
            tituloLabel.FontColor = MyColors.blue;
            vsRoot.Add(tituloLabel);

            HorizontalStack tableWrapper = null;
            tableWrapper = MyGameObject.Instantiate<HorizontalStack>();
            tableWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
            tableWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;

            tabbedController = MyGameObject.Instantiate<TabbedController>();
            tabbedController.MarginProperty.Top = 0.07f;
            // Each tab label gets 48.5% of the root width. Not logged in starts on the Left tab,
            // logged in on the Right tab. The callback switches both the Hidden flag and the
            // GameObject's active state of each panel, then recentres the wrapper, which is
            // already assigned because the lambda only runs on a tab change.
            tabbedController.create(pantalla.getEtiqueta("etiquetaTarjetasSinRegistro").valor, pantalla.getEtiqueta("etiquetaTarjetasRegistradas").valor,
                vsRoot.ActualDimentions.x *0.485f, !Session.logueado ? TabbedController.ActiveTab.Left : TabbedController.ActiveTab.Right, (TabbedController.ActiveTab activeTab) =>
                    {
                        if (activeTab == TabbedController.ActiveTab.Left)
                        {
                            vsLeft.Hidden = false;
                            vsLeft.gameObject.SetActive(true);
                            vsRight.Hidden = true;
                            vsRight.gameObject.SetActive(false);
                        }
                        else
                        {
                            vsLeft.Hidden = true;
                            vsLeft.gameObject.SetActive(false);
                            vsRight.Hidden = false;
                            vsRight.gameObject.SetActive(true);
                        }

                        tableWrapper.correctCenter();
                    });
            vsRoot.Add(tabbedController);
            // A user who is not logged in and has not paid the monthly fee sees no tabs at all,
            // and with zero margin no gap is left, so only the gateway panel is available.
            if (!Session.logueado && !FormsDataRegistroDTH.getInstance().mensualidadPagada)
            {
                tabbedController.Hidden = true;
                tabbedController.MarginProperty = new Margin(0);
            }

            // Text "Saldo a debitar"
            var saldoADebitar = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // Currency comes from the chosen package and falls back to an empty string when the
            // package or its currency is null.
            var moneda = FormsDataRegistroDTH.getInstance().paqueteRootObject != null && FormsDataRegistroDTH.getInstance().paqueteRootObject.moneda != null ? FormsDataRegistroDTH.getInstance().paqueteRootObject.moneda : string.Empty;
            // The "@valor" placeholder becomes currency, a space and the amount with two decimals
            // in the current culture; for example currency "ABC" and 12.5 give "ABC 12.50".
            saldoADebitar.create(pantalla.getEtiqueta("etiquetaSaldoADebitar").valor.Replace("@valor", moneda + " " + monto.ToString("0.00")), vsRoot.ActualDimentions.x * 0.9f);
            saldoADebitar.FontColor = MyColors.barGray;
            saldoADebitar.FontSize = fontSize;
            vsRoot.Add(saldoADebitar);

            vsLeft = MyGameObject.Instantiate<VerticalStack>();
            vsLeft.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            var rowWrapper = MyGameObject.Instantiate<HorizontalStack>();

            // LeftElements
            var etiqueta = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // The label takes 27% of the page width (0.9 × 0.3), leaving the rest of the row for
            // the drop-down.
            etiqueta.create(pantalla.getEtiqueta("etiquetaTarjeta").valor, this.ActualDimentions.x * 0.9f * 0.3f);
            etiqueta.FontColor = MyColors.barGray;
            etiqueta.FontSize = fontSize;
            rowWrapper.AddChildren(etiqueta);

            var keysLeft = new List<BaseDropDown.DropDownOption>();
            // Card types for the session's country; each type's nombre serves as both key and
            // label, and the first one is preselected.
            var tarjetas = TarjetasModel.getTarjetas(Session.codPais);
            foreach (var tarjeta in tarjetas)
            {
                keysLeft.Add(new BaseDropDown.DropDownOption(tarjeta.nombre, tarjeta.nombre));
            }
            // With no card types the key stays empty, and the pay handler then shows
            // errorTipoTarjeta instead of charging.
            tarjetaLeft = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(keysLeft, tarjetas.Count > 0 ? tarjetas[0].nombre : string.Empty, null, BaseDropDown.ButtonConfiguration.MediumWhite);
            tarjetaLeft.setKey(tarjetas.Count > 0 ? tarjetas[0].nombre : string.Empty);
            tarjetaLeft.labelColor = MyColors.blueInput;
            tarjetaLeft.textAlignment = CCText.AlignmentMode.Left;
            rowWrapper.AddChildren(tarjetaLeft);

            vsLeft.AddChildren(rowWrapper);
            // The margin is set after the row is added; the same order is used for every row
            // below.
            rowWrapper.MarginProperty.Top = 0.04f;

            rowWrapper = MyGameObject.Instantiate<HorizontalStack>();

            var espacio = MyGameObject.Instantiate<EmptySpace>();
            espacio.ActualDimentions = new Vector3(0.12f, 0.12f);
            // Icon drawn beside the pay button, with a small right margin separating them.
            espacio.setBackground("Textures/ElrevanTextures/Icons/iconCandado", true);
            espacio.MarginProperty.Right = 0.02f;
            rowWrapper.AddChildren(espacio);

            var buttonLeft = MyGameObject.Instantiate<MyColorButton>();
            buttonLeft.create(pantalla.getEtiqueta("botonPagarContado").valor, MyColorButton.ButtonColor.Green, 0.54f);
            buttonLeft.setFontSize(0.065f);
            // Both pay buttons share ButtonPagarTapEvent, which picks the path from the active tab
            // rather than from which button was tapped.
            buttonLeft.TapEvent += (sender, e) =>
                {
                    ButtonPagarTapEvent(sender,e);
                };
            rowWrapper.AddChildren(buttonLeft);

            rowWrapper.MarginProperty.Top = lineH;
            vsLeft.AddChildren(rowWrapper);

            // The panel width is fixed at 90% of the page, while the height it computed from its
            // rows is kept.
            vsLeft.ActualDimentions = new Vector3(this.ActualDimentions.x * 0.9f, vsLeft.ActualDimentions.y, vsLeft.ActualDimentions.z);

            vsRight = MyGameObject.Instantiate<VerticalStack>();
            vsRight.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            rowWrapper = MyGameObject.Instantiate<HorizontalStack>();

            // RightElements
            etiqueta = MyGameObject.Instantiate<CybenoBlackTextBox>();
            etiqueta.create(pantalla.getEtiqueta("etiquetaTarjetaAfiliada").valor, this.ActualDimentions.x * 0.9f * 0.3f);
            etiqueta.FontColor = MyColors.barGray;
            etiqueta.FontSize = fontSize;
            rowWrapper.AddChildren(etiqueta);

            var keysRight = new List<BaseDropDown.DropDownOption>();
            // Only cards whose estado is "ACTIVA" in any letter case are offered; a null estado is
            // excluded before ToUpperInvariant runs.
            if (this.tarjetasTokenizadas != null && this.tarjetasTokenizadas.Count > 0)
            {
                foreach (var tarjeta in this.tarjetasTokenizadas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                {
                    keysRight.Add(new BaseDropDown.DropDownOption(tarjeta.token, tarjeta.mascara, tarjeta));
                }
            }
            // The first active card is preselected; with none, the empty key later stops the pay
            // handler with errorNombreTarjeta.
            tarjetaRight = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(keysRight, keysRight.Count > 0 ? keysRight[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.MediumWhite);
            tarjetaRight.setKey(keysRight.Count > 0 ? keysRight[0].key : string.Empty);
            tarjetaRight.labelColor = MyColors.blueInput;
            tarjetaRight.textAlignment = CCText.AlignmentMode.Left;
            rowWrapper.AddChildren(tarjetaRight);

            vsRight.AddChildren(rowWrapper);
            rowWrapper.MarginProperty.Top = 0.04f;

            rowWrapper = MyGameObject.Instantiate<HorizontalStack>();

            espacio = MyGameObject.Instantiate<EmptySpace>();
            espacio.ActualDimentions = new Vector3(0.12f, 0.12f);
            espacio.setBackground("Textures/ElrevanTextures/Icons/iconCandado", true);
            espacio.MarginProperty.Right = 0.02f;
            rowWrapper.AddChildren(espacio);

            var buttonRight = MyGameObject.Instantiate<MyColorButton>();
            buttonRight.create(pantalla.getEtiqueta("botonPagarContado").valor, MyColorButton.ButtonColor.Green, 0.52f);
            buttonRight.setFontSize(0.065f);
            buttonRight.TapEvent += (sender, e) =>
                {
                    ButtonPagarTapEvent(sender,e);
                };
            rowWrapper.AddChildren(buttonRight);

            // Only logged-in users get the button that opens their saved payment methods.
            if (Session.logueado)
            {
                var botonMisFormasPago = MyGameObject.Instantiate<MyColorButton>();
                botonMisFormasPago.create(new EtiquetasModel(CodPantalla.subMenuPage, "misFormasPago").valor, MyColorButton.ButtonColor.Green, 0.52f);
                botonMisFormasPago.setFontSize(0.065f);
                botonMisFormasPago.TapEvent += (sender, e) =>
                    {
                        // A session without an account in this app is first asked whether to
                        // create one; answering yes opens the registration page for the session's
                        // phone number, and answering no does nothing.
                        if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
                        {
                            var msg = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                            msg.Callback += (response) =>
                                {
                                    if (response)
                                    {
                                        var registro = MyGameObject.Instantiate<RegistroUsuario>();
                                        registro.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
                                        Navigation.navigateForwardTo(registro, Navigation.Effect.HorizontalSlide);
                                    }
                                };
                        }
                        else if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH))
                        {
                            // Declared as null first so the callback can read the finished
                            // request's rootObject.
                            RequestConsultaDebitoAutomaticoDTH requestDA = null;

                            requestDA = new RequestConsultaDebitoAutomaticoDTH(
                                Urls.getUrlObtenerDebitoAutomaticoDTH(),
                                () =>
                                {
                                    var rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
                                    // The page is created inside the Loading callback, so it
                                    // appears only after the loading box has run.
                                    MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, type =>
                                        {
                                            var pg = MyGameObject.Instantiate<MisFormasPagoPage>();
                                            // tarjetasTokenizadas is read when the button is
                                            // tapped, so it reflects the latest refresh from
                                            // navigatedBackToPage.
                                            pg.create(tarjetasTokenizadas, rootDA);

                                            Navigation.navigateForwardTo(pg, Navigation.Effect.HorizontalSlide);
                                        });
                                },
                                RequestConsultaDebitoAutomaticoDTH.getPostRootString(),
                                new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
                        }
                        else
                        {

                            MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, type =>
                                {
                                    var pg = MyGameObject.Instantiate<MisFormasPagoPage>();
                                    pg.create(tarjetasTokenizadas, null);

                                    Navigation.navigateForwardTo(pg, Navigation.Effect.HorizontalSlide);
                                });

                        }
                    };
                // Margins that space the two buttons are added only when the second button exists.
                buttonRight.MarginProperty.Right = 0.03f;
                botonMisFormasPago.MarginProperty.Left = 0.03f;
                rowWrapper.AddChildren(botonMisFormasPago);
            }

            rowWrapper.MarginProperty.Top = lineH;
            vsRight.AddChildren(rowWrapper);

            vsRight.ActualDimentions = new Vector3(this.ActualDimentions.x * 0.9f, vsRight.ActualDimentions.y, vsRight.ActualDimentions.z);

            tableWrapper.AddChildren(vsLeft);
            tableWrapper.AddChildren(vsRight);
            // The wrapper takes the larger width and height of the two panels so it can hold
            // either one when the tabs switch.
            tableWrapper.ActualDimentions = new Vector3(Mathf.Max(vsLeft.ActualDimentions.x, vsRight.ActualDimentions.x), Mathf.Max(vsLeft.ActualDimentions.y, vsRight.ActualDimentions.y), 1);

            // Initial visibility matches the initial tab chosen above. Only Hidden is set here;
            // the tab callback also toggles the active state.
            if (Session.logueado)
            {
                vsLeft.Hidden = true;
                vsRight.Hidden = false;
            }
            else
            {
                vsRight.Hidden = true;
            }

            vsRoot.Add(tableWrapper);

            this.AddChildren(vsRoot);
            // Recentres the page after all sizes are known.
            this.correctCenter();
        }

        /// <summary>
        /// Shared tap handler of both pay buttons. The Right tab pays with the chosen registered
        /// card through generarVenta; the Left tab pays with the chosen card type through
        /// generarVentaConPgp. Both paths check the selection, ask for confirmation of the amount,
        /// and, for a user who is not logged in and not yet registered, create the account before
        /// the sale.
        /// </summary>
        void ButtonPagarTapEvent(MyGameObject sender, EventArgs e)
        {
            if (tabbedController.getActiveTab == TabbedController.ActiveTab.Right)
            {
                // An empty key means there was no active registered card to choose, so nothing is
                // charged.
                if (string.IsNullOrEmpty(tarjetaRight.ChosenKey))
                {
                    MyMessageBox.Notification(pantalla.getEtiqueta("errorNombreTarjeta").valor, "Aceptar");
                    return;
                }

                // The confirmation takes its currency from the chosen decoder, not from the
                // package used in the debit text; a missing decoder or currency gives an empty
                // string.
                var moneda = FormsDataRegistroDTH.getInstance().decodificador != null ? FormsDataRegistroDTH.getInstance().decodificador.moneda : string.Empty;
                moneda = !string.IsNullOrEmpty(moneda) ? moneda : string.Empty;
                // No space separates currency and amount here: with no decoder and an amount of 25
                // the placeholder becomes "25.00".
                var body = pantalla.getEtiqueta("confirmarVenta").valor.Replace("@valor", moneda + monto.ToString("0.00"));
                var msg = MyMessageBox.Question(body);
                msg.Callback += response =>
                    {
                        if (response)
                        {
                            if (!Session.logueado)
                            {
                                // An account already created in this flow, or a returning
                                // customer, goes straight to the sale. Otherwise the account is
                                // created first and usuarioCreado is set, so a repeated attempt
                                // does not register again.
                                if (FormsDataRegistroDTH.getInstance().usuarioCreado || FormsDataRegistroDTH.getInstance().esReingreso)
                                {
                                    // Usuario ya ha sido creado, hacer venta o reingreso
                                    generarVenta();
                                }
                                else
                                {
                                    var formularioVenta = FormsDataRegistroDTH.getInstance();

                                    // The registration URL is built from the form's email, name,
                                    // surname and password plus fixed country and "DTH" values.
                                    // Only a reply with cod_error 0 continues to the sale; any
                                    // other reply stops the flow here.
                                    requestUsuario = new RequestCrearUsuario(Urls.getUrlRegistroUsuario(formularioVenta.cuentaCorreo, formularioVenta.cuentaNombre, formularioVenta.cuentaApellido, formularioVenta.cuentaPass, "%20", Session.codPais.ToString(), "DTH"),
                                        () =>
                                            {
                                                var rootRegistro = requestUsuario.rootObject as RequestCrearUsuario.RootObject;

                                                if (rootRegistro != null && rootRegistro.cod_error == 0)
                                                {
                                                    FormsDataRegistroDTH.getInstance().usuarioCreado = true;
                                                    generarVenta();
                                                }
                                            }, pantalla.getEtiqueta("cargandoRegistrarUsuario").valor, false);
                                }
                            }
                            else
                            {
                                generarVenta();
                            }
                        }
                    };

            }
            else
            {
                // An empty key means no card type was available, so the gateway is not contacted.
                if (string.IsNullOrEmpty(tarjetaLeft.ChosenKey))
                {
                    MyMessageBox.Notification(pantalla.getEtiqueta("errorTipoTarjeta").valor, "Aceptar");
                    return;
                }

                // Same currency choice and confirmation text as the registered-card path.
                var moneda = FormsDataRegistroDTH.getInstance().decodificador != null ? FormsDataRegistroDTH.getInstance().decodificador.moneda : string.Empty;
                moneda = !string.IsNullOrEmpty(moneda) ? moneda : string.Empty;
                var body = pantalla.getEtiqueta("confirmarVenta").valor.Replace("@valor", moneda + monto.ToString("0.00"));
                var msg = MyMessageBox.Question(body);
                msg.Callback += response =>
                    {
                        if (response)
                        {
                            if (!Session.logueado)
                            {
                                // Same account rule as the right tab, but the sale continues
                                // through the gateway.
                                if (FormsDataRegistroDTH.getInstance().usuarioCreado || FormsDataRegistroDTH.getInstance().esReingreso)
                                {
                                    // Usuario ya ha sido creado, hacer venta o reingreso
                                    generarVentaConPgp();
                                }
                                else
                                {
                                    var formularioVenta = FormsDataRegistroDTH.getInstance();

                                    // Same registration call; only cod_error 0 leads on to the
                                    // gateway payment.
                                    requestUsuario = new RequestCrearUsuario(Urls.getUrlRegistroUsuario(formularioVenta.cuentaCorreo, formularioVenta.cuentaNombre, formularioVenta.cuentaApellido, formularioVenta.cuentaPass, "%20", Session.codPais.ToString(), "DTH"),
                                        () =>
                                            {
                                                var rootRegistro = requestUsuario.rootObject as RequestCrearUsuario.RootObject;

                                                if (rootRegistro != null && rootRegistro.cod_error == 0)
                                                {
                                                    FormsDataRegistroDTH.getInstance().usuarioCreado = true;
                                                    generarVentaConPgp();
                                                }
                                            }, pantalla.getEtiqueta("cargandoRegistrarUsuario").valor, false);
                                }
                            }
                            else
                            {
                                generarVentaConPgp();
                            }
                        }
                    };

            }
        }

        /// <summary>
        /// Completion callback of the sale request, read through the requestVenta field. A
        /// codResultado of "0" shows the server's description and, when that message is closed,
        /// returns a logged-in user to the page index Bootstrap keeps (if back navigation is
        /// possible) or sends everyone else to the login page. Any other result, or an exception
        /// inside the try, shows errorVenta.
        /// </summary>
        private void verificarVenta()
        {
            var rootVenta = (RequestVentaContadoDTH.RootObject)requestVenta.rootObject;

            try
            {
                // Each part is null-checked so a partial reply falls through to the errorVenta
                // branch.
                if (rootVenta.mensaje != null && rootVenta.mensaje.codResultado != null && rootVenta.mensaje.codResultado.Equals("0") )
                {
                    // Declared first so the callback can destroy the message box that holds it.
                    MyMessageBox msg = null;
                    msg = MyMessageBox.Notification(rootVenta.mensaje.descripcion, "Aceptar");
                    msg.Callback += (response) =>
                        {
                            if (Session.logueado)
                            {
                                if (Navigation.CanNavigateBack)
                                {
                                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                }
                            }
                            else
                            {
                                Bootstrap.Script.showLoginPage();
                            }

                            msg.destroy();
                        };
                }
                    else
                    {
                        MyMessageBox.Notification(pantalla.getEtiqueta("errorVenta").valor, "Aceptar");
                    }
            }
            catch (Exception)
            {
                MyMessageBox.Notification(pantalla.getEtiqueta("errorVenta").valor, "Aceptar");
            }
        }

        /// <summary>
        /// Builds the sale body. Identity fields come from the session when logged in and from the
        /// registration form otherwise; address, document, package and decoder data always come
        /// from the form. The card fields of pago are left empty for the callers to fill after a
        /// successful charge.
        /// </summary>
        private RequestVentaContadoDTH.PostRootObject getVentaRoot()
        {
            // Requires formularioVenta.paqueteRootObject to be set, since the package fields below
            // read it without a check.
            var formularioVenta = FormsDataRegistroDTH.getInstance();
            var ventaRoot = new RequestVentaContadoDTH.PostRootObject();
            ventaRoot.codPais = Session.codPais.ToString();
            ventaRoot.numTelefono = Session.logueado ? Session.telefono : formularioVenta.cuentaNumeroContacto;
            ventaRoot.version = MyHelpers.versionApp;
            ventaRoot.token = Session.logueado ? Session.token : null;
            ventaRoot.canal = "ELREVAN";
            ventaRoot.refPagoFinanciado = string.Empty;
            // Form address names map one level shifted: provincia to region, canton to provincia,
            // distrito to ciudad; billing and installation get the same values.
            ventaRoot.desc_region = formularioVenta.direccionNombreProvincia;
            ventaRoot.desc_provincia = formularioVenta.direccionNombreCanton;
            ventaRoot.desc_ciudad = formularioVenta.direccionNombreDistrito;
            ventaRoot.desc_comuna = formularioVenta.direccionNombreComuna;
            ventaRoot.desc_region_inst = formularioVenta.direccionNombreProvincia;
            ventaRoot.desc_provincia_inst = formularioVenta.direccionNombreCanton;
            ventaRoot.desc_ciudad_inst = formularioVenta.direccionNombreDistrito;
            ventaRoot.desc_comuna_inst = formularioVenta.direccionNombreComuna;
            ventaRoot.tipoCobro = "D";

            var venta = new RequestVentaContadoDTH.Venta();
            venta.apellido1 = Session.logueado ? Session.apellido : formularioVenta.cuentaApellido;
            venta.ciudad = formularioVenta.direccionDistrito;
            venta.ciudadI = formularioVenta.direccionDistrito;
            // A user who is not logged in has no account yet, so "0" is sent.
            venta.codCuenta = Session.logueado ? Session.codCuenta : "0";
            venta.codCuota = "0";
            venta.codDireccion = 0;
            venta.codIdent = formularioVenta.cuentaTipoDocumento;
            venta.codModPago = 1;
            venta.codVendealer = 0;
            venta.codigoTipoCuenta = "R";
            venta.comentario = string.Empty;
            venta.comuna = formularioVenta.direccionComuna;
            venta.comunaI = formularioVenta.direccionComuna;
            venta.contrato = formularioVenta.codigoContrato;
            venta.correo = Session.logueado ? Session.email : formularioVenta.cuentaCorreo;
            venta.dirFact = formularioVenta.direccionDireccionExacta;
            venta.dirInst = formularioVenta.direccionDireccionExacta;
            venta.instalacionId = string.Empty;
            venta.nomResponsable = string.Empty;
            venta.nombre = Session.logueado ? Session.nombre : formularioVenta.cuentaNombre;
            venta.numFijo = 0;
            venta.numIdent = formularioVenta.cuentaNumeroDocumento;
            venta.numIdentTrib = string.Empty;
            venta.numMovil = Session.logueado ? Session.telefono : formularioVenta.cuentaNumeroContacto;
            venta.numOtro = 0;
            venta.provincia = formularioVenta.direccionCanton;
            venta.provinciaI = formularioVenta.direccionCanton;
            venta.region = formularioVenta.direccionProvincia;
            venta.regionI = formularioVenta.direccionProvincia;
            venta.telCybeno = formularioVenta.cuentaNumeroCybeno;
            // "M" for a logged-in user and "N" otherwise.
            venta.tipoCliente = Session.logueado ? "M" : "N";
            venta.tipoLinea = string.Empty;
            venta.usrRegistro = Session.logueado ? Session.email : formularioVenta.cuentaCorreo;
            venta.ventaId = string.Empty;

            ventaRoot.venta = venta;
            var paquetes = new List<RequestVentaContadoDTH.Paquete>();

            var paquete = new RequestVentaContadoDTH.Paquete();
            paquete.codPaquete = formularioVenta.paqueteRootObject.cod_paquete;
            paquete.tipoPaquete = formularioVenta.paqueteRootObject.tipo_paquete;
            paquete.precioPaquete = formularioVenta.paqueteRootObject.precio_paquete;
            paquetes.Add(paquete);

            ventaRoot.paquetes = paquetes;
            var decos = new List<RequestVentaContadoDTH.Deco>();

            // The main decoder and every extra decoder are added only when a decoder was chosen;
            // otherwise decos stays an empty list.
            var deco = new RequestVentaContadoDTH.Deco();

            if (formularioVenta.decodificador != null)
            {
                deco.codArticulo = formularioVenta.decodificador.cod_articulo.ToString();
                deco.codMoneda = formularioVenta.decodificador.cod_moneda;
                deco.codPlanTarif = formularioVenta.decodificador.cod_plan_tarif;
                // The price is formatted with no decimals, so a price of 49.6 is sent as "50".
                deco.impTarifa = formularioVenta.decodificador.precio.ToString("0");
                deco.tipoDeco = formularioVenta.decodificador.tipo_deco;
                deco.tipoEquipo = formularioVenta.decodificador.tipo_equipo;
                deco.usuario = formularioVenta.decodificador.usuario;
                decos.Add(deco);

                var decosHibridos = formularioVenta.decoHibrido;
                var decosEstandar = formularioVenta.decoSimple;
                // For hybrid decoders, the first catalogue entry with tipo_equipo "A" and
                // tipo_deco "H" is copied once per requested unit: decoHibrido = 2 adds two equal
                // entries. If no entry matches, none are added.
                if (decosHibridos > 0)
                {
                    RequestObtenerDecos.Deco decoHibridoSacado = null;
                    for (int i = 0; i < formularioVenta.decodificadores.Length; i++)
                    {
                        if (formularioVenta.decodificadores[i].tipo_equipo.Equals("A") && formularioVenta.decodificadores[i].tipo_deco.Equals("H"))
                        {
                            decoHibridoSacado = formularioVenta.decodificadores[i];
                            break;
                        }
                    }
                    if (decoHibridoSacado != null)
                    {
                        for (int i = 0; i < decosHibridos; i++)
                        {
                            var decoH = new RequestVentaContadoDTH.Deco();
                            decoH.codArticulo = decoHibridoSacado.cod_articulo.ToString();
                            decoH.codMoneda = decoHibridoSacado.cod_moneda;
                            decoH.codPlanTarif = decoHibridoSacado.cod_plan_tarif;
                            decoH.impTarifa = decoHibridoSacado.precio.ToString("0");
                            decoH.tipoDeco = decoHibridoSacado.tipo_deco;
                            decoH.tipoEquipo = decoHibridoSacado.tipo_equipo;
                            decoH.usuario = decoHibridoSacado.usuario;
                            decos.Add(decoH);
                        }
                    }
                }
                // Standard decoders use the first entry with tipo_equipo "A" and tipo_deco "Z",
                // and are added only when the catalogue is not null and holds at least two
                // entries.
                if (decosEstandar > 0)
                {
                    if (formularioVenta.decodificadores != null)
                    {
                        if (formularioVenta.decodificadores.Length >= 2)
                        {
                            RequestObtenerDecos.Deco decoEstandarSacado = null;
                            for (int i = 0; i < formularioVenta.decodificadores.Length; i++)
                            {
                                if (formularioVenta.decodificadores[i].tipo_equipo.Equals("A") && formularioVenta.decodificadores[i].tipo_deco.Equals("Z"))
                                {
                                    decoEstandarSacado = formularioVenta.decodificadores[i];
                                    break;
                                }
                            }
                            if (decoEstandarSacado != null)
                            {
                                for (int i = 0; i < decosEstandar; i++)
                                {
                                    var decoE = new RequestVentaContadoDTH.Deco();
                                    decoE.codArticulo = decoEstandarSacado.cod_articulo.ToString();
                                    decoE.codMoneda = decoEstandarSacado.cod_moneda;
                                    decoE.codPlanTarif = decoEstandarSacado.cod_plan_tarif;
                                    decoE.impTarifa = decoEstandarSacado.precio.ToString("0");
                                    decoE.tipoDeco = decoEstandarSacado.tipo_deco;
                                    decoE.tipoEquipo = decoEstandarSacado.tipo_equipo;
                                    decoE.usuario = decoEstandarSacado.usuario;
                                    decos.Add(decoE);
                                }
                            }
                        }
                    }
                }
            }

            ventaRoot.decos = decos;

            // Adds up the prices of every decoder entry; a price that cannot be converted is
            // skipped. For example "50", "30" and "30" give 110, sent as "110".
            double montoEquipos = 0d;
            foreach (var decoDuh in decos)
            {
                try
                {
                    montoEquipos += Convert.ToDouble(decoDuh.impTarifa);
                }
                catch (Exception)
                {

                }
            }
            ventaRoot.montoEquipoContado = montoEquipos.ToString("0");

            // Card data is left empty here and filled in by generarVenta or generarVentaConPgp
            // once the charge has succeeded.
            var pago = new RequestVentaContadoDTH.Pago();
            pago.codCliente = Session.logueado ? Session.codCliente : "0";
            pago.correo = Session.logueado ? Session.email : formularioVenta.cuentaCorreo;
            // The charge date is today's UTC date written as day/month/year.
            pago.fechaCobro = DateTime.UtcNow.Date.ToString("dd/MM/yyyy");
            // The total comes from the form and is rounded to a whole number, unlike monto, which
            // goes to the gateway with two decimals.
            pago.montoCobro = formularioVenta.getTotalCompra().ToString("0");
            pago.pais = Session.codPais.ToString();
            pago.tipoCLiente = "DTH";
            pago.usuario = Session.logueado ? Session.email : formularioVenta.cuentaCorreo;

            ventaRoot.pago = pago;

            return ventaRoot;
        }

        /// <summary>
        /// Gateway payment, run only when Session.codPais differs from 507. It asks the server for
        /// the gateway parameters for the chosen card type and amount, posts them to the gateway
        /// page in webView, and on completion reads the result code from the returned URL. On
        /// success it reloads the registered cards to find the card just used, then posts the sale;
        /// on failure it reports the gateway's error.
        /// </summary>
        private void generarVentaConPgp()
        {
            var formularioVenta = FormsDataRegistroDTH.getInstance();

            if (Session.codPais != 507)
            {
                RequestPagoPasarelaDTH requestPGP = null;
                // The amount uses InvariantCulture so the decimal separator is always a dot, for
                // example "12.50" and never "12,50".
                requestPGP = new RequestPagoPasarelaDTH(Urls.getUrlPagoTecnocomDTH(tarjetaLeft.ChosenKey.ToString(), monto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Session.logueado ? Session.email : formularioVenta.cuentaCorreo, "1"),
                    () =>
                    {
                        var response = (RequestPagoPasarelaDTH.RootObject)requestPGP.rootObject;
                        // Builds name=value pairs joined by "&" from the server's parameters, in
                        // the order shown; the final IDUSUARIO pair has no trailing "&".
                        var postData = new StringBuilder();
                        postData.AppendFormat("IDVERSION={0}&", response.parametros.idVersion);
                        postData.AppendFormat("IDENTIDAD={0}&", response.parametros.idEntidad);
                        postData.AppendFormat("IDCOMERCIO={0}&", response.parametros.idComercio);
                        postData.AppendFormat("IPORIGEN={0}&", response.parametros.ipOrigen);
                        postData.AppendFormat("IDTM={0}&", response.parametros.idtm);
                        postData.AppendFormat("IDPEDIDO={0}&", response.parametros.idPedido);
                        postData.AppendFormat("OPCTOKEN={0}&", response.parametros.opcToken);
                        postData.AppendFormat("CODPAIS={0}&", response.parametros.codPais);
                        postData.AppendFormat("IMPTRANS={0}&", response.parametros.impTrans);
                        postData.AppendFormat("CODMON={0}&", response.parametros.codMon);
                        postData.AppendFormat("TIMETRANS={0}&", response.parametros.timeTrans);
                        postData.AppendFormat("IDIOMA={0}&", response.parametros.idioma);
                        postData.AppendFormat("URLOK={0}&", response.parametros.urlOK);
                        postData.AppendFormat("URLKO={0}&", response.parametros.urlKO);
                        postData.AppendFormat("sNombreEvento={0}&", response.parametros.sNombreEvento);
                        postData.AppendFormat("EMAILUSUARIO={0}&", response.parametros.emailUsuario);
                        postData.AppendFormat("FIRMTOKEN={0}&", response.parametros.firmToken);
                        postData.AppendFormat("sIdWindow={0}&", response.parametros.sIdWindow);
                        // DESTOKEN is sent only when the server returned one.
                        if (response.parametros.destoken != null)
                        {
                            postData.AppendFormat("DESTOKEN={0}&", response.parametros.destoken);
                        }
                        postData.AppendFormat("IDUSUARIO={0}", response.parametros.idUsuario);

                        // A handler is added on every payment attempt. Only the handler of the
                        // latest attempt acts; earlier ones return without doing anything.
                        var intento = ++intentoPgp;
                        webView.OnCompleted += (webViewSender, webViewEventArgs) =>
                            {
                                if (intento != intentoPgp)
                                {
                                    return;
                                }
                                // No event data or no URL shows the generic error with the default
                                // result code.
                                if (webViewEventArgs != null && webViewEventArgs.Object != null)
                                {
                                    var urlCallBacked = (string)webViewEventArgs.Object;
                                    // The gateway reports its result in the callback URL; only "0"
                                    // counts as a successful charge.
                                    var cod_resultado = MyHelpers.getCodResultadoPGP(urlCallBacked);

                                    if (cod_resultado.Equals("0"))
                                    {
                                        // Card-list request body with the same session/form choice
                                        // used in navigatedBackToPage.
                                        var requestConsultarTarjetasAfiliadas = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                                        requestConsultarTarjetasAfiliadas.canal = "ELREVAN";
                                        requestConsultarTarjetasAfiliadas.codArea = Session.codPais.ToString();
                                        requestConsultarTarjetasAfiliadas.correoElectronico = Session.logueado ? Session.email : formularioVenta.cuentaCorreo;
                                        requestConsultarTarjetasAfiliadas.numTelefono = Session.logueado ? Session.telefono : formularioVenta.cuentaNumeroContacto;
                                        if (Session.logueado)
                                        {
                                            requestConsultarTarjetasAfiliadas.token = Session.token;
                                        }
                                        requestConsultarTarjetasAfiliadas.version = Session.versionApps;

                                        // Built here, before the card list is reloaded, so the
                                        // card lambda below only fills in the card fields.
                                        var ventaRoot = getVentaRoot();

                                        RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;

                                        requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                                            {
                                                // This local shadows the field of the same name, so
                                                // the page's stored PGP reply is not replaced here.
                                                var rootTarjetasAfiliadasPGP = requestTarjetas.rootObject as RequestConsultarTarjetasAfiliadasPGP.RootObject;

                                                if (rootTarjetasAfiliadasPGP != null && rootTarjetasAfiliadasPGP.tarjetaRegistrada != null && rootTarjetasAfiliadasPGP.tarjetaRegistrada.Count > 0)
                                                {
                                                    var idTarjeta = MyHelpers.getIdTarjetaPGP(urlCallBacked);

                                                    // The card paid is the registered card whose
                                                    // tcppusuariotokenid equals the id taken from the
                                                    // callback URL; with no match this is null.
                                                    var tarjetaPagada = rootTarjetasAfiliadasPGP.tarjetaRegistrada.FirstOrDefault(x => x.tcppusuariotokenid.Equals(idTarjeta));

                                                    // When the monthly fee was already paid, the card
                                                    // saved in the registration form is used and the
                                                    // match above is ignored, so a null match does not
                                                    // stop the sale.
                                                    if (formularioVenta.mensualidadPagada)
                                                    {
                                                        // Pagó sólo la mensualidad

                                                        ventaRoot.pago.desToken = formularioVenta.tarjetaDesToken;
                                                        ventaRoot.pago.fechaVencimiento = formularioVenta.tarjetaFechaVencimiento;
                                                        ventaRoot.pago.marcaTarjeta = formularioVenta.tarjetaTipo;
                                                        ventaRoot.pago.numeroTarjeta = formularioVenta.tarjetaNumero;
                                                        ventaRoot.pago.token = formularioVenta.tarjetaToken;

                                                        // Cleared before the new request is assigned;
                                                        // verificarVenta reads the field when the sale reply
                                                        // arrives.
                                                        requestVenta = null;

                                                        var ventaContadoString = JsonMapper.ToJson(ventaRoot);
                                                        requestVenta = new RequestVentaContadoDTH(Urls.getUrlVentaDTH(), verificarVenta, ventaContadoString, pantalla.getEtiqueta("generandoVenta").valor);
                                                    }
                                                    else
                                                    {
                                                        // Without a matching card the sale is not posted and
                                                        // errorTarjetaEstadoIncorrecto is shown.
                                                        if (tarjetaPagada != null)
                                                        {
                                                            ventaRoot.pago.desToken = tarjetaPagada.destoken;
                                                            ventaRoot.pago.fechaVencimiento = tarjetaPagada.fecha_vence;
                                                            ventaRoot.pago.marcaTarjeta = tarjetaPagada.emisor;
                                                            ventaRoot.pago.numeroTarjeta = tarjetaPagada.num_tarjeta;
                                                            ventaRoot.pago.token = tarjetaPagada.token;

                                                            requestVenta = null;

                                                            var ventaContadoString = JsonMapper.ToJson(ventaRoot);
                                                            requestVenta = new RequestVentaContadoDTH(Urls.getUrlVentaDTH(), verificarVenta, ventaContadoString, pantalla.getEtiqueta("generandoVenta").valor);
                                                        }
                                                        else
                                                        {
                                                            MyMessageBox.Notification(pantalla.getEtiqueta("errorTarjetaEstadoIncorrecto").valor, "Aceptar");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // An empty or missing card list after a successful
                                                    // charge also stops the sale with
                                                    // errorTarjetaEstadoIncorrecto.
                                                    MyMessageBox.Notification(pantalla.getEtiqueta("errorTarjetaEstadoIncorrecto").valor, "Aceptar");
                                                }

                                            }, JsonMapper.ToJson(requestConsultarTarjetasAfiliadas), pantalla.getEtiqueta("cargandoTarjetas").valor);
                                    }
                                    else
                                    {
                                        // On a failed charge, a log id other than null or "-1"
                                        // lets the app fetch the gateway's details; otherwise only
                                        // the raw result code is shown.
                                        var logId = MyHelpers.getLogId(urlCallBacked);
                                        if (logId != null && !logId.Equals("-1"))
                                        {
                                            RequestInfoPagoPGP requestInfoPago = null;

                                            requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(logId, Session.codPais, Session.logueado ? Session.telefono : "0", Session.logueado ? Session.email : formularioVenta.cuentaCorreo), () =>
                                                {
                                                    var rootObject = requestInfoPago.rootObject as RequestInfoPagoPGP.RootObject;

                                                    if (rootObject != null && rootObject.respuestaCobroPGP != null)
                                                    {
                                                        // The server's error message, or errorCobro when it
                                                        // is null, followed by the resolution code: message
                                                        // "E" and code "R" give "E MSJ: R".
                                                        var resul = string.Format("{0} MSJ: {1}", rootObject.respuestaCobroPGP.mensaje_error != null ? rootObject.respuestaCobroPGP.mensaje_error : pantalla.getEtiqueta("errorCobro").valor, rootObject.respuestaCobroPGP.codResolucion);
                                                        MyMessageBox.Notification(resul, "Aceptar");
                                                    }
                                                    else
                                                    {
                                                        // No usable payment info shows the generic error
                                                        // with the default code.
                                                        MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar");
                                                    }

                                                }, pantalla.getEtiqueta("etiquetaRealizandoCobro").valor);

                                        }
                                        else
                                        {
                                            MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + cod_resultado, "Aceptar");
                                        }
                                    }

                                }
                                else
                                {
                                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar");
                                }
                            };

                        // The handler is attached before Init, so it is already in place when the
                        // gateway page loads and reports back.
                        webView.Init(webView.gameObject.name, response.parametros.urlpgp, postData.ToString());

                    }, pantalla.getEtiqueta("etiquetaRealizandoCobro").valor);
            }


        }

        /// <summary>
        /// Registered-card payment, run only when Session.codPais differs from 507. It builds the
        /// sale body, charges the card chosen in the right drop-down by its token, and when the
        /// charge is accepted fills the card fields and posts the sale to verificarVenta. With no
        /// card chosen nothing happens.
        /// </summary>
        private void generarVenta()
        {
            var formularioVenta = FormsDataRegistroDTH.getInstance();

            if (Session.codPais != 507)
            {
                // Built before the charge, so the body reflects the form as it stands when the
                // user confirms.
                var ventaRoot = getVentaRoot();
                // The option object set when the drop-down was filled; null when no card is
                // selected.
                var pagarCon = (TarjetaTokenizadaModel)tarjetaRight.ChosenObject;

                if (pagarCon != null)
                {
                    RequestPagoTarjetaAfiliadaDTH requestPago = null;
                    // The amount is sent with two decimals in the invariant culture, together with
                    // the payer's email and the card token.
                    requestPago = new RequestPagoTarjetaAfiliadaDTH(Urls.getUrlPagoTarjetaRegistradaDTH(monto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Session.logueado ? Session.email : formularioVenta.cuentaCorreo, pagarCon.token),
                        () =>
                        {
                            // The request runs this after its notice for a refused charge too
                            // (cod_error other than "0" or "-3"); then no sale is registered.
                            var respuestaPago = requestPago.rootObject as RequestPagoTarjetaAfiliadaDTH.RootObject;
                            // A null reply, null respAcreditacion or null cod_error is not treated
                            // as refused, so the sale still goes ahead in those cases.
                            if (respuestaPago != null && respuestaPago.respAcreditacion != null && respuestaPago.respAcreditacion.cod_error != null && !respuestaPago.respAcreditacion.cod_error.Equals("0") && !respuestaPago.respAcreditacion.cod_error.Equals("-3"))
                            {
                                return;
                            }
                            // When the monthly fee was already paid, the card saved in the
                            // registration form is reported instead of the card just charged.
                            if (formularioVenta.mensualidadPagada)
                            {
                                // Pagó sólo la mensualidad

                                ventaRoot.pago.desToken = formularioVenta.tarjetaDesToken;
                                ventaRoot.pago.fechaVencimiento = formularioVenta.tarjetaFechaVencimiento;
                                ventaRoot.pago.marcaTarjeta = formularioVenta.tarjetaTipo;
                                ventaRoot.pago.numeroTarjeta = formularioVenta.tarjetaNumero;
                                ventaRoot.pago.token = formularioVenta.tarjetaToken;
                            }
                            else
                            {
                                // Otherwise the chosen card's mask, expiry, type, number and token
                                // become the payment data of the sale.
                                ventaRoot.pago.desToken = pagarCon.mascara;
                                ventaRoot.pago.fechaVencimiento = pagarCon.fechaVencimiento;
                                ventaRoot.pago.marcaTarjeta = pagarCon.tipoTarjeta;
                                ventaRoot.pago.numeroTarjeta = pagarCon.numeroTarjeta;
                                ventaRoot.pago.token = pagarCon.token;
                            }

                            var ventaContadoString = JsonMapper.ToJson(ventaRoot);
                            // The sale reply is handled by verificarVenta, which reads it through
                            // this field.
                            requestVenta = new RequestVentaContadoDTH(Urls.getUrlVentaDTH(), verificarVenta, ventaContadoString, pantalla.getEtiqueta("generandoVenta").valor);

                        }, pantalla.getEtiqueta("etiquetaRealizandoCobro").valor);
                }
            }

        }



    }
}
