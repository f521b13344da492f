/*
 * Builds an order-summary page for a sign-up flow: package, decoder and extra-decoder prices, a
 * total, customer and installation details, a tappable terms annex, and Cancel/Accept buttons.
 * Accepting first makes sure the terms have been loaded and accepted in a popup. It then posts a
 * terms confirmation built from the session or the shared FormsDataRegistroDTH singleton, and on
 * result code "0" requests a PIN and opens the PIN page. State shared across steps lives in that
 * singleton: codigoContrato is filled by the popup's accept callback before confirmarTerminos
 * sends it, and terminosConfirmados lets a repeated accept skip the confirmation request. create
 * must run first, since it resets those flags and builds every control.
 */
using UnityEngine;
using System;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using LitJson;

namespace Scripts.Pages
{
    public class CybenoTvResumenCompraPage : MyPage
    {
        /// <summary>
        /// Terms popup, created lazily by createPopUp and shared by the annex row, the Accept
        /// button and navigatedBackFromPage. A new createPopUp call overwrites this reference.
        /// </summary>
        PopupTerminosYCondiciones popUp;
        /// <summary>
        /// Kept as a field so verificarServicio, which runs from the request's callback, can read
        /// the response from its rootObject.
        /// </summary>
        RequestConfirmarTerminosDTH requestConfirmacion;
        /// <summary>
        /// Set in create; navigateToNextPage uses it to choose where the phone number for the PIN
        /// request comes from.
        /// </summary>
        CybenoTvStage01Page.OpType opType;

        /// <summary>
        /// Terms response cache. It is filled by the first successful terms request, and later taps
        /// reuse it instead of requesting again.
        /// </summary>
        RequestObtenerTerminosDTH.RootObject terminosRootObject;

        public override void navigatedToPage ()
        {
            // Each of the four navigation overrides runs the base behaviour first. For a user who
            // is not logged in, it then turns the top-bar icon back on, so the icon shows on every
            // transition into or out of this page.
            base.navigatedToPage();
            if (!DataModels.Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }
        }

        public override void navigatedBackToPage ()
        {
            base.navigatedBackToPage();
            if (!DataModels.Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }
        }

        public override void navigatedFromPage()
        {
            base.navigatedFromPage();
            if (!DataModels.Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }
        }

        public override void navigatedBackFromPage(bool destroy)
        {
            base.navigatedBackFromPage(destroy);
            if (!DataModels.Session.logueado)
            {
                TopBar.icono.gameObject.SetActive(true);
            }
            // Leaving backwards destroys the popup's GameObject. The popup is a separate object
            // rather than a child of this page.
            if (popUp != null)
            {
                GameObject.Destroy(popUp.gameObject);
            }
        }
        private void navigateToNextPage()
        {
            // Setting this flag before branching means a later confirmarTerminos call on this page
            // jumps straight here without posting the confirmation again. Only create resets the
            // flag.
            FormsDataRegistroDTH.getInstance().terminosConfirmados = true;
            // For a new plan, the contact number is asked for in a popup. For any other op type,
            // it comes from the session when logged in or from the number already stored in the
            // form data.
            if (opType == CybenoTvStage01Page.OpType.NuevoPlan)
            {
                PopupIngresarNumeroDTH popUpNumero = MyGameObject.Instantiate<PopupIngresarNumeroDTH>();
                popUpNumero.create(delegate
                {
                    // Declared as null first because the callback lambda refers to request inside
                    // its own initializer, which C# only allows for an already declared variable.
                    RequestPinDTH request = null;
                    request = new RequestPinDTH(Urls.getUrlPinMessage(popUpNumero.numero), delegate
                    {
                        // The typed number is stored as the contact number only inside the PIN
                        // response callback, so it is not recorded unless that callback runs.
                        FormsDataRegistroDTH.getInstance().cuentaNumeroContacto = popUpNumero.numero;
                        RequestPinDTH.RootObject rootObject = request.rootObject as RequestPinDTH.RootObject;
                        CybenoTvPinPage pinPage = MyGameObject.Instantiate<CybenoTvPinPage>();
                        pinPage.create(rootObject);
                        Navigation.navigateForwardTo(pinPage);
                    }, new EtiquetasModel(CodPantalla.contratacionDTH, "pinNuevoUsuario").valor);
                });
            }
            else
            {
                RequestPinDTH request = null;
                string phone = string.Empty;
                if (DataModels.Session.logueado)
                {
                    phone = DataModels.Session.telefono;
                }
                else
                {
                    phone = FormsDataRegistroDTH.getInstance().cuentaNumeroContacto;
                }
                request = new RequestPinDTH(Urls.getUrlPinMessage(phone), delegate
                {
                    RequestPinDTH.RootObject rootObject = request.rootObject as RequestPinDTH.RootObject;
                    CybenoTvPinPage pinPage = MyGameObject.Instantiate<CybenoTvPinPage>();
                    pinPage.create(rootObject);
                    Navigation.navigateForwardTo(pinPage);
                }, new EtiquetasModel(CodPantalla.contratacionDTH, "pinNuevoUsuario").valor);
            }
        }

