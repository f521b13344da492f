/*
 * Builds a page that runs in two modes from one create call. In registration mode (esNuevoRegistro
 * true) the user types a phone number and the main button sends an add-affiliate request; on
 * success the page switches in place to PIN mode by showing the code field, locking the phone and
 * clearing the flag. In PIN mode the phone is fixed, a resend button requests a new PIN, and the
 * main button validates the entered code, then either logs in and opens the main menu
 * (vieneRegistro) or navigates back to a page index stored in Bootstrap. One Form holds validators
 * for both fields and gates the main button's requests.
 */
using UnityEngine;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.Controls;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Gui3D.Base;

using Scripts.Data;

namespace Scripts.Pages
{
    public class ValidarPinUsuario : MyPage
    {

        /// <summary>
        /// Null until mostrarInputCodigo runs; the confirm branch reads codigo.Text only in PIN
        /// mode, which is reached only after that method has been called.
        /// </summary>
        private MyCybenoTextInput codigo;

        /// <summary>
        /// Replaced on each create; phone validators are added in create and the code validator in
        /// mostrarInputCodigo, so isValid checks the code only once PIN mode has begun.
        /// </summary>
        private Form form;
        private PantallaModel pantalla;

        public ValidarPinUsuario() : base()
        {

        }


        public override void activateAll()
        {
            base.activateAll();
        
            // Hides the top bar icon every time the page is activated, after base activation.
            TopBar.icono.Hidden = true;
        }


        /// <summary>
        /// Starts in registration mode with the session's email and country, an empty number and
        /// vieneRegistro false.
        /// </summary>
        public void create ( bool vienePopup = false )
        {
            create(Session.email , string.Empty , Session.codPais , true , false ,  vienePopup );
        }
        
