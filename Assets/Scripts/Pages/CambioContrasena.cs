/*
 * Builds a password-change form and sends the change request once the form passes its checks.
 * create reads the country's password rules from the configuration Hashtable and shows them as a
 * text block above a grid. The grid holds the email field, which cannot be edited, and three
 * password fields. The button handler checks the required validators and that the two new-password
 * fields match, then issues RequestCambiarContrasena. cambiarContrasenaCallBack uses
 * esCambioForzado, set by create, to decide between sending the user back to login and updating
 * Session.contrasena in place.
 */
using UnityEngine;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System.Collections;
using Scripts.Controls;
using Gui3D.Controls;
using Scripts.JsonModels.Actualizacion;
using Scripts.DataModels;

namespace Scripts.Pages
{
    /// <summary>
    /// Page with a single entry point, create, which must run before any tap reaches the button,
    /// because the handler and the callback depend on the fields it sets.
    /// </summary>
    public class CambioContrasena : MyPage
    {
        // Conteiner de los inputs
        private MyCybenoPlaceholderTextInput telefonoInput;
        private MyCybenoPlaceholderTextInput actualInput;
        private MyCybenoPlaceholderTextInput nuevaInput;
        private MyCybenoPlaceholderTextInput repetirInput;
        /// <summary>
        /// Every label text on this page comes from this model through getEtiqueta.
        /// cambiarContrasenaCallBack also uses it for the confirmation message.
        /// </summary>
        private PantallaModel pantalla;
        /// <summary>
        /// Stored so that cambiarContrasenaCallBack can choose its path after the request returns.
        /// </summary>
        private bool esCambioForzado;
        