        private void verificarServicio()
        {
            // The cast with "as" yields null if the response is of another type. Every check below
            // then treats that case as a failure.
            RequestConfirmarTerminosDTH.RootObject rootObject = requestConfirmacion.rootObject as RequestConfirmarTerminosDTH.RootObject;
            try
            {
                // Builds an optional suffix holding the server's result code, for example " MSJ:
                // 5" when codResultado is "5". The suffix is empty when any level of the response
                // is null.
                string detalle = rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null ? " MSJ: " + rootObject.mensaje.codResultado : string.Empty;
                // Only the exact string "0" counts as success. Any other code, a missing code, or
                // a missing response shows the error message with the suffix.
                if (rootObject != null &&
                    rootObject.mensaje != null &&
                    rootObject.mensaje.codResultado != null && 
                    rootObject.mensaje.codResultado.Equals("0"))
                {
                    navigateToNextPage();
                }
                else
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "errorConfirmacionTerminos").valor +  detalle, "Aceptar", "Cybeno");
                }
                
            }
            catch (Exception e)
            {
                // The catch rebuilds the same suffix and shows the same error notification, so an
                // exception during navigation is reported to the user like a rejected
                // confirmation.
                string detalle = rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null ? " MSJ: " + rootObject.mensaje.codResultado : string.Empty;
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "errorConfirmacionTerminos").valor + detalle, "Aceptar", "Cybeno");
            }
        }

        private void confirmarTerminos()
        {
            // Short-circuits when the terms were already confirmed during this create cycle. This
            // happens, for example, after navigating back to this page from the PIN step and
            // tapping Accept again.
            if (FormsDataRegistroDTH.getInstance().terminosConfirmados)
            {
                navigateToNextPage();
                return;
            }
            RequestConfirmarTerminosDTH.RequestRootObject requestRootObject = new RequestConfirmarTerminosDTH.RequestRootObject();
            requestRootObject.aceptaTerminos = true;
            requestRootObject.canal = "ELREVAN";
            // Request fields come from the session when logged in, and otherwise from the values
            // entered earlier in the form data. numContrato relies on codigoContrato, which the
            // popup's accept callback fills in.
            requestRootObject.codPais = DataModels.Session.codPais.ToString();
            if (DataModels.Session.logueado)
            {
                requestRootObject.correoElectronico = DataModels.Session.email;
            }
            else
            {
                requestRootObject.correoElectronico = FormsDataRegistroDTH.getInstance().cuentaCorreo;
            }
            requestRootObject.numContrato = FormsDataRegistroDTH.getInstance().codigoContrato;
            // Serialized with LitJson, so the JSON property names follow the field names of
            // RequestRootObject.
            string json = JsonMapper.ToJson(requestRootObject);

            // The response is handled in verificarServicio through the requestConfirmacion field,
            // so the field is assigned here before any response can be read.
            requestConfirmacion = new RequestConfirmarTerminosDTH(Urls.getUrlConfirmarTerminos(), delegate
            {
                verificarServicio();
            }, json, new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoConfirmacionTerminos").valor);
        }

        /// <summary>
        /// goToNextPage decides whether accepting the popup also starts the confirmation. The
        /// Accept button passes true; the annex row passes false, so it only displays the terms.
        /// </summary>
        private void createPopUp(bool goToNextPage = false)
        {
            
            popUp = MyGameObject.Instantiate<PopupTerminosYCondiciones>();
            popUp.create(delegate
            {
                // Reads terminosRootObject without a null check, so callers only call createPopUp
                // after the terms have been fetched or cached. This contract number becomes
                // numContrato in the confirmation request.
                FormsDataRegistroDTH.getInstance().codigoContrato = terminosRootObject.numContrato;
                popUp.Hidden = true;
                if (goToNextPage)
                {
                    confirmarTerminos();
                }
            }, "  ", terminosRootObject.condiciones
            , new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaChkBoxPopUpTerminos").valor,
            new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaAceptarPopUpTerminos").valor,
            new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaCancelarPopUpTerminos").valor,
            new EtiquetasModel(CodPantalla.contratacionDTH, "errorPopUpTerminos").valor);
        }

        /// <summary>
        /// Must be called once after instantiation. It records the op type, clears both terms flags
        /// in the shared form data for this purchase attempt, and then builds the whole layout.
        /// </summary>
        public void create(CybenoTvStage01Page.OpType opType = CybenoTvStage01Page.OpType.NuevoPlan)
        {
            this.opType = opType;
            FormsDataRegistroDTH.getInstance().terminosConfirmados = false;
            FormsDataRegistroDTH.getInstance().terminosAceptados = false;
            PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);
            init(pantalla.getEtiqueta("tituloPagina").valor.Trim());

            Menu menu = MyGameObject.Instantiate<Menu>();
            VerticalStack vStack = MyGameObject.Instantiate<VerticalStack>();
            // Children are laid out from the bottom. Near the end, the stack is stretched to at
            // least the page height.
            vStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            float margin = 0.04f;

            //---SPACE------BEFORE--------------NAVIGATION-CIRCLES-------
            EmptySpace space1 = MyGameObject.Instantiate<EmptySpace>();
            // A fixed 0.4-tall spacer that also hosts the step indicator, scaled to 75%.
            space1.ActualDimentions = new Vector3(vStack.ActualDimentions.x, 0.4f);
            vStack.AddChildren(space1);
            CircleNavigationControl circleNavigation = MyGameObject.Instantiate<CircleNavigationControl>();
            circleNavigation.create(5, 4);
            circleNavigation.transform.localScale = Vector3.one * 0.75f;
            space1.AddChildren(circleNavigation);

            //---------------TITLE--------------------
            CybenoBoldWhiteTextBox title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            title.create(pantalla.getEtiqueta("tituloResumenPedido").valor
                , ActualDimentions.x * 0.8f, 0);
            title.FontColor = MyColors.facturasBlue;
            title.MarginProperty.Bottom = 0.045f;
            vStack.AddChildren(title);
            //----------------TEXT-WHITE-BOX--------------
            float width = ActualDimentions.x * 0.9f;
            
            VerticalStack summaryContainer = MyGameObject.Instantiate<VerticalStack>();

            title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            title.create(pantalla.getEtiqueta("tituloDetallesServicio").valor
                , width * 0.9f, 0);
            title.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(title);

            HorizontalStack row = MyGameObject.Instantiate<HorizontalStack>();
            TextBox itemText = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // Null values from the form data are replaced by empty strings throughout the summary,
            // so a missing entry leaves a blank cell rather than failing.
            string paqueteNombre = FormsDataRegistroDTH.getInstance().paqueteId != null ? FormsDataRegistroDTH.getInstance().paqueteId : string.Empty;
            itemText.create(paqueteNombre
                , width * 0.9f * 0.7f, 0);
            itemText.FontColor = MyColors.barGray;
            row.AddChildren(itemText);
            itemText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            string paquetePrecio = FormsDataRegistroDTH.getInstance().paquetePrecio != null ? FormsDataRegistroDTH.getInstance().paquetePrecio : string.Empty;
            itemText.create(paquetePrecio
                , width * 0.9f * 0.3f, 0);
            itemText.FontColor = MyColors.barGray;
            itemText.AligmentMode = CCText.AlignmentMode.Right;
            row.AddChildren(itemText);
            summaryContainer.AddChildren(row);

            RequestObtenerDecos.Deco decodificador = FormsDataRegistroDTH.getInstance().decodificador;
            row = MyGameObject.Instantiate<HorizontalStack>();
            itemText = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            string decodificadorNombre = decodificador != null && decodificador.titulo != null ? decodificador.titulo : string.Empty;
            itemText.create(decodificadorNombre
                , width * 0.9f * 0.7f, 0);
            itemText.FontColor = MyColors.barGray;
            row.AddChildren(itemText);
            itemText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            // The price text is the currency, a space, and the price with two decimals. For
            // example, moneda "USD" and precio 5 give "USD 5.00". With no decoder, the text is a
            // single space.
            string decodificadorPrecio = decodificador != null && decodificador.moneda != null ? decodificador.moneda : string.Empty;
            decodificadorPrecio += " " + (decodificador != null ? decodificador.precio.ToString("0.00") : string.Empty);
            itemText.create(decodificadorPrecio
                , width * 0.9f * 0.3f, 0);
            itemText.FontColor = MyColors.barGray;
            itemText.AligmentMode = CCText.AlignmentMode.Right;
            row.AddChildren(itemText);
            summaryContainer.AddChildren(row);

            int decosSimples = FormsDataRegistroDTH.getInstance().decoSimple;
            int decosHibridos = FormsDataRegistroDTH.getInstance().decoHibrido;
            FormsDataRegistroDTH data = FormsDataRegistroDTH.getInstance();
            double costoDecosSimples = 0;
            double costoHibrido = 0;


            // Extra simple decoders are priced from the first catalogue entry with tipo_equipo "A"
            // and tipo_deco "Z". The cost is count times that entry's price; for example, 3 at
            // 12.50 gives 37.50.
            if (decosSimples > 0)
            {
                // The lookup runs only when the catalogue has at least two entries. If it is
                // skipped or finds no match, the cost stays 0 and the row still shows "0.00".
                if (data.decodificadores != null && data.decodificadores.Length >= 2)
                {
                    for (int i = 0; i < data.decodificadores.Length; i++)
                    {
                        if (data.decodificadores[i].tipo_equipo.Equals("A")
                            && data.decodificadores[i].tipo_deco.Equals("Z"))
                        {
                            costoDecosSimples = decosSimples * data.decodificadores[i].precio;
                            break;
                        }
                    }
                }

                row = MyGameObject.Instantiate<HorizontalStack>();
                itemText = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                // The label template's "@valor" placeholder is replaced by the decoder count.
                string cantidadDecosSimples = pantalla.getEtiqueta("resumenSimplesTotales").valor.Replace("@valor", decosSimples.ToString());
                itemText.create(cantidadDecosSimples
                    , width * 0.9f * 0.7f, 0);
                itemText.FontColor = MyColors.barGray;
                row.AddChildren(itemText);
                itemText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
                // The currency comes from the selected main decoder, not from the matched
                // catalogue entry.
                string precioDecosSimples = (decodificador != null ? decodificador.moneda : string.Empty) + " " + costoDecosSimples.ToString("0.00");
                itemText.create(precioDecosSimples
                    , width * 0.9f * 0.3f, 0);
                itemText.FontColor = MyColors.barGray;
                itemText.AligmentMode = CCText.AlignmentMode.Right;
                row.AddChildren(itemText);
                summaryContainer.AddChildren(row);
            }

            // Same lookup as for simple decoders, but matching tipo_deco "H" and multiplying by
            // the hybrid count.
            if (decosHibridos > 0)
            {
                if (data.decodificadores != null && data.decodificadores.Length >= 2)
                {
                    for (int i = 0; i < data.decodificadores.Length; i++)
                    {
                        if (data.decodificadores[i].tipo_equipo.Equals("A")
                            && data.decodificadores[i].tipo_deco.Equals("H"))
                        {
                            costoHibrido = decosHibridos * data.decodificadores[i].precio;
                            break;
                        }
                    }
                }

                row = MyGameObject.Instantiate<HorizontalStack>();
                itemText = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                // The variable names repeat those of the simple-decoder block, but here they hold
                // the hybrid label and price.
                string cantidadDecosSimples = pantalla.getEtiqueta("resumenHibridosTotales").valor.Replace("@valor", decosHibridos.ToString());
                itemText.create(cantidadDecosSimples
                    , width * 0.9f * 0.7f, 0);
                itemText.FontColor = MyColors.barGray;
                row.AddChildren(itemText);
                itemText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
                string precioDecosSimples = (decodificador != null ? decodificador.moneda : string.Empty) + " " + costoHibrido.ToString("0.00");
                itemText.create(precioDecosSimples
                    , width * 0.9f * 0.3f, 0);
                itemText.FontColor = MyColors.barGray;
                itemText.AligmentMode = CCText.AlignmentMode.Right;
                row.AddChildren(itemText);
                summaryContainer.AddChildren(row);
            }


            //Total
            row = MyGameObject.Instantiate<HorizontalStack>();
            itemText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            string paqueteMoneda = data.paqueteRootObject != null && data.paqueteRootObject.moneda != null ? data.paqueteRootObject.moneda : string.Empty;
            // The total amount comes from the form data's getTotalCompra, formatted with two
            // decimals. The currency here is taken from the package response rather than from the
            // decoder.
            string totalCompra = pantalla.getEtiqueta("resumenTotal").valor.Replace("@valor", paqueteMoneda + " " + FormsDataRegistroDTH.getInstance().getTotalCompra().ToString("0.00"));
            itemText.create(totalCompra
                , width * 0.9f, 0);
            itemText.FontColor = MyColors.barGray;
            itemText.AligmentMode = CCText.AlignmentMode.Right;
            row.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
            row.MarginProperty.Top = 0.035f;
            row.AddChildren(itemText);
            summaryContainer.AddChildren(row);





            //---CLIENT-DETAILS-------
            title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            title.create(pantalla.getEtiqueta("tituloDetallesCliente").valor, width * 0.9f, 0);
            title.FontColor = MyColors.barGray;
            title.MarginProperty.Top = margin;
            summaryContainer.AddChildren(title);


            CybenoWhiteTextBox textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            textBox.create(pantalla.getEtiqueta("etiquetaCorreo").valor, width * 0.9f, 0);
            textBox.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(textBox);

            textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // The email line uses the same source rule as the confirmation request: the session
            // when logged in, otherwise the form data.
            textBox.create(DataModels.Session.logueado ? DataModels.Session.email : FormsDataRegistroDTH.getInstance().cuentaCorreo, width * 0.9f, 0);
            textBox.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(textBox);

            textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            textBox.create(pantalla.getEtiqueta("etiquetaNombre").valor + ":", width * 0.9f, 0);
            textBox.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(textBox);

            string nombre;
            if (DataModels.Session.logueado)
            {
                nombre = DataModels.Session.nombre;
            }
            else
            {
                // The regex inserts a space after every run of 36 characters, so a long unbroken
                // name can wrap. An 80-character first name gets spaces after characters 36 and
                // 72. Regex.Replace throws on null input, so cuentaNombre must be set here.
                nombre = System.Text.RegularExpressions.Regex.Replace(FormsDataRegistroDTH.getInstance().cuentaNombre, ".{36}", "$0 ") + " " +  FormsDataRegistroDTH.getInstance().cuentaApellido;
            }
            
            textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // Uses a fixed width instead of the width fraction used by the neighbouring lines; the
            // address below uses the same width.
            textBox.create(nombre, 1.113719f, 0);
            textBox.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(textBox);

            textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            string tipoDocumento = data.cuentaNombreTipoDocumento;
            textBox.create(tipoDocumento + ":", width * 0.9f, 0);
            textBox.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(textBox);

            textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // The variable nombre is reused here to hold the document number.
            nombre = FormsDataRegistroDTH.getInstance().cuentaNumeroDocumento != null ? FormsDataRegistroDTH.getInstance().cuentaNumeroDocumento : string.Empty;
            textBox.create(nombre, width * 0.9f, 0);
            textBox.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(textBox);


            //DETALLE-INSTALACION
            title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            title.create(pantalla.getEtiqueta("tituloDirInstalacion").valor, width * 0.9f, 0);
            title.FontColor = MyColors.barGray;
            title.MarginProperty.Top = margin;
            summaryContainer.AddChildren(title);

            textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // Applies the same 36-character space insertion to the installation address, which
            // must also be non-null for Regex.Replace.
            textBox.create(System.Text.RegularExpressions.Regex.Replace(FormsDataRegistroDTH.getInstance().direccionDireccionExacta, ".{36}", "$0 ")
            , 1.113719f, 0);
            textBox.FontColor = MyColors.barGray;
            summaryContainer.AddChildren(textBox);

            // Adds 0.04 of padding on both axes. Then a grey EmptySpace 0.005 larger than the
            // white container is placed behind it, so a thin grey edge surrounds the white box.
            summaryContainer.ActualDimentions = new Vector3(summaryContainer.ActualDimentions.x + 0.04f, summaryContainer.ActualDimentions.y + 0.04f, summaryContainer.ActualDimentions.z);
            //backgorund
            summaryContainer.setBackground(Color.white);
            EmptySpace border = MyGameObject.Instantiate<EmptySpace>();
            border.ActualDimentions = new Vector3(summaryContainer.ActualDimentions.x + 0.005f, summaryContainer.ActualDimentions.y + 0.005f, summaryContainer.ActualDimentions.z);
            border.setBackground(MyColors.barGray);
            border.AddChildren(summaryContainer);
            vStack.AddChildren(border);


            row = MyGameObject.Instantiate<HorizontalStack>();
            title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            title.create(pantalla.getEtiqueta("anexoServicios").valor, width * 0.875f * 0.96f, 0);
            title.FontColor = MyColors.barGray;
            row.AddChildren(title);

            EmptySpace _icon = MyGameObject.Instantiate<EmptySpace>();

            // Square icon sized at 4% of the page height.
            _icon.ActualDimentions = new Vector3(ActualDimentions.y * 0.04f, ActualDimentions.y * 0.04f, _icon.ActualDimentions.z);
            _icon.setBackground("Textures/ElrevanTextures/Icons/iconLupaMas", true);
            row.AddChildren(_icon);
            row.ActualDimentions = new Vector3(row.ActualDimentions.x + 0.04f, row.ActualDimentions.y + 0.04f, row.ActualDimentions.z);
            // The collider background is what makes the whole row, not just the icon, receive
            // TapEvent.
            row.createColiderBackground();
            row.TapEvent += delegate {

                // When a popup already exists, its accept callback is replaced with one that only
                // stores the contract number and hides the popup. After this, accepting that popup
                // no longer starts confirmation, even if the Accept button created it.
                if (popUp != null)
                {
                    popUp.acceptCallback = delegate
                    {
                        FormsDataRegistroDTH.getInstance().codigoContrato = terminosRootObject.numContrato ;
                        popUp.Hidden = true;
                    };
                    popUp.Hidden = false;
                }
                else
                {
                    // The terms are fetched only on first use. The response is cached in
                    // terminosRootObject before createPopUp runs, because createPopUp reads it.
                    if (terminosRootObject == null)
                    {
                        RequestObtenerTerminosDTH terminosRequest = null;
                        terminosRequest = new RequestObtenerTerminosDTH(Urls.getUrlTerminosDTH(), delegate
                        {
                            terminosRootObject = terminosRequest.rootObject as RequestObtenerTerminosDTH.RootObject;
                            createPopUp();
                        }, pantalla.getEtiqueta("cargandoTerminos").valor);
                    }
                    else
                    {
                        createPopUp();
                    }
                    
                }
            };
            row.setBackground(Color.white);
            EmptySpace border2 = MyGameObject.Instantiate<EmptySpace>();
            border2.ActualDimentions = new Vector3(row.ActualDimentions.x + 0.005f, row.ActualDimentions.y + 0.005f, row.ActualDimentions.z);
            border2.setBackground(MyColors.barGray);
            border2.AddChildren(row);
            border2.MarginProperty.Top = 0.10f;
            vStack.AddChildren(border2);


            row = MyGameObject.Instantiate<HorizontalStack>();

            MyColorButton botonCancelar = MyGameObject.Instantiate<MyColorButton>();
            botonCancelar.create(pantalla.getEtiqueta("botonCancelarResumen").valor, MyColorButton.ButtonColor.Green, 0.47f);
            botonCancelar.setFontSize(0.07f);
            botonCancelar.TapEvent += delegate
            {
                Navigation.navigateBackward(Navigation.Effect.Default, animate: false);
            };

            MyColorButton botonAceptar = MyGameObject.Instantiate<MyColorButton>();
            botonAceptar.create(pantalla.getEtiqueta("botonAceptarResumen").valor, MyColorButton.ButtonColor.Green, 0.47f);
            botonAceptar.setFontSize(0.07f);
            botonAceptar.TapEvent += delegate {
                // A popup with its checkbox ticked means the terms were accepted. Confirmation
                // starts, and the popup is destroyed. Unity's overloaded null check treats a
                // destroyed component as null, so once the destroy has taken effect, later checks
                // on popUp take the other branches.
                if (popUp != null && popUp.isChecked)
                {
                    confirmarTerminos();
                    GameObject.Destroy(popUp.gameObject);
                }
                else
                {
                    // Otherwise, a popup that will continue to confirmation on accept is created.
                    // An existing unchecked popup is replaced by this new instance, after loading
                    // the terms first if they have not been cached.
                    if (terminosRootObject == null)
                    {
                        RequestObtenerTerminosDTH terminosRequest = null;
                        terminosRequest = new RequestObtenerTerminosDTH(Urls.getUrlTerminosDTH(), delegate
                        {
                            terminosRootObject = terminosRequest.rootObject as RequestObtenerTerminosDTH.RootObject;
                            createPopUp(true);
                        }, pantalla.getEtiqueta("cargandoTerminos").valor);
                    }
                    else
                    {
                        createPopUp(true);
                    }
                }
            };

            // The two 0.47-wide buttons sit side by side with 0.03 of margin on each facing side.
            botonCancelar.MarginProperty.Right = 0.03f;
            botonAceptar.MarginProperty.Left = 0.03f;

            row.AddChildren(botonCancelar);
            row.AddChildren(botonAceptar);
            row.MarginProperty.Top = 0.08f;
            row.MarginProperty.Bottom = 0.04f;
            vStack.AddChildren(row);

            // The stack is only ever grown, never shrunk. Content taller than the page keeps its
            // own height inside the menu.
            if (vStack.ActualDimentions.y < ActualDimentions.y)
            {
                vStack.ActualDimentions = new Vector3(vStack.ActualDimentions.x, ActualDimentions.y, vStack.ActualDimentions.z);
            }
            menu.ActualDimentions = ActualDimentions;
            menu.Add(vStack);
            AddChildren(menu);
            // Runs last, once the menu has been added with all its children.
            correctCenter();
        }
    }
}