        /// <summary>
        /// The tap lambdas capture the parameters numero and esNuevoRegistro; the affiliation
        /// callback reassigns both, so later taps on the same button see the new values and take
        /// the PIN-validation branch.
        /// </summary>
        public void create( string correo , string numero , int codPais , bool esNuevoRegistro = false , bool vieneRegistro = false , bool vienePopup = false , bool registroMC = false )
        {
            this.pantalla = new PantallaModel(CodPantalla.ValidarPinNuevoUsuario);

            string tituloPagina;

            // The title comes from this screen in PIN mode and from the agregarNumeroAfiliado
            // screen in registration mode.
            if( !esNuevoRegistro)
            {
                tituloPagina = this.pantalla.getEtiqueta("titulo").valor;
            }
            else
            {
                tituloPagina = new EtiquetasModel(CodPantalla.agregarNumeroAfiliado , "titulo").valor;
            }

            this.init(tituloPagina);



            Menu menuPrecargado = MyGameObject.Instantiate<Menu>();
            menuPrecargado.ActualDimentions = this.ActualDimentions;


            CybenoWhiteTextBox textoDescripcion = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // Starts as two blank lines; the PIN information text is set right away in PIN mode,
            // or after a successful affiliation.
            textoDescripcion.create("\n\n" , menuPrecargado.ActualDimentions.x * 0.85f , 0 );
            textoDescripcion.FontColor = MyStyle.MyColors.grayText;
            textoDescripcion.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            menuPrecargado.Add(textoDescripcion);


            if(!esNuevoRegistro)
            {
                textoDescripcion.Text = this.pantalla.getEtiqueta("informacionPin").valor;
            }


            this.form = new Form();

            VerticalStack content = MyGameObject.Instantiate<VerticalStack>();

            VerticalStack formWrapper = MyGameObject.Instantiate<VerticalStack>();


            HorizontalStack stackNumeroTelefono = MyGameObject.Instantiate<HorizontalStack>();
            stackNumeroTelefono.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;

            CybenoWhiteTextBox labelNumero = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            labelNumero.create(this.pantalla.getEtiqueta("labelTelefono").valor , 0.4f , 0);
            labelNumero.FontColor = MyStyle.MyColors.grayText;
            stackNumeroTelefono.AddChildren(labelNumero);

            MyCybenoTextInput telefono = MyGameObject.Instantiate<MyCybenoTextInput>();
            telefono.create(MyCybenoTextInput.BackgroundColor.Gray);
            telefono.InputTypeProperty = TextInput.InputType.Numeric;


            // In PIN mode the number is given by the caller and can be neither edited nor tapped.
            if( !esNuevoRegistro)
            {
                telefono.Text = numero;
                telefono.isEditable = false;
                telefono.clearTapEvents();
            }



            // Country limits come from Session.codPais, not from the codPais parameter; the two
            // can differ when a caller passes another country.
            PaisesModel infoPaises = new PaisesModel( Session.codPais );




            form.addValidator( telefono , new RequiredValidator( new EtiquetasModel(CodPantalla.agregarNumeroAfiliado , "telefonoErrorVacio" ).valor ) );
            form.addValidator( telefono , new NumberValidator( new EtiquetasModel(CodPantalla.agregarNumeroAfiliado , "telefonoError" ).valor ) );
            // Both length bounds are set to infoPaises.maxNumero.
            form.addValidator( telefono , new LengthValidator( infoPaises.maxNumero , infoPaises.maxNumero , new EtiquetasModel(CodPantalla.agregarNumeroAfiliado , "telefonoError" ).valor ) );

            stackNumeroTelefono.AddChildren(telefono);

            stackNumeroTelefono.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;

            formWrapper.AddChildren(stackNumeroTelefono);


            if(!esNuevoRegistro)
            {
                // In PIN mode the code field exists from the start; in registration mode the
                // affiliation callback adds it later.
                this.mostrarInputCodigo( ref formWrapper );
            }

            content.AddChildren(formWrapper);


            HorizontalStack buttomsWrapper = MyGameObject.Instantiate<HorizontalStack>();



            // The resend button exists only in PIN mode, where telefono holds the fixed number.
            // Its request bypasses the form and its completion callback does nothing.
            if( !esNuevoRegistro )
            {
                MyColorButton botonEntrar = MyGameObject.Instantiate<MyColorButton>();
                botonEntrar.create ( this.pantalla.getEtiqueta("botonReenvioPin").valor , MyColorButton.ButtonColor.Green , 0.37f);
                botonEntrar.MarginProperty.Top = 0.15f;
                botonEntrar.MarginProperty.Right = 0.15f;

                botonEntrar.TapEvent += (MyGameObject sender, System.EventArgs e) => {


                    RequestRecordarPin reqResetearPin = new RequestRecordarPin( Urls.getUrlRecordarPin(telefono.Text , Session.email , Session.codPais.ToString() ) , () => {

                    } , new EtiquetasModel(CodPantalla.ElegirPiloto , "enviandoCodigoDeConfirmacion").valor , Session.telefono );
                };

                buttomsWrapper.AddChildren(botonEntrar);
            }


            MyColorButton botonAgregar = MyGameObject.Instantiate<MyColorButton>();
            // One button serves both modes; only its label is fixed here, while each tap picks the
            // branch from the current esNuevoRegistro.
            botonAgregar.create ( esNuevoRegistro ? new EtiquetasModel(CodPantalla.agregarNumeroAfiliado , "botonAgregar").valor : this.pantalla.getEtiqueta("botonConfirmar").valor , MyColorButton.ButtonColor.Green , 0.37f);
            botonAgregar.MarginProperty.Top = 0.15f;
            botonAgregar.TapEvent += (MyGameObject sender, System.EventArgs e) => {

                // If any validator fails, no request is sent and only the first error message is
                // shown.
                if( this.form.isValid() )
                {
                    if(!esNuevoRegistro)
                    {

                        RequestValidarPinAfiliado reqValidarPin = null;


                        // Uses numero rather than telefono.Text; in PIN mode both hold the same
                        // value, because after affiliation numero is set to the entered phone.
                        reqValidarPin =  new RequestValidarPinAfiliado( Urls.getUrlValidarPinAfiliado(correo , numero , codigo.Text , codPais ) , () => {

                           // Cleared only after the server accepts the code.
                           Session.forzarIngresoPin = false;


                           // The callback does the same thing whatever response the box returns.
                           MyMessageBox.Notification( this.pantalla.getEtiqueta("operacionExitosa").valor , "Aceptar" , "Cybeno" ).Callback += (bool response) => {

                               // Coming from registration, the verified number is stored in the
                               // session and permissions are fetched before the main menu opens;
                               // otherwise the page returns to Bootstrap's stored page index.
                               if(vieneRegistro)
                               {
                                   Session.numeroPiloto = telefono.Text;


                                   RequestAutenticarInfoClientePermisos reqAutenticacionPermisosPrincipal = null;


                                   reqAutenticacionPermisosPrincipal = new RequestAutenticarInfoClientePermisos( Urls.getUrlPermisosEmpresasMobileConnect( telefono.Text ) , () => {

                                        // These session fields are written only when the
                                        // permissions request completes; numeroPiloto was already
                                        // set before the request was sent.
                                        Session.telefono = telefono.Text;
                                        Session.numeroPiloto = telefono.Text;
                                        Session.SesionConMC = false;

                                        AppEvents.rastrearRegistroCompleto();
                                        AppEvents.registrarLogin( Session.telefono );
                                        
                                       


                                       // The title is refreshed from the session values set just
                                       // above, so it must follow them; the menu bar is rebuilt
                                       // before the home page becomes the main page.
                                       Bootstrap.Script.cargarTelefonoTitulo();

                                       MenuPrincipalMain home = MyGameObject.Instantiate<MenuPrincipalMain>();

                                       Bootstrap.Script.reinitializeMenuBar();

                                       Bootstrap.Script.navigateMain(home);  

                                   } , new EtiquetasModel(CodPantalla.login , "botonEntrarLoading").valor , true );
                               }
                               else
                               {
                                   // Nothing happens when there is no page to go back to.
                                   if(Navigation.CanNavigateBack)
                                   {
                                       Navigation.navigateBackwardToPageIndex( Bootstrap.Script.NavigateBackToPageIndex , false );
                                   }
                               }

                            };
                        } , this.pantalla.getEtiqueta("corroborandoCodigoDeConfirmacion").valor );


                    }
                    else
                    {

                        RequestAgregarNumeroAfiliado reqAfiliar = null;

                        // The pilot argument becomes the URL-encoded space %20 when the session
                        // pilot is "0" or blank; for example, "0" is sent as "%20", and any other
                        // value is sent as it is.
                        reqAfiliar = new RequestAgregarNumeroAfiliado ( Urls.getUrlAgregarNumero( correo, telefono.Text , Session.numeroPiloto.Equals("0") || Session.numeroPiloto.Trim().Length == 0 ?  "%20" : Session.numeroPiloto , correo , codPais ) , () => {

                            RequestAgregarNumeroAfiliado.RootObject respuesta = reqAfiliar.rootObject as RequestAgregarNumeroAfiliado.RootObject;

                            // A DTH affiliate leaves the page at once, passing true as the second
                            // argument, and skips the switch to PIN mode.
                            if( respuesta.estado != null &&  respuesta.estado.Equals("DTH"))
                            {
                                //Usuario que se registro es afiliado DTH

                                Navigation.navigateBackwardToPageIndex( Bootstrap.Script.NavigateBackToPageIndex , true );
                                return;
                            }

                    
                            if(vieneRegistro)
                            {
                                // esNuevoRegistro is always true in this branch, so this sets
                                // forzarIngresoPin to true; it must run before the flag is cleared
                                // below, or it would store false.
                                Session.forzarIngresoPin = esNuevoRegistro;
                            }

                            // Switches the page to PIN mode in place: shows the PIN text, adds the
                            // code field and its validator, and clears esNuevoRegistro so the next
                            // tap validates the code.
                            textoDescripcion.Text = this.pantalla.getEtiqueta("informacionPin").valor;
                            this.mostrarInputCodigo( ref formWrapper );
                            esNuevoRegistro = false;

                            telefono.isEditable = false;
                            telefono.clearTapEvents();
                            // Stores the entered phone in numero, which the PIN validation URL
                            // reads.
                            numero = telefono.Text;

                            // Recentres the layout now that the code row has been added.
                            this.correctCenter();


                        } , new EtiquetasModel(CodPantalla.configuracion , "loading").valor );
                    }

                }
                else
                {
                    MyMessageBox.Notification( this.form.getFirstErrorMessage() , "Aceptar" , "Cybeno" );
                }
            };



            buttomsWrapper.AddChildren(botonAgregar);



            content.AddChildren(buttomsWrapper);


            menuPrecargado.Add(content);
            
            this.AddChildren(menuPrecargado);

            this.correctCenter();
        }






