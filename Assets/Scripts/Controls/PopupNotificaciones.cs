/*
 * Builds and shows a modal notification popup in world space: a dimmed full-screen backdrop, a
 * title row with a close button, the subject line, and a two-column grid holding an optional image
 * and the message body. create assembles the whole hierarchy from the notification fields, then
 * calls correctCenter, which sets render layers and staggered depths on the pieces create stored
 * in fields. The notification type chooses an optional action button: go to the notifications
 * inbox, go to a screen through redirigirPantalla, or open a URL. Every close or action path
 * destroys the popup's own GameObject.
 */
using System;
using UnityEngine;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.DataModels;
using Scripts.Pages;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Controls {

    public class PopupNotificaciones : MyGameObject {
        /// <summary>
        /// Static, so the value is shared across all popups; redirigirPantalla sets it to 1 or 2
        /// just before creating a MenuPrincipalMain, and case 89 leaves it unchanged.
        /// </summary>
        public static int tabSeleccionado = 0;

        private BlackTransparentBackground background;
        private VerticalStack resultsWrapper;
        private VerticalStack encabezadoPopup;
        private VerticalStack popUp;
        private HorizontalStack title;
        private EmptySpace imagen;

        private readonly float marginTop = 0.02f;
        private readonly float marginBottom = 0.02f;
        private readonly float fontSize = 0.1f;

        /// <summary>
        /// Evaluated once per instance when it is constructed, from the screen size in world units
        /// at that moment; for a screen 4 units wide, width is 3.4.
        /// </summary>
        private readonly float width = Helpers.getScreenWorldDimentions().x * 0.85f;
        /// <summary>
        /// Used as the fixed height of the results area and as the cap on the header height.
        /// </summary>
        private readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.6f;

        private readonly string layer = "TopOrthCamera";

        public PopupNotificaciones() { }

		/// <summary>
		/// Expects create to have assigned background, resultsWrapper, title and popUp, because
		/// each one is dereferenced here without a check; only imagen is optional.
		/// </summary>
		public override void correctCenter(bool animated = false)
		{
			base.correctCenter(animated);

            // Set after the base call so this depth and the ones below are the values left on the
            // pieces once centering is done.
            background.transform.localPosition = new Vector3(0, 0, 12);

            // Targets the BackgroundPlane child of the results wrapper by name; FindChild returns
            // null if no child has that name, and .gameObject would then throw.
            Helpers.setLayerRecursively(resultsWrapper.transform.FindChild("BackgroundPlane").gameObject, "TopOrthCamera");
            Helpers.setLayerRecursively(background.gameObject, "TopOrthCamera");
            Helpers.setLayerRecursively(title.gameObject, layer);
            Helpers.setLayerRecursively(popUp.gameObject, layer);

			// Each container gets its own local z (1.4, 3, 8, and 12 for the backdrop), so the
			// layers sit at distinct depths instead of sharing one plane.
			resultsWrapper.transform.localPosition = new Vector3 (resultsWrapper.transform.localPosition.x, resultsWrapper.transform.localPosition.y, 1.4f);
            encabezadoPopup.transform.localPosition = new Vector3(encabezadoPopup.transform.localPosition.x, encabezadoPopup.transform.localPosition.y, 3f);
            popUp.transform.localPosition = new Vector3(popUp.transform.localPosition.x, popUp.transform.localPosition.y, 8f);
			gameObject.transform.localPosition = new Vector3 (this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, 90f);

            // Only present when the notification carried a decodable image; -1 moves it off its
            // parent's plane toward the opposite side from the other pieces.
            if(imagen != null)
            {
                imagen.transform.localPosition = new Vector3(imagen.transform.localPosition.x, imagen.transform.localPosition.y, -1f);
            }
        }

        public void create(string asunto, string cuerpo, string imagenRecibida, string url = "", int tipo_notificacion = 0, string valor_notificacion = "")
        {
            // Stays null when the base64 text is null, malformed, or decodes to zero bytes, and
            // that null is what later decides whether the image column exists.
            byte[] nova = null;
            try
            {
                nova = Convert.FromBase64String(imagenRecibida);
                if (nova.Length == 0) { nova = null; }
            }catch(Exception e) { }

            // Supplies the localized button labels looked up in the notification type switch
            // below.
            PantallaModel modeloPantalla = new PantallaModel(CodPantalla.menuPrincipal);
			
			background = MyGameObject.Instantiate<BlackTransparentBackground>();
            background.create(Helpers.getScreenWorldDimentions());
            background.BackgroundColor = MyColors.TransparentBlack;
            // Sized to the whole screen so the dark backdrop covers everything behind the popup.
            this.AddChildren(background);

			popUp = MyGameObject.Instantiate<VerticalStack>();
			title = MyGameObject.Instantiate<HorizontalStack>();

			// Creamos textbox del titulo
			Gui3D.Controls.CybenoWhiteTextBox textbox = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
            // Created with empty text and width equal to the popup width, so this row gives the
            // title bar its height and centers nothing visible.
            textbox.create(string.Empty, width, 0, 0);
			textbox.FontSize = fontSize;
			textbox.AligmentMode = CCText.AlignmentMode.Center;
			textbox.MarginProperty.Top = marginTop;
			textbox.MarginProperty.Bottom = marginBottom;
			textbox.FontColor = Scripts.MyLibs.MyStyle.MyColors.blue;
			title.AddChildren(textbox);

            // Cerrar
            EmptySpace botonCerrar = MyGameObject.Instantiate<EmptySpace>();
			// Square whose side is the title row's current height, read after the text box was
			// added to the row.
			botonCerrar.ActualDimentions = new Vector3(title.ActualDimentions.y, title.ActualDimentions.y, 0.1f);
            botonCerrar.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton");
            botonCerrar.createColiderBackground();
            botonCerrar.TapEvent += (MyGameObject sender, System.EventArgs e) =>
            {
                // Destroys the popup's own GameObject rather than only the button, which closes
                // the whole dialog.
                UnityEngine.Object.Destroy(gameObject);
            };
            // The negative bottom margin shifts the button out of the row's normal flow.
            botonCerrar.MarginProperty.Bottom = -0.25f;
            botonCerrar.MarginProperty.Right = 0.05f;
            title.AddChildren(botonCerrar);

			// Encapsulamos el popup
			popUp.AddChildren (title);
			encabezadoPopup = MyGameObject.Instantiate<VerticalStack> ();
            // Width is forced to the popup width, and height is the header's current height capped
            // at maxHeight.
            encabezadoPopup.ActualDimentions = new Vector3(width, Mathf.Min(encabezadoPopup.ActualDimentions.y, maxHeight), encabezadoPopup.ActualDimentions.z);
			popUp.AddChildren (encabezadoPopup);

            Helpers.setLayerRecursively(encabezadoPopup.gameObject, layer);

			resultsWrapper = MyGameObject.Instantiate<VerticalStack> ();
			// Fixed at maxHeight (60% of screen height), whatever the amount of text.
			resultsWrapper.ActualDimentions = new Vector3(width, maxHeight);
			resultsWrapper.setBackground (MyColors.TRANSPARENT);

			// Asunto
			Gui3D.Controls.CybenoBlackBoldTextBox tbAsunto = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
			tbAsunto.create(asunto, width, 0.05f, 0.04f);
			tbAsunto.AligmentMode = CCText.AlignmentMode.Left;
			tbAsunto.FontSize = 0.09f;
			tbAsunto.MarginProperty.Bottom = 0.04f;
			tbAsunto.FontColor = Scripts.MyLibs.MyStyle.MyColors.blue;

			resultsWrapper.AddChildren (tbAsunto);
            
            //Picshot y Cuerpo
            float cuerpoWidth;
            // The body takes 97% of the popup width without an image and 55% with one; at width
            // 3.4 that is about 3.30 against 1.87.
            if(imagenRecibida == null || nova == null)
            {
                cuerpoWidth = width * 0.97f;
            }
            else
            {
                cuerpoWidth = width * 0.55f;
            }
            
            StaticGrid tabla = MyGameObject.Instantiate<StaticGrid>();
			// Two columns in one row: column 0 holds the image, column 1 holds the body.
			tabla.create (2,1);

            if (nova != null)
            {
                //Picshot
                imagen = MyGameObject.Instantiate<EmptySpace>();
                imagen.ActualDimentions = new Vector3(0.6f, 1.2f);
                imagen.MarginProperty.Left = 0.04f;

                imagen.setBackgroundFromBytes(nova);

                // The image becomes tappable only when a URL was passed; otherwise it gets no
                // collider and no tap handler.
                if (!string.IsNullOrEmpty(url))
                {
                    imagen.createColiderBackground();
                    imagen.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                    {
                        try
                        {
                            // Any exception from opening the link is caught and ignored, so a bad
                            // link leaves the popup open.
                            Application.OpenURL(url);
                        }
                        catch (Exception exc)
                        {
                        }
                    };
                }

                tabla.addChildren(0, 0, imagen);
            }

            // Mensaje
            VerticalStack wrapperCuerpo = MyGameObject.Instantiate<VerticalStack>();
            wrapperCuerpo.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            

            Gui3D.Controls.CybenoBlackTextBox tbMensaje = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
			tbMensaje.create(cuerpo, cuerpoWidth, 0.05f, 0.04f);
			tbMensaje.AligmentMode = CCText.AlignmentMode.Left;
			tbMensaje.FontColor = Scripts.MyLibs.MyStyle.MyColors.blue;

			wrapperCuerpo.AddChildren (tbMensaje);

            // 1 opens the inbox, 2 goes to a screen whose id is in valor_notificacion, 3 opens
            // valor_notificacion as a URL, and any other value adds no button.
            switch(tipo_notificacion)
            {
                case 1:
                    string etiquetaBoton1 = modeloPantalla.getEtiqueta("irABuzon").valor;
                    // A label whose value is a single space counts as missing, and the Spanish
                    // default text is used instead.
                    if (etiquetaBoton1.Equals(" ")) { etiquetaBoton1 = "Ir a Buzón de notificaciones"; }
                    MyColorButton botonBuzon = MyGameObject.Instantiate<MyColorButton>();
                    botonBuzon.create(etiquetaBoton1, MyColorButton.ButtonColor.Green, 0.74f);
                    botonBuzon.MarginProperty.Top = 0.15f;
                    botonBuzon.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                    {
                        // The popup is destroyed first, then the inbox is loaded, so the dialog is
                        // gone before the new view appears.
                        UnityEngine.Object.Destroy(gameObject);
                        Bootstrap.Script.loadNotificationsFromPush();
                    };
                    wrapperCuerpo.AddChildren(botonBuzon);
                    break;
                case 2:
                    string etiquetaBoton2 = modeloPantalla.getEtiqueta("irAPantalla").valor;
                    if (etiquetaBoton2.Equals(" ")) { etiquetaBoton2 = "Ir a Pantalla"; }
                    MyColorButton botonPantalla = MyGameObject.Instantiate<MyColorButton>();
                    botonPantalla.create(etiquetaBoton2, MyColorButton.ButtonColor.Green, 0.74f);
                    botonPantalla.MarginProperty.Top = 0.15f;
                    botonPantalla.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                    {
                        UnityEngine.Object.Destroy(gameObject);
                        redirigirPantalla(valor_notificacion);
                    };
                    wrapperCuerpo.AddChildren(botonPantalla);
                    break;
                case 3:
                    string etiquetaBoton3 = modeloPantalla.getEtiqueta("irAURL").valor;
                    if (etiquetaBoton3.Equals(" ")) { etiquetaBoton3 = "Abrir sitio Web"; }
                    MyColorButton botonURL = MyGameObject.Instantiate<MyColorButton>();
                    botonURL.create(etiquetaBoton3, MyColorButton.ButtonColor.Green, 0.74f);
                    botonURL.MarginProperty.Top = 0.15f;
                    botonURL.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                    {
                        UnityEngine.Object.Destroy(gameObject);
                        Application.OpenURL(valor_notificacion);
                    };
                    wrapperCuerpo.AddChildren(botonURL);
                    break;
                default:
                    break;

            }
			// When there is an image, the body column takes the image height of 1.2 even if the
			// text is shorter, so both cells line up from the top.
			wrapperCuerpo.ActualDimentions = new Vector3 (wrapperCuerpo.ActualDimentions.x, nova == null ? wrapperCuerpo.ActualDimentions.y : imagen.ActualDimentions.y, wrapperCuerpo.ActualDimentions.z);	// Se hace esto por si hay imagen y el texto es más pequeño, poder alinear los elementos verticalmente
			tabla.addChildren (1, 0, wrapperCuerpo);
			tabla.MarginProperty.Bottom = 0.08f;

			resultsWrapper.AddChildren(tabla);
			popUp.AddChildren (resultsWrapper);
            Helpers.setLayerRecursively(resultsWrapper.gameObject, layer);

            // Set after all children are added, so the gray background is applied to the fully
            // built popup.
            popUp.setBackground(Scripts.MyLibs.MyStyle.MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
            
            this.AddChildren(popUp);
            // Must come last, because correctCenter reads the fields assigned above.
            correctCenter();
        }
        
        public void redirigirPantalla(string id_pantalla)
        {
            bool vzd;
            int notificacion;
            // When the text does not parse, notificacion is 0, which falls to the default case,
            // and nothing happens.
            vzd = int.TryParse(id_pantalla, out notificacion);

            switch (notificacion)
            {
                //Boton pago de factura
                case 10:
                    // Codes 10, 15 and 79 each navigate through the main-menu label of the same
                    // name: pagoFactura, paquetes and misOfertas.
                    new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura").GoToPage();
                    break;

                //Boton mis contratos: paquetes
                case 15:
                    new EtiquetasModel(CodPantalla.menuPrincipal, "paquetes").GoToPage();
                    break;
                
                //Boton ofertas
                case 79:
                    new EtiquetasModel(CodPantalla.menuPrincipal, "misOfertas").GoToPage();
                    break;
                
                //Boton portabilidad
                case 87:
                    // Codes 87 and 88 open the main menu with tab 1 or 2 preselected through the
                    // shared static field.
                    tabSeleccionado = 1;
                    MenuPrincipalMain menu = MyGameObject.Instantiate<MenuPrincipalMain>();
                    Navigation.navigateForwardTo(menu, Navigation.Effect.HorizontalSlide);
                    break;

                //Boton factura
                case 88:
                    tabSeleccionado = 2;
                    MenuPrincipalMain menu1 = MyGameObject.Instantiate<MenuPrincipalMain>();
                    Navigation.navigateForwardTo(menu1, Navigation.Effect.HorizontalSlide);
                    break;
                
                //Boton administrar contratos
                case 89:
                    // Opens the main menu without touching tabSeleccionado, so whatever value an
                    // earlier call left stays in place.
                    MenuPrincipalMain menu2 = MyGameObject.Instantiate<MenuPrincipalMain>();
                    Navigation.navigateForwardTo(menu2, Navigation.Effect.HorizontalSlide);
                    break;
                default:
                    break;
            }
        }
    }
}
