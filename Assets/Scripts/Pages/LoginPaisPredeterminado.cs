/*
 * Builds a country-selection login page: a blue header with a menu button, logo, welcome text and
 * a country drop-down, followed by an existing-client button and a new-client button. Choosing a
 * country calls validarMigracion, which requests a migration URL for that country and stores the
 * outcome in the shared fields url, actualizar and evaluado. The existing-client button reads
 * those fields to go straight to showLoginUsuario, run the check first, or pass the stored URL to
 * MyHelpers.OpenApp. The new-client button only records the country and navigates forward. Screen
 * labels come from PantallaModel, where a single space means no text and is replaced by a built-in
 * Spanish default.
 */
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using UnityEngine;
using System.Collections.Generic;
using Scripts.Data;
using System.Text.RegularExpressions;
using Scripts.JsonModels.Operacion;

namespace Scripts.Pages
{
    public class LoginPaisPredeterminado : Page
    {
        private Scripts.Controls.MyColorButton registroButton;
        /// <summary>
        /// Migration URL from the last successful response, where "0" means the country has no
        /// migration; it is only read by the tap handler once actualizar is true.
        /// </summary>
        private string url = string.Empty;
        /// <summary>
        /// True while the selected country's last response carried a URL other than "0", so the
        /// existing-client button acts as an update prompt.
        /// </summary>
        private bool actualizar;
        /// <summary>
        /// Set only when a response with a non-null urlMigracion arrives for the current choice;
        /// cleared at the start of every check and by showLoginUsuario, so a false value makes the
        /// next tap run the check again.
        /// </summary>
        private bool evaluado;
        private MyWebView mobileConnect;
        private string redirectUri;

        /// <summary>
        /// Re-centers after the base activation, because correctCenter here pins the page to the
        /// origin.
        /// </summary>
        public override void activateAll()
        {
            base.activateAll();
            this.correctCenter(false);
        }

        /// <summary>
        /// Both entry paths hide the global top bar; navigatedBackFromPage shows it again before
        /// the base call runs.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            Bootstrap.Script.topBar.Hidden = true;
            this.correctCenter(false);
        }

        public override void navigatedToPage()
        {
            base.navigatedToPage();
            Bootstrap.Script.topBar.Hidden = true;
            this.correctCenter(false);
        }

        public override void navigatedBackFromPage(bool destroy)
        {
			Bootstrap.Script.topBar.Hidden = false;
            base.navigatedBackFromPage(destroy);
        }