        /// <summary>
        /// Adds a labelled alphanumeric code row to wrapper, stores the input in codigo and
        /// registers a required validator on this.form. create calls it only in PIN mode, and the
        /// affiliation callback only from registration mode, after which PIN mode stays set.
        /// </summary>
        private void mostrarInputCodigo( ref VerticalStack wrapper )
        {
            HorizontalStack stackCodigo = MyGameObject.Instantiate<HorizontalStack>();

            CybenoWhiteTextBox labelCodigo = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            labelCodigo.create(new EtiquetasModel(CodPantalla.ValidarPinNuevoUsuario , "labelCodigo").valor , 0.4f , 0);
            labelCodigo.FontColor = MyStyle.MyColors.grayText;
            stackCodigo.AddChildren(labelCodigo);

            codigo = MyGameObject.Instantiate<MyCybenoTextInput>();
            codigo.create(MyCybenoTextInput.BackgroundColor.Gray);
            codigo.InputTypeProperty = TextInput.InputType.AlphaNumeric;
            // Depends on this.form and this.pantalla, so it must run after create has assigned
            // both.
            this.form.addValidator( codigo , new RequiredValidator( this.pantalla.getEtiqueta("errorCodigoVacio").valor ) );
            stackCodigo.AddChildren(codigo);
            stackCodigo.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            wrapper.AddChildren(stackCodigo);

        }

    }
}