        /// <summary>
        /// Top margin of the submit button, in the same units as the other layout values.
        /// </summary>
        private readonly float padTop = 0.03f;
        /// <summary>
        /// correo is shown in the read-only email field and becomes the first argument of the
        /// change URL. When esCambioForzado is true, a successful change ends in a return to login
        /// instead of staying on this page.
        /// </summary>
        public void create(string correo, bool esCambioForzado)
        {
            pantalla = new PantallaModel(CodPantalla.cambioContrasena);
            this.esCambioForzado = esCambioForzado;

            init(pantalla.getEtiqueta("titulo").valor);

            Form form = new Form();

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;
            
            // Looked up by the country code string. Each rule below is unboxed with (int), so
            // every value it reads must be stored as a boxed int or the cast throws
            // InvalidCastException.
            Hashtable configuracion = PaisesModel.obtenerConfiguracion(Session.codPais.ToString());
            // Collects one line per active rule, each ending in "\n". If no flag is 1 and both
            // lengths are 0, the text block is empty.
            string message = string.Empty;

            if ((int)configuracion["clave_requiere_numero"] == 1)
            {
                message += new EtiquetasModel(CodPantalla.registro, "labelContrasenaRequiereNumero").valor + "\n";
            }

            if ((int)configuracion["clave_requiere_letra"] == 1)
            {
                message += new EtiquetasModel(CodPantalla.registro, "labelContrasenaRequiereLetras").valor + "\n";
            }

            if ((int)configuracion["clave_requiere_mayuscula"] == 1)
            {
                message += new EtiquetasModel(CodPantalla.registro, "labelContrasenaRequiereMayuscula").valor + "\n";
            }

            if ((int)configuracion["clave_requiere_minuscula"] == 1)
            {
                message += new EtiquetasModel(CodPantalla.registro, "labelContrasenaRequiereMinuscula").valor + "\n";
            }

            if ((int)configuracion["clave_requiere_especial"] == 1)
            {
                message += new EtiquetasModel(CodPantalla.registro, "labelContrasenaRequiereEspecial").valor + "\n";
            }

            // A value of 0 means no minimum is shown. For example, clave_longitud_min = 8 replaces
            // "@valor" in the label with "8".
            if ((int)configuracion["clave_longitud_min"] != 0)
            {
                message += new EtiquetasModel(CodPantalla.registro, "labelContrasenaLongitudMin").valor.Replace("@valor", configuracion["clave_longitud_min"].ToString())  + "\n";
            }

            // Same handling for the maximum: 0 skips the line, and any other value is substituted
            // for "@valor".
            if ((int)configuracion["clave_longitud_max"] != 0)
            {
                message += new EtiquetasModel(CodPantalla.registro, "labelContrasenaLongitudMax").valor.Replace("@valor", configuracion["clave_longitud_max"].ToString()) + "\n";
            }

            Gui3D.Controls.CybenoBlackTextBox label = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
            // The text is as wide as the page, with MARGIN_LEFT_FORMS on both sides.
            label.create(message, (ActualDimentions.x), Margins.MARGIN_LEFT_FORMS, Margins.MARGIN_LEFT_FORMS);
            label.AligmentMode = CCText.AlignmentMode.Left;
            label.FontSize = 0.06f;
            label.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            label.FontColor = MyColors.grayText;

            menu.Add(label);

            StaticGrid input = MyGameObject.Instantiate<StaticGrid>();
            // Five columns by seven rows. Columns 0 and 4 are zero-size spacers, column 1 holds
            // the label, column 2 is a 0.05 horizontal gap and column 3 holds the input. Rows 0,
            // 2, 4 and 6 are fields, and rows 1, 3 and 5 are 0.05-tall vertical spacers.
            input.create(5, 7);

            Gui3D.Controls.StaticGrid.ChildrenSetting setting = new Gui3D.Controls.StaticGrid.ChildrenSetting();
            setting.HorizontalAligment = Gui3D.Controls.StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;

            // inputMargin separates label and input horizontally, emptyMargin fills the unused
            // edge cells and emptyMarginHeight spaces the rows vertically.
            Vector3 inputMargin = new Vector3(0.05f, 0, 0);
            Vector3 emptyMargin = new Vector3(0, 0, 0);
            Vector3 emptyMarginHeight = new Vector3(0, 0.05f, 0);

            EmptySpace emptyTop = MyGameObject.Instantiate<EmptySpace>();
            emptyTop.ActualDimentions = emptyMarginHeight;

            menu.Add(emptyTop);

            CybenoBlackBoldTextBox correoLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            CybenoBlackBoldTextBox actualLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            CybenoBlackBoldTextBox nuevaLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            CybenoBlackBoldTextBox repetirLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            MyColorButton crearCuenta = MyGameObject.Instantiate<MyColorButton>();

                #region __CORREO ELECTRONICO
                EmptySpace emptyA = MyGameObject.Instantiate<EmptySpace>();
                emptyA.ActualDimentions = emptyMargin;

                correoLabel.Text = pantalla.getEtiqueta("correoElectronico").valor;
                correoLabel.FontSize = 0.07f;

                EmptySpace emptyB = MyGameObject.Instantiate<EmptySpace>();
                emptyB.ActualDimentions = inputMargin;

                // telefonoInput holds the email: its placeholder is Session.email and its text is
                // the correo argument. It is not editable, and its Text is what the request sends
                // as the account.
                telefonoInput = MyGameObject.Instantiate<MyCybenoPlaceholderTextInput>();
                telefonoInput.create(Session.email, MyColors.grayInput, MyColors.green);
                telefonoInput.Text = correo;
                telefonoInput.isEditable = false;

                EmptySpace emptyC = MyGameObject.Instantiate<EmptySpace>();
                emptyC.ActualDimentions = emptyMargin;

                EmptySpace emptyD = MyGameObject.Instantiate<EmptySpace>();
                emptyD.ActualDimentions = emptyMarginHeight;

                telefonoInput.clearTapEvents();

                correoLabel.FontColor = MyColors.grayText;
                telefonoInput.FontColor = MyColors.grayText;

                // Email row: label in column 1 aligned left by setting, input in column 3, spacer
                // row 1 below.
                input.addChildren(0, 0, emptyA);
                input.addChildren(1, 0, correoLabel);
                input.addChildrenSetting(1, 0, setting);
                input.addChildren(2, 0, emptyB);
                input.addChildren(3, 0, telefonoInput);
                input.addChildren(4, 0, emptyC);
                input.addChildren(0, 1, emptyD);
                #endregion

                #region __CONTRASEÑA ACTUAL
                EmptySpace emptyE = MyGameObject.Instantiate<EmptySpace>();
                emptyE.ActualDimentions = emptyMargin;

                actualLabel.Text = pantalla.getEtiqueta("contrasenaActual").valor;
                actualLabel.FontSize = 0.07f;

                EmptySpace emptyF = MyGameObject.Instantiate<EmptySpace>();
                emptyF.ActualDimentions = inputMargin;

                actualInput = MyGameObject.Instantiate<MyCybenoPlaceholderTextInput>();
                actualInput.create(string.Empty, MyColors.grayInput, MyColors.grayInput);
                // Each of the three password inputs is masked.
                actualInput.InputTypeProperty = Gui3D.Base.TextInput.InputType.Password;

                EmptySpace emptyG = MyGameObject.Instantiate<EmptySpace>();
                emptyG.ActualDimentions = emptyMargin;

                EmptySpace emptyH = MyGameObject.Instantiate<EmptySpace>();
                emptyH.ActualDimentions = emptyMarginHeight;

                actualLabel.FontColor = MyColors.grayText;
                actualInput.FontColor = MyColors.grayText;

                input.addChildren(0, 2, emptyE);
                input.addChildren(1, 2, actualLabel);
                input.addChildrenSetting(1, 2, setting);
                input.addChildren(2, 2, emptyF);
                input.addChildren(3, 2, actualInput);
                input.addChildren(4, 2, emptyG);
                input.addChildren(0, 3, emptyH);
                #endregion
            
                #region __CONTRASEÑA NUEVA
                EmptySpace emptyI = MyGameObject.Instantiate<EmptySpace>();
                emptyI.ActualDimentions = emptyMargin;

                nuevaLabel.Text = pantalla.getEtiqueta("contrasenaNueva").valor;
                nuevaLabel.FontSize = 0.07f;

                EmptySpace emptyJ = MyGameObject.Instantiate<EmptySpace>();
                emptyJ.ActualDimentions = inputMargin;

                nuevaInput = MyGameObject.Instantiate<MyCybenoPlaceholderTextInput>();
                nuevaInput.create(string.Empty, MyColors.grayInput, MyColors.grayInput);
                nuevaInput.InputTypeProperty = Gui3D.Base.TextInput.InputType.Password;

                EmptySpace emptyK = MyGameObject.Instantiate<EmptySpace>();
                emptyK.ActualDimentions = emptyMargin;

                EmptySpace emptyL = MyGameObject.Instantiate<EmptySpace>();
                emptyL.ActualDimentions = emptyMarginHeight;

                nuevaLabel.FontColor = MyColors.grayText;
                nuevaInput.FontColor = MyColors.grayText;

                input.addChildren(0, 4, emptyI);
                input.addChildren(1, 4, nuevaLabel);
                input.addChildrenSetting(1, 4, setting);
                input.addChildren(2, 4, emptyJ);
                input.addChildren(3, 4, nuevaInput);
                input.addChildren(4, 4, emptyK);
                input.addChildren(0, 5, emptyL);
                #endregion

                #region __CONTRASEÑA REPETIR NUEVA
                EmptySpace emptyM = MyGameObject.Instantiate<EmptySpace>();
                emptyM.ActualDimentions = emptyMargin;

                repetirLabel.Text = pantalla.getEtiqueta("repetirContrasena").valor;
                repetirLabel.FontSize = 0.07f;

                EmptySpace emptyN = MyGameObject.Instantiate<EmptySpace>();
                emptyN.ActualDimentions = inputMargin;

                repetirInput = MyGameObject.Instantiate<MyCybenoPlaceholderTextInput>();
                repetirInput.create(string.Empty, MyColors.grayInput, MyColors.grayInput);
                repetirInput.InputTypeProperty = Gui3D.Base.TextInput.InputType.Password;

                EmptySpace emptyO = MyGameObject.Instantiate<EmptySpace>();
                emptyO.ActualDimentions = emptyMargin;

                repetirLabel.FontColor = MyColors.grayText;
                repetirInput.FontColor = MyColors.grayText;

                input.addChildren(0, 6, emptyM);
                input.addChildren(1, 6, repetirLabel);
                input.addChildrenSetting(1, 6, setting);
                input.addChildren(2, 6, emptyN);
                input.addChildren(3, 6, repetirInput);
                input.addChildren(4, 6, emptyO);
                #endregion

            menu.Add(input);

            EmptySpace emptyP = MyGameObject.Instantiate<EmptySpace>();
            emptyP.ActualDimentions = emptyMarginHeight;

            menu.Add(emptyP);

            crearCuenta.create(pantalla.getEtiqueta("botonCambioContrasena").valor, MyColorButton.ButtonColor.Green, 0.74f);
            crearCuenta.MarginProperty.Top = padTop;
            menu.Add(crearCuenta);

            // Only the three password inputs are required, and all share the contrasenaError
            // message. The email field has no validator.
            form.addValidator(actualInput, new RequiredValidator(pantalla.getEtiqueta("contrasenaError").valor));
            form.addValidator(nuevaInput, new RequiredValidator(pantalla.getEtiqueta("contrasenaError").valor));
            form.addValidator(repetirInput, new RequiredValidator(pantalla.getEtiqueta("contrasenaError").valor));

            // Checks run in order: the required validators first, then the match between
            // nuevaInput and repetirInput. The request is sent only when both pass.
            crearCuenta.TapEvent += delegate (MyGameObject sender, System.EventArgs e)
            {
                if (form.isValid())
                {
                    // string.Equals(string) is an ordinal comparison, so a difference in case or
                    // whitespace counts as a mismatch.
                    if (nuevaInput.Text.Equals(repetirInput.Text))
                    {
                        // Passes the email, current and new texts into the URL and shows the
                        // cambioContrasenaLoading text while waiting. The callback reads
                        // nuevaInput again, so the fields must keep their values until it runs.
                        new RequestCambiarContrasena(Urls.getUrlCambioContrasena(telefonoInput.Text, actualInput.Text, nuevaInput.Text), cambiarContrasenaCallBack, pantalla.getEtiqueta("cambioContrasenaLoading").valor);
                    }
                    else
                    {
                        MyMessageBox.Notification(pantalla.getEtiqueta("contrasenaNoCoincidenError").valor, "Aceptar", "Cybeno");
                        // The message is already in the notification, so both fields are only
                        // marked as being in error, with no text of their own.
                        nuevaInput.setErrorState(string.Empty);
                        repetirInput.setErrorState(string.Empty);
                    }
                }
                else
                {
                    // Only the first failing validator's message is shown, even when several
                    // inputs are empty.
                    MyMessageBox.Notification(form.getFirstErrorMessage(), "Aceptar", "Cybeno");
                }
            };

            this.AddChildren(menu);
            
            this.correctCenter(false);
        }

