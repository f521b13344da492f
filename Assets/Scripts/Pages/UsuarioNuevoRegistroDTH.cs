/*
 * Builds the DTH contract registration form, pre-fills it from the shared FormsDataRegistroDTH
 * instance and attaches validators. Everything is built in create, which must run before the page
 * is shown. It lays out one row per field inside a Menu: the password rows appear only when the
 * form data is not a re-entry. Tapping Continue runs the Form validators, writes the field values
 * into the shared form data, then requests the plan types and opens CybenoTvStage01Page when the
 * request calls back. The three navigation overrides only switch the top-bar icon back on for
 * users who are not logged in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using System.Collections;
using Scripts.MyLibs;
using Scripts.DataModels;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.JsonModels.Operacion;
using static CCText;

namespace Scripts.Pages
{
    /// <summary>
    /// Page for entering personal data. It holds no fields of its own; all controls are locals of
    /// create, and the button and validator delegates capture them.
    /// </summary>
    public class UsuarioNuevoRegistroDTH: MyPage
    {
        public UsuarioNuevoRegistroDTH()
        {
        }

        /// <summary>
        /// Calls the base handler first, then shows the top-bar icon when there is no logged-in
        /// session. None of the three overrides ever hides the icon.
        /// </summary>
        public override void navigatedToPage()
        {
            base.navigatedToPage();
            if (!Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        /// <summary>
        /// Same rule as navigatedToPage, applied when the user returns to this page from a later
        /// one.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            if (!Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        /// <summary>
        /// Same rule again, applied when leaving this page backwards. The destroy flag is only
        /// passed through to the base class.
        /// </summary>
        public override void navigatedBackFromPage(bool destroy)
        {
            base.navigatedBackFromPage(destroy);
            if (!Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        /// <summary>
        /// Builds the whole form. rootObject supplies the identification types for the dropdown;
        /// when it is null, or its list is null, the dropdown gets no options. Validators are added
        /// after the Continue handler is attached. This works because the handler calls isValid
        /// only when tapped, so every validator added later in this method is checked.
        /// </summary>
        public void create(RequestObtenerTiposIdDTH.RootObject rootObject)
        {
            // Replaces the top-bar text and icon while this page is built, using the
            // contratacionDTH screen labels.
            PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);
            TopBar.telefono.Text = pantalla.getEtiqueta("tituloCybenoTv").valor;
            TopBar.icono.setBackground("Textures/DorlaTec/Icons/iconCybenoTv", true);

            // The country from the session sets maxNumero, which the contact and Cybeno number
            // validators use as their exact required length.
            PaisesModel pais = new PaisesModel(Scripts.DataModels.Session.codPais);

            EtiquetasModel etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "tituloPagina");
            base.init(etiquetasCom.valor);

            // Collects the validators added below; the Continue handler asks it for validity and
            // for the first error message.
            Form formulario = new Form();

            // Shared size for label text and the text inside the inputs, so both always match.
            float etiquetas = 0.066f; 
            Color colorEtiquetas = Scripts.MyLibs.MyStyle.MyColors.grayInput;
            float tamanyoCampoIdentificacion = 0.7f;
            float separacionInterlinea = Margins.SEPARACION_CAMPOS_FORMULARIOS;

            var pageContent = MyGameObject.Instantiate<VerticalStack>();
            pageContent.ActualDimentions = ActualDimentions;
            pageContent.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            this.AddChildren(pageContent);

            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "tituloFormularioDatosPersonales");
            var subtitulo = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            subtitulo.create(etiquetasCom.valor, 0.073f);
            subtitulo.MarginProperty.Top = 0.11f;
            subtitulo.AligmentMode = AlignmentMode.Center;
            subtitulo.ActualDimentions = new Vector3(pageContent.ActualDimentions.x * 0.85f, 0.073f);
            subtitulo.FontColor = Scripts.MyLibs.MyStyle.MyColors.blueInput;
            subtitulo.MarginProperty.Bottom = 0.07f;
            pageContent.AddChildren(subtitulo);

            var menu = MyGameObject.Instantiate<Menu>();
            // The menu takes whatever height the subtitle and its margins leave. For example, with
            // a page content height of 1.0 the menu gets 1.0 - 0.073 - 0.07 - 0.11 = 0.747.
            menu.ActualDimentions = new Vector3(pageContent.ActualDimentions.x, pageContent.ActualDimentions.y - subtitulo.ActualDimentions.y - subtitulo.MarginProperty.Bottom - subtitulo.MarginProperty.Top);
            pageContent.AddChildren(menu);

            // Every form row is 85% of the menu width and 0.27 tall. Inputs use 0.39 of that
            // height, which is about 0.105.
            Vector3 dimsStack = new Vector3(menu.ActualDimentions.x * 0.85f, 0.27f);

            var mainStack = MyGameObject.Instantiate<HorizontalStack>();
            mainStack.ActualDimentions = dimsStack;
            mainStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            menu.Add(mainStack);

            // First and last name share one row, with each column taking half of the row width.
            var verticalStackLeft = MyGameObject.Instantiate<VerticalStack>();
            verticalStackLeft.ActualDimentions = new Vector3(dimsStack.x * 0.5f, dimsStack.y);
            verticalStackLeft.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStackLeft.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            mainStack.AddChildren(verticalStackLeft);

            var labelNombre = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaNombre");
            labelNombre.create(etiquetasCom.valor, etiquetas);
            labelNombre.FontColor = colorEtiquetas;
            labelNombre.AligmentMode = AlignmentMode.Center;
            labelNombre.MarginProperty.Bottom = separacionInterlinea;
            verticalStackLeft.AddChildren(labelNombre);

            MyCybenoTextInput txtNombre = MyGameObject.Instantiate<MyCybenoTextInput>();
            // Fills 95% of the half-width column, so the two name inputs leave a gap between them.
            txtNombre.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackLeft.ActualDimentions.x * 0.95f, verticalStackLeft.ActualDimentions.y * 0.39f);
            txtNombre.FontSize = etiquetas;
            txtNombre.createColiderBackground();
            // Tapping an input clears its error highlight. In re-entry mode, clearTapEvents
            // removes this handler from the name and email inputs.
            txtNombre.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                        txtNombre.clearErrorState();
                    };
            verticalStackLeft.AddChildren(txtNombre);

            var verticalStackRight = MyGameObject.Instantiate<VerticalStack>();
            verticalStackRight.ActualDimentions = new Vector3(dimsStack.x * 0.5f, dimsStack.y);
            verticalStackRight.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStackRight.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            mainStack.AddChildren(verticalStackRight);

            var labelApellido = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaApellido");
            labelApellido.create(etiquetasCom.valor, etiquetas);
            labelApellido.FontColor = colorEtiquetas;
            labelApellido.AligmentMode = AlignmentMode.Center;
            // The right column's label and input are shifted by 5% of the column width, so the
            // last name starts a little after the first name column.
            labelApellido.MarginProperty.Left = verticalStackRight.ActualDimentions.x * 0.05f;
            labelApellido.MarginProperty.Bottom = separacionInterlinea;
            verticalStackRight.AddChildren(labelApellido);

            MyCybenoTextInput txtApellido = MyGameObject.Instantiate<MyCybenoTextInput>();
            txtApellido.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackRight.ActualDimentions.x * 0.95f, verticalStackRight.ActualDimentions.y * 0.39f);
            txtApellido.FontSize = etiquetas;
            txtApellido.MarginProperty.Left = verticalStackRight.ActualDimentions.x * 0.05f;
            txtApellido.createColiderBackground();
            txtApellido.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                        txtApellido.clearErrorState();
                    };
            verticalStackRight.AddChildren(txtApellido);


            var verticalStack02 = MyGameObject.Instantiate<VerticalStack>();
            verticalStack02.ActualDimentions = dimsStack;
            verticalStack02.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStack02.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            menu.Add(verticalStack02);

            var labelTipoIdentificacion = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaTipoDocumento");
            labelTipoIdentificacion.create(etiquetasCom.valor, etiquetas);
            labelTipoIdentificacion.FontColor = colorEtiquetas;
            labelTipoIdentificacion.AligmentMode = AlignmentMode.Center;
            labelTipoIdentificacion.MarginProperty.Bottom = separacionInterlinea;
            verticalStack02.AddChildren(labelTipoIdentificacion);

            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaTipoDocumentoDefault");

            // The dropdown is created with an empty option list. Its options are filled by
            // setOptions at the end of create, after the identification types have been read from
            // rootObject.
            SingleSpriteDropDown txtIdentificacion = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(new List<BaseDropDown.DropDownOption>(), null, etiquetasCom.valor, Scripts.Controls.BaseDropDown.ButtonConfiguration.MediumBlue);
            txtIdentificacion.fontSize = 0.066f;
            txtIdentificacion.labelColor = Scripts.MyLibs.MyStyle.MyColors.grayInput;
            txtIdentificacion.textAlignment = AlignmentMode.Center;
            verticalStack02.AddChildren(txtIdentificacion);

            var verticalStackBotom = MyGameObject.Instantiate<VerticalStack>();
            verticalStackBotom.ActualDimentions = dimsStack;
            verticalStackBotom.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStackBotom.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            menu.Add(verticalStackBotom);

            var labelNumIdentificacion = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaNumeroIdentificacion");
            labelNumIdentificacion.create(etiquetasCom.valor, etiquetas);
            labelNumIdentificacion.FontColor = colorEtiquetas;
            labelNumIdentificacion.AligmentMode = AlignmentMode.Center;
            labelNumIdentificacion.MarginProperty.Bottom = separacionInterlinea;
            verticalStackBotom.AddChildren(labelNumIdentificacion);

            MyCybenoTextInput txtNumIdentificacion = MyGameObject.Instantiate<MyCybenoTextInput>();
            // Single-field rows use tamanyoCampoIdentificacion (70% of the row width) instead of
            // the 95% used by the split name columns.
            txtNumIdentificacion.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackBotom.ActualDimentions.x * tamanyoCampoIdentificacion, verticalStackBotom.ActualDimentions.y * 0.39f);
            txtNumIdentificacion.FontSize = etiquetas;
            txtNumIdentificacion.createColiderBackground();
            txtNumIdentificacion.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                        txtNumIdentificacion.clearErrorState();
                    };
            verticalStackBotom.AddChildren(txtNumIdentificacion);


            var verticalStackCorreo = MyGameObject.Instantiate<VerticalStack>();
            verticalStackCorreo.ActualDimentions = dimsStack;
            verticalStackCorreo.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStackCorreo.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            menu.Add(verticalStackCorreo);

            var labelCorreo = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaCorreo");
            labelCorreo.create(etiquetasCom.valor, etiquetas);
            labelCorreo.FontColor = colorEtiquetas;
            labelCorreo.AligmentMode = AlignmentMode.Center;
            labelCorreo.MarginProperty.Bottom = separacionInterlinea;
            verticalStackCorreo.AddChildren(labelCorreo);

            MyCybenoTextInput txtEmail = MyGameObject.Instantiate<MyCybenoTextInput>();
            txtEmail.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackCorreo.ActualDimentions.x * tamanyoCampoIdentificacion, verticalStackCorreo.ActualDimentions.y * 0.39f);
            txtEmail.FontSize = etiquetas;
            txtEmail.createColiderBackground();
            txtEmail.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                        txtEmail.clearErrorState();
                    };
            verticalStackCorreo.AddChildren(txtEmail);

            var verticalStackNumeroDeContacto = MyGameObject.Instantiate<VerticalStack>();
            verticalStackNumeroDeContacto.ActualDimentions = dimsStack;
            verticalStackNumeroDeContacto.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStackNumeroDeContacto.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            menu.Add(verticalStackNumeroDeContacto);

            var labelNumeroDeContacto = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaNumeroDeContacto");
            labelNumeroDeContacto.create(etiquetasCom.valor, etiquetas);
            labelNumeroDeContacto.FontColor = colorEtiquetas;
            labelNumeroDeContacto.AligmentMode = AlignmentMode.Center;
            labelNumeroDeContacto.MarginProperty.Bottom = separacionInterlinea;
            verticalStackNumeroDeContacto.AddChildren(labelNumeroDeContacto);

            MyCybenoTextInput txtNumContacto = MyGameObject.Instantiate<MyCybenoTextInput>();
            txtNumContacto.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackNumeroDeContacto.ActualDimentions.x * tamanyoCampoIdentificacion, verticalStackNumeroDeContacto.ActualDimentions.y * 0.39f);
            txtNumContacto.FontSize = etiquetas;
            // Numeric input type for the contact number; its length is checked against
            // pais.maxNumero by a validator below.
            txtNumContacto.InputTypeProperty = TextInput.InputType.Numeric;
            txtNumContacto.createColiderBackground();
            txtNumContacto.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                        txtNumContacto.clearErrorState();
                    };
            verticalStackNumeroDeContacto.AddChildren(txtNumContacto);

            var verticalStackCybeno = MyGameObject.Instantiate<VerticalStack>();
            verticalStackCybeno.ActualDimentions = dimsStack;
            verticalStackCybeno.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStackCybeno.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            menu.Add(verticalStackCybeno);

            var labelNumeroCybeno = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaNumeroCybeno");
            labelNumeroCybeno.create(etiquetasCom.valor, etiquetas);
            labelNumeroCybeno.FontColor = colorEtiquetas;
            labelNumeroCybeno.AligmentMode = AlignmentMode.Center;
            labelNumeroCybeno.MarginProperty.Bottom = separacionInterlinea;
            verticalStackCybeno.AddChildren(labelNumeroCybeno);

            MyCybenoTextInput txtNumeroCybeno = MyGameObject.Instantiate<MyCybenoTextInput>();
            txtNumeroCybeno.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackCybeno.ActualDimentions.x * tamanyoCampoIdentificacion, verticalStackCybeno.ActualDimentions.y * 0.39f);
            txtNumeroCybeno.FontSize = etiquetas;
            txtNumeroCybeno.InputTypeProperty = TextInput.InputType.Numeric;
            txtNumeroCybeno.createColiderBackground();
            txtNumeroCybeno.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                        txtNumeroCybeno.clearErrorState();
                    };
            verticalStackCybeno.AddChildren(txtNumeroCybeno);

            var verticalStackPass = MyGameObject.Instantiate<VerticalStack>();
            verticalStackPass.ActualDimentions = dimsStack;
            verticalStackPass.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            verticalStackPass.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            menu.Add(verticalStackPass);

            // Shared form state. esReingreso decides whether the password and confirmation rows
            // exist, and which fields stay editable.
            var formData = FormsDataRegistroDTH.getInstance();
            // These stay null in re-entry mode. Every later use is either guarded by a null check
            // or sits inside a branch that runs only when esReingreso is false.
            MyCybenoTextInput txtPass = null,
                txtConfirmarPass = null;

            // The password container row is added to the menu in both cases; in re-entry mode it
            // simply stays empty.
            if (!formData.esReingreso)
            {
                var labelPass = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
                etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaPass");
                labelPass.create(etiquetasCom.valor, etiquetas);
                labelPass.FontColor = colorEtiquetas;
                labelPass.AligmentMode = AlignmentMode.Center;
                labelPass.MarginProperty.Bottom = separacionInterlinea;
                verticalStackPass.AddChildren(labelPass);

                txtPass = MyGameObject.Instantiate<MyCybenoTextInput>();
                txtPass.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackPass.ActualDimentions.x * tamanyoCampoIdentificacion, verticalStackPass.ActualDimentions.y * 0.39f);
                txtPass.FontSize = etiquetas;
                txtPass.InputTypeProperty = TextInput.InputType.Password;
                txtPass.createColiderBackground();
                txtPass.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                    txtPass.clearErrorState();
                };
                verticalStackPass.AddChildren(txtPass);


                var verticalStackConfirmarPass = MyGameObject.Instantiate<VerticalStack>();
                verticalStackConfirmarPass.ActualDimentions = dimsStack;
                verticalStackConfirmarPass.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                verticalStackConfirmarPass.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
                menu.Add(verticalStackConfirmarPass);

                var labelConfirmarPass = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
                etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaConfirmarPass");
                labelConfirmarPass.create(etiquetasCom.valor, etiquetas);
                labelConfirmarPass.FontColor = colorEtiquetas;
                labelConfirmarPass.AligmentMode = AlignmentMode.Center;
                labelConfirmarPass.MarginProperty.Bottom = separacionInterlinea;
                verticalStackConfirmarPass.AddChildren(labelConfirmarPass);

                txtConfirmarPass = MyGameObject.Instantiate<MyCybenoTextInput>();
                txtConfirmarPass.create(MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), verticalStackConfirmarPass.ActualDimentions.x * tamanyoCampoIdentificacion, verticalStackConfirmarPass.ActualDimentions.y * 0.39f);
                txtConfirmarPass.FontSize = etiquetas;
                txtConfirmarPass.InputTypeProperty = TextInput.InputType.Password;
                txtConfirmarPass.createColiderBackground();
                txtConfirmarPass.TapEvent += delegate (MyGameObject sender, EventArgs e) {

                    txtConfirmarPass.clearErrorState();
                };
                verticalStackConfirmarPass.AddChildren(txtConfirmarPass);
            }

            // The variable is reused for the button row. The first row built with it is already
            // attached to the menu.
            mainStack = MyGameObject.Instantiate<HorizontalStack>();
            mainStack.ActualDimentions = dimsStack;
            menu.Add(mainStack);

            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "botonCancelarDatosPersonales");
            var buttonCancelar = MyGameObject.Instantiate<MyColorButton>();
            // Cancel and Continue are each 36% of the row width. With Continue's 7% left margin,
            // the pair spans 79% of the row.
            buttonCancelar.create(etiquetasCom.valor, MyColorButton.ButtonColor.Green, dimsStack.x * 0.36f);
            buttonCancelar.createColiderBackground();
            buttonCancelar.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                // Cancel only navigates back; nothing typed here is written to the form data.
                Navigation.navigateBackward(Navigation.Effect.None, true, true);
            };
            
            mainStack.AddChildren(buttonCancelar);

            etiquetasCom = new EtiquetasModel(CodPantalla.contratacionDTH, "botonAceptarDatosPersonales");
            var buttonContinuar = MyGameObject.Instantiate<MyColorButton>();
            buttonContinuar.create(etiquetasCom.valor, MyColorButton.ButtonColor.Green, dimsStack.x * 0.36f);
            buttonContinuar.createColiderBackground();
            buttonContinuar.MarginProperty.Left = dimsStack.x * 0.07f;
            buttonContinuar.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                // Runs every validator registered on formulario, including those added after this
                // handler. On failure it shows only the first error message and stops before
                // anything is stored or requested.
                if (!formulario.isValid())
                {
                    MyMessageBox.Notification(formulario.getFirstErrorMessage());
                    return;
                }

                // Reads the shared instance again and assigns it to the captured local, so the
                // request callback below passes the same object on to the next page.
                formData = FormsDataRegistroDTH.getInstance();
                // The dropdown supplies both the chosen key and its displayed value. In re-entry
                // mode, where no password input exists, an empty string is sent as the password.
                formData.registrarCuenta(
                    txtNombre.Text,
                    txtApellido.Text,
                    txtIdentificacion.ChosenKey,
                    txtIdentificacion.ChosenValue,
                    txtNumIdentificacion.Text,
                    txtEmail.Text,
                    txtNumContacto.Text,
                    txtNumeroCybeno.Text,
                    txtPass != null ? txtPass.Text : string.Empty
                );

                // Declared as null first so the callback delegate can read
                // planesRequest.rootObject; C# does not allow a local to be used inside its own
                // initializer.
                RequestObtenerTiposPlanDTH planesRequest = null;
                planesRequest = new RequestObtenerTiposPlanDTH(Urls.getUrlTiposPlanes(), callback: delegate () {

                    // The response is cast with as, so it is null if rootObject is of another
                    // type. The next page receives that value unchanged.
                    var rootObjectPlanesDTH = planesRequest.rootObject as Scripts.JsonModels.Operacion.RequestObtenerTiposPlanDTH.RootObject;

                    CybenoTvStage01Page scrollPage = MyGameObject.Instantiate<CybenoTvStage01Page>();
                    // formData is passed by ref, so the next page works on the same shared
                    // instance.
                    scrollPage.create(ref formData, rootObjectPlanesDTH, CybenoTvStage01Page.OpType.Contratacion);
                    Navigation.navigateForwardTo(scrollPage, Navigation.Effect.Default);

                }, loadingLabel: new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoPlanes").valor);
            };

            // Maps identification code to description. It is filled from rootObject near the end
            // of create and then becomes the dropdown's options.
            Dictionary<string, string> identificaciones = new Dictionary<string, string>();

            // Pre-fills each field from earlier form data; a null or empty stored value becomes an
            // empty field.
            txtApellido.Text = !string.IsNullOrEmpty(formData.cuentaApellido) ? formData.cuentaApellido : string.Empty;
            // Cuts a stored last name to 20 characters to fit the 20-character limit checked
            // below; for example, a 25-character value keeps its first 20.
            if (txtApellido.Text.Length > 20)
            {
                txtApellido.Text = txtApellido.Text.Substring(0, 20);
            }
            txtNombre.Text = !string.IsNullOrEmpty(formData.cuentaNombre) ? formData.cuentaNombre : string.Empty;

            if (!string.IsNullOrEmpty(formData.cuentaTipoDocumento) && identificaciones.ContainsKey(formData.cuentaTipoDocumento))
            {
                txtIdentificacion.setKey(formData.cuentaTipoDocumento);
            }

            txtNumIdentificacion.Text = !string.IsNullOrEmpty(formData.cuentaNumeroDocumento) ? formData.cuentaNumeroDocumento : string.Empty;
            txtEmail.Text = !string.IsNullOrEmpty(formData.cuentaCorreo) ? formData.cuentaCorreo : string.Empty;
            txtNumContacto.Text = !string.IsNullOrEmpty(formData.cuentaNumeroContacto) ? formData.cuentaNumeroContacto : string.Empty;
            // Only the password is pre-filled; the confirmation field always starts empty, so the
            // user must type it again to pass the match check.
            if (txtPass != null)
                txtPass.Text = !string.IsNullOrEmpty(formData.cuentaPass) ? formData.cuentaPass : string.Empty;

            formulario.addValidator(txtNombre, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorNombre").valor));
            // Name: required, and between 1 and 50 characters.
            formulario.addValidator(txtNombre, new LengthValidator(1, 50, new EtiquetasModel(CodPantalla.contratacionDTH, "errorLimiteNombre").valor));

            formulario.addValidator(txtApellido, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorApellido").valor));
            formulario.addValidator(txtApellido, new LengthValidator(1, 20, new EtiquetasModel(CodPantalla.contratacionDTH, "errorLimiteApellido").valor));

            formulario.addValidator(txtIdentificacion, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorTipoDocumento").valor));
            // The pattern accepts only ASCII letters and digits, with at least one character. An
            // empty value fails, and so does "AB-123" because of the hyphen.
            formulario.addValidator(txtNumIdentificacion, new CustomValidator(delegate () {
                return Regex.IsMatch(txtNumIdentificacion.Text, @"^[A-Za-z0-9]+$");
            }, new EtiquetasModel(CodPantalla.contratacionDTH, "errorNumeroIdentificacion").valor));
            formulario.addValidator(txtNumIdentificacion, new LengthValidator(1, 20, new EtiquetasModel(CodPantalla.contratacionDTH, "errorLimiteIdentificacion").valor));

            formulario.addValidator(txtEmail, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorEmail").valor));
            // Email is checked for presence and then for format; both checks show the same
            // message.
            formulario.addValidator(txtEmail, new EmailValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorEmail").valor));

            formulario.addValidator(txtNumContacto, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorNumeroDeContacto").valor));
            // Both bounds are pais.maxNumero, so the contact number must have exactly that many
            // characters.
            formulario.addValidator(txtNumContacto, new LengthValidator(pais.maxNumero, pais.maxNumero, new EtiquetasModel(CodPantalla.contratacionDTH, "errorNumeroDeContacto").valor));

            // The Cybeno number is optional: it passes when empty, and otherwise only when its
            // length equals pais.maxNumero. With maxNumero 8, "" and "12345678" pass but "1234567"
            // fails.
            formulario.addValidator(txtNumeroCybeno, new CustomValidator(delegate () {

                return string.IsNullOrEmpty(txtNumeroCybeno.Text) || txtNumeroCybeno.Text.Length == pais.maxNumero;
                }, new EtiquetasModel(CodPantalla.contratacionDTH, "errorNumeroCybeno").valor));


            // In re-entry mode, name, last name and email are locked. Their tap handlers are
            // removed too, so tapping them no longer clears an error state.
            if (formData.esReingreso)
            {
                txtNombre.isEditable = false;
                txtNombre.clearTapEvents();
                txtApellido.isEditable = false;
                txtApellido.clearTapEvents();
                txtEmail.isEditable = false;
                txtEmail.clearTapEvents();
            }
            else
            {
                // The password required check exists only when the password input was created.
                formulario.addValidator(txtPass, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorPass").valor));
            }

            PantallaModel pantallaConfPassBD = new PantallaModel(CodPantalla.registro);
            // Country password rules, keyed by flag names. Each key read below must be present and
            // hold a boxed int, or the (int) cast throws.
            Hashtable reglasPasswd = PaisesModel.obtenerConfiguracion(Scripts.DataModels.Session.codPais.ToString());
            // Builds one line per active rule. The message is attached only to the
            // password-strength validator.
            string mensajeErrorPassword = "";

            // The requirement flags add their label only when set to exactly 1.
            if ((int)reglasPasswd["clave_requiere_numero"] == 1)
                mensajeErrorPassword += pantallaConfPassBD.getEtiqueta("labelContrasenaRequiereNumero").valor + "\n";

            if ((int)reglasPasswd["clave_requiere_letra"] == 1)
                mensajeErrorPassword += pantallaConfPassBD.getEtiqueta("labelContrasenaRequiereLetras").valor + "\n";

            if ((int)reglasPasswd["clave_requiere_mayuscula"] == 1)
                mensajeErrorPassword += pantallaConfPassBD.getEtiqueta("labelContrasenaRequiereMayuscula").valor + "\n";

            if ((int)reglasPasswd["clave_requiere_minuscula"] == 1)
                mensajeErrorPassword += pantallaConfPassBD.getEtiqueta("labelContrasenaRequiereMinuscula").valor + "\n";

            if ((int)reglasPasswd["clave_requiere_especial"] == 1)
                mensajeErrorPassword += pantallaConfPassBD.getEtiqueta("labelContrasenaRequiereEspecial").valor + "\n";

            // Length limits are added when nonzero. "@valor" in the label is replaced by the
            // limit, so a minimum of 8 puts "8" into that line.
            if ((int)reglasPasswd["clave_longitud_min"] != 0)
                mensajeErrorPassword += pantallaConfPassBD.getEtiqueta("labelContrasenaLongitudMin").valor.Replace("@valor", reglasPasswd["clave_longitud_min"].ToString()) + "\n";

            if ((int)reglasPasswd["clave_longitud_max"] != 0)
                mensajeErrorPassword += pantallaConfPassBD.getEtiqueta("labelContrasenaLongitudMax").valor.Replace("@valor", reglasPasswd["clave_longitud_max"].ToString()) + "\n";

            // The password and confirmation validators are added only when those inputs exist, so
            // their delegates never see a null input.
            if (!formData.esReingreso)
            {
                formulario.addValidator(txtPass, new CustomValidator(delegate () {
                    // The strength check itself is done by MyHelpers.checkPass. The text built
                    // from the country rules is only the message shown when it fails.
                    return MyHelpers.checkPass(txtPass.Text);
                }, mensajeErrorPassword));

                formulario.addValidator(txtConfirmarPass, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH, "errorConfirmarPass").valor));
                // The confirmation must equal the password exactly, compared case-sensitively with
                // string.Equals.
                formulario.addValidator(txtConfirmarPass, new CustomValidator(delegate () {
                    return txtPass.Text.Equals(txtConfirmarPass.Text);

                }, new EtiquetasModel(CodPantalla.contratacionDTH, "errorConfirmarPass").valor));
            }

            // Continue is added after Cancel, so it sits to its right in the button row.
            mainStack.AddChildren(buttonContinuar);

            if (rootObject != null)
            {
                if (rootObject.identificaciones != null)
                {
                    foreach (RequestObtenerTiposIdDTH.Identificacion identificacion in rootObject.identificaciones)
                    {
                        // Entries with an empty code or an empty description are skipped.
                        // Dictionary.Add throws ArgumentException if two entries share the same
                        // codIdentificacion.
                        if (!string.IsNullOrEmpty(identificacion.codIdentificacion) &&
                            !string.IsNullOrEmpty(identificacion.descripcion))
                        {
                            identificaciones.Add(identificacion.codIdentificacion, identificacion.descripcion);
                        }
                    }
                }
            }

            // Sets the dropdown options from the finished dictionary. With no usable entries the
            // dropdown has no options, and the required validator on it will fail.
            txtIdentificacion.setOptions(identificaciones);

            correctCenter(false);
        }
    }
}