        /// <summary>
        /// Whatever position the base computes, x and y are reset to zero while the current z is
        /// kept, so the full-screen layout stays anchored at the origin.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
			this.gameObject.transform.localPosition = new Vector3 (0.0f, 0.0f, base.transform.localPosition.z);
        }

        /// <summary>
        /// Builds the whole layout tree first and attaches the three event handlers last, so the
        /// closures capture controls that already exist.
        /// </summary>
        public void create()
        {
            this.init("LoginPais");
            PantallaModel pantalla = new PantallaModel(CodPantalla.loginPais);
            VerticalStack all = MyGameObject.Instantiate<VerticalStack>();
            // The outer stack spans the whole screen and stacks children from the top: the blue
            // header first, then the button area.
            all.ActualDimentions = Helpers.getScreenWorldDimentions();
            all.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            VerticalStack topPartStack = MyGameObject.Instantiate<VerticalStack>();
            VerticalStack topPartStackImage = MyGameObject.Instantiate<VerticalStack>();
            HorizontalStack topPartStackLogo = MyGameObject.Instantiate<HorizontalStack>();
            Image menuButton = MyGameObject.Instantiate<Image>();
            HorizontalStack bottomPartStack = MyGameObject.Instantiate<HorizontalStack>();

            Image globo = MyGameObject.Instantiate<Image>();

            menuButton.createFromResources("Textures/ElrevanTextures/Icons/hamburger_icon", 0.09f);
            menuButton.MarginProperty.Top = 0.0f;
            menuButton.MarginProperty.Right = 0.05f;
            menuButton.createColiderBackground();
            menuButton.GetComponentInChildren<BoxCollider>().size = Vector3.one * 0.2f;
            menuButton.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
            {
                MyLeftMenuBar.Instance.IsShown = true;
            };

            CybenoWhiteTextBox dummy = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // The dummy width is the screen width minus the menu button width and its left and
            // right margins, which pushes the button to the right edge; for a 1.0-wide screen with
            // a 0.09 button and margins 0 and 0.05, the dummy is 0.86 wide.
            dummy.create(string.Empty, Helpers.getScreenWorldDimentions().x - menuButton.ActualDimentions.x - menuButton.MarginProperty.Left - menuButton.MarginProperty.Right, 0.05f, 0.0f);

            topPartStackLogo.AddChildren(dummy);
            topPartStackLogo.AddChildren(menuButton);
            // Both header stacks get 0.1 of extra height on top of what their children need.
            topPartStackLogo.ActualDimentions = new Vector3(topPartStackLogo.ActualDimentions.x, topPartStackLogo.ActualDimentions.y + 0.1f, topPartStackLogo.ActualDimentions.z);
            topPartStack.ActualDimentions = new Vector3(topPartStack.ActualDimentions.x, topPartStack.ActualDimentions.y + 0.1f, topPartStack.ActualDimentions.z);
            topPartStack.AddChildren(topPartStackLogo);
            topPartStackImage.setBackground(new Color(255, 255, 255));

            EmptySpace separator2 = MyGameObject.Instantiate<EmptySpace>();
            separator2.ActualDimentions = Vector3.one * 0.29f;
            separator2.setBackground(("Textures/ElrevanTextures/Icons/logoCybenoBlanco"), true);
            separator2.MarginProperty.Top = 0.0f;
            topPartStack.AddChildren(separator2);

            List<BaseDropDown.DropDownOption> opciones = new List<BaseDropDown.DropDownOption>();
            Dictionary<int, PaisesModel> paisDictionary = new Dictionary<int, PaisesModel>();
            List<PaisesModel> paises = PaisesModel.getPaises();
            // A label equal to a single space counts as missing, and the literal fallback is used
            // instead.
            string seleccionarPais = pantalla.getEtiqueta("seleccionarPaisPlaceHolder").valor;
            if (seleccionarPais.Equals(" "))
                seleccionarPais = "Seleccionar país";
            // The placeholder uses key "1", which the ValueChangedEvent handler checks for
            // separately to reset the button.
            opciones.Add(new BaseDropDown.DropDownOption("1", seleccionarPais));

            foreach (PaisesModel pais in paises)
            {
                // Country options are keyed by codPais as text, so every key parses back with
                // int.Parse in the handlers.
                opciones.Add(new BaseDropDown.DropDownOption(pais.codPais + string.Empty, pais.nombre));
                // Dictionary.Add throws if two countries share a codPais.
                paisDictionary.Add(pais.codPais, pais);
                // A CatalogoActualizacion is created for every country and processCompleted is
                // called on it right away, while the list is being built.
                CatalogoActualizacion catalogo = new CatalogoActualizacion(pais.codPais);
                catalogo.processCompleted();
            }
            CybenoBlackTextBox bienvenidoTextField = MyGameObject.Instantiate<CybenoBlackTextBox>();
            string textoPais = string.Empty;
            // The same label is read twice: once to test for the single-space sentinel and once to
            // take its value.
            if (!pantalla.getEtiqueta("cybenoTituloPais").valor.Equals(" "))
            {
                textoPais = pantalla.getEtiqueta("cybenoTituloPais").valor;
            }
            else
            {
                textoPais = "Bienvenido a Cybeno";
            }
            bienvenidoTextField.create(textoPais, topPartStack.ActualDimentions.x, 0f , 0f);
            bienvenidoTextField.FontColor = new Color(255, 255, 255);
            bienvenidoTextField.AligmentMode = CCText.AlignmentMode.Center;
            bienvenidoTextField.FontSize = 0.09f;
            bienvenidoTextField.MarginProperty.Top = 0.2f;
            bienvenidoTextField.MarginProperty.Bottom = 0.2f;
            topPartStack.AddChildren(bienvenidoTextField);

            globo.ActualDimentions = Vector3.one * 0.01f;
            StaticGrid paisSelection = MyGameObject.Instantiate<StaticGrid>();
            paisSelection.create(2, 1);
            globo.createFromResources ("Textures/ElrevanTextures/Icons/mundo", 0.1f);
            globo.MarginProperty.Right = 0.02f;
            paisSelection.addChildren(0, 0, globo);
            // The drop-down starts on the country already stored in Session.codPais.
            Scripts.Controls.SingleSpriteDropDown paisDropDown = Scripts.Controls.SingleSpriteDropDown.create<Scripts.Controls.SingleSpriteDropDown, CybenoBlackTextBox>(opciones, Session.codPais + string.Empty, null, Scripts.Controls.BaseDropDown.ButtonConfiguration.RegularBlue);
            paisDropDown.ActualDimentions = new Vector3(0.3f, 0.13f, 0);
            paisDropDown.labelColor = MyColors.grayText;
            paisDropDown.setKey(Session.codPais + string.Empty);
            paisSelection.addChildren(1, 0, paisDropDown);
            paisSelection.MarginProperty.Bottom = 0.495f;
            bottomPartStack.AddChildren(paisSelection);
            topPartStack.AddChildren(bottomPartStack);

            string clientButton = string.Empty;
            clientButton = pantalla.getEtiqueta("soyClienteCybeno").valor;
            if (clientButton.Equals(" "))
                clientButton = "Soy Cliente Cybeno";
            Scripts.Controls.MyColorButton clientButtonObj = MyGameObject.Instantiate<Scripts.Controls.MyColorButton>();
            CybenoBoldWhiteTextBox textoBotonClienteCybeno = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            textoBotonClienteCybeno.Text = clientButton;
            textoBotonClienteCybeno.FontSize = 0.065f;
            CybenoBoldWhiteTextBox textoActualizarApp = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            // The existing-client button holds two texts, and only one of them is non-empty at a
            // time: the client label, or the update label once a migration URL is found.
            textoActualizarApp.Text = " ";
            textoActualizarApp.FontSize = 0.065f;
            clientButtonObj.create(string.Empty, Scripts.Controls.MyColorButton.ButtonColor.Blue, 0.74f);
            clientButtonObj.MarginProperty.Top = 0.11f;
            clientButtonObj.AddChildren(textoBotonClienteCybeno);
            clientButtonObj.AddChildren(textoActualizarApp);
            topPartStackImage.AddChildren(clientButtonObj);

            string nnewUserButton = pantalla.getEtiqueta("usuarioCybenoNuevo").valor;
            // Besides the single-space sentinel, one particular label value is also replaced with
            // the fixed button wording.
            if (nnewUserButton.Equals(" ") || nnewUserButton.Equals("No soy un cliente Cybeno"))
                nnewUserButton = "No soy Cliente Cybeno";
            Scripts.Controls.MyColorButton newClientButtonObj = MyGameObject.Instantiate<Scripts.Controls.MyColorButton>();
            CybenoBoldWhiteTextBox textoBotonUsuarioNuevo = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            textoBotonUsuarioNuevo.Text = nnewUserButton;
            textoBotonUsuarioNuevo.FontColor = MyColors.greenText;
            textoBotonUsuarioNuevo.FontSize = 0.065f;
            newClientButtonObj.create(string.Empty, Scripts.Controls.MyColorButton.ButtonColor.White, 0.74f);
            newClientButtonObj.setFontColor(MyColors.greenText);
            newClientButtonObj.MarginProperty.Top = 0.07f;
            newClientButtonObj.AddChildren(textoBotonUsuarioNuevo);
            topPartStackImage.AddChildren(newClientButtonObj);

            this.AddChildren(all);
            topPartStack.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");
            all.AddChildren(topPartStack);
            all.AddChildren(topPartStackImage);
            this.correctCenter(false);

            clientButtonObj.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                // Only a key present in paisDictionary counts as a chosen country, so the
                // placeholder "1" falls through to the "select a country" message.
                if (paisDropDown.chosenKey != null && paisDictionary.ContainsKey(int.Parse(paisDropDown.chosenKey)))
                {
                    // Three states: already checked with no update leads straight to login; not
                    // checked yet runs the check with tipoEvento 1 so its callback finishes the
                    // flow; otherwise an update is pending.
                    if (!actualizar && evaluado)
                    {
                        showLoginUsuario(paisDropDown);
                    }
                    else if (!actualizar && !evaluado)
                    {
                        validarMigracion(paisDictionary, paisDropDown, textoBotonClienteCybeno, textoActualizarApp, pantalla, 1);
                    }
                    else if (!url.ToString().Equals("0"))
                    {
                        string avisoMigracion = pantalla.getEtiqueta("avisoMigracion").valor;
                        if (avisoMigracion.Equals(" "))
                        {
                            string a = "á";
                            string i = "í";
                            avisoMigracion = "Ser" + a + "s redirigido para descargar la app correspondiente a tu pa" + i + "s.";
                        }
                        MyMessageBox messageBox = MyMessageBox.Notification(avisoMigracion, "Aceptar", "Cybeno");
                        // The URL is opened only when the notification callback reports true.
                        messageBox.Callback += delegate(bool response)
                        {
                            if (response)
                            {
                                // Regex.Split on "id=" leaves the text after the first "id=" in
                                // element 1; for "a?id=b" the parts are "a?" and "b", and "b" is
                                // passed to OpenApp with the full URL.
                                string[] splitedUrl = Regex.Split(url.ToString(), "id=");
                                MyHelpers.OpenApp(splitedUrl[1].Trim(), url.ToString());
                            }
                        };
                    }
                }
                else
                {
                    string seleccioneUnPais = pantalla.getEtiqueta("debeSeleccionarPais").valor;
                    if (seleccioneUnPais.Equals(" "))
                    {
                        string i = "í";
                        seleccioneUnPais = "Debe de seleccionar Pa" + i + "s";
                    }
                    MyMessageBox message = MyMessageBox.Notification(seleccioneUnPais, "Aceptar", "Cybeno");
                }
            };

            // New clients skip the migration check: the country is saved to the session and the
            // next page opens.
            newClientButtonObj.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                if (paisDropDown.chosenKey != null && paisDictionary.ContainsKey(int.Parse(paisDropDown.chosenKey)))
                {
                    // The session country is set here, before navigation, because the next page is
                    // created without any country argument.
                    Session.codPais = int.Parse(paisDropDown.chosenKey);
                    UsuarioNuevoSeleccionDTH spage = MyGameObject.Instantiate<UsuarioNuevoSeleccionDTH>();
                    Navigation.navigateForwardTo(spage, Navigation.Effect.Default);
                }
                else
                {
                    string seleccioneUnPais = pantalla.getEtiqueta("debeSeleccionarPais").valor;
                    if (seleccioneUnPais.Equals(" "))
                    {
                        string i = "í";
                        seleccioneUnPais = "Debe de seleccionar Pa" + i + "s";
                    }
                    MyMessageBox message = MyMessageBox.Notification(seleccioneUnPais, "Aceptar", "Cybeno");
                }
            };

            // A selection change runs the check with the default tipoEvento 0, so only labels and
            // flags change and no dialog or navigation follows.
            paisDropDown.ValueChangedEvent += delegate(SingleSpriteDropDown sender)
            {
                if (paisDropDown.chosenKey != null && paisDictionary.ContainsKey(int.Parse(paisDropDown.chosenKey)))
                {
                   validarMigracion(paisDictionary, paisDropDown, textoBotonClienteCybeno, textoActualizarApp, pantalla);
                }
                else if (int.Parse(paisDropDown.chosenKey) == 1 )
                {
                    string clientButton1 = pantalla.getEtiqueta("soyClienteCybeno").valor;
                    if (clientButton1.Equals(" "))
                        clientButton1 = "Soy Cliente Cybeno";
                    textoBotonClienteCybeno.Text = clientButton1;
                    textoActualizarApp.Text = string.Empty;
                    actualizar = false;
                }
            };
        }

        /// <summary>
        /// Sets Session.codPais, clears both flags and sends one RequestUrlMigracion for the Play
        /// Store migration URL; the delegate reads request.rootObject when the response is handled.
        /// With tipoEvento 1, the delegate either shows the migration notice or calls
        /// showLoginUsuario itself.
        /// </summary>
        public void validarMigracion(Dictionary<int, PaisesModel> paisDictionary,  SingleSpriteDropDown paisDropDown, CybenoBoldWhiteTextBox textoBotonClienteCybeno, CybenoBoldWhiteTextBox textoActualizarApp, PantallaModel pantalla , int tipoEvento = 0)
        {
            if (paisDropDown.chosenKey != null && paisDictionary.ContainsKey(int.Parse(paisDropDown.chosenKey)))
            {
                Session.codPais = int.Parse(paisDropDown.chosenKey);
                actualizar = false;
                evaluado = false;
                RequestUrlMigracion request = null;
                // The request variable is declared before the assignment so the delegate can refer
                // to it.
                request = new RequestUrlMigracion(Urls.getMigrationUrlPlayStore(Session.codPais.ToString()), delegate() {
                    RequestUrlMigracion.RootObject re = (RequestUrlMigracion.RootObject)request.rootObject;
                    // With no response object or no urlMigracion, evaluado stays false and url
                    // keeps its old value, so the next tap repeats the check.
                    if (re != null && re.urlPais.urlMigracion != null)
                    {
                        evaluado = true;
                        string clientButton1 = pantalla.getEtiqueta("soyClienteCybeno").valor;
                        string actualizarApp = pantalla.getEtiqueta("actualizarApp").valor;
                        if (actualizarApp.Equals(" "))
                        {
                            actualizarApp = "Actualizar Mi App";
                        }
                        if (clientButton1.Equals(" "))
                            clientButton1 = "Soy Cliente Cybeno";
                        // A URL other than "0" turns the button into an update prompt by swapping
                        // which of its two texts is visible.
                        if (!re.urlPais.urlMigracion.ToString().Equals("0"))
                        {
                            textoActualizarApp.Text = actualizarApp;
                            textoBotonClienteCybeno.Text = string.Empty;
                            actualizar = true;
                            // tipoEvento 1 means the check came from a button tap, so the notice
                            // is shown now instead of waiting for another tap.
                            if (tipoEvento.Equals(1))
                            {
                                string avisoMigracion = pantalla.getEtiqueta("avisoMigracion").valor;
                                if (avisoMigracion.Equals(" "))
                                {
                                    string a = "á";
                                    string i = "í";
                                    avisoMigracion = "Ser" + a + "s redirigido para descargar la app correspondiente a tu pa" + i + "s.";
                                }
                                MyMessageBox messageBox = MyMessageBox.Notification(avisoMigracion, "Aceptar", "Cybeno");
                                messageBox.Callback += delegate(bool response)
                                {
                                    if (response)
                                    {
                                        // Uses the URL from the response directly, because the url
                                        // field is only assigned after this block.
                                        string[] splitedUrl = Regex.Split(re.urlPais.urlMigracion.ToString(), "id=");
                                        MyHelpers.OpenApp(splitedUrl[1].Trim(), re.urlPais.urlMigracion.ToString());
                                    }
                                };
                            }
                        }
                        else
                        {
                            textoBotonClienteCybeno.Text = clientButton1;
                            textoActualizarApp.Text = string.Empty;
                            actualizar = false;
                            // evaluado and actualizar have just been set, so this branch depends
                            // only on tipoEvento: a tap goes straight to login when there is
                            // nothing to migrate.
                            if (!actualizar && evaluado  && tipoEvento.Equals(1))
                            {
                                showLoginUsuario(paisDropDown);
                            }
                        }
                        Debug.Log("session " + Session.codPais);
                       
                        // Storing the URL lets later taps use it through the url branch of the tap
                        // handler without another request.
                        url = re.urlPais.urlMigracion;
                    }
                    

                });
            }
        }

        /// <summary>
        /// Finishes country selection: commits the chosen country to the session, calls Bootstrap
        /// to start app events, show the bars and delete the country login page, then records the
        /// download event.
        /// </summary>
        private void showLoginUsuario(SingleSpriteDropDown paisDropDown)
        {
            // chosenKey has already been checked against paisDictionary by every caller, so
            // int.Parse receives a country code.
            Session.codPais = int.Parse(paisDropDown.chosenKey);
            Bootstrap.Script.initAppEvents();
            Bootstrap.Script.hideBars(false);
            Bootstrap.Script.deleteLoginPais();
            AppEvents.registrarDescarga();
            // The flags are cleared so that the next use of this page checks the country again.
            actualizar = false;
            evaluado = false;
        }
    }
}