        /// <summary>
        /// Completion handler given to RequestCambiarContrasena. The forced and the voluntary
        /// change take different paths.
        /// </summary>
        private void cambiarContrasenaCallBack()
        {
            if (esCambioForzado)
            {
                // Acts only on a true response. Otherwise the notification closes and the user
                // stays on this page.
                MyMessageBox.CallbackEvent confirmacionCallback = delegate(bool response)
                {
                    if (response)
                    {
                        LoginUsuario loginUsuario = MyGameObject.Instantiate<LoginUsuario>();
                        // Navigation stack 1 is reset with a new login page, create(null) builds
                        // that page, and the app then switches to that stack.
                        Navigation.initializeStack(1, loginUsuario);
                        loginUsuario.create(null);
                        
                        Navigation.navigateToStack(1);
                        // Rebuilds the menu bar after the stack switch.
                        Bootstrap.Script.reinitializeMenuBar();
                    }
                };
                MyMessageBox.Notification(pantalla.getEtiqueta("confirmacionCambio").valor, "Aceptar", "Cybeno").Callback += confirmacionCallback;
            }
            else
            {
                // Must come before the fields are cleared, or the session would store an empty
                // string instead of the new password.
                Session.contrasena = nuevaInput.Text;
                // Clears all three password inputs so the form can be used again, and shows the
                // confirmation message.
                actualInput.Text = string.Empty;
                repetirInput.Text = string.Empty;
                nuevaInput.Text = string.Empty;

                MyMessageBox.Notification(pantalla.getEtiqueta("confirmacionCambio").valor, "Aceptar", "Cybeno");
            }
        }
    }
}
