/*
 * Builds a two-tab payment screen that charges a fixed amount. The left tab picks a card brand
 * from the country's card list and pays through a web gateway form. The right tab picks one of the
 * user's registered tokenized cards and charges it directly. A public create overload turns a
 * card-list response into TarjetaTokenizadaModel items and hands them to the private create, which
 * builds the layout and stores the amount, currency, error texts and confirmation message for the
 * tap handler and payment methods to read later. A pay tap checks the active tab's dropdown, asks
 * for confirmation, then runs the matching payment, reports success through pagoCorrectoCallback,
 * and reloads the registered cards when the user navigates back to the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gui3D.Controls;
using Scripts.Controls;
using static CCText;
using UnityEngine;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Operacion;

namespace Scripts.Pages
{
    /// <summary>
    /// Navigation page that has no content until createForDTH or one of the public create overloads
    /// builds it; pagoCorrectoCallback should be set so that a successful charge reaches the
    /// caller.
    /// </summary>
    public class PagoGenericoPage : MyPage
    {
        /// <summary>
        /// Success callback signature: for a gateway payment resultado is the gateway response text
        /// and extra is null; for a registered-card payment resultado is the response root object
        /// and extra is the TarjetaTokenizadaModel charged.
        /// </summary>
        public delegate void callbackAction(object resultado, object extra);
        /// <summary>
        /// Checked for null before each invoke, so leaving it unset just means a successful payment
        /// triggers nothing outside this page.
        /// </summary>
        public callbackAction pagoCorrectoCallback { get; set; }

        /// <summary>
        /// Web view component on a child GameObject of this page; it loads the gateway form and
        /// raises OnCompleted with the gateway's response text.
        /// </summary>
        MyWebView webView;

        /// <summary>
        /// Labels of the DTH contracting screen, used for loading texts and the fallback charge
        /// error during payments.
        /// </summary>
        PantallaModel pantalla;

        /// <summary>
        /// Its active tab, not the tapped button, decides which dropdown ButtonPagarTapEvent checks
        /// and which payment method runs.
        /// </summary>
        TabbedController tabbedController;

        /// <summary>
        /// Panels for the left (gateway) and right (registered card) tabs; the tab change handler
        /// shows one and hides the other.
        /// </summary>
        VerticalStack vsLeft, vsRight;

        /// <summary>
        /// Left options are keyed and labelled by card brand name; right options are keyed by card
        /// token, labelled with the mask, and carry the TarjetaTokenizadaModel as their object.
        /// </summary>
        SingleSpriteDropDown tarjetaLeft, tarjetaRight;

        /// <summary>
        /// Amount to charge; shown with two decimals in messages and written with the invariant
        /// culture in request URLs.
        /// </summary>
        double monto;

        /// <summary>
        /// Incremented once per gateway attempt so that older OnCompleted handlers can tell they
        /// are outdated.
        /// </summary>
        int intentoPago;

        /// <summary>
        /// Registered cards, replaced whenever navigatedBackToPage reloads them; handed to
        /// MisFormasPagoPage when payment methods are managed.
        /// </summary>
        List <TarjetaTokenizadaModel> tarjetasTokenizadas;

        /// <summary>
        /// Notifications shown when the left or right dropdown has no chosen key.
        /// </summary>
        string errorTab1, errorTab2;
        /// <summary>
        /// Currency prefix placed before the amount; a null or empty value is turned into an empty
        /// string before confirmation.
        /// </summary>
        string moneda;
        string msjConfirmacion;

        /// <summary>
        /// Last card-list response; this one serves country code 507 and the next one serves every
        /// other country.
        /// </summary>
        RequestConsultarTarjetasAfiliadas.RootObject rootTarjetasAfiliadas;
        RequestConsultarTarjetasAfiliadasPGP.RootObject rootTarjetasAfiliadasPGP;

        /// <summary>
        /// Does nothing; all setup happens in the create methods.
        /// </summary>
        public PagoGenericoPage() {}
       
        /// <summary>
        /// Reloads the registered cards each time the user comes back to this page, for example
        /// from MisFormasPagoPage, and refills the right dropdown with only the cards whose estado
        /// is ACTIVA.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            // Without a login the top bar icon is switched back on.
            if (!Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }

            //Tarjetas Afiliadas
            if (Session.codPais == 507)
            {
                // Declared before it is assigned so that the completion delegate can read the
                // request's rootObject.
                RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                // Country code 507 queries the affiliated-cards service with the session's email,
                // phone and token.
                RequestConsultarTarjetasAfiliadas.PostRootObject postRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                postRootObject.canal = "ELREVAN";
                postRootObject.codArea = Session.codPais.ToString();
                postRootObject.correoElectronico = Session.email;
                postRootObject.numTelefono = Session.telefono;
                postRootObject.token = Session.token;
                postRootObject.version = Session.versionApps;
                string postString = LitJson.JsonMapper.ToJson(postRootObject);
                // The delegate runs when the request completes, and the last argument is the
                // loading text shown while it is pending.
                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate
                {
                    // The cast assumes the request stored a
                    // RequestConsultarTarjetasAfiliadas.RootObject.
                    rootTarjetasAfiliadas = (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;
                    List<BaseDropDown.DropDownOption> opciones = new List<BaseDropDown.DropDownOption>();
                    List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();
                    if (rootTarjetasAfiliadas.tarjetas != null && rootTarjetasAfiliadas.tarjetas.Count > 0)
                    {
                        // The estado is upper-cased with the invariant culture, so "activa" and
                        // "Activa" both match, while a null estado is excluded before the call.
                        foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in rootTarjetasAfiliadas.tarjetas.Where(x => (x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA"))))
                        {
                            TarjetaTokenizadaModel tarjetaTokenizadaModel = new TarjetaTokenizadaModel
                            {
                                estado = tarjeta.estado,
                                mascara = tarjeta.mascaraTarjeta,
                                nombreTitular = tarjeta.nombreTitular,
                                numeroTarjeta = tarjeta.numeroTarjeta,
                                tipoTarjeta = tarjeta.tipoTarjeta,
                                token = tarjeta.tokenTarjeta
                            };
                            tarjetasTokenizadas.Add(tarjetaTokenizadaModel);
                            opciones.Add(new BaseDropDown.DropDownOption(tarjeta.tokenTarjeta, tarjeta.mascaraTarjeta, tarjetaTokenizadaModel));
                        }
                    }
                    // The local list replaces the field, so MisFormasPagoPage later receives only
                    // active cards from this reload.
                    this.tarjetasTokenizadas = tarjetasTokenizadas;

                    // The first option is preselected; with no active cards the key is the empty
                    // string, which ButtonPagarTapEvent treats as no selection and answers with
                    // errorTab2.
                    tarjetaRight.setOptions(opciones, opciones.Count > 0 ? opciones[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
                    tarjetaRight.setKey(opciones.Count > 0 ? opciones[0].key : string.Empty);
                }, postString, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }
            else
            {
                RequestConsultarTarjetasAfiliadas.PostRootObject postRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                postRootObject.canal = "ELREVAN";
                postRootObject.codArea = Session.codPais.ToString();
                // Without a login the email and phone come from the DTH registration form data
                // instead of the session, and no token is sent.
                postRootObject.correoElectronico = Session.logueado ? Session.email : FormsDataRegistroDTH.getInstance().cuentaCorreo;
                postRootObject.numTelefono = Session.logueado ? Session.telefono : FormsDataRegistroDTH.getInstance().cuentaNumeroContacto;
                if (Session.logueado) {
                    postRootObject.token = Session.token;
                }
                postRootObject.version = Session.versionApps;
                RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;
                // Other countries use the gateway card service, whose items supply the mask from
                // destoken and the card type from emisor, with no holder name.
                requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate
                {
                    // The cast assumes the request stored a
                    // RequestConsultarTarjetasAfiliadasPGP.RootObject.
                    rootTarjetasAfiliadasPGP = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetas.rootObject;
                    List<BaseDropDown.DropDownOption> opciones = new List<BaseDropDown.DropDownOption>();
                    List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();
                    if (rootTarjetasAfiliadasPGP.tarjetaRegistrada != null && rootTarjetasAfiliadasPGP.tarjetaRegistrada.Count > 0)
                    {
                        // Same ACTIVA filter as the 507 branch: case-insensitive through
                        // ToUpperInvariant, and a null estado is skipped.
                        foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in rootTarjetasAfiliadasPGP.tarjetaRegistrada.Where(x => (x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA"))))
                        {
                            TarjetaTokenizadaModel tarjetaTokenizadaModel = new TarjetaTokenizadaModel
                            {
                                estado = tarjeta.estado,
                                numeroTarjeta = tarjeta.num_tarjeta,
                                tipoTarjeta = tarjeta.emisor,
                                token = tarjeta.token,
                                mascara = tarjeta.destoken
                            };
                            tarjetasTokenizadas.Add(tarjetaTokenizadaModel);
                            opciones.Add(new BaseDropDown.DropDownOption(tarjeta.token, tarjeta.destoken, tarjetaTokenizadaModel));
                        }
                    }
                    // The field again holds only the active cards from this response.
                    this.tarjetasTokenizadas = tarjetasTokenizadas;

                    // Empty string as the selected key when no card qualifies, so the pay tap
                    // reports errorTab2.
                    tarjetaRight.setOptions(opciones, opciones.Count > 0 ? opciones[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
                    tarjetaRight.setKey(opciones.Count > 0 ? opciones[0].key : string.Empty);
                }, LitJson.JsonMapper.ToJson(postRootObject), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }
        }
    
        /// <summary>
        /// Fills every text of the page from DTH contracting labels, opens on the right (registered
        /// card) tab, and keeps the tab bar visible; the same botonPagarContado label serves both
        /// pay buttons.
        /// </summary>
        public void createForDTH(RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasAfiliadasRootObject, string strMoneda, double monto)
        {
            PantallaModel pantallaModelo = new PantallaModel(CodPantalla.contratacionDTH);

            // The top bar title is trimmed; the other labels are passed as stored, with an empty
            // description so no description box is added.
            create(tarjetasAfiliadasRootObject, pantallaModelo.getEtiqueta("tituloPagina").valor.Trim(),
            pantallaModelo.getEtiqueta("tituloMenuPagoDeServicio").valor, string.Empty,
            pantallaModelo.getEtiqueta("etiquetaTarjetasSinRegistro").valor,
            pantallaModelo.getEtiqueta("etiquetaTarjetasRegistradas").valor,
            pantallaModelo.getEtiqueta("botonPagarContado").valor,
            pantallaModelo.getEtiqueta("botonPagarContado").valor,
            pantallaModelo.getEtiqueta("etiquetaTarjetaDefault").valor,
            pantallaModelo.getEtiqueta("etiquetaTarjetaAfiliada").valor,
            pantallaModelo.getEtiqueta("montoADebitar").valor, 
            strMoneda, 
            monto, 
            pantallaModelo.getEtiqueta("errorEmisorTarjeta").valor, 
            pantallaModelo.getEtiqueta("errorNombreTarjeta").valor,
            pantallaModelo.getEtiqueta("confirmarVenta").valor, 
            true,
            false);
        }

        /// <summary>
        /// Converts every registered card whatever its estado; inactive ones stay in
        /// tarjetasTokenizadas but are filtered out when the right dropdown is built.
        /// </summary>
        public void create(RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasAfiliadasRootObject, string tituloTopBar, string titulo, string descripcion, string tab1, string tab2,
            string btnOkTab1, string btnOkTab2, string labelTarjetasTab1, string labelTarjetasTab2, string strMonto, string moneda,
            double monto, string errorTarjetaTab1, string errorTarjetaTab2, string mensajeConfirmacion,
            bool showDerecha, bool ocultarTabs)
        {
            // Also stored by the private create; set here before the web view is made.
            this.monto = monto;
            // The web view lives on its own GameObject parented to this page, so it sits in the
            // page's hierarchy.
            GameObject webViewObject = new GameObject("MyWebView");
            webViewObject.transform.parent = this.transform;
            webView = webViewObject.AddComponent<MyWebView>();

            List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();
            // A null root, a null list or an empty list all give an empty card list, which leaves
            // the right dropdown with no options.
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetaRegistrada != null && tarjetasAfiliadasRootObject.tarjetaRegistrada.Count > 0)
            {
                foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in tarjetasAfiliadasRootObject.tarjetaRegistrada)
                {
                    TarjetaTokenizadaModel tarjetaTokenizadaModel = new TarjetaTokenizadaModel
                    {
                        estado = tarjeta.estado,
                        mascara = tarjeta.destoken,
                        numeroTarjeta = tarjeta.num_tarjeta,
                        tipoTarjeta = tarjeta.emisor,
                        token = tarjeta.token
                    };
                    tarjetasTokenizadas.Add(tarjetaTokenizadaModel);
                }
            }

            create(tituloTopBar, titulo, descripcion, tab1, tab2,
                btnOkTab1, btnOkTab2, labelTarjetasTab1, labelTarjetasTab2, strMonto, moneda,
                monto, errorTarjetaTab1, errorTarjetaTab2, mensajeConfirmacion, tarjetasTokenizadas,
                showDerecha, ocultarTabs);
        }

        /// <summary>
        /// Same flow for the affiliated-cards response, which also supplies the holder name and
        /// takes the token from tokenTarjeta.
        /// </summary>
        public void create(RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject, string tituloTopBar, string titulo, string descripcion, string tab1, string tab2,
            string btnOkTab1, string btnOkTab2, string labelTarjetasTab1, string labelTarjetasTab2, string strMonto, string moneda,
            double monto, string errorTarjetaTab1, string errorTarjetaTab2, string mensajeConfirmacion,
            bool showDerecha, bool ocultarTabs)
        {
            // Stored here and again in the private create.
            this.monto = monto;

            List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();
            // Null or empty input yields an empty list, as in the other overload.
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetas != null && tarjetasAfiliadasRootObject.tarjetas.Count > 0)
            {
                foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in tarjetasAfiliadasRootObject.tarjetas)
                {
                    TarjetaTokenizadaModel tarjetaTokenizadaModel = new TarjetaTokenizadaModel
                    {
                        estado = tarjeta.estado,
                        mascara = tarjeta.mascaraTarjeta,
                        nombreTitular = tarjeta.nombreTitular,
                        numeroTarjeta = tarjeta.numeroTarjeta,
                        tipoTarjeta = tarjeta.tipoTarjeta,
                        token = tarjeta.tokenTarjeta
                    };
                    tarjetasTokenizadas.Add(tarjetaTokenizadaModel);
                }
            }

            create(tituloTopBar, titulo, descripcion, tab1, tab2,
                btnOkTab1, btnOkTab2, labelTarjetasTab1, labelTarjetasTab2, strMonto, moneda,
                monto, errorTarjetaTab1, errorTarjetaTab2, mensajeConfirmacion, tarjetasTokenizadas,
                showDerecha, ocultarTabs);
        }

        /// <summary>
        /// Builds the page top to bottom in one Menu: optional title, optional description, tab
        /// bar, optional amount line, then a wrapper holding both tab panels, one of them hidden.
        /// </summary>
        void create(string tituloTopBar, string titulo, string descripcion, string tab1, string tab2,
            string btnOkTab1, string btnOkTab2, string labelTarjetasTab1, string labelTarjetasTab2, string strMonto, string moneda,
            double monto, string errorTarjetaTab1, string errorTarjetaTab2, string mensajeConfirmacion,
            List<TarjetaTokenizadaModel> tarjetasTokenizadas, bool showDerecha, bool ocultarTabs)
        {
            // init receives the top bar title, with a null title becoming an empty string.
            this.init(!String.IsNullOrEmpty(tituloTopBar) ? tituloTopBar : string.Empty);

            this.tarjetasTokenizadas = tarjetasTokenizadas;
            // Labels always come from the DTH contracting screen, whichever overload called this.
            pantalla = new PantallaModel(CodPantalla.contratacionDTH);
            errorTab1 = errorTarjetaTab1;
            errorTab2 = errorTarjetaTab2;
            this.moneda = moneda;
            msjConfirmacion = mensajeConfirmacion;

            float buttonPadding = 0.07f;
            // Also the base font size: descriptions use 0.07 and the title 0.07 × 1.2 = 0.084.
            float buttonSize = 0.07f;

            Menu menu = MyGameObject.Instantiate<Menu>();
            // The menu takes the page's dimensions, so the width fractions below are fractions of
            // the page width.
            menu.ActualDimentions = this.ActualDimentions;

            //Titulo
            CybenoBoldWhiteTextBox titleTextBox = null;
            // The title box is added only for a non-empty title, and its top margin is the
            // standard first-form margin.
            if (!(String.IsNullOrEmpty(titulo)))
            {
                titleTextBox = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
                titleTextBox.create(titulo, ActualDimentions.x * 0.9f, 0f, 0f);
                titleTextBox.AligmentMode = AlignmentMode.Left;
                titleTextBox.FontColor = MyColors.blue;
                titleTextBox.FontSize = buttonSize * 1.2f;
                titleTextBox.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST;

                menu.Add(titleTextBox);
            }

            //Descripcion
            CybenoWhiteTextBox descriptionTextBox = null;
            // The description box is added only for a non-empty description.
            if (!(String.IsNullOrEmpty(descripcion)))
            {
                descriptionTextBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                descriptionTextBox.create(descripcion, ActualDimentions.x * 0.9f, 0f, 0f);
                descriptionTextBox.AligmentMode = AlignmentMode.Left;
                descriptionTextBox.FontColor = MyColors.barGray;
                descriptionTextBox.FontSize = buttonSize;

                menu.Add(descriptionTextBox);
            }

            //Tabs
            HorizontalStack horizontalWrapper = null;
            HorizontalStack tableWrapper = null;

            #region right wrapper
            // Created before the tab controller because the tab change delegate captures it to
            // recenter it.
            tableWrapper = MyGameObject.Instantiate<HorizontalStack>();
            tableWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
            tableWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

            tabbedController = MyGameObject.Instantiate<TabbedController>();
            tabbedController.MarginProperty.Top = 0.07f;
            // Each tab is 0.485 of the menu width; the initial tab is Right when showDerecha is
            // true, otherwise Left.
            tabbedController.create(
                (!String.IsNullOrEmpty(tab1) ? tab1 : string.Empty),
                (!String.IsNullOrEmpty(tab2) ? tab2 : string.Empty),
                menu.ActualDimentions.x * 0.485f, !showDerecha? TabbedController.ActiveTab.Left : TabbedController.ActiveTab.Right, delegate(TabbedController.ActiveTab activeTab)
            {
                // Both Hidden and the GameObject's active state are switched, so the hidden panel
                // stops being drawn as well as laid out.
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

                // Recenters the wrapper after the visible panel changes.
                tableWrapper.correctCenter(false);
            }

            );
            menu.Add(tabbedController);

            // Hides the tab bar and removes its margins; which panel shows is still decided by
            // showDerecha.
            if (ocultarTabs)
            {
                tabbedController.Hidden = true;
                tabbedController.MarginProperty = new MyGameObject.Margin(0);
            }

            //Adding Monto
            if (!(String.IsNullOrEmpty(strMonto)) && moneda != null)
            {
                // The amount line appears only with a non-empty strMonto and a non-null moneda;
                // the description variable is reused for it.
                descriptionTextBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();

                // @valor becomes a space, the currency and the amount: "Monto @valor" with "$" and
                // 7.5 gives "Monto  $7.50"; ToString("0.00") uses the current culture's decimal
                // separator.
                string newStrMonto = strMonto.Replace("@valor", " " + moneda + monto.ToString("0.00"));

                descriptionTextBox.create(newStrMonto, menu.ActualDimentions.x * 0.9f, 0f, 0f);
                descriptionTextBox.FontColor = MyColors.barGray;
                descriptionTextBox.FontSize = buttonSize;

                menu.Add(descriptionTextBox);
            }

            #region Left
            // Left panel: brand dropdown and pay button for a gateway payment.
            vsLeft = MyGameObject.Instantiate<VerticalStack>();
            vsLeft.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

            horizontalWrapper = MyGameObject.Instantiate<HorizontalStack>();

            CybenoBlackTextBox label = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // The label takes 0.9 × 0.3 = 0.27 of the page width.
            label.create((!String.IsNullOrEmpty(labelTarjetasTab1)) ? labelTarjetasTab1 : string.Empty, ActualDimentions.x * 0.9f * 0.3f, 0f, 0f);
            label.FontColor = MyColors.barGray;
            label.FontSize = buttonSize;

            horizontalWrapper.AddChildren(label);

            //Dropdown

            List<BaseDropDown.DropDownOption> tarjetas = new List<BaseDropDown.DropDownOption>();

            // Card brands for the session's country code; each name is both the option key and the
            // shown text.
            List<TarjetasModel> results = TarjetasModel.getTarjetas(Session.codPais);

            foreach (TarjetasModel res in results)
            {
                tarjetas.Add(new BaseDropDown.DropDownOption(res.nombre, res.nombre));
            }

            // The first brand is preselected; an empty brand list gives an empty key, which the
            // pay tap answers with errorTab1.
            tarjetaLeft = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(
                tarjetas,
                results.Count > 0 ? results[0].nombre : string.Empty,
                null,
                BaseDropDown.ButtonConfiguration.MediumWhite
            );

            tarjetaLeft.setKey(results.Count > 0 ? results[0].nombre : string.Empty);
            tarjetaLeft.labelColor = MyColors.blueInput;
            tarjetaLeft.textAlignment = AlignmentMode.Left;

            horizontalWrapper.AddChildren(tarjetaLeft);

            vsLeft.AddChildren(horizontalWrapper);

            // Top spacing of the dropdown row, set after it is added to the panel.
            horizontalWrapper.MarginProperty.Top = 0.04f;

            horizontalWrapper = MyGameObject.Instantiate<HorizontalStack>();

            // 0.12 square lock icon with a small right gap before the button.
            EmptySpace imagelock = MyGameObject.Instantiate<EmptySpace>();
            imagelock.ActualDimentions = new Vector3(0.12f, 0.12f);
            imagelock.setBackground("Textures/ElrevanTextures/Icons/iconCandado", true);
            imagelock.MarginProperty.Right = 0.02f;

            horizontalWrapper.AddChildren(imagelock);

            MyColorButton btnFinalizar = MyGameObject.Instantiate<MyColorButton>();

            btnFinalizar.create(btnOkTab1, MyColorButton.ButtonColor.Green, 0.54f);
            btnFinalizar.setFontSize(0.065f);
            // Both pay buttons share ButtonPagarTapEvent, which decides by the active tab, not by
            // sender.
            btnFinalizar.TapEvent += new MyGameObject.TapEventHandler(ButtonPagarTapEvent);

            horizontalWrapper.AddChildren(btnFinalizar);

            horizontalWrapper.MarginProperty.Top = buttonPadding;

            vsLeft.AddChildren(horizontalWrapper);

            // The panel is 0.9 of the page width and keeps its own height.
            vsLeft.ActualDimentions = new Vector3(this.ActualDimentions.x * 0.9f, vsLeft.ActualDimentions.y, vsLeft.ActualDimentions.z);
            #endregion

            #region Right
            // Right panel: registered-card dropdown, pay button and a button to manage payment
            // methods.
            vsRight = MyGameObject.Instantiate<VerticalStack>();
            vsRight.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

            horizontalWrapper = MyGameObject.Instantiate<HorizontalStack>();

            label = MyGameObject.Instantiate<CybenoBlackTextBox>();
            label.create((!String.IsNullOrEmpty(labelTarjetasTab2)) ? labelTarjetasTab2 : string.Empty, ActualDimentions.x * 0.9f * 0.3f, 0f, 0f);
            label.FontColor = MyColors.barGray;
            label.FontSize = buttonSize;

            horizontalWrapper.AddChildren(label);

            //Dropdown
            List<BaseDropDown.DropDownOption> tarjetasAfiliadas = new List<BaseDropDown.DropDownOption>();

            // Only ACTIVA cards, in any letter case, become options, even when create received
            // inactive ones.
            if (this.tarjetasTokenizadas != null && this.tarjetasTokenizadas.Count > 0)
            {
                foreach (TarjetaTokenizadaModel tarjetaTokenizada in this.tarjetasTokenizadas.Where(x => (x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA"))))
                {
                    // Key is the token, shown text is the mask, and the model travels as the
                    // option's object for realizarPagoConTarjetaAfiliada.
                    tarjetasAfiliadas.Add(new BaseDropDown.DropDownOption(tarjetaTokenizada.token, tarjetaTokenizada.mascara, tarjetaTokenizada));
                }
            }

            tarjetaRight = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(
                tarjetasAfiliadas,
                tarjetasAfiliadas.Count > 0 ? tarjetasAfiliadas[0].key : string.Empty,
                null,
                BaseDropDown.ButtonConfiguration.MediumWhite
            );

            tarjetaRight.setKey(tarjetasAfiliadas.Count > 0 ? tarjetasAfiliadas[0].key : string.Empty);
            tarjetaRight.labelColor = MyColors.blueInput;
            tarjetaRight.textAlignment = AlignmentMode.Left;

            horizontalWrapper.AddChildren(tarjetaRight);

            vsRight.AddChildren(horizontalWrapper);

            horizontalWrapper.MarginProperty.Top = 0.04f;

            horizontalWrapper = MyGameObject.Instantiate<HorizontalStack>();

            imagelock = MyGameObject.Instantiate<EmptySpace>();
            imagelock.ActualDimentions = new Vector3(0.12f, 0.12f);
            imagelock.setBackground("Textures/ElrevanTextures/Icons/iconCandado", true);
            imagelock.MarginProperty.Right = 0.02f;

            horizontalWrapper.AddChildren(imagelock);

            btnFinalizar = MyGameObject.Instantiate<MyColorButton>();

            // Width 0.52 instead of the left tab's 0.54 so it fits beside the management button.
            btnFinalizar.create(btnOkTab2, MyColorButton.ButtonColor.Green, 0.52f);
            btnFinalizar.setFontSize(0.065f);
            btnFinalizar.TapEvent += new MyGameObject.TapEventHandler(ButtonPagarTapEvent);

            horizontalWrapper.AddChildren(btnFinalizar);

            MyColorButton btnAsociar = MyGameObject.Instantiate<MyColorButton>();

            btnAsociar.create(new EtiquetasModel(CodPantalla.subMenuPage, "misFormasPago").valor, MyColorButton.ButtonColor.Green, 0.52f);
            btnAsociar.setFontSize(0.065f);
            // Opens payment-method management. A user with an MC session and no ELREVAN account is
            // first asked to create one.
            btnAsociar.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
                {
                    // Yes opens user registration with the session phone; No leaves the user on
                    // this page.
                    MyMessageBox message = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                    message.Callback += delegate (bool response)
                    {
                        if (response)
                        {
                            RegistroUsuario registroUsuario = MyGameObject.Instantiate<RegistroUsuario>();
                            registroUsuario.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);

                            Navigation.navigateForwardTo(registroUsuario, Navigation.Effect.HorizontalSlide);
                        }
                    };
                }
                //Validacion de debitoAutomatico
                else if ((Session.esCybenoTv == esCybenoTvState.loginDTH) && ("PREPAGADO".Equals(Session.tipoClienteDTH)))
                {
                    // A logged-in DTH prepaid customer first loads the automatic debit data, which
                    // goes to MisFormasPagoPage with the cards.
                    RequestConsultaDebitoAutomaticoDTH requestDA = null;
                    requestDA = new RequestConsultaDebitoAutomaticoDTH(Urls.getUrlObtenerDebitoAutomaticoDTH(), delegate {
                        // The as cast yields null for another response type, in which case
                        // MisFormasPagoPage receives null just as in the plain branch.
                        RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
                        // The management page is built and navigated to inside the loading box
                        // callback.
                        MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate (Type t) {
                            MisFormasPagoPage misFormasPagoPage = MyGameObject.Instantiate<MisFormasPagoPage>();
                            // The field is read at tap time, so cards reloaded by
                            // navigatedBackToPage are what get passed.
                            misFormasPagoPage.create(this.tarjetasTokenizadas, rootDA);
                            Navigation.navigateForwardTo(misFormasPagoPage, Navigation.Effect.HorizontalSlide);
                        }, null, "Cybeno", false);
                        

                    }, RequestConsultaDebitoAutomaticoDTH.getPostRootString(), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);


                }
                else
                {
                    // Other users go straight to payment method management without debit data.
                    MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate (Type t) {
                        MisFormasPagoPage misFormasPagoPage = MyGameObject.Instantiate<MisFormasPagoPage>();
                        misFormasPagoPage.create(this.tarjetasTokenizadas, null);
                        Navigation.navigateForwardTo(misFormasPagoPage, Navigation.Effect.HorizontalSlide);
                    }, null, "Cybeno", false);
                }

            };
            // The 0.03 margins on each side put a gap between the two buttons.
            btnFinalizar.MarginProperty.Right = 0.03f;
            btnAsociar.MarginProperty.Left = 0.03f;

            horizontalWrapper.AddChildren(btnAsociar);

            horizontalWrapper.MarginProperty.Top = buttonPadding;

            vsRight.AddChildren(horizontalWrapper);

            vsRight.ActualDimentions = new Vector3(this.ActualDimentions.x * 0.9f, vsRight.ActualDimentions.y, vsRight.ActualDimentions.z);

            #endregion

            tableWrapper.AddChildren(vsLeft);
            tableWrapper.AddChildren(vsRight);
            // The wrapper is sized to the larger width and height of the two panels, so it can
            // hold whichever is shown.
            tableWrapper.ActualDimentions = new Vector3(Mathf.Max(vsLeft.ActualDimentions.x, vsRight.ActualDimentions.x), Mathf.Max(vsLeft.ActualDimentions.y, vsRight.ActualDimentions.y), 1);

            // Initial visibility matches the tab chosen above; only Hidden is set here, while
            // active state changes happen in the tab change delegate.
            if (showDerecha)
            {
                vsLeft.Hidden = true;
                vsRight.Hidden = false;
            }
            else
            {
                vsRight.Hidden = true;
            }

            menu.Add(tableWrapper);
            #endregion

            // The menu is added to the page and the page is recentered once every child is in
            // place.
            this.AddChildren(menu);
            this.correctCenter(false);
        }

        /// <summary>
        /// Checks the active tab's dropdown for a chosen key, confirms the amount, and on Yes
        /// starts the matching payment.
        /// </summary>
        void ButtonPagarTapEvent(MyGameObject sender, EventArgs e)
        {
            if (tabbedController.getActiveTab == TabbedController.ActiveTab.Right)
            {
                if (string.IsNullOrEmpty(tarjetaRight.ChosenKey))
                {
                    MyMessageBox.Notification(this.errorTab2, "Aceptar", "Cybeno");
                    return;
                }

                // Normalizes a null currency so the replacement below never inserts null.
                moneda = !string.IsNullOrEmpty(moneda) ? moneda : string.Empty;
                // Unlike the amount line no leading space is added: "Pagar @valor?" with "$" and
                // 20 gives "Pagar $20.00?".
                string msjConfimacion = this.msjConfirmacion.Replace("@valor", moneda + monto.ToString("0.00"));
                MyMessageBox message = MyMessageBox.Question(msjConfimacion);

                // The payment starts only when the user answers Yes; No just closes the question.
                message.Callback += delegate (bool response)
                {

                    if (response)
                    {
                        realizarPagoConTarjetaAfiliada();
                    }

                };
            }
            else
            {
                // The left tab needs a brand; an empty key shows errorTab1 and stops.
                if (string.IsNullOrEmpty(tarjetaLeft.ChosenKey))
                {
                    MyMessageBox.Notification(this.errorTab1, "Aceptar", "Cybeno");
                    return;
                }
                moneda = !string.IsNullOrEmpty(moneda) ? moneda : string.Empty;
                string msjConfimacion = this.msjConfirmacion.Replace("@valor", moneda + monto.ToString("0.00"));
                MyMessageBox message = MyMessageBox.Question(msjConfimacion);

                message.Callback += delegate (bool response)
                {

                    if (response)
                    {
                        realizarPagoSinTarjetaAfiliada();
                    }

                };
            }
        }

        /// <summary>
        /// Gateway payment, run only when the country code is not 507: requests form parameters,
        /// then loads the gateway page in the web view and handles its response.
        /// </summary>
        void realizarPagoSinTarjetaAfiliada()
        {
            if (Session.codPais != 507)
            {
                RequestPagoPasarelaDTH requestPGP = null;

                // The URL carries the chosen brand name, the amount in invariant format (1234.5
                // gives "1234.50"), the session email and "0".
                requestPGP = new RequestPagoPasarelaDTH(Urls.getUrlPagoTecnocomDTH(tarjetaLeft.ChosenKey.ToString(), monto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Session.email, "0"), delegate
                {

                    // The cast assumes the response is a RequestPagoPasarelaDTH.RootObject with
                    // parametros filled.
                    RequestPagoPasarelaDTH.RootObject rootObject = (RequestPagoPasarelaDTH.RootObject)requestPGP.rootObject;

                    // The form body joins name=value pairs with &; DESTOKEN is added only when
                    // present, and IDUSUARIO comes last so the body does not end in &.
                    StringBuilder postBody = new StringBuilder();
                    postBody.AppendFormat("IDVERSION={0}&", rootObject.parametros.idVersion);
                    postBody.AppendFormat("IDENTIDAD={0}&", rootObject.parametros.idEntidad);
                    postBody.AppendFormat("IDCOMERCIO={0}&", rootObject.parametros.idComercio);
                    postBody.AppendFormat("IPORIGEN={0}&", rootObject.parametros.ipOrigen);
                    postBody.AppendFormat("IDTM={0}&", rootObject.parametros.idtm);
                    postBody.AppendFormat("IDPEDIDO={0}&", rootObject.parametros.idPedido);
                    postBody.AppendFormat("OPCTOKEN={0}&", rootObject.parametros.opcToken);
                    postBody.AppendFormat("CODPAIS={0}&", rootObject.parametros.codPais);
                    postBody.AppendFormat("IMPTRANS={0}&", rootObject.parametros.impTrans);
                    postBody.AppendFormat("CODMON={0}&", rootObject.parametros.codMon);
                    postBody.AppendFormat("TIMETRANS={0}&", rootObject.parametros.timeTrans);
                    postBody.AppendFormat("IDIOMA={0}&", rootObject.parametros.idioma);
                    postBody.AppendFormat("URLOK={0}&", rootObject.parametros.urlOK);
                    postBody.AppendFormat("URLKO={0}&", rootObject.parametros.urlKO);
                    postBody.AppendFormat("sNombreEvento={0}&", rootObject.parametros.sNombreEvento);
                    postBody.AppendFormat("EMAILUSUARIO={0}&", rootObject.parametros.emailUsuario);
                    postBody.AppendFormat("FIRMTOKEN={0}&", rootObject.parametros.firmToken);
                    postBody.AppendFormat("sIdWindow={0}&", rootObject.parametros.sIdWindow);
                    if (rootObject.parametros.destoken != null)
                        postBody.AppendFormat("DESTOKEN={0}&", rootObject.parametros.destoken);
                    postBody.AppendFormat("IDUSUARIO={0}", rootObject.parametros.idUsuario);

                    // A handler is added on every payment attempt; earlier handlers ignore
                    // later completions because only the latest attempt number acts.
                    int intento = ++intentoPago;
                    webView.OnCompleted += delegate (object webViewSender, Sharer.CompletedEventArgs webViewEventArgs)
                    {
                        if (intento != intentoPago)
                        {
                            return;
                        }
                        // A null argument or null Object means there is no response text, so a
                        // generic error with the default code is shown.
                        if (webViewEventArgs != null && webViewEventArgs.Object != null)
                        {

                            string respuesta = (string)webViewEventArgs.Object;
                            // The gateway result code is parsed from the response text, and "0"
                            // counts as a successful payment.
                            string codResultadoTxt = MyHelpers.getCodResultadoPGP(respuesta);

                            if (codResultadoTxt.Equals("0"))
                            {
                                if (pagoCorrectoCallback != null)
                                {
                                    pagoCorrectoCallback.Invoke(respuesta, null);
                                }
                            }
                            else
                            {
                                // On failure the log id is used for details; a null id or "-1"
                                // means there is nothing to look up, so the raw result code is
                                // shown.
                                string logId = MyHelpers.getLogId(respuesta);
                                if (logId != null && !logId.Equals("-1"))
                                {
                                    RequestInfoPagoPGP requestInfoPago = null;
                                    // Fetches the charge details for that log id, country, phone
                                    // and email.
                                    requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(logId, Session.codPais, Session.telefono, Session.email), delegate
                                    {
                                        RequestInfoPagoPGP.RootObject info = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
                                        if (info != null && info.respuestaCobroPGP != null)
                                        {
                                            // Shows mensaje_error, or the errorCobro label when it
                                            // is null, followed by " MSJ: " and codResolucion.
                                            string errorCobro = string.Format("{0} MSJ: {1}",
                                                (info.respuestaCobroPGP.mensaje_error != null) ? info.respuestaCobroPGP.mensaje_error : pantalla.getEtiqueta("errorCobro").valor,
                                                info.respuestaCobroPGP.codResolucion);
                                            MyMessageBox.Notification(errorCobro, "Aceptar", "Cybeno");
                                        }
                                        else
                                        {
                                            // No details returned: the generic response error with
                                            // the default result code.
                                            MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
                                        }
                                    }, pantalla.getEtiqueta("etiquetaRealizandoCobro").valor);

                                }
                                else
                                {
                                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + codResultadoTxt, "Aceptar", "Cybeno");
                                }
                            }
                        }
                        else
                        {
                            MyMessageBox.Notification("Error MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
                        }
                    };
                    // The completion handler is attached before this load, so a response raised by
                    // it reaches the handler.
                    webView.Init(webView.gameObject.name, rootObject.parametros.urlpgp, postBody.ToString());

                }, pantalla.getEtiqueta("etiquetaRealizandoCobro").valor);
            }
        }

        /// <summary>
        /// Registered-card payment, run only when the country code is not 507: charges the token of
        /// the chosen right dropdown option.
        /// </summary>
        void realizarPagoConTarjetaAfiliada()
        {
            if (Session.codPais != 507)
            {
                // The option object is the TarjetaTokenizadaModel stored when the right dropdown
                // options were built.
                TarjetaTokenizadaModel pagarCon = (TarjetaTokenizadaModel)tarjetaRight.ChosenObject;

                // With no option object nothing is requested.
                if (pagarCon != null)
                {
                    RequestPagoTarjetaAfiliadaDTH pagoAfiliada = null;
                    // The URL carries the invariant two-decimal amount, the session email and the
                    // card token.
                    pagoAfiliada = new RequestPagoTarjetaAfiliadaDTH(Urls.getUrlPagoTarjetaRegistradaDTH(monto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Session.email, pagarCon.token), delegate
                    {
                        RequestPagoTarjetaAfiliadaDTH.RootObject rootObject = (RequestPagoTarjetaAfiliadaDTH.RootObject)pagoAfiliada.rootObject;

                        // Passes the response root and the charged card to the caller.
                        if (pagoCorrectoCallback != null)
                        {
                            pagoCorrectoCallback.Invoke(rootObject, pagarCon);
                        }

                    }, pantalla.getEtiqueta("etiquetaRealizandoCobro").valor);
                }
            }
        }
    }
}
