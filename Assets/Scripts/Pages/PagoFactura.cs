/*
 * Builds a bill-payment page with two tabs and sends the payment request. The left tab takes card
 * details typed by the user, or, when Session.codPais is not 507, only a card type that is passed
 * to a hosted payment page in a web view. The right tab pays with an affiliated tokenized card. A
 * public create overload must run first: it turns a card-list response into TarjetaTokenizadaModel
 * items and passes them to the private create, which lays out both forms. Before any request,
 * ButtonPagarTapEvent checks a server-set lockout window, validates the active tab's form and asks
 * the user to confirm.
 */
using Gui3D;
using Gui3D.Base;
using Gui3D.Controls;
using static Bootstrap;
using Scripts.Controls;
using Scripts.Data;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Scripts.Pages
{
    public class PagoFactura : MyPage
    {
        #region Variables
        /// <summary>
        /// Label source for this screen. Every label, error text and confirmation template below
        /// comes from getEtiqueta(key).valor. The trimmed text of "tarjetasSinRegistro" also
        /// decides whether the left tab exists at all.
        /// </summary>
        private PantallaModel p;
        /// <summary>
        /// Width shared by every field label in both grids, so the label column lines up across
        /// rows.
        /// </summary>
        private readonly float labelWidth = 0.46f;
        private readonly float fontSize = 0.08f;

        /// <summary>
        /// The public create overload that takes the PGP card list creates this. Only the left-tab
        /// path for codPais other than 507 uses it: it loads the payment page and reports the
        /// callback URL through OnCompleted.
        /// </summary>
        private MyWebView webView;

        /// <summary>
        /// Both phone inputs are read-only and prefilled with Session.telefono. They still carry
        /// validators, so a stored phone of the wrong length blocks payment.
        /// </summary>
        private MyCybenoTextInput telefonoLeft;
        private MyCybenoTextInput telefonoRight;
        private MyCybenoTextInput cvv;
        private MyCybenoTextInput importeLeft;
        /// <summary>
        /// Built only when codPais is 507, like cvv, nombreTitular, expiraMes and expiraAnio.
        /// Otherwise these stay null, and only the 507 left-tab request reads them.
        /// </summary>
        private MyCybenoTextInput numeroTarjeta;
        private MyCybenoTextInput importeRight;

        /// <summary>
        /// tarjetaLeft lists card types keyed by name. tarjetaRight lists active tokenized cards
        /// keyed by token, with the TarjetaTokenizadaModel attached as the option object that
        /// ChosenObject returns.
        /// </summary>
        private SingleSpriteDropDown tarjetaLeft;
        private SingleSpriteDropDown tarjetaRight;

        private SingleSpriteDropDown expiraMes;
        private SingleSpriteDropDown expiraAnio;

        /// <summary>
        /// Two independent validator sets. Pay checks only the form of the tab that is active at
        /// that moment.
        /// </summary>
        private Form formularioLeft;
        private Form formularioRight;

        /// <summary>
        /// Card-type catalogue for the current country. The number and CVV validators look up the
        /// selected type here by tarjetaLeft.chosenKey to get the exact lengths required.
        /// </summary>
        private List<TarjetasModel> tarjetas;

        /// <summary>
        /// Lets the "-2203" confirmation in verificarPagoFactura appear once. It is cleared when
        /// that prompt is shown and set again in navigatedBackToPage.
        /// </summary>
        private bool revalidar = true;

        /// <summary>
        /// Kept in a field because verificarPagoFactura runs as the request's callback and reads
        /// the response from requestAfiliada.rootObject.
        /// </summary>
        private RequestFacturaConTarjetaAfiliada requestAfiliada = null;

        /// <summary>
        /// Counts web view payment attempts. Each OnCompleted handler captures the count current
        /// when it was added, and only the handler whose count still equals this field reacts.
        /// </summary>
        private int intentoPagoPGP = 0;
        #endregion

        /// <summary>
        /// Written as a side effect by the amount validators of both forms. It is read later to
        /// build the payment URLs, so it holds whatever the most recent validation parsed.
        /// </summary>
        private double cantidadImporte;
        /// <summary>
        /// Currency prefix cut from the balance text in create. It is put in front of the amount in
        /// the confirmation message and is left empty if the extraction throws.
        /// </summary>
        private string moneda = string.Empty;

        /// <summary>
        /// Content stacks for the left and right tabs. Exactly one of them is shown at a time.
        /// </summary>
        private VerticalStack vsLeft;
        private VerticalStack vsRight;

        private TabbedController tabbedController;
        /// <summary>
        /// Every card returned by the last card-list load, active or not. The "mis formas de pago"
        /// button passes this list on to MisFormasPagoPage.
        /// </summary>
        private List<TarjetaTokenizadaModel> tarjetasTokenizadas;

        private MyCybenoTextInput nombreTitular;

        /// <summary>
        /// Does nothing. All setup happens in a create overload, which must run before the page is
        /// used.
        /// </summary>
        public PagoFactura()
        {

        }

        /// <summary>
        /// Reloads the affiliated cards when the user comes back to this page, for example after
        /// editing payment methods. The new list of active cards replaces the options in
        /// tarjetaRight, and the first card is selected.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            // The same JSON body is sent to either card-list endpoint below. Only the URL and the
            // response type depend on the country branch.
            RequestConsultarTarjetasAfiliadas.PostRootObject postRequest = new RequestConsultarTarjetasAfiliadas.PostRootObject
            {
                canal = "ELREVAN",
                codArea = "" + Session.codPais,
                correoElectronico = Session.email,
                numTelefono = Session.telefono,
                token = Session.token,
                version = Session.versionApps
            };
            string json = LitJson.JsonMapper.ToJson(postRequest);

            // Filled inside whichever callback runs, but assigned to tarjetasTokenizadas right
            // away at the end of the method. Because it is the same List object, the field shows
            // the cards once the callback has added them.
            List<TarjetaTokenizadaModel> tarjetasTokenizadasList = new List<TarjetaTokenizadaModel>();


            // Code 507 uses the general affiliated-card service, whose response holds "tarjetas".
            // Every other country uses the PGP service, whose response holds "tarjetaRegistrada"
            // with different field names.
            if (Session.codPais == 507)
            {
                // Allows the one-time "-2203" reconfirmation again for payments made after
                // returning.
                revalidar = true;
                // Declared before the constructor call so the callback lambda can capture the
                // variable and read its rootObject once the response arrives.
                RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), () =>
                {
                    RequestConsultarTarjetasAfiliadas.RootObject rootObject = (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;

                    List<BaseDropDown.DropDownOption> dropDownOptions = new List<BaseDropDown.DropDownOption>();

                    // A null or empty list leaves dropDownOptions empty, which clears the dropdown
                    // below instead of keeping stale cards.
                    if (rootObject.tarjetas != null && rootObject.tarjetas.Count > 0)
                    {
                        foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjet in rootObject.tarjetas)
                        {
                            TarjetaTokenizadaModel mod = new TarjetaTokenizadaModel
                            {
                                estado = tarjet.estado,
                                mascara = tarjet.mascaraTarjeta,
                                nombreTitular = tarjet.nombreTitular,
                                numeroTarjeta = tarjet.numeroTarjeta,
                                tipoTarjeta = tarjet.tipoTarjeta,
                                token = tarjet.tokenTarjeta
                            };

                            tarjetasTokenizadasList.Add(mod);

                            // The estado comparison ignores case through ToUpperInvariant. Every
                            // card is kept for tarjetasTokenizadasList, but only "ACTIVA" ones
                            // become selectable options.
                            if (mod.estado.ToUpperInvariant().Equals("ACTIVA"))
                            {
                                // Option key is the card token, the shown text is the masked
                                // number, and the model is attached so the pay flow can read the
                                // token and card type back.
                                dropDownOptions.Add(new BaseDropDown.DropDownOption(tarjet.tokenTarjeta, tarjet.mascaraTarjeta, mod));
                            }
                        }
                    }

                    // Replaces the options and then selects the first one. For example, with
                    // active tokens "A" and "B" the key becomes "A"; with none, both calls receive
                    // an empty key.
                    tarjetaRight.setOptions(dropDownOptions, dropDownOptions.Count > 0 ? dropDownOptions[0].key : string.Empty, null, tarjetaRight.configuration);
                    tarjetaRight.setKey(dropDownOptions.Count > 0 ? dropDownOptions[0].key : string.Empty);
                }, json, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            } else {
                // Same steps as the 507 branch, but PGP cards carry tcppusuariotokenid, use
                // destoken as the mask and emisor as the card type, and have no holder name.
                RequestConsultarTarjetasAfiliadasPGP request = null;
                request = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                {
                    RequestConsultarTarjetasAfiliadasPGP.RootObject rootObject = (RequestConsultarTarjetasAfiliadasPGP.RootObject)request.rootObject;

                    List<BaseDropDown.DropDownOption> dropDownOptions = new List<BaseDropDown.DropDownOption>();

                    if (rootObject.tarjetaRegistrada != null && rootObject.tarjetaRegistrada.Count > 0)
                    {
                        foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjet in rootObject.tarjetaRegistrada)
                        {
                            TarjetaTokenizadaModel mod = new TarjetaTokenizadaModel
                            {
                                tcppusuariotokenid = tarjet.tcppusuariotokenid,
                                estado = tarjet.estado,
                                mascara = tarjet.destoken,
                                numeroTarjeta = tarjet.num_tarjeta,
                                tipoTarjeta = tarjet.emisor,
                                token = tarjet.token
                            };

                            tarjetasTokenizadasList.Add(mod);

                            if (mod.estado.ToUpperInvariant().Equals("ACTIVA"))
                            {
                                dropDownOptions.Add(new BaseDropDown.DropDownOption(tarjet.token, tarjet.destoken, mod));
                            }
                        }
                    }

                    tarjetaRight.setOptions(dropDownOptions, dropDownOptions.Count > 0 ? dropDownOptions[0].key : string.Empty, null, tarjetaRight.configuration);
                    tarjetaRight.setKey(dropDownOptions.Count > 0 ? dropDownOptions[0].key : string.Empty);
                }, json, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }

            // Only the list reference is stored here. Its contents appear when the request
            // callback runs.
            tarjetasTokenizadas = tarjetasTokenizadasList;
        }

        /// <summary>
        /// Entry point when the caller has a PGP card-list response. It is the only overload that
        /// creates the web view the left-tab PGP payment needs. It copies every card, whatever its
        /// estado, into TarjetaTokenizadaModel items.
        /// </summary>
        public void create(RequestSaldoPostpago.RootObject rootObject, RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasAfiliadasRootObject = null) {
            // The web view lives on its own GameObject under this page, so it is removed together
            // with the page.
            GameObject objWebView = new GameObject("MyWebView");
            objWebView.transform.parent = this.transform;
            webView = objWebView.AddComponent<MyWebView>();
            List<TarjetaTokenizadaModel> tarjetasAfiliadas = new List<TarjetaTokenizadaModel>();
            // A null response, a null list or an empty list all lead to an empty
            // tarjetasAfiliadas, and the right-tab dropdown then has no options.
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetaRegistrada != null && tarjetasAfiliadasRootObject.tarjetaRegistrada.Count > 0)
            {
                foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjet in tarjetasAfiliadasRootObject.tarjetaRegistrada)
                {
                    TarjetaTokenizadaModel mod = new TarjetaTokenizadaModel
                    {
                        tcppusuariotokenid = tarjet.tcppusuariotokenid,
                        estado = tarjet.estado,
                        mascara = tarjet.destoken,
                        numeroTarjeta = tarjet.num_tarjeta,
                        tipoTarjeta = tarjet.emisor,
                        token = tarjet.token
                    };

                    tarjetasAfiliadas.Add(mod);                    
                }
            }
            // Passing a List<TarjetaTokenizadaModel> picks the private overload, which builds the
            // whole UI.
            create(rootObject, tarjetasAfiliadas);
        }

        /// <summary>
        /// Entry point when the caller has the general affiliated-card response. It maps
        /// nombreTitular instead of tcppusuariotokenid and creates no web view.
        /// </summary>
        public void create(RequestSaldoPostpago.RootObject rootObject, RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject = null) {
            List<TarjetaTokenizadaModel> tarjetasAfiliadas = new List<TarjetaTokenizadaModel>();
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetas != null && tarjetasAfiliadasRootObject.tarjetas.Count > 0) {
                foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjet in tarjetasAfiliadasRootObject.tarjetas) {
                    TarjetaTokenizadaModel mod = new TarjetaTokenizadaModel {
                        estado = tarjet.estado,
                        mascara = tarjet.mascaraTarjeta,
                        nombreTitular = tarjet.nombreTitular,
                        numeroTarjeta = tarjet.numeroTarjeta,
                        tipoTarjeta = tarjet.tipoTarjeta,
                        token = tarjet.tokenTarjeta
                    };

                    tarjetasAfiliadas.Add(mod);
                }
            }
            create(rootObject, tarjetasAfiliadas);
        }

        /// <summary>
        /// Builds the whole page in order: title, tab controller, balance line, left form, right
        /// form, then the wrapper that holds both stacks. Validators and tap handlers are attached
        /// to fields as they are built, and several lambdas capture fields assigned further down.
        /// </summary>
        private void create(RequestSaldoPostpago.RootObject rootObject, List<TarjetaTokenizadaModel> tarjetasAfiliadas)
        {
            // Country settings, used for the exact phone length in both forms.
            PaisesModel paises = new PaisesModel(Session.codPais);
            p = new PantallaModel(CodPantalla.pagoFactura);

            // The page title comes from the main menu's label for this option, not from this
            // screen's labels.
            base.init(new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura").valor);

            // Menu is the container for all content. It is added to the page only at the end,
            // after every child has been added.
            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            // Declared before the tab lambda so the lambda can capture it and re-center it on
            // every tab change.
            HorizontalStack tableWrapper = null;
            this.tarjetasTokenizadas = tarjetasAfiliadas;

            // A zero-height spacer whose only job is its top margin above the tabs.
            EmptySpace box = MyGameObject.Instantiate<EmptySpace>();
            box.ActualDimentions = new Vector3(ActualDimentions.x, 0);
            box.MarginProperty.Top = 0.08f;
            menu.Add(box);

            tableWrapper = MyGameObject.Instantiate<HorizontalStack>();
            tableWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
            tableWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

            // Each tab is 0.485 of the menu width. The left tab starts active only when its label
            // text is not blank; otherwise the right tab starts active.
            tabbedController = MyGameObject.Instantiate<TabbedController>();
            tabbedController.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;
            this.tabbedController.create(p.getEtiqueta("tarjetasSinRegistro").valor, p.getEtiqueta("misTarjetasRegistradas").valor, menu.ActualDimentions.x * 0.485f,
                p.getEtiqueta("tarjetasSinRegistro").valor.Trim().Length > 0 ? TabbedController.ActiveTab.Left : TabbedController.ActiveTab.Right, (activeTab) =>
                {
                    // Sets both the Hidden flag and the GameObject's active state, so exactly one
                    // of the two stacks is shown after any tab change.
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

                    // Re-centers the wrapper because the visible stack, and so its content size,
                    // has just changed.
                    tableWrapper.correctCenter(false);

                    // For a session without an account (tieneCuentaEnELREVAN false while
                    // SesionConMC is true), tapping the right tab asks the user to create an
                    // account instead of working as usual.
                    if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
                    {
                        // The tab lambda runs on every tab change. Clearing the handlers first
                        // stops repeated changes from stacking several copies of the prompt on the
                        // same tab.
                        this.tabbedController.right.clearTapEvents();
                        this.tabbedController.right.TapEvent += delegate (MyGameObject sender, EventArgs e)
                        {
                            MyMessageBox pop = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                            pop.Callback += delegate (bool response)
                            {
                                if (response)
                                {
                                    RegistroUsuario registro = MyGameObject.Instantiate<RegistroUsuario>();

                                    registro.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
                                    Navigation.navigateForwardTo(registro, Navigation.Effect.HorizontalSlide);
                                }
                            };
                        };
                    }
                });
            menu.Add(this.tabbedController);
            // With no left-tab label there is only one form, so the tab strip is hidden and its
            // margin set to zero so it takes no space.
            if (p.getEtiqueta("tarjetasSinRegistro").valor.Trim().Length == 0)
            {
                this.tabbedController.Hidden = true;
                this.tabbedController.MarginProperty = new MyGameObject.Margin(0.0f);
            }

            #region Cuerpo administrar tarjetas
            // Shows the saldoPendiente label followed by the balance text exactly as the server
            // sent it, currency symbol included.
            CybenoBlackTextBox deuda = MyGameObject.Instantiate<CybenoBlackTextBox>();
            deuda.create(p.getEtiqueta("saldoPendiente").valor.Trim() + " " + rootObject.saldoPagar, menu.ActualDimentions.x * 0.9f, 0f);
            deuda.AligmentMode = CCText.AlignmentMode.Left;
            deuda.FontColor = MyColors.grayText;
            deuda.MarginProperty.Top = 0.08f;
            deuda.MarginProperty.Bottom = 0.08f;

            menu.Add(deuda);

            vsLeft = MyGameObject.Instantiate<VerticalStack>();
            vsLeft.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;           

            formularioLeft = new Form();
            
            // One shared settings object centers the label cells. Because it is shared, changing
            // it later changes every cell that uses it.
            StaticGrid.ChildrenSetting verticalSetting = new StaticGrid.ChildrenSetting();
            verticalSetting.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Center;

            // Left alignment, used only for the holder-name label.
            StaticGrid.ChildrenSetting verticalSettingLeft = new StaticGrid.ChildrenSetting();
            verticalSettingLeft.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;

            // Numeric part of the balance. It prefills both amount inputs and is used to find
            // where the currency prefix ends.
            string valor = MyHelpers.obtenerNumeroRegExp(rootObject.saldoPagar);

            // The try keeps a failed extraction from aborting page creation. If anything throws,
            // for example saldoPagar is empty while valor is not, moneda stays empty.
            try
            {
                // If the number is not found inside the balance text, only the first character is
                // taken as the currency.
                if (rootObject.saldoPagar.IndexOf(valor, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    moneda = rootObject.saldoPagar.Substring(0, 1);
                }
                else
                {
                    // Takes everything before the number. For example, with saldoPagar "$25.00"
                    // and valor "25.00", IndexOf returns 1 and moneda becomes "$".
                    moneda = rootObject.saldoPagar.Substring(0, rootObject.saldoPagar.IndexOf(valor, StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (Exception)
            {

            }

            // Grid of two columns by seven rows. Labels go in column 0 and inputs in column 1.
            // Without the 507 fields only rows 0 to 2 are filled.
            StaticGrid tabla = MyGameObject.Instantiate<StaticGrid>();
            tabla.create(2, 7);

            CybenoBlackTextBox telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
            telefono.create(p.getEtiqueta("telefono").valor, labelWidth);
            telefono.FontSize = fontSize;
            telefono.AligmentMode = CCText.AlignmentMode.Left;
            telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            telefono.FontColor = MyColors.grayText;
            tabla.addChildren(0, 0, telefono);
            tabla.addChildrenSetting(0, 0, verticalSetting);

            // Read-only phone field. clearTapEvents plus isEditable false stops the user from
            // opening an editor on it.
            telefonoLeft = MyGameObject.Instantiate<MyCybenoTextInput>();
            telefonoLeft.create(MyCybenoTextInput.BackgroundColor.Gray);
            telefonoLeft.InputTypeProperty = TextInput.InputType.Numeric;
            telefonoLeft.Text = Session.telefono;
            telefonoLeft.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            telefonoLeft.clearTapEvents();
            telefonoLeft.isEditable = false;
            telefonoLeft.FontColor = MyColors.blueInput;
            telefonoLeft.MarginProperty.Left = -0.18f;
            tabla.addChildren(1, 0, telefonoLeft);

            formularioLeft.addValidator(telefonoLeft, new RequiredValidator(p.getEtiqueta("telefonoErrorVacio").valor));
            // Minimum and maximum are both paises.maxNumero, so the phone must have exactly that
            // many characters. With a maximum of 8, "6123456" fails.
            formularioLeft.addValidator(telefonoLeft, new LengthValidator(paises.maxNumero, paises.maxNumero, p.getEtiqueta("telefonoError").valor));

            telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
            telefono.create(p.getEtiqueta("importe").valor, labelWidth);
            telefono.FontSize = fontSize;
            telefono.AligmentMode = CCText.AlignmentMode.Left;
            telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            telefono.FontColor = MyColors.grayText;
            tabla.addChildren(0, 1, telefono);
            tabla.addChildrenSetting(0, 1, verticalSetting);

            // Amount, prefilled with the full balance. For codPais 506 it is locked, so only the
            // whole balance can be paid.
            importeLeft = MyGameObject.Instantiate<MyCybenoTextInput>();
            importeLeft.create(MyCybenoTextInput.BackgroundColor.Gray);
            importeLeft.InputTypeProperty = TextInput.InputType.NumbersAndPunctuation;
            importeLeft.Text = valor;
            importeLeft.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            importeLeft.FontColor = MyColors.blueInput;
            importeLeft.MarginProperty.Left = -0.18f;
            if (Session.codPais == 506)
            {
                importeLeft.clearTapEvents();
                importeLeft.isEditable = false;
            }
            tabla.addChildren(1, 1, importeLeft);

            // Parses the amount and stores it in cantidadImporte for the requests that follow.
            // Text that double.Parse rejects in the current culture fails validation, and so does
            // any value of zero or below. For example, "0" fails and "12.50" passes as 12.5 where
            // "." is the decimal mark.
            formularioLeft.addValidator(importeLeft, new CustomValidator(() =>
            {
                try
                {
                    cantidadImporte = double.Parse(importeLeft.Text);
                }
                catch (Exception)
                {
                    return false;
                }

                return cantidadImporte > 0;
            }, p.getEtiqueta("importeError").valor));

            telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
            telefono.create(p.getEtiqueta("tarjeta").valor, labelWidth);
            telefono.FontSize = fontSize;
            telefono.AligmentMode = CCText.AlignmentMode.Left;
            telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            telefono.FontColor = MyColors.grayText;
            tabla.addChildren(0, 2, telefono);
            tabla.addChildrenSetting(0, 2, verticalSetting);

            // Card types for the country, keyed and labelled by name. The first type is
            // preselected; with no types the key is empty.
            List<BaseDropDown.DropDownOption> dropDownOptions = new List<BaseDropDown.DropDownOption>();

            tarjetas = TarjetasModel.getTarjetas(Session.codPais);

            foreach (TarjetasModel t in tarjetas)
            {
                dropDownOptions.Add(new BaseDropDown.DropDownOption(t.nombre, t.nombre));
            }

            tarjetaLeft = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(dropDownOptions, tarjetas.Count > 0 ? tarjetas[0].nombre : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
            tarjetaLeft.setKey(tarjetas.Count > 0 ? tarjetas[0].nombre : string.Empty);
            tarjetaLeft.labelColor = MyColors.blueInput;
            tarjetaLeft.MarginProperty.Left = -0.18f;
            tarjetaLeft.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            tabla.addChildren(1, 2, tarjetaLeft);

            // Only code 507 shows full card entry (number, holder, expiry, CVV). Other countries
            // pick just a card type on the left tab and enter the card on the hosted page.
            if (Session.codPais == 507)
            {
                telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
                telefono.create(p.getEtiqueta("numeroTarjeta").valor, labelWidth);
                telefono.FontSize = fontSize;
                telefono.AligmentMode = CCText.AlignmentMode.Left;
                telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                telefono.FontColor = MyColors.grayText;
                tabla.addChildren(0, 3, telefono);
                tabla.addChildrenSetting(0, 3, verticalSetting);

                numeroTarjeta = MyGameObject.Instantiate<MyCybenoTextInput>();
                numeroTarjeta.create(MyCybenoTextInput.BackgroundColor.Gray);
                numeroTarjeta.InputTypeProperty = TextInput.InputType.Numeric;
                numeroTarjeta.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                numeroTarjeta.FontColor = MyColors.blueInput;
                numeroTarjeta.MarginProperty.Left = -0.18f;
                tabla.addChildren(1, 3, numeroTarjeta);

                formularioLeft.addValidator(numeroTarjeta, new RequiredValidator(p.getEtiqueta("numeroTarjetaErrorVacio").valor));
                // The number must be exactly as long as the selected type's maxNumero. If that
                // value is 16, a 15-digit entry fails with numeroTarjetaError.
                formularioLeft.addValidator(numeroTarjeta, new CustomValidator(() =>
                {
                    TarjetasModel t = TarjetasModel.getTarjeta(tarjetas, tarjetaLeft.chosenKey);
                    return t.maxNumero == numeroTarjeta.Text.Length;
                }, p.getEtiqueta("numeroTarjetaError").valor));

                telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
                telefono.create(p.getEtiqueta("etiquetaNombreTitular").valor, labelWidth);
                telefono.FontSize = fontSize;
                telefono.AligmentMode = CCText.AlignmentMode.Justify;
                telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                telefono.FontColor = MyColors.grayText;
                tabla.addChildren(0, 4, telefono);
                tabla.addChildrenSetting(0, 4, verticalSettingLeft);

                nombreTitular = MyGameObject.Instantiate<MyCybenoTextInput>();
                nombreTitular.create(MyCybenoTextInput.BackgroundColor.Gray);
                nombreTitular.InputTypeProperty = TextInput.InputType.AlphaNumeric;
                nombreTitular.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                nombreTitular.FontColor = MyColors.blueInput;
                // The holder-name label is narrowed to 0.20 wide, unlike the other labels, which
                // use labelWidth.
                Vector3 dimensionesTitular = telefono.ActualDimentions;
                dimensionesTitular.x = 0.20f;
                telefono.ActualDimentions = dimensionesTitular;
                nombreTitular.MarginProperty.Left = -0.18f;
                tabla.addChildren(1, 4, nombreTitular);

                formularioLeft.addValidator(nombreTitular, new RequiredValidator(p.getEtiqueta("requiereNombreTitular").valor));

                // One-row grid that holds month, a "/" separator and year side by side in the
                // expiry cell.
                StaticGrid fechawrapper = MyGameObject.Instantiate<StaticGrid>();
                fechawrapper.create(3, 1);

                telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
                telefono.create(p.getEtiqueta("expiraTarjeta").valor, labelWidth);
                telefono.FontSize = fontSize;
                telefono.AligmentMode = CCText.AlignmentMode.Left;
                telefono.FontColor = MyColors.grayText;
                telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                tabla.addChildren(0, 5, telefono);
                tabla.addChildrenSetting(0,5, verticalSetting);

                dropDownOptions = new List<BaseDropDown.DropDownOption>();

                // Month keys are always two digits. For example, i = 3 gives "03" and i = 11 gives
                // "11", so "01" to "12" form the twelve options.
                for (int i = 1; i <= 12; i++)
                {
                    if (i <= 9)
                    {
                        dropDownOptions.Add(new BaseDropDown.DropDownOption("0" + i, "0" + i));
                    }
                    else
                    {
                        dropDownOptions.Add(new BaseDropDown.DropDownOption("" + i, "" + i));
                    }
                }

                // Created with default key "1" and then set to " ". Neither matches any "01" to
                // "12" option key, so no month starts selected.
                expiraMes = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(dropDownOptions, "1", null, BaseDropDown.ButtonConfiguration.SmallWhite);
                expiraMes.setKey(" ");
                expiraMes.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                expiraMes.MarginProperty.Left = -0.18f;
                expiraMes.labelColor = MyColors.blueInput;
                fechawrapper.addChildren(0, 0, expiraMes);

                formularioLeft.addValidator(expiraMes, new RequiredValidator(p.getEtiqueta("expiraMesErrorVacio").valor));                

                telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
                telefono.create(" / ", 0.08f);
                telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                telefono.MarginProperty.Left = Margins.SEPARACION_CAMPOS_FORMULARIOS * 5.0f;
                telefono.MarginProperty.Right = Margins.SEPARACION_CAMPOS_FORMULARIOS * 5.0f;
                telefono.AligmentMode = CCText.AlignmentMode.Left;
                telefono.FontColor = MyColors.grayText;
                fechawrapper.addChildren(1, 0, telefono);

                // Captured once when the page is built. Both the year list and the expiry rule
                // compare against this moment, not the time Pay is tapped.
                DateTime theTime = DateTime.Now;
                int aux = theTime.Year;

                dropDownOptions = new List<BaseDropDown.DropDownOption>();

                // Eleven options, from the current year to ten years ahead. Substring(2) keeps the
                // last two digits of each four-digit year as both key and label.
                for (int i = aux; i <= aux+10; i++)
                {
                    dropDownOptions.Add(new BaseDropDown.DropDownOption(i.ToString().Substring(2), i.ToString().Substring(2)));
                }

                expiraAnio = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(dropDownOptions, "1", null, BaseDropDown.ButtonConfiguration.SmallWhite);
                expiraAnio.setKey(" ");
                expiraAnio.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                expiraAnio.MarginProperty.Left = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                expiraAnio.labelColor = MyColors.blueInput;
                fechawrapper.addChildren(2, 0, expiraAnio);

                formularioLeft.addValidator(expiraAnio, new RequiredValidator(p.getEtiqueta("expiraAñoErrorVacio").valor));
                // Validating the year also re-runs every validator on the month. A past month is
                // therefore reported even after the user changes only the year.
                formularioLeft.addValidator(expiraAnio, new CustomValidator(()=>
                {
                    return formularioLeft.validateFormElement(expiraMes);
                },p.getEtiqueta("expiraMesError").valor.Replace("@valor", "" + (theTime.Month + 1))));

                // Rejects a month in the current year that is not after the current month. The key
                // gets "20" put in front to rebuild the year. For example, in month 5 of the same
                // year, "05" fails and "06" passes. The message shows Month + 1.
                formularioLeft.addValidator(expiraMes, new CustomValidator(()=>
                {
                    return !((theTime.Year == int.Parse("20" + expiraAnio.chosenKey)) && (int.Parse(expiraMes.chosenKey) <= theTime.Month));
                }, p.getEtiqueta("expiraMesError").valor.Replace("@valor", "" + (theTime.Month + 1))));

                tabla.addChildren(1, 5, fechawrapper);

                telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
                telefono.create(p.getEtiqueta("cvvTarjeta").valor, labelWidth);
                telefono.FontSize = fontSize;
                telefono.AligmentMode = CCText.AlignmentMode.Left;
                telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                telefono.FontColor = MyColors.grayText;
                tabla.addChildren(0, 6, telefono);
                tabla.addChildrenSetting(0, 6, verticalSetting);

                cvv = MyGameObject.Instantiate<MyCybenoTextInput>();
                cvv.create(MyCybenoTextInput.BackgroundColor.Gray);
                cvv.InputTypeProperty = TextInput.InputType.Numeric;
                cvv.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                cvv.MarginProperty.Left = -0.18f;
                cvv.FontColor = MyColors.blueInput;

                // The CVV must be exactly as long as the selected type's maxCVV. There is no
                // separate required check; an empty CVV fails this length test whenever maxCVV is
                // above zero.
                formularioLeft.addValidator(cvv, new CustomValidator(() =>
                {
                    TarjetasModel t = TarjetasModel.getTarjeta(tarjetas, tarjetaLeft.chosenKey);
                    return t.maxCVV == cvv.Text.Length;
                }, p.getEtiqueta("cvvTarjetaError").valor));

                tabla.addChildren(1, 6, cvv);

                vsLeft.AddChildren(tabla);

                // A full-width help text under the grid, with the CVV description. It only exists
                // when the CVV field does.
                telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
                telefono.create(p.getEtiqueta("cvvTarjetaDesc").valor.Trim(), tabla.ActualDimentions.x, 0f);
                telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                telefono.AligmentMode = CCText.AlignmentMode.Left;
                telefono.FontColor = MyColors.grayText;

                vsLeft.AddChildren(telefono);
            }
            else
            {
                vsLeft.AddChildren(tabla);
            }            

            // Pay button with a padlock icon beside it in a two-cell grid. Both tabs' Pay buttons
            // call ButtonPagarTapEvent, which decides what to do from the active tab.
            MyColorButton pagar = MyGameObject.Instantiate<MyColorButton>();
            pagar.create(p.getEtiqueta("botonPagar").valor, MyColorButton.ButtonColor.Green, 0.54f);

            StaticGrid pagarWrapper = MyGameObject.Instantiate<StaticGrid>();
            pagarWrapper.create(2, 1);

            VerticalStack imageWrapper = MyGameObject.Instantiate<VerticalStack>();
            imageWrapper.ActualDimentions = new Vector3(0.12f, pagar.ActualDimentions.y + 0.02f);
            imageWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;

            EmptySpace image = MyGameObject.Instantiate<EmptySpace>();
            image.ActualDimentions = new Vector3(0.12f, 0.12f);
            image.setBackground("Textures/ElrevanTextures/Icons/iconCandado", true);
            image.MarginProperty.Left = 0.18f;
            image.MarginProperty.Top = -0.08f;
            image.MarginProperty.Bottom = 0.048f;
            imageWrapper.AddChildren(image);
            pagarWrapper.addChildren(0, 0, imageWrapper);
            pagarWrapper.addChildrenSetting(0, 0, verticalSetting);

            VerticalStack buttonWrapper = MyGameObject.Instantiate<VerticalStack>();
            // The button cell takes the menu width minus the icon column, so icon and button
            // together fill one row.
            buttonWrapper.ActualDimentions = new Vector3(menu.ActualDimentions.x - imageWrapper.ActualDimentions.x, pagar.ActualDimentions.y);
            pagar.MarginProperty.Left = -0.18f;
            pagar.MarginProperty.Top = -0.08f;
            buttonWrapper.AddChildren(pagar);
            pagarWrapper.addChildren(1, 0, buttonWrapper);
            pagarWrapper.ActualDimentions = new Vector3(menu.ActualDimentions.x, pagar.ActualDimentions.y);
            verticalSetting.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Center;
            pagarWrapper.addChildrenSetting(1, 0, verticalSetting);
            
            pagar.TapEvent += this.ButtonPagarTapEvent;
            pagarWrapper.MarginProperty.Top = 0.08f;

            vsLeft.AddChildren(pagarWrapper);

            #endregion

            #region Cuerpo tarjetas registradas
            // Right tab: pay with an already affiliated, tokenized card. It has its own form so
            // its validators never block a left-tab payment.
            formularioRight = new Form();

            vsRight = MyGameObject.Instantiate<VerticalStack>();
            vsRight.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

            // Two columns by three rows: phone, amount and card.
            tabla = MyGameObject.Instantiate<StaticGrid>();
            tabla.create(2, 3);

            telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
            telefono.create(p.getEtiqueta("telefono").valor, labelWidth);
            telefono.FontSize = fontSize;
            telefono.AligmentMode = CCText.AlignmentMode.Left;
            telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            telefono.FontColor = MyColors.grayText;
            tabla.addChildren(0, 0, telefono);
            tabla.addChildrenSetting(0, 0, verticalSetting);

            // Same read-only phone as the left tab, but without the negative left margin.
            telefonoRight = MyGameObject.Instantiate<MyCybenoTextInput>();
            telefonoRight.create(MyCybenoTextInput.BackgroundColor.Gray);
            telefonoRight.InputTypeProperty = TextInput.InputType.Numeric;
            telefonoRight.Text = Session.telefono;
            telefonoRight.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            telefonoRight.clearTapEvents();
            telefonoRight.isEditable = false;
            telefonoRight.FontColor = MyColors.blueInput;
            tabla.addChildren(1, 0, telefonoRight);

            formularioRight.addValidator(telefonoRight, new RequiredValidator(p.getEtiqueta("telefonoErrorVacio").valor));
            formularioRight.addValidator(telefonoRight, new LengthValidator(paises.maxNumero, paises.maxNumero, p.getEtiqueta("telefonoError").valor));

            telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
            telefono.create(p.getEtiqueta("importe").valor, labelWidth);
            telefono.FontSize = fontSize;
            telefono.AligmentMode = CCText.AlignmentMode.Justify;
            telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            telefono.FontColor = MyColors.grayText;
            tabla.addChildren(0, 1, telefono);
            tabla.addChildrenSetting(0, 1, verticalSetting);

            importeRight = MyGameObject.Instantiate<MyCybenoTextInput>();
            importeRight.create(MyCybenoTextInput.BackgroundColor.Gray);
            importeRight.InputTypeProperty = TextInput.InputType.NumbersAndPunctuation;
            importeRight.Text = valor;
            importeRight.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            importeRight.FontColor = MyColors.blueInput;
            if (Session.codPais == 506)
            {
                importeRight.clearTapEvents();
                importeRight.isEditable = false;
            }
            tabla.addChildren(1, 1, importeRight);

            // Same parsing rule as the left amount, and it writes the same cantidadImporte field.
            formularioRight.addValidator(importeRight, new CustomValidator(() =>
            {
                try
                {
                    cantidadImporte = double.Parse(importeRight.Text);
                }
                catch (Exception)
                {
                    return false;
                }

                return cantidadImporte > 0;
            }, p.getEtiqueta("importeError").valor));

            telefono = MyGameObject.Instantiate<CybenoBlackTextBox>();
            telefono.create(p.getEtiqueta("tarjeta").valor, labelWidth);
            telefono.FontSize = fontSize;
            telefono.AligmentMode = CCText.AlignmentMode.Left;
            telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            telefono.FontColor = MyColors.grayText;
            tabla.addChildren(0, 2, telefono);
            tabla.addChildrenSetting(0, 2, verticalSetting);

            dropDownOptions = new List<BaseDropDown.DropDownOption>();

            if (tarjetasAfiliadas != null && tarjetasAfiliadas.Count > 0)
            {
                // Cards whose estado is null or not "ACTIVA" in any letter case are left out of
                // the options but stay in tarjetasTokenizadas.
                foreach (TarjetaTokenizadaModel mod in tarjetasAfiliadas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                {
                    dropDownOptions.Add(new BaseDropDown.DropDownOption(mod.token, mod.mascara, mod));
                }
            }

            // The first active token is preselected, or the key is empty when there are no active
            // cards.
            tarjetaRight = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(dropDownOptions, dropDownOptions.Count > 0 ? dropDownOptions[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
            tarjetaRight.setKey(dropDownOptions.Count > 0 ? dropDownOptions[0].key : string.Empty);
            tarjetaRight.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            tarjetaRight.labelColor = MyColors.blueInput;
            tabla.addChildren(1, 2, tarjetaRight);

            vsRight.AddChildren(tabla);

            // Checks that a card is chosen. The message text is shared with the left tab's empty
            // card-number error.
            formularioRight.addValidator(tarjetaRight, new RequiredValidator(p.getEtiqueta("numeroTarjetaErrorVacio").valor));

            pagar = MyGameObject.Instantiate<MyColorButton>();
            pagar.create(p.getEtiqueta("botonPagar").valor, MyColorButton.ButtonColor.Green, 0.54f);

            // The second button on this tab opens the payment-methods page. It handles three
            // cases: an account-less session gets a prompt to register, a DTH login with a prepaid
            // customer loads automatic-debit data first, and everyone else opens the page
            // directly.
            MyColorButton mifp = MyGameObject.Instantiate<MyColorButton>();
            mifp.create(p.getEtiqueta("botonMisFormasDePago").valor, MyColorButton.ButtonColor.Green, 0.54f);
            mifp.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
                {
                    MyMessageBox pop = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                    pop.Callback += delegate (bool response)
                    {
                        if (response)
                        {
                            RegistroUsuario registro = MyGameObject.Instantiate<RegistroUsuario>();

                            registro.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
                            Navigation.navigateForwardTo(registro, Navigation.Effect.HorizontalSlide);
                        }
                    };
                }
                else if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH))
                {
                    // Loads the automatic-debit data, then opens MisFormasPagoPage with both the
                    // card list and that data. The request variable is declared first so the
                    // callback can read its rootObject.
                    RequestConsultaDebitoAutomaticoDTH requestDA = null;

                    requestDA = new RequestConsultaDebitoAutomaticoDTH(Urls.getUrlObtenerDebitoAutomaticoDTH(), () =>
                    {
                        RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
                        // The page is built and navigated to inside the Loading callback, so the
                        // loading message shows while the page is created.
                        MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate (Type t)
                        {
                            MisFormasPagoPage misFormasNativo = MyGameObject.Instantiate<MisFormasPagoPage>();
                            misFormasNativo.create(tarjetasTokenizadas, rootDA);
                            Navigation.navigateForwardTo(misFormasNativo, Navigation.Effect.HorizontalSlide);
                        });
                    }, RequestConsultaDebitoAutomaticoDTH.getPostRootString(), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
                }
                else
                {
                    // Passes tarjetasTokenizadas, which holds inactive cards as well as active
                    // ones.
                    MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate (Type t)
                    {
                        MisFormasPagoPage misFormasNativo = MyGameObject.Instantiate<MisFormasPagoPage>();
                        misFormasNativo.create(tarjetasTokenizadas);
                        Navigation.navigateForwardTo(misFormasNativo, Navigation.Effect.HorizontalSlide);
                    });
                }
            };

            // Pay row for the right tab: padlock icon, then Pay and "mis formas de pago" side by
            // side in a horizontal stack.
            pagarWrapper = MyGameObject.Instantiate<StaticGrid>();
            pagarWrapper.create(2, 1);

            imageWrapper = MyGameObject.Instantiate<VerticalStack>();
            imageWrapper.ActualDimentions = new Vector3(0.12f, pagar.ActualDimentions.y + 0.02f);
            imageWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;

            image = MyGameObject.Instantiate<EmptySpace>();
            image.ActualDimentions = new Vector3(0.12f, 0.12f);
            image.setBackground("Textures/ElrevanTextures/Icons/iconCandado", true);
            imageWrapper.AddChildren(image);
            pagarWrapper.addChildren(0, 0, imageWrapper);

            HorizontalStack horizontalWrapper = MyGameObject.Instantiate<HorizontalStack>();
            horizontalWrapper.ActualDimentions = new Vector3(menu.ActualDimentions.x - imageWrapper.ActualDimentions.x, pagar.ActualDimentions.y);
            pagar.MarginProperty.Right = 0.09f;
            horizontalWrapper.AddChildren(pagar);
            horizontalWrapper.AddChildren(mifp);
            pagarWrapper.addChildren(1, 0, horizontalWrapper);
            pagarWrapper.ActualDimentions = new Vector3(menu.ActualDimentions.x, pagar.ActualDimentions.y);
            pagarWrapper.addChildrenSetting(1, 0, verticalSetting);

            // Same handler as the left Pay button. ButtonPagarTapEvent reads the active tab to
            // decide which form and request to use.
            pagar.TapEvent += this.ButtonPagarTapEvent;
            pagarWrapper.MarginProperty.Bottom = 0.08f;
            pagarWrapper.MarginProperty.Top = 0.08f;

            vsRight.AddChildren(pagarWrapper);
            #endregion

            // Both stacks sit in one horizontal wrapper. Only visibility decides which one the
            // user sees.
            tableWrapper.AddChildren(vsLeft);
            tableWrapper.AddChildren(vsRight);

            // Right-tab-only layout. The balance line takes a larger top margin in place of the
            // hidden tab strip, scaled down on screens 480 pixels high or less.
            if (p.getEtiqueta("tarjetasSinRegistro").valor.Trim().Length == 0)
            {
                vsLeft.Hidden = true;
                vsRight.Hidden = false;
                if(Screen.height <= 480)
                {
                    deuda.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST * 0.5f;
                }
                else
                {
                    deuda.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST * 0.9f;
                }

            }
            else
            {
                // Sizes the wrapper for the larger of the two stacks in each direction, so it
                // holds either tab's content without resizing. The left tab starts visible.
                tableWrapper.ActualDimentions = new Vector3(Mathf.Max(vsLeft.ActualDimentions.x, vsRight.ActualDimentions.x),
                    Mathf.Max(vsLeft.ActualDimentions.y, vsRight.ActualDimentions.y), 1f);
                vsRight.Hidden = true;
            }

            menu.Add(tableWrapper);

            // Adds the finished menu to the page and centers it. This must come after every child
            // is in place, because centering uses the final sizes.
            this.AddChildren(menu);
            this.correctCenter(false);
        }
        #region Events
        /// <summary>
        /// Handler for both Pay buttons. It first reloads the lockout parameter and checks how many
        /// seconds have passed since the last recorded payment. Then it validates the active tab's
        /// form, asks for confirmation, and sends one of four requests chosen by tab and by whether
        /// codPais is 507.
        /// </summary>
        private void ButtonPagarTapEvent(MyGameObject sender, EventArgs e)
        {
            RequestParametro requestParametro = null;
            // The lockout length is fetched from the server on every tap. A null response keeps
            // the value already stored in Session.
            requestParametro = new RequestParametro(Urls.getUrlParametro("CONTROL_COMPONENTES_MMO_ELREVAN_MOBILE",
                "DESABILITAR_BOTON_PAGO"), () =>
            {
                RequestParametro.RootObject parametro = (RequestParametro.RootObject)requestParametro.rootObject;

                if (parametro != null)
                {
                    Session.t_parametroDeshabilitarBoton = parametro.value.Trim();
                }

                // With tiempoBloqueado equal to "N", both numbers stay 0 and the lockout check
                // below always lets the payment go ahead.
                int tiempoEn_segundos = 0;
                int parametroDeshabilitarBotonNum = 0;

                // tiempoBloqueado holds a time of day written as "h:mm:ss tt". Both strings are
                // parsed as times on the same day and subtracted. For example, a stamp 90 seconds
                // before now gives 90, and with a parameter of 300 the user is still blocked.
                if (!Session.tiempoBloqueado.Equals("N"))
                {
                    DateTime theTime = DateTime.Now;
                    string compTime = theTime.ToString("h:mm:ss tt");
                    TimeSpan ts = DateTime.Parse(compTime).Subtract(DateTime.Parse(Session.tiempoBloqueado));
                    tiempoEn_segundos = (int)ts.TotalSeconds;
                    parametroDeshabilitarBotonNum = int.Parse(Session.t_parametroDeshabilitarBoton);
                }

                //Validacion de que si hay un tiempo de espera 

                if (tabbedController.getActiveTab == TabbedController.ActiveTab.Right)
                {
                    // On an invalid form, the first validator message is shown and nothing is
                    // sent.
                    if (formularioRight.isValid())
                    {
                        // Payment goes ahead only when no lockout is recorded or at least the
                        // parameter's number of seconds has passed. Otherwise mostrarBloqueado
                        // shows the remaining wait.
                        if (tiempoEn_segundos >= parametroDeshabilitarBotonNum || Session.tiempoBloqueado.Equals("N"))
                        {
                            // The confirmation joins a header holding the destination phone and a
                            // footer holding moneda plus the amount text exactly as typed.
                            string mensaje = p.getEtiqueta("confirmacionHeader").valor.Replace("@valor", telefonoRight.Text);
                            mensaje += p.getEtiqueta("confirmacionFooter").valor.Replace("@valor", moneda + importeRight.Text);
                            MyMessageBox confirmacion = MyMessageBox.Question(mensaje);
                            confirmacion.Callback += delegate (bool response)
                            {
                                if (response)
                                {
                                    // For 507 the right tab posts JSON with the card token and
                                    // type. The result goes to verificarPagoFactura through
                                    // requestAfiliada.
                                    if (Session.codPais == 507)
                                    {
                                        // The model was attached to each dropdown option when the
                                        // options were built, so the cast gets back the full card
                                        // record for the selected token.
                                        TarjetaTokenizadaModel tarjeta = (TarjetaTokenizadaModel)tarjetaRight.ChosenObject;
                                        RequestFacturaConTarjetaAfiliada.PostRootObject postRequest = new RequestFacturaConTarjetaAfiliada.PostRootObject
                                        {
                                            canal = "ELREVAN",
                                            codArea = "" + Session.codPais,
                                            correoElectronico = Session.email,
                                            monto = importeRight.Text,
                                            numTelefono = Session.telefono,
                                            numTelefonoDestino = telefonoRight.Text,
                                            tarjetaCredito = new RequestFacturaConTarjetaAfiliada.TarjetaCredito
                                            {
                                                tokenTarjeta = tarjeta.token,
                                                tipoTarjeta = tarjeta.tipoTarjeta
                                            },
                                            token = Session.token,
                                            version = Session.versionApps
                                        };
                                        string json = LitJson.JsonMapper.ToJson(postRequest);
                                        requestAfiliada = new RequestFacturaConTarjetaAfiliada(Urls.getUrlFacturaConTarjetaAfiliada(), verificarPagoFactura, json, p.getEtiqueta("botonPagarLoading").valor);
                                    }
                                    else
                                    {
                                        // Other countries pay with an affiliated card through a
                                        // URL-based request. The call is first made with verificar
                                        // = 1.
                                        RequestPagoFactura request = null;
                                        int verificar = 1;
                                        request = new RequestPagoFactura(Urls.getUrlPagoFacturaTarjetaAfiliadaPGPVerificar(telefonoRight.Text, cantidadImporte,
                                            tarjetaRight.chosenKey, verificar), () =>
                                        {
                                            RequestPagoFactura.RootObject rootObject = (RequestPagoFactura.RootObject)request.rootObject;

                                            // Result code "-4006" is shown as a question with the
                                            // server's description, and the payment is repeated
                                            // only if the user accepts.
                                            if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null &&
                                                rootObject.mensaje.codResultado.Equals("-4006"))
                                            {
                                                MyMessageBox pagarMessage = MyMessageBox.Question(rootObject.mensaje.descripcion);
                                                pagarMessage.Callback += delegate (bool respuesta)
                                                {
                                                    if (respuesta)
                                                    {
                                                        // The lambda captures verificar, so setting it to 0
                                                        // before building the new URL sends the second
                                                        // request with the flag cleared.
                                                        verificar = 0;
                                                        new RequestPagoFactura(Urls.getUrlPagoFacturaTarjetaAfiliadaPGPVerificar(telefonoRight.Text, cantidadImporte,
                                                            tarjetaRight.chosenKey, verificar), () =>
                                                        {
                                                            AppEvents.registrarPagoFactura(importeRight.Text);
                                                            if (Navigation.CanNavigateBack)
                                                            {
                                                                // Stamping the current time starts the lockout
                                                                // window that the next Pay tap checks.
                                                                Session.tiempoBloqueado = DateTime.Now.ToString("h:mm:ss tt");

                                                                // Asks the bills page to reload, then returns to the
                                                                // page index stored on Script. Navigation happens
                                                                // only when there is a page to go back to.
                                                                Script.recargarFacturas = true;
                                                                Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                                            }
                                                            // The survey is started whether or not navigation
                                                            // back happened.
                                                            PaisesModel.realizarEncuesta(Session.codPais);

                                                        }, p.getEtiqueta("botonPagarLoading").valor);
                                                    }
                                                };
                                            }
                                            else
                                            {

                                                AppEvents.registrarPagoFactura(importeRight.Text);
                                                if (Navigation.CanNavigateBack)
                                                {
                                                    Session.tiempoBloqueado = DateTime.Now.ToString("h:mm:ss tt");

                                                    Script.recargarFacturas = true;
                                                    Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                                }
                                                PaisesModel.realizarEncuesta(Session.codPais);
                                            }
                                        }, p.getEtiqueta("botonPagarLoading").valor);
                                    }
                                }
                            };
                        }
                        else
                        {
                            mostrarBloqueado();
                        }
                    }
                    else
                    {
                        MyMessageBox.Notification(formularioRight.getFirstErrorMessage());
                    }
                }
                else
                {
                    // Left tab: the same validation and lockout rules as the right tab, using the
                    // left form and inputs.
                    if (formularioLeft.isValid())
                    {
                        if (tiempoEn_segundos >= parametroDeshabilitarBotonNum || Session.tiempoBloqueado.Equals("N"))
                        {
                            string mensaje = p.getEtiqueta("confirmacionHeader").valor.Replace("@valor", telefonoLeft.Text);
                            mensaje += p.getEtiqueta("confirmacionFooter").valor.Replace("@valor", moneda + importeLeft.Text);
                            MyMessageBox confirmacion = MyMessageBox.Question(mensaje);
                            confirmacion.Callback += delegate (bool response)
                            {
                                if (response)
                                {
                                    // For countries other than 507, the left tab asks the server
                                    // for PGP form parameters for the chosen card type and amount,
                                    // then posts them to the hosted payment page in the web view.
                                    if (Session.codPais != 507)
                                    {

                                        UnityEngine.Debug.Log("URL: " + Urls.getUrlParametrosPGPPagoFactura(cantidadImporte,
                                        tarjetaLeft.chosenKey, 0));

                                        // First parameter request with verificar = 1. A "-4006"
                                        // reply leads to a user question and a second request with
                                        // verificar = 0.
                                        RequestParametrosPGP requestPGP = null;
                                        int verificar = 1;
                                        requestPGP = new RequestParametrosPGP(Urls.getUrlParametrosPGPPagoFactura(cantidadImporte,
                                          tarjetaLeft.chosenKey, verificar), () =>
                                          {
                                              RequestParametrosPGP.RootObject rootObject = (RequestParametrosPGP.RootObject)requestPGP.rootObject;

                                              if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null &&
                                                  rootObject.mensaje.codResultado.Equals("-4006"))
                                              {
                                                  MyMessageBox pagarMessage = MyMessageBox.Question(rootObject.mensaje.descripcion);
                                                  pagarMessage.Callback += delegate (bool respuesta)
                                                  {
                                                      if (respuesta)
                                                      {
                                                          RequestParametrosPGP requestPGP1 = null;
                                                          verificar = 0;
                                                          requestPGP1 = new RequestParametrosPGP(Urls.getUrlParametrosPGPPagoFactura(cantidadImporte,
                                                              tarjetaLeft.chosenKey, verificar), () =>
                                                              {
                                                                  RequestParametrosPGP.RootObject rootObject1 = (RequestParametrosPGP.RootObject)requestPGP1.rootObject;

                                                                  // Without parametros there is nothing to post, so
                                                                  // only the server result code is shown and the flow
                                                                  // stops.
                                                                  if (rootObject1.parametros == null)
                                                                  {
                                                                      MyMessageBox.Notification("MSJ: " + rootObject1.mensaje.codResultado);
                                                                      return;
                                                                  }

                                                                  // Builds form data as KEY=value pairs joined by "&".
                                                                  // The values are copied from the server parameters
                                                                  // as they are.
                                                                  StringBuilder postDataPGP = new StringBuilder();
                                                                  postDataPGP.AppendFormat("IDVERSION={0}&", rootObject1.parametros.idVersion);
                                                                  postDataPGP.AppendFormat("IDENTIDAD={0}&", rootObject1.parametros.idEntidad);
                                                                  postDataPGP.AppendFormat("IDCOMERCIO={0}&", rootObject1.parametros.idComercio);
                                                                  postDataPGP.AppendFormat("IPORIGEN={0}&", rootObject1.parametros.ipOrigen);
                                                                  postDataPGP.AppendFormat("IDTM={0}&", rootObject1.parametros.idtm);
                                                                  postDataPGP.AppendFormat("IDPEDIDO={0}&", rootObject1.parametros.idPedido);
                                                                  postDataPGP.AppendFormat("OPCTOKEN={0}&", rootObject1.parametros.opcToken);
                                                                  postDataPGP.AppendFormat("CODPAIS={0}&", rootObject1.parametros.codPais);
                                                                  postDataPGP.AppendFormat("IMPTRANS={0}&", rootObject1.parametros.impTrans);
                                                                  postDataPGP.AppendFormat("CODMON={0}&", rootObject1.parametros.codMon);
                                                                  postDataPGP.AppendFormat("TIMETRANS={0}&", rootObject1.parametros.timeTrans);
                                                                  postDataPGP.AppendFormat("IDIOMA={0}&", rootObject1.parametros.idioma);
                                                                  postDataPGP.AppendFormat("URLOK={0}&", rootObject1.parametros.urlOK);
                                                                  postDataPGP.AppendFormat("URLKO={0}&", rootObject1.parametros.urlKO);
                                                                  postDataPGP.AppendFormat("sNombreEvento={0}&", rootObject1.parametros.sNombreEvento);
                                                                  postDataPGP.AppendFormat("EMAILUSUARIO={0}&", rootObject1.parametros.emailUsuario);
                                                                  postDataPGP.AppendFormat("FIRMTOKEN={0}&", rootObject1.parametros.firmToken);
                                                                  // DESTOKEN is sent only when the server supplied
                                                                  // one.
                                                                  if (rootObject1.parametros.destoken != null)
                                                                  {
                                                                      postDataPGP.AppendFormat("DESTOKEN={0}&", rootObject1.parametros.destoken);
                                                                  }
                                                                  // IDUSUARIO is appended last and without a trailing
                                                                  // "&", so the body never ends in a separator.
                                                                  postDataPGP.AppendFormat("IDUSUARIO={0}", rootObject1.parametros.idUsuario);

                                                                  // Handlers are added with += and never removed, so
                                                                  // every earlier attempt's handler is still attached.
                                                                  // The captured intento makes all of them except the
                                                                  // newest return at once.
                                                                  int intento = ++intentoPagoPGP;
                                                                  webView.OnCompleted += delegate (object webViewSender, Sharer.CompletedEventArgs webViewEventArgs)
                                                                  {
                                                                      if (intento != intentoPagoPGP)
                                                                      {
                                                                          return;
                                                                      }
                                                                      // The completed event carries the URL the payment
                                                                      // page finished on. Without it, the generic response
                                                                      // error is shown.
                                                                      if (webViewEventArgs != null && webViewEventArgs.Object != null)
                                                                      {
                                                                          string urlCallBacked = (string)webViewEventArgs.Object;
                                                                          // The log id comes from the callback URL. A null id
                                                                          // or "-1" means no payment record to query.
                                                                          string logId = MyLibs.MyHelpers.getLogId(urlCallBacked);
                                                                          if (logId != null && !logId.Equals("-1"))
                                                                          {
                                                                              RequestInfoPagoPGP requestInfoPago = null;
                                                                              // Asks the server for the payment details behind the
                                                                              // log id, to get the authorisation number or the
                                                                              // decline reason.
                                                                              requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(logId), () =>
                                                                              {
                                                                                  RequestInfoPagoPGP.RootObject infoPago = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
                                                                                  if (infoPago != null && infoPago.respuestaCobroPGP != null)
                                                                                  {
                                                                                      // The result code is read from the callback URL, not
                                                                                      // from infoPago. "0" and "-3" are both counted as a
                                                                                      // charged payment: "0" shows pagoExitoso, "-3" shows
                                                                                      // errorAcreditacion, each followed by the
                                                                                      // authorisation number.
                                                                                      string codResultado = MyHelpers.getCodResultadoPGP(urlCallBacked);
                                                                                      string resultado = string.Empty;
                                                                                      if (codResultado.Equals("0") || codResultado.Equals("-3"))
                                                                                      {

                                                                                          // The amount is logged with format "#00.00". For
                                                                                          // example, 5 becomes "05.00" and 123.4 becomes
                                                                                          // "123.40".
                                                                                          AppEvents.registrarPagoFactura(cantidadImporte.ToString("#00.00"));

                                                                                          resultado = string.Format("{0} {1}", codResultado.Equals("0") ?
                                                                                              p.getEtiqueta("pagoExitoso").valor : p.getEtiqueta("errorAcreditacion").valor,
                                                                                              p.getEtiqueta("numAutorizacion").valor.Replace("@valor", infoPago.respuestaCobroPGP.numAut));
                                                                                      }
                                                                                      else
                                                                                      {
                                                                                          // A failed charge shows the server's mensaje_error,
                                                                                          // or the errorCobro label when that is null,
                                                                                          // followed by codResolucion.
                                                                                          resultado = string.Format("{0} MSJ: {1}", infoPago.respuestaCobroPGP.mensaje_error != null ?
                                                                                             infoPago.respuestaCobroPGP.mensaje_error : p.getEtiqueta("errorCobro").valor,
                                                                                             infoPago.respuestaCobroPGP.codResolucion);
                                                                                      }

                                                                                      MyMessageBox msg = MyMessageBox.Notification(resultado);
                                                                                      // Navigation, lockout and survey happen only after
                                                                                      // the user closes the message, and only for the two
                                                                                      // charged codes. The message box is then destroyed.
                                                                                      msg.Callback += delegate (bool resp)
                                                                                      {

                                                                                          if (Navigation.CanNavigateBack)
                                                                                          {
                                                                                              if (codResultado.Equals("0")  || codResultado.Equals("-3"))
                                                                                              {
                                                                                                  Session.tiempoBloqueado = DateTime.Now.ToString("h:mm:ss tt");

                                                                                                  Script.recargarFacturas = true;
                                                                                                  Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                                                                                  PaisesModel.realizarEncuesta(Session.codPais);
                                                                                              }
                                                                                          }
                                                                                          msg.destroy();
                                                                                      };
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      // infoPago or its respuestaCobroPGP is missing, so
                                                                                      // the default result code is shown.
                                                                                      MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                                                                                  }

                                                                              }, p.getEtiqueta("botonPagarLoading").valor);
                                                                          }
                                                                          else
                                                                          {
                                                                              MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                                                                          }
                                                                      }
                                                                      else
                                                                      {
                                                                          MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                                                                      }
                                                                  };

                                                                  // Loads urlpgp with the built form data. Completion
                                                                  // comes back through the OnCompleted handler
                                                                  // attached just above.
                                                                  webView.Init(webView.gameObject.name, rootObject1.parametros.urlpgp, postDataPGP.ToString());
                                                              }, p.getEtiqueta("botonComprarLoading").valor);
                                                      }
                                                  };
                                              }
                                              else
                                              {
                                                  // No "-4006" on the first request: its own
                                                  // parameters are used directly.
                                                  if (rootObject.parametros == null)
                                                  {
                                                      MyMessageBox.Notification("MSJ: " + rootObject.mensaje.codResultado);
                                                      return;
                                                  }

                                                  StringBuilder postDataPGP = new StringBuilder();
                                                  postDataPGP.AppendFormat("IDVERSION={0}&", rootObject.parametros.idVersion);
                                                  postDataPGP.AppendFormat("IDENTIDAD={0}&", rootObject.parametros.idEntidad);
                                                  postDataPGP.AppendFormat("IDCOMERCIO={0}&", rootObject.parametros.idComercio);
                                                  postDataPGP.AppendFormat("IPORIGEN={0}&", rootObject.parametros.ipOrigen);
                                                  postDataPGP.AppendFormat("IDTM={0}&", rootObject.parametros.idtm);
                                                  postDataPGP.AppendFormat("IDPEDIDO={0}&", rootObject.parametros.idPedido);
                                                  postDataPGP.AppendFormat("OPCTOKEN={0}&", rootObject.parametros.opcToken);
                                                  postDataPGP.AppendFormat("CODPAIS={0}&", rootObject.parametros.codPais);
                                                  postDataPGP.AppendFormat("IMPTRANS={0}&", rootObject.parametros.impTrans);
                                                  postDataPGP.AppendFormat("CODMON={0}&", rootObject.parametros.codMon);
                                                  postDataPGP.AppendFormat("TIMETRANS={0}&", rootObject.parametros.timeTrans);
                                                  postDataPGP.AppendFormat("IDIOMA={0}&", rootObject.parametros.idioma);
                                                  postDataPGP.AppendFormat("URLOK={0}&", rootObject.parametros.urlOK);
                                                  postDataPGP.AppendFormat("URLKO={0}&", rootObject.parametros.urlKO);
                                                  postDataPGP.AppendFormat("sNombreEvento={0}&", rootObject.parametros.sNombreEvento);
                                                  postDataPGP.AppendFormat("EMAILUSUARIO={0}&", rootObject.parametros.emailUsuario);
                                                  postDataPGP.AppendFormat("FIRMTOKEN={0}&", rootObject.parametros.firmToken);
                                                  // This path also sends sIdWindow, which the
                                                  // parameters from the confirmed second request do
                                                  // not include.
                                                  postDataPGP.AppendFormat("sIdWindow={0}&", rootObject.parametros.sIdWindow);
                                                  if (rootObject.parametros.destoken != null)
                                                  {
                                                      postDataPGP.AppendFormat("DESTOKEN={0}&", rootObject.parametros.destoken);
                                                  }
                                                  postDataPGP.AppendFormat("IDUSUARIO={0}", rootObject.parametros.idUsuario);

                                                  // Same guard as the confirmed path: only the handler
                                                  // for the newest attempt reacts.
                                                  int intento = ++intentoPagoPGP;
                                                  webView.OnCompleted += delegate (object webViewSender, Sharer.CompletedEventArgs webViewEventArgs)
                                                  {
                                                      if (intento != intentoPagoPGP)
                                                      {
                                                          return;
                                                      }
                                                      if (webViewEventArgs != null && webViewEventArgs.Object != null)
                                                      {
                                                          string urlCallBacked = (string)webViewEventArgs.Object;
                                                          string logId = MyLibs.MyHelpers.getLogId(urlCallBacked);
                                                          if (logId != null && !logId.Equals("-1"))
                                                          {
                                                              RequestInfoPagoPGP requestInfoPago = null;
                                                              requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(logId), () =>
                                                              {
                                                                  RequestInfoPagoPGP.RootObject infoPago = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
                                                                  if (infoPago != null && infoPago.respuestaCobroPGP != null)
                                                                  {
                                                                      string codResultado = MyLibs.MyHelpers.getCodResultadoPGP(urlCallBacked);
                                                                      string resultado = string.Empty;
                                                                      if (codResultado.Equals("0")|| codResultado.Equals("-3"))
                                                                      {

                                                                          AppEvents.registrarPagoFactura(cantidadImporte.ToString("#00.00"));

                                                                          resultado = string.Format("{0} {1}", codResultado.Equals("0") ?
                                                                              p.getEtiqueta("pagoExitoso").valor : p.getEtiqueta("errorAcreditacion").valor,
                                                                              p.getEtiqueta("numAutorizacion").valor.Replace("@valor", infoPago.respuestaCobroPGP.numAut));
                                                                      }
                                                                      else
                                                                      {
                                                                          resultado = string.Format("{0} MSJ: {1}", infoPago.respuestaCobroPGP.mensaje_error != null ?
                                                                             infoPago.respuestaCobroPGP.mensaje_error : p.getEtiqueta("errorCobro").valor,
                                                                             infoPago.respuestaCobroPGP.codResolucion);
                                                                      }

                                                                      MyMessageBox msg = MyMessageBox.Notification(resultado);
                                                                      msg.Callback += delegate (bool resp)
                                                                      {

                                                                          if (Navigation.CanNavigateBack)
                                                                          {
                                                                              if (codResultado.Equals("0") || codResultado.Equals("-3"))
                                                                              {
                                                                                  Session.tiempoBloqueado = DateTime.Now.ToString("h:mm:ss tt");

                                                                                  Script.recargarFacturas = true;
                                                                                  Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                                                                  PaisesModel.realizarEncuesta(Session.codPais);
                                                                              }
                                                                          }
                                                                          msg.destroy();
                                                                      };
                                                                  }
                                                                  else
                                                                  {
                                                                      MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                                                                  }

                                                              }, p.getEtiqueta("botonPagarLoading").valor);
                                                          }
                                                          else
                                                          {
                                                              MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                                                          }
                                                      }
                                                      else
                                                      {
                                                          MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                                                      }
                                                  };

                                                  // Starts the hosted payment. Its result is handled
                                                  // by the newest OnCompleted handler above.
                                                  webView.Init(webView.gameObject.name, rootObject.parametros.urlpgp, postDataPGP.ToString());

                                              }
                                          }, p.getEtiqueta("botonPagarLoading").valor);

                                    }
                                    else {
                                        // For 507 the left tab sends the typed card data in the
                                        // URL request. The flag is true first and false on the
                                        // retry that follows a "-4006" confirmation.
                                        RequestPagoFactura request = null;
                                     request = new RequestPagoFactura(Urls.getUrlPagoFactura(telefonoLeft.Text, cantidadImporte,
                                    numeroTarjeta.Text, expiraMes.chosenKey, expiraAnio.chosenKey, cvv.Text, tarjetaLeft.chosenKey, true, nombreTitular.Text), () =>
                                    {
                                         RequestPagoFactura.RootObject rootObject = (RequestPagoFactura.RootObject)request.rootObject;

                                         // "-4006" asks the user to confirm using the server's
                                         // text. Any other response goes straight to the
                                         // completion steps.
                                         if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null &&
                                          rootObject.mensaje.codResultado.Equals("-4006"))
                                         {
                                             MyMessageBox msg = MyMessageBox.Question(rootObject.mensaje.descripcion);
                                             msg.Callback += delegate (bool respuesta)
                                             {
                                                 if (respuesta)
                                                 {
                                                     // Repeats the same request with the flag false,
                                                     // using the field values as they are when the user
                                                     // accepts.
                                                     new RequestPagoFactura(Urls.getUrlPagoFactura(telefonoLeft.Text, cantidadImporte,
                                                   numeroTarjeta.Text, expiraMes.chosenKey, expiraAnio.chosenKey, cvv.Text, tarjetaLeft.chosenKey, false, nombreTitular.Text), () =>
                                                     {
                                                         AppEvents.registrarPagoFactura(cantidadImporte.ToString());
                                                         if (Navigation.CanNavigateBack)
                                                         {
                                                             Script.recargarFacturas = true;
                                                             Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                                         }
                                                         PaisesModel.realizarEncuesta(Session.codPais);

                                                     }, p.getEtiqueta("botonPagarLoading").valor);
                                                 }
                                             };
                                         }
                                         else
                                         {

                                             // Logs the payment, stamps the lockout time, and
                                             // reloads and returns as in the other success paths.
                                             AppEvents.registrarPagoFactura(cantidadImporte.ToString());
                                             if (Navigation.CanNavigateBack)
                                             {
                                                 Session.tiempoBloqueado = DateTime.Now.ToString("h:mm:ss tt");

                                                 Script.recargarFacturas = true;
                                                 Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                             }
                                             PaisesModel.realizarEncuesta(Session.codPais);
                                         }
                                     }, p.getEtiqueta("botonPagarLoading").valor);
                                    }
                                }
                            };
                        }
                        else
                        {
                            mostrarBloqueado();
                        }
                    }
                    else
                    {
                        MyMessageBox.Notification(formularioLeft.getFirstErrorMessage());
                    }
                }

            }, string.Empty);

        }

        /// <summary>
        /// Callback for the 507 right-tab payment. It reads requestAfiliada's response and handles,
        /// in order: a refreshed session token, success "0", a one-time "-2203" reconfirmation, a
        /// message the server marks to be shown, and any other result. Outside 507 with the right
        /// tab active it does nothing.
        /// </summary>
        private void verificarPagoFactura()
        {
            if (Session.codPais == 507 && tabbedController.getActiveTab == TabbedController.ActiveTab.Right)
            {
                // A missing request or response shows the default error, and the survey starts
                // when that message closes.
                if (requestAfiliada != null && requestAfiliada.rootObject != null)
                {
                    try
                    {
                        // The cast and every branch below are inside the try. A wrong response
                        // type, or a null mensaje reaching the last branch, ends in the catch's
                        // default error.
                        RequestFacturaConTarjetaAfiliada.RootObject rootObject = (RequestFacturaConTarjetaAfiliada.RootObject)requestAfiliada.rootObject;

                        // A non-empty token in the response replaces Session.token, so later
                        // requests send the new one.
                        if (rootObject.token != null && rootObject.token.Trim().Length > 0)
                        {
                            Session.token = rootObject.token;
                        }

                        // Success shows the server's description. Logging, reload, navigation
                        // back, destroying the box and the survey wait until the user closes it.
                        if (rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals("0"))
                        {
                            MyMessageBox msg = MyMessageBox.Notification(rootObject.mensaje.descripcion);
                            msg.Callback += delegate (bool response)
                            {
                                AppEvents.registrarPagoFactura(importeRight.Text);
                                if (Navigation.CanNavigateBack)
                                {
                                    Script.recargarFacturas = true;
                                    Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                }

                                msg.destroy();
                                PaisesModel.realizarEncuesta(Session.codPais);

                            };
                        }
                        else if (rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals("-2203") && revalidar)
                        {
                            // Cleared before the question is shown, so a second "-2203" from the
                            // retry does not prompt again and falls to the later branches.
                            revalidar = false;
                            MyMessageBox pagarMessage = MyMessageBox.Question(rootObject.mensaje.descripcion);
                            pagarMessage.Callback += delegate (bool response)
                            {
                                if (response)
                                {
                                    // Rebuilds the request from the card selected now, and reads
                                    // the amount and phone again at the moment the user accepts.
                                    TarjetaTokenizadaModel tarjeta = (TarjetaTokenizadaModel)tarjetaRight.ChosenObject;
                                    RequestFacturaConTarjetaAfiliada.PostRootObject postRequest = new RequestFacturaConTarjetaAfiliada.PostRootObject
                                    {
                                        canal = "ELREVAN",
                                        codArea = "" + Session.codPais,
                                        correoElectronico = Session.email,
                                        monto = importeRight.Text,
                                        numTelefono = Session.telefono,
                                        numTelefonoDestino = telefonoRight.Text,
                                        tarjetaCredito = new RequestFacturaConTarjetaAfiliada.TarjetaCredito
                                        {
                                            tokenTarjeta = tarjeta.token,
                                            tipoTarjeta = tarjeta.tipoTarjeta
                                        },
                                        token = Session.token,
                                        version = Session.versionApps
                                    };
                                    string json = LitJson.JsonMapper.ToJson(postRequest);
                                    // Sends to the endpoint without verification and reuses this
                                    // method as the callback, so the retry's result goes through
                                    // the same branches.
                                    requestAfiliada = new RequestFacturaConTarjetaAfiliada(Urls.getUrlFacturaConTarjetaAfiliadaSinVerificar(), verificarPagoFactura, json, p.getEtiqueta("botonPagarLoading").valor);
                                }
                            };
                        }
                        else if (rootObject.mensaje != null && rootObject.mensaje.mostrar != null && rootObject.mensaje.mostrar.Equals("1") && rootObject.mensaje.descripcion != null)
                        {
                            // When mostrar is "1", the server's own description is shown with the
                            // code. After closing, "-1107" logs the user out and any other code
                            // starts the survey.
                            MyMessageBox.Notification(rootObject.mensaje.descripcion + " MSJ: " + rootObject.mensaje.codResultado).Callback += delegate (bool response)
                            {
                                if (!rootObject.mensaje.codResultado.Equals("-1107"))
                                {
                                    PaisesModel.realizarEncuesta(Session.codPais);
                                }
                                else
                                {
                                    Coroutiner.StartCoroutine(Script.logout());
                                }
                            };
                        }
                        else
                        {
                            if (rootObject.mensaje.codResultado == null)
                            {
                                // A null code is replaced with the default, so the message and the
                                // "-1107" check below have a value to use.
                                rootObject.mensaje.codResultado = MyHelpers.codResultadoDefault;
                            }
                            // Generic response error with the code. On close, "-1107" starts the
                            // logout coroutine, otherwise the survey runs.
                            MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + rootObject.mensaje.codResultado).Callback += delegate (bool response)
                            {
                                if (!rootObject.mensaje.codResultado.Equals("-1107"))
                                {
                                    PaisesModel.realizarEncuesta(Session.codPais);
                                }
                                else
                                {
                                    Coroutiner.StartCoroutine(Script.logout());
                                }
                            };
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception above ends here with the default error, followed by the
                        // survey when the message closes.
                        MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault).Callback += delegate (bool response)
                        {
                            PaisesModel.realizarEncuesta(Session.codPais);
                        };
                    }
                }
                else
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault).Callback += delegate (bool response)
                    {
                        PaisesModel.realizarEncuesta(Session.codPais);
                    };
                }
            }
        }
        #endregion
        /// <summary>
        /// Reloads the lockout length and, if the user is still inside the window since the last
        /// recorded payment, shows how long remains. If the window has passed, nothing is shown.
        /// ButtonPagarTapEvent calls it once it has found the user blocked.
        /// </summary>
        public void mostrarBloqueado()
        {
            RequestParametro requestParametro = null;
            requestParametro = new RequestParametro(Urls.getUrlParametro("CONTROL_COMPONENTES_MMO_ELREVAN_MOBILE", 
                "DESABILITAR_BOTON_PAGO"), () =>
            {
                RequestParametro.RootObject parametro = (RequestParametro.RootObject)requestParametro.rootObject;

                if (parametro != null)
                {
                    Session.t_parametroDeshabilitarBoton = parametro.value.Trim();
                }

                int tiempoEn_segundos = 0;
                int parametroDeshabilitarBotonNum = 0;
                string tiempoFinEscribir = string.Empty;
                int segundos = 0;

                // "N" means no payment has been recorded, so nothing is computed and the wait is
                // treated as over.
                if (!Session.tiempoBloqueado.Equals("N"))
                {
                    DateTime theTime = DateTime.Now;
                    string compTime = theTime.ToString("h:mm:ss tt");
                    TimeSpan ts = DateTime.Parse(compTime).Subtract(DateTime.Parse(Session.tiempoBloqueado));
                    Debug.Log("valor de parametro " + Session.t_parametroDeshabilitarBoton);
                    tiempoEn_segundos = (int)ts.TotalSeconds;
                    parametroDeshabilitarBotonNum = int.Parse(Session.t_parametroDeshabilitarBoton);
                    // Remaining wait. For example, a parameter of 300 with 90 seconds passed
                    // leaves 210.
                    segundos = parametroDeshabilitarBotonNum - tiempoEn_segundos;
                }

                //Validacion de que si hay un tiempo de espera 
                if (tiempoEn_segundos >= parametroDeshabilitarBotonNum || Session.tiempoBloqueado.Equals("N"))
                {
                    //Accion si ya paso el tiempo de espera
                    Debug.Log("(ELREVAN)------------------------------------REALIZAR CODIGO NORMAL");
                }
                else
                {
                    //mostrar mensaje de espera
                    string tiempoFinEscribirEs = string.Empty;
                    // segundos / 60 is integer division done before the result becomes a double.
                    // 210 gives 3, and 3700 gives 61.
                    double mins = segundos / 60;

                    // Minutes are shown only when the whole-minute count reaches 60, i.e. 3600
                    // seconds or more. For example, 3700 shows "61 Minutos", while 210 shows "210
                    // Segundos".
                    if (mins >= 60)
                    {
                        tiempoFinEscribir = mins.ToString();
                        tiempoFinEscribirEs = "Minutos";
                    }
                    else
                    {
                        tiempoFinEscribir = segundos.ToString();
                        tiempoFinEscribirEs = "Segundos";
                        
                    }
                    string Titulo = p.getEtiqueta("TituloBloqueoFacturas").valor;
                    // The message is the TituloBloqueoFacturas label followed by the number and a
                    // fixed Spanish unit word.
                    MyMessageBox.Notification(Titulo + " " + tiempoFinEscribir + " " + tiempoFinEscribirEs);
                    Debug.Log("(ELREVAN)------------------------------------ESTA BLOQUEADO");
                }
            }, string.Empty);
           
        }
    }
}
