/*
 * Builds and runs a user sign-up page. create lays out a grid of labelled inputs (country
 * dropdown, name, surname, phone, email, password, repeated password), a terms checkbox with a
 * tappable terms text, and a register button. Tapping register validates the form, checks the
 * terms box and that the passwords match, copies the entries into Session, and sends a create-user
 * request; once a non-migration registration has succeeded it sends only an add-number request.
 * registroUsuarioCallBack and agregarNumeroCallBack read the responses held in the request fields
 * and either navigate onward (login, PIN validation or main menu) or show an error notification.
 * Dispose releases both request objects.
 */
using System;
using System.Collections.Generic;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using static Scripts.Controls.BaseDropDown;
using Scripts.Data;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Scripts.Pages
{
    /// <summary>
    /// Page object whose create must run before any tap handler or callback, since they all read
    /// the fields it assigns.
    /// </summary>
    public class RegistroUsuario : MyPage, IDisposable
    {
        /// <summary>
        /// Source of every on-screen text, looked up by key through getEtiqueta.
        /// </summary>
        private PantallaModel pantalla;
        /// <summary>
        /// Collects the per-field validators; the register tap asks it for isValid and
        /// getFirstErrorMessage.
        /// </summary>
        private Form formulario;

        /// <summary>
        /// Kept in a field so registroUsuarioCallBack can read its rootObject and esMigracion after
        /// the response arrives.
        /// </summary>
        private RequestCrearUsuario request;
        /// <summary>
        /// Add-number request, assigned either from the register tap or from
        /// registroUsuarioCallBack; agregarNumeroCallBack reads its rootObject.
        /// </summary>
        private RequestAgregarNumeroAfiliado requestValidarPin;

        private MyRoundCheckbox aceptarCondiciones;
        private MyCybenoTextInput telefono;
        private MyCybenoTextInput nombre;
        private MyCybenoTextInput correo;
        private MyCybenoTextInput apellido;
        private MyCybenoTextInput contrasena;
        private MyCybenoTextInput repeticionContrasena;
        /// <summary>
        /// Maps codPais to its model; keys match the dropdown option keys after int.Parse, so
        /// chosenKey "57" finds the entry for 57.
        /// </summary>
        private Dictionary<int, PaisesModel> paisDictionary;

        private readonly float labelFontSize = 0.07f;
        private readonly float labelMarginLeft = 0.06f;
        /// <summary>
        /// Set true after a non-migration create succeeds; from then on the register button skips
        /// user creation and only sends the add-number request.
        /// </summary>
        private bool registroOk;
        private bool pilotoOk;
        /// <summary>
        /// When true the phone field is locked, and the flag is passed on to ValidarPinUsuario.
        /// </summary>
        private bool registroMC;
        /// <summary>
        /// Email captured at submit time and handed to LoginUsuario after a successful migration.
        /// </summary>
        private string correoRegistrado;

        /// <summary>
        /// Country selector; chosenKey holds the codPais as a string and is parsed with int.Parse
        /// wherever a number is needed.
        /// </summary>
        private SingleSpriteDropDown pais;

        public RegistroUsuario() : base()
        {
        }

        /// <summary>
        /// Runs the base navigation handling, then registers the menu event and sets the top bar
        /// logo background each time the page is shown.
        /// </summary>
        public override void navigatedToPage()
        {
            base.navigatedToPage();

            AppEvents.registarMenu();
            Bootstrap.Script.topBar.setBackgroundCybenoLogo();
        }

        /// <summary>
        /// numTelefono is shown locked when the call is a migration and it is not an email, or when
        /// registroMC is set; nombres, apellidos and correos prefill their fields only when not
        /// null.
        /// </summary>
        public void create(string numTelefono, bool esMigracion, string nombres = null, string apellidos = null, string correos = null, bool registroMC = false)
        {
            // Resets the flow flags so every create call starts at the user-creation step.
            this.registroOk = false;
            this.pilotoOk = false;
            this.registroMC = registroMC;

            this.pantalla = new PantallaModel(CodPantalla.registro);
            this.formulario = new Form();

            string titulo = this.pantalla.getEtiqueta("tituloRegistroUsuario").valor;
            if (titulo.Equals(" "))
            {
                titulo = "Registro";
            }

            // Label lookups use the rule seen throughout: a value equal to a single space falls
            // back to a fixed Spanish text.
            this.init(titulo);

            Menu menuPages = Instantiate<Menu>();
            menuPages.ActualDimentions = ActualDimentions;

            VerticalStack verticalStack = Instantiate<VerticalStack>();

            StaticGrid menu = Instantiate<StaticGrid>();
            // Three columns by seven rows; shown code puts labels in column 0 and inputs in column
            // 1, one row per field from 0 to 6.
            menu.create(3, 7);
            //------ AÑADIR CONTENIDO A LIST GRID ------/

            CybenoWhiteTextBox label;

            string labelPais = this.pantalla.getEtiqueta("paisRegistroUsuarioNuevo").valor;
            if (labelPais.Equals(" "))
            {
                // The accented letter is joined in from a separate string to build the fallback
                // label.
                string ia = "í";
                labelPais = "Pa" + ia + "s:";
            }

            label = Instantiate<CybenoWhiteTextBox>();
            label.create(labelPais, 0.35f);
            label.FontSize = this.labelFontSize;
            label.MarginProperty.Left = this.labelMarginLeft;
            label.FontColor = MyColors.grayText;
            menu.addChildren(0, 0, label);

            // Builds one option per country with the codPais as key and the name as text;
            // Dictionary.Add throws if two countries share a codPais.
            List<DropDownOption> opciones = new List<DropDownOption>();
            this.paisDictionary = new Dictionary<int, PaisesModel>();
            List<PaisesModel> paises = PaisesModel.getPaises();
            foreach (PaisesModel paisActual in paises)
            {
                opciones.Add(new DropDownOption(paisActual.codPais + string.Empty, paisActual.nombre));
                this.paisDictionary.Add(paisActual.codPais, paisActual);
            }

            // Preselects the country from Session.codPais, e.g. codPais 57 becomes key "57".
            this.pais = SingleSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(opciones, Session.codPais + string.Empty, null, ButtonConfiguration.RegularWhite);
            this.pais.labelColor = MyColors.grayText;
            this.pais.setKey(Session.codPais + string.Empty);
            // Recentres the page after the dropdown is tapped.
            this.pais.TapEvent += (sender, e) =>
            {
                this.correctCenter(false);
            };
            menu.addChildren(1, 0, this.pais);

            string labelNombre = string.Empty;
            if (!this.pantalla.getEtiqueta("nombreRegistroUsuario").valor.Equals(" "))
            {
                labelNombre = this.pantalla.getEtiqueta("nombreRegistroUsuario").valor;
            }
            else
            {
                labelNombre = "Nombre:";
            }

            label = Instantiate<CybenoWhiteTextBox>();
            label.create(labelNombre, 0.35f);
            label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            label.FontSize = this.labelFontSize;
            label.MarginProperty.Left = this.labelMarginLeft;
            label.FontColor = MyColors.grayText;
            menu.addChildren(0, 1, label);

            this.nombre = Instantiate<MyCybenoTextInput>();
            this.nombre.create(MyCybenoTextInput.BackgroundColor.Gray);
            this.nombre.InputTypeProperty = TextInput.InputType.AlphaNumeric;
            // Name is required; the validator's message comes from the nombreError label.
            this.formulario.addValidator(this.nombre, new RequiredValidator(this.pantalla.getEtiqueta("nombreError").valor));
            this.nombre.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            menu.addChildren(1, 1, this.nombre);

            string labelApellido = this.pantalla.getEtiqueta("apellidoRegistroUsuario").valor;
            if (labelApellido.Equals(" "))
            {
                labelApellido = "Apellido:";
            }

            label = Instantiate<CybenoWhiteTextBox>();
            label.create(labelApellido, 0.35f);
            label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            label.FontSize = this.labelFontSize;
            label.MarginProperty.Left = this.labelMarginLeft;
            label.FontColor = MyColors.grayText;
            menu.addChildren(0, 2, label);

            this.apellido = Instantiate<MyCybenoTextInput>();
            this.apellido.create(MyCybenoTextInput.BackgroundColor.Gray);
            this.apellido.InputTypeProperty = TextInput.InputType.AlphaNumeric;
            this.formulario.addValidator(this.apellido, new RequiredValidator(this.pantalla.getEtiqueta("apellidoError").valor));
            this.apellido.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            label.FontSize = 0.07f;
            menu.addChildren(1, 2, this.apellido);

            string labelTelefono = this.pantalla.getEtiqueta("telefonoRegistroUsuario").valor;
            if (labelTelefono.Equals(" "))
            {
                string v = "é";
                labelTelefono = "Tel" + v + "fono:";
            }

            label = Instantiate<CybenoWhiteTextBox>();
            label.create(labelTelefono, 0.35f);
            label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            label.FontSize = this.labelFontSize;
            label.MarginProperty.Left = this.labelMarginLeft;
            label.FontColor = MyColors.grayText;
            menu.addChildren(0, 3, label);

            this.telefono = Instantiate<MyCybenoTextInput>();
            this.telefono.create(MyCybenoTextInput.BackgroundColor.Gray);
            this.telefono.InputTypeProperty = TextInput.InputType.Numeric;
            this.telefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            label.FontSize = 0.07f;
            // Example: a migration with numTelefono "3001234567" (not an email) shows it locked; a
            // migration with an email, or a plain sign-up, leaves the field editable and
            // validated. registroMC locks it in every case.
            if ((esMigracion && !Bootstrap.IsValidEmail(numTelefono)) || this.registroMC)
            {
                this.telefono.Text = numTelefono;
                this.telefono.isEditable = false;
                // Removes the field's tap handlers, matching isEditable false, so the prefilled
                // number stays as given.
                this.telefono.clearTapEvents();
            }
            else
            {
                this.formulario.addValidator(this.telefono, new RequiredValidator(this.pantalla.getEtiqueta("telefonoErrorVacio").valor));
                // Length check on leaving the field: with maxNumero 10, entering "12345" (length
                // 5) marks the field in error and shows telefonoError. It only notifies; the check
                // is not a form validator, so isValid does not include it.
                this.telefono.LostFocus += (sender) =>
                {
                    if (this.formulario.validateFormElement(this.telefono))
                    {
                        if (this.pais.chosenKey != null)
                        {
                            // int.Parse works because chosenKey comes from an option key built
                            // from codPais.
                            PaisesModel paisActual = this.paisDictionary[int.Parse(this.pais.chosenKey)];
                            if (this.telefono.Text.Length != paisActual.maxNumero)
                            {
                                this.telefono.setErrorState(string.Empty);
                                MyMessageBox.Notification(this.pantalla.getEtiqueta("telefonoError").valor);
                            }
                        }
                    }
                };
            }

            menu.addChildren(1, 3, this.telefono);

            string labelCorreo = this.pantalla.getEtiqueta("correoRegistroUsuario").valor;
            if (labelCorreo.Equals(" "))
            {
                labelCorreo = "Correo:";
            }

            label = Instantiate<CybenoWhiteTextBox>();
            label.create(labelCorreo, 0.35f);
            label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            label.FontSize = this.labelFontSize;
            label.MarginProperty.Left = this.labelMarginLeft;
            label.FontColor = MyColors.grayText;
            menu.addChildren(0, 4, label);

            this.correo = Instantiate<MyCybenoTextInput>();
            this.correo.create(MyCybenoTextInput.BackgroundColor.Gray);
            this.correo.InputTypeProperty = TextInput.InputType.AlphaNumeric;
            this.formulario.addValidator(this.correo, new RequiredValidator(this.pantalla.getEtiqueta("correoErrorVacio").valor));
            // Two validators on the email: the required one, then the email format one, each with
            // its own label.
            this.formulario.addValidator(this.correo, new EmailValidator(this.pantalla.getEtiqueta("correoError").valor));
            this.correo.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            menu.addChildren(1, 4, this.correo);

            menu.MarginProperty.Top = 0.2f;

            // Prefills are applied after the validators are attached, so submitted prefilled
            // values are still validated.
            if (nombres != null)
            {
                this.nombre.Text = nombres;
            }

            if (apellidos != null)
            {
                this.apellido.Text = apellidos;
            }

            if (correos != null)
            {
                this.correo.Text = correos;
            }

            string labelContrasena = this.pantalla.getEtiqueta("contrasenaRegistroUsuario").valor;
            if (labelContrasena.Equals(" "))
            {
                string ni = "ñ";
                labelContrasena = "Contrase" + ni + "a:";
            }

            label = Instantiate<CybenoWhiteTextBox>();
            label.create(labelContrasena, 0.35f);
            label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            label.FontSize = this.labelFontSize;
            label.MarginProperty.Left = this.labelMarginLeft;
            label.FontColor = MyColors.grayText;
            menu.addChildren(0, 5, label);

            this.contrasena = Instantiate<MyCybenoTextInput>();
            this.contrasena.create(MyCybenoTextInput.BackgroundColor.Gray);
            this.contrasena.InputTypeProperty = TextInput.InputType.Password;
            this.formulario.addValidator(this.contrasena, new RequiredValidator(this.pantalla.getEtiqueta("contrasenaError").valor));
            this.contrasena.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            menu.addChildren(1, 5, this.contrasena);

            string labelRepContrasena = this.pantalla.getEtiqueta("repetirContrasenaRegistroUsuario").valor;
            if (labelRepContrasena.Equals(" "))
            {
                string nia = "ñ";
                string v = "a";
                labelRepContrasena = "Repetir contrase" + nia + v + ":";
            }

            label = Instantiate<CybenoWhiteTextBox>();
            label.create(labelRepContrasena, 0.35f);
            label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            label.FontSize = this.labelFontSize;
            label.MarginProperty.Left = this.labelMarginLeft;
            label.FontColor = MyColors.grayText;
            menu.addChildren(0, 6, label);

            this.repeticionContrasena = Instantiate<MyCybenoTextInput>();
            this.repeticionContrasena.create(MyCybenoTextInput.BackgroundColor.Gray);
            this.repeticionContrasena.InputTypeProperty = TextInput.InputType.Password;
            this.formulario.addValidator(this.repeticionContrasena, new RequiredValidator(this.pantalla.getEtiqueta("contrasenaError").valor));
            this.repeticionContrasena.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            menu.addChildren(1, 6, this.repeticionContrasena);

            menu.MarginProperty.Top = 0.2f;
            verticalStack.AddChildren(menu);

            StaticGrid acceptGrid = Instantiate<StaticGrid>();
            acceptGrid.create(2, 1);

            this.aceptarCondiciones = Instantiate<MyRoundCheckbox>();
            this.aceptarCondiciones.MarginProperty.Top = 0.05f;
            this.aceptarCondiciones.MarginProperty.Left = 0.05f;
            // Starts unchecked; the register tap refuses to continue until it is checked.
            this.aceptarCondiciones.IsChecked = false;
            acceptGrid.addChildren(0, 0, this.aceptarCondiciones);

            string labelTerminosCondiciones = this.pantalla.getEtiqueta("terminosYCondiciones").valor;
            if (labelTerminosCondiciones.Equals(" "))
            {
                string d2 = "é";
                labelTerminosCondiciones = "Acepto t" + d2 + "rminos y condiciones de uso";
            }

            CybenoWhiteTextBox terms = Instantiate<CybenoWhiteTextBox>();
            // Width is 70% of the page width minus the checkbox width, so both fit side by side in
            // the two-column grid.
            terms.create(labelTerminosCondiciones.Trim(), this.ActualDimentions.x * 0.7f - this.aceptarCondiciones.ActualDimentions.x);
            terms.AligmentMode = CCText.AlignmentMode.Left;
            terms.FontColor = MyColors.grayText;
            terms.FontSize = 0.06f;
            terms.MarginProperty.Left = 0.02f;
            terms.MarginProperty.Top = 0.02f;
            // The background plane is reparented under the text and shifted slightly down so it
            // moves with the text.
            terms.setBackground("Textures/ElrevanTextures/Other/subSGray", true);
            GameObject obj = terms.backgroundPlaneGo;
            obj.transform.parent = terms.transform;
            obj.transform.localPosition = new Vector3(0, -0.02f, terms.transform.localPosition.z);
            // A collider sized to the text's dimensions gives the text an area that can receive
            // taps.
            terms.gameObject.AddComponent<BoxCollider>();
            terms.gameObject.GetComponent<BoxCollider> ().size = new Vector3(terms.ActualDimentions.x, terms.ActualDimentions.y, 0.1f);
            terms.TapEvent += (sender, e) =>
            {
                if (this.pais.chosenKey != null && this.paisDictionary.ContainsKey(int.Parse(this.pais.chosenKey)))
                {
                    PaisesModel paisActual = this.paisDictionary[int.Parse(this.pais.chosenKey)];
                    if (paisActual != null && paisActual.url != null)
                    {
                        if (!paisActual.url.StartsWith("http"))
                        {
                            paisActual.url = "http://" + paisActual.url;
                        }

                        Application.OpenURL(paisActual.url);
                    }
                }
            };
            acceptGrid.addChildren(1, 0, terms);

            acceptGrid.MarginProperty.Top = 0.1f;
            verticalStack.AddChildren(acceptGrid);

            string labelRegistro = this.pantalla.getEtiqueta("registrarmeUsuario").valor;
            if (labelRegistro.Equals(" "))
            {
                labelRegistro = "Registrarme";
            }

            MyColorButton register = Instantiate<MyColorButton>();
            register.create(labelRegistro, MyColorButton.ButtonColor.lightGreen, 0.74f);
            register.MarginProperty.Top = 0.15f;
            register.MarginProperty.Bottom = 0.1f;
            // Checks run in order: form validators, then terms checkbox, then password match; each
            // failure shows one notification and stops.
            register.TapEvent += (sender, e) =>
            {
                if (this.formulario.isValid())
                {
                    if (!this.aceptarCondiciones.IsChecked)
                    {
                        MyMessageBox.Notification(this.pantalla.getEtiqueta("terminosCondicionesError").valor);
                    }
                    else
                    {
                        if (this.contrasena.Text == this.repeticionContrasena.Text)
                        {
                            // Session is filled before any request is sent, so later pages can
                            // read the email, phone, country and password from it.
                            this.correoRegistrado = this.correo.Text;
                            Session.email = this.correoRegistrado;
                            Session.telefono = this.telefono.Text;
                            Session.codPais = int.Parse(this.pais.chosenKey);
                            Session.contrasena = this.contrasena.Text;

                            // Until a create succeeds both flags are false and a new create-user
                            // request is sent on each tap.
                            if (!this.registroOk && !this.pilotoOk)
                            {
                                // Migration sends the entered phone; a plain sign-up sends "%20",
                                // a URL-encoded space, in place of the phone.
                                if (esMigracion)
                                {
                                    this.request = new RequestCrearUsuario(
                                       Urls.getUrlRegistroUsuario(
                                           this.correo.Text,
                                           this.nombre.Text,
                                           this.apellido.Text,
                                           this.contrasena.Text,
                                           this.telefono.Text,
                                           this.pais.chosenKey,
                                           "ELREVAN"),
                                           this.registroUsuarioCallBack,
                                           this.pantalla.getEtiqueta("botonRegistrarLoading").valor,
                                           esMigracion);
                                }
                                else
                                {
                                    this.request = new RequestCrearUsuario(
                                        Urls.getUrlRegistroUsuario(
                                            this.correo.Text,
                                            this.nombre.Text,
                                            this.apellido.Text,
                                            this.contrasena.Text,
                                            "%20",
                                            this.pais.chosenKey,
                                            "ELREVAN"),
                                            this.registroUsuarioCallBack,
                                            this.pantalla.getEtiqueta("botonRegistrarLoading").valor,
                                            esMigracion);
                                }
                            }
                            else
                            {
                                // After a successful create only the add-number request is resent,
                                // so the user can change the phone or country and try again; its
                                // loading text comes from the configuracion screen labels.
                                string nombreCompleto = this.nombre.Text + " " + this.apellido.Text;
                                this.requestValidarPin = new RequestAgregarNumeroAfiliado(Urls.getUrlAgregarNumero(this.correo.Text, this.telefono.Text, "%20", nombreCompleto, int.Parse(this.pais.chosenKey)), this.agregarNumeroCallBack, new EtiquetasModel(CodPantalla.configuracion, "loading").valor);
                            }
                        }
                        else
                        {
                            MyMessageBox.Notification(this.pantalla.getEtiqueta("contrasenaNoCoincidenError").valor);
                        }
                    }
                }
                else
                {
                    MyMessageBox.Notification(this.formulario.getFirstErrorMessage());
                }
            };
            verticalStack.AddChildren(register);

            menuPages.Add(verticalStack);
            this.AddChildren(menuPages);
            this.correctCenter(false);
        }

        /// <summary>
        /// Handles the create-user response; the branch is chosen by the esMigracion flag stored in
        /// the request, not by this page.
        /// </summary>
        public void registroUsuarioCallBack()
        {
            RequestCrearUsuario.RootObject rootObject = (RequestCrearUsuario.RootObject)this.request.rootObject;
            if (this.request.esMigracion)
            {
                // Migration success is decided by estado equal to "OK".
                if (rootObject != null && rootObject.estado != null && !rootObject.estado.Equals(string.Empty) && rootObject.estado.Equals("OK"))
                {
                    // Navigation waits for the user to confirm the notification; a false response
                    // leaves the page as it is.
                    MyMessageBox.Notification(this.pantalla.getEtiqueta("operacionExitosa").valor).Callback += response =>
                    {
                        if (response)
                        {
                            AppEvents.rastrearRegistroCompleto();
                            LoginUsuario loginUsuario = Instantiate<LoginUsuario>();
                            loginUsuario.create(this.correoRegistrado);
                            // Rebuilds stack 1 with the login page prefilled with
                            // correoRegistrado, switches to it, then rebuilds the menu bar.
                            Navigation.initializeStack(1, loginUsuario);
                            Navigation.navigateToStack(1);
                            Bootstrap.Script.reinitializeMenuBar();
                        }
                    };
                }
                else if (rootObject != null && rootObject.descripcionError != null && !rootObject.descripcionError.Equals(string.Empty) && rootObject.cod_error < 0)
                {
                    MyMessageBox.Notification(rootObject.descripcionError + " MSJ: " + rootObject.cod_error);
                }
                else
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                }
            }
            else
            {
                // Non-migration success is decided by cod_error equal to 0, not by estado.
                if (rootObject != null && rootObject.cod_error == 0)
                {
                    // Locks the identity and password fields; telefono and pais are not touched
                    // here, so they stay editable for a later add-number retry.
                    this.nombre.isEditable = false;
                    this.nombre.clearTapEvents();
                    this.correo.isEditable = false;
                    this.correo.clearTapEvents();
                    this.apellido.isEditable = false;
                    this.apellido.clearTapEvents();
                    this.contrasena.isEditable = false;
                    this.contrasena.clearTapEvents();
                    this.repeticionContrasena.isEditable = false;
                    this.repeticionContrasena.clearTapEvents();

                    // Marks creation done so the next register tap goes to the add-number branch
                    // instead of creating the user again.
                    this.registroOk = true;

                    string nombreCompleto = this.nombre.Text + " " + this.apellido.Text;

                    // Chains straight into the add-number request; its response is handled by
                    // agregarNumeroCallBack.
                    this.requestValidarPin = new RequestAgregarNumeroAfiliado(Urls.getUrlAgregarNumero(this.correo.Text, this.telefono.Text, "%20", nombreCompleto, int.Parse(this.pais.chosenKey)), this.agregarNumeroCallBack, this.pantalla.getEtiqueta("enviandoCodigoDeConfirmacion").valor);
                }
                else if (rootObject != null && rootObject.descripcionError != null && !rootObject.descripcionError.Equals(string.Empty) && rootObject.cod_error < 0)
                {
                    MyMessageBox.Notification(rootObject.descripcionError + " MSJ: " + rootObject.cod_error);
                }
                else
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                }
            }
        }

        /// <summary>
        /// Handles the add-number response: estado "OK" leads to PIN validation, "DTH" to a
        /// permissions request and the main menu, anything else to an error notification.
        /// </summary>
        private void agregarNumeroCallBack()
        {
            RequestAgregarNumeroAfiliado.RootObject agregarNumeroRootObject = (RequestAgregarNumeroAfiliado.RootObject)requestValidarPin.rootObject;

            if (requestValidarPin != null && agregarNumeroRootObject != null && agregarNumeroRootObject.estado != null && !agregarNumeroRootObject.estado.Equals(string.Empty))
            {
                // Only these two estado values count as success; both end in the return below so
                // no error is shown.
                if (agregarNumeroRootObject.estado.Equals("OK") || agregarNumeroRootObject.estado.Equals("DTH"))
                {
                    if (agregarNumeroRootObject.estado.Equals("DTH"))
                    {
                        // Sends a permissions request for the phone; when it completes, the
                        // callback stores the phone, starts a catalog update for the session
                        // country, records the login, refreshes the title phone, sets the loginDTH
                        // state and opens the main menu.
                        new RequestAutenticarInfoClientePermisos(Urls.getUrlPermisosEmpresasMobileConnect(this.telefono.Text), () =>
                        {
                            Session.telefono = this.telefono.Text;
                            new Scripts.JsonModels.Actualizacion.CatalogoActualizacion(Urls.getUrlActualizacion(Session.codPais, "ELREVAN"), Session.codPais, null, 0);
                            AppEvents.registrarLogin(Session.telefono);
                            Bootstrap.Script.cargarTelefonoTitulo();
                            Session.esCybenoTv = esCybenoTvState.loginDTH;
                            MenuPrincipalMain menu = Instantiate<MenuPrincipalMain>();

                            Bootstrap.Script.navigateMain(menu);
                        }, new EtiquetasModel(CodPantalla.login, "botonEntrarLoading").valor, true);
                    }
                    else
                    {
                        // Flags the session to require a PIN, then after the user confirms the
                        // notification opens ValidarPinUsuario with the email, phone, parsed
                        // country, the two fixed flags and registroMC.
                        Session.forzarIngresoPin = true;
                        MyMessageBox.Notification(this.pantalla.getEtiqueta("labelEnvioPin").valor).Callback += response =>
                        {
                            if (response)
                            {
                                ValidarPinUsuario validarPin = Instantiate<ValidarPinUsuario>();
                                validarPin.create(this.correo.Text, this.telefono.Text, int.Parse(this.pais.chosenKey), false, true, this.registroMC);
                                Navigation.navigateForwardTo(validarPin);
                            }
                        };
                    }
                    // Leaves before the error handling below, which runs only when the response
                    // was missing or its estado was neither "OK" nor "DTH".
                    return;
                }
            }

            // Shows the server's descripcionError after the errorResp text when present; otherwise
            // the default result code.
            if (requestValidarPin != null && agregarNumeroRootObject != null && agregarNumeroRootObject.descripcionError != null && !agregarNumeroRootObject.descripcionError.Equals(string.Empty))
            {
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + agregarNumeroRootObject.descripcionError);
            }
            else
            {
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
            }
        }

        #region Methods of IDisposable
        /// <summary>
        /// Disposes whichever of the two requests was created; either field may still be null if
        /// that step was never reached.
        /// </summary>
        public void Dispose()
        {
            if (this.request != null)
            {
                this.request.Dispose();
            }

            if (this.requestValidarPin != null)
            {
                this.requestValidarPin.Dispose();
            }
        }
        #endregion
    }
}
