/*
 * Builds a PIN entry page and checks the typed PIN against the `pin` carried by the object handed
 * to `create`. The layout is a vertical stack inside a `Menu`: a 0.4-high band holding the step
 * circles, a title, a centred label-plus-input row, and a cancel/accept row. Cancel goes back.
 * Accept validates the input, then either opens the payment-type selection page or fetches
 * affiliated cards and opens the cash payment page with the purchase total. The four navigation
 * overrides re-enable the top bar icon whenever the session is not logged in.
 */
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
    public class CybenoTvPinPage : MyPage
    {
        /// <summary>
        /// Set by `create` and read only inside the accept handler, so its value when the button is
        /// tapped is what gets compared.
        /// </summary>
        private JsonModels.Operacion.RequestPinDTH.RootObject rootObject;

        public CybenoTvPinPage()
        {
        }

        public override void navigatedToPage()
        {
            base.navigatedToPage();
            // The icon is enabled after the base call, so for a logged-out session it ends up
            // enabled whatever the base step did; a logged-in session keeps the base behaviour.
            // The other three overrides follow the same pattern.
            if (!Scripts.DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            if (!Scripts.DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedBackFromPage(bool destroy)
        {
            base.navigatedBackFromPage(destroy);
            if (!Scripts.DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedFromPage()
        {
            base.navigatedFromPage();
            if (!Scripts.DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        /// <summary>
        /// `rObj` may be null or lack a `pin`. The accept handler then shows the empty-PIN message
        /// rather than failing.
        /// </summary>
        public void create(JsonModels.Operacion.RequestPinDTH.RootObject rObj)
        {
            DataModels.PantallaModel pantalla = new DataModels.PantallaModel(DataModels.CodPantalla.contratacionDTH);
            this.init(pantalla.getEtiqueta("tituloPagina").valor.Trim());
            this.rootObject = rObj;
            VerticalStack verticalStack = MyGameObject.Instantiate<VerticalStack>();
            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;
            EmptySpace emptySpace = MyGameObject.Instantiate<EmptySpace>();
            // A fixed 0.4-high band as wide as the stack; the step indicator is placed inside it
            // rather than directly in the stack.
            emptySpace.ActualDimentions = new UnityEngine.Vector3(verticalStack.ActualDimentions.x, 0.4f);
            verticalStack.AddChildren(emptySpace);
            CircleNavigationControl child = MyGameObject.Instantiate<CircleNavigationControl>();
            child.create(5, 4);
            child.transform.localScale = UnityEngine.Vector3.one * 0.75f;
            emptySpace.AddChildren(child);
            CybenoBoldWhiteTextBox titleText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            // The title takes 80% of the page width. The input row below is widened to the same
            // 80% so both line up.
            titleText.create(pantalla.getEtiqueta("tituloPin").valor, this.ActualDimentions.x * 0.8f, 0f, 0f);
            titleText.FontColor = MyColors.facturasBlue;
            titleText.MarginProperty.Bottom = 0.045f;
            verticalStack.AddChildren(titleText);
            HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
            CybenoBoldWhiteTextBox pinLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            // The label gets 0.8 × 0.3 = 24% of the page width and the input 0.8 × 0.4 = 32%. For
            // example, a page 2.0 wide gives a label 0.48 wide and an input 0.64 wide.
            pinLabel.create(pantalla.getEtiqueta("etiquetaPin").valor, this.ActualDimentions.x * 0.8f * 0.3f, 0f, 0f);
            pinLabel.FontColor = MyColors.barGray;
            hs.AddChildren(pinLabel);
            MyCybenoTextInput input = MyGameObject.Instantiate<MyCybenoTextInput>();
            input.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), this.ActualDimentions.x * 0.8f * 0.4f, 0.1053f);
            input.FontSize = 0.066f;
            input.createColiderBackground();
            // Any error styling on the input is cleared as soon as the user taps it again.
            input.TapEvent += (sender, e) => input.clearErrorState();
            hs.AddChildren(input);
            verticalStack.AddChildren(hs);
            hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            // After both children are added, the row is set to the 80% title width, so centred
            // alignment places label and input under the title.
            hs.ActualDimentions = new UnityEngine.Vector3(this.ActualDimentions.x * 0.8f, hs.ActualDimentions.y, hs.ActualDimentions.z);
            hs = MyGameObject.Instantiate<HorizontalStack>();
            MyColorButton cancelButton = MyGameObject.Instantiate<MyColorButton>();
            cancelButton.create(pantalla.getEtiqueta("botonCancelarPin").valor, MyColorButton.ButtonColor.Green, 0.47f);
            cancelButton.setFontSize(0.07f);
            cancelButton.TapEvent += (sender, e) => Navigation.navigateBackward(Navigation.Effect.Default);
            MyColorButton acceptButton = MyGameObject.Instantiate<MyColorButton>();
            acceptButton.create(pantalla.getEtiqueta("botonAceptarPin").valor, MyColorButton.ButtonColor.Green, 0.47f);
            acceptButton.setFontSize(0.07f);
            acceptButton.TapEvent += (sender, e) =>
            {
                // A null or "" input is rejected first, before the stored PIN is consulted.
                if (string.IsNullOrEmpty(input.Text))
                {
                    Controls.MyMessageBox.Notification(pantalla.getEtiqueta("errorPinVacio").valor, "Aceptar", "Cybeno");
                    return;
                }

                // A missing object or missing stored PIN gets the same empty-PIN message as an
                // empty input.
                if (rootObject != null && rootObject.pin != null)
                {
                    string enteredPin = input.Text;
                    // `string.Equals` compares ordinally and case-sensitively with no trimming.
                    // For example, " 1234" does not match "1234".
                    if (enteredPin.Equals(rootObject.pin))
                    {
                        // Whether the financed-payment label has any text after trimming picks the
                        // route. Non-empty opens the cash/financed choice; empty goes straight to
                        // the card lookup for cash payment.
                        if (pantalla.getEtiqueta("subMenuPagoFinanciando").valor.Trim().Length > 0)
                            Navigation.navigateForwardTo(MyGameObject.Instantiate<CybenoTvSeleccionTipoPago01Page>().create(), Navigation.Effect.Default);
                        else
                        {
                            // Contact details come from the session when logged in, otherwise from
                            // the registration form singleton.
                            var requestBody = new Scripts.JsonModels.Operacion.RequestConsultarTarjetasAfiliadas.PostRootObject()
                            {
                                canal = "ELREVAN",
                                codArea = DataModels.Session.codPais.ToString(),
                                correoElectronico = DataModels.Session.logueado ? DataModels.Session.email : DataModels.FormsDataRegistroDTH.getInstance().cuentaCorreo,
                                numTelefono = DataModels.Session.logueado ? DataModels.Session.telefono : DataModels.FormsDataRegistroDTH.getInstance().cuentaNumeroContacto,
                                version = DataModels.Session.versionApps
                            };
                            // The token is added only for a logged-in session; otherwise it is
                            // left unset in the serialized body.
                            if (DataModels.Session.logueado)
                                requestBody.token = DataModels.Session.token;
                            
                            // Declared as null before assignment so the completion lambda can read
                            // the request's `rootObject` when the response arrives.
                            RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;
                            requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP(MyLibs.Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                            {
                                // A direct cast, so a `rootObject` of any other type throws here
                                // instead of giving null.
                                var result = (JsonModels.Operacion.RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetas.rootObject;
                                CybenoTvPagoContadoPage resultPage = MyGameObject.Instantiate<CybenoTvPagoContadoPage>();
                                // The cash page receives the full purchase total from the
                                // registration form.
                                resultPage.create(result, DataModels.FormsDataRegistroDTH.getInstance().getTotalCompra(), true);
                                Navigation.navigateForwardTo(resultPage, Navigation.Effect.Default);
                                return;
                            }, LitJson.JsonMapper.ToJson(requestBody), pantalla.getEtiqueta("cargandoTarjetas").valor);
                        }
                    }
                    else
                        Controls.MyMessageBox.Notification(pantalla.getEtiqueta("errorPinIncorrecto").valor, "Aceptar", "Cybeno");
                }
                else
                {
                    Controls.MyMessageBox.Notification(pantalla.getEtiqueta("errorPinVacio").valor, "Aceptar", "Cybeno");
                }                      
            };
            cancelButton.MarginProperty.Right = 0.03f;
            acceptButton.MarginProperty.Left = 0.03f;
            hs.AddChildren(cancelButton);
            hs.AddChildren(acceptButton);
            // A top margin of half the page height pushes the button row well below the input row.
            hs.MarginProperty.Top = this.ActualDimentions.y * 0.5f;
            hs.MarginProperty.Bottom = 0.04f;
            verticalStack.AddChildren(hs);
            menu.Add(verticalStack);
            this.AddChildren(menu);
            this.correctCenter(true);
        }
    }
}
