/*
 * Builds the cash payment step of the DTH contracting flow, where the user picks a card and then
 * pays. All texts come from the contratacionDTH screen model by key. create lays out a top stack
 * with a progress circle, the section titles, a row with the card drop-down, and a row with a lock
 * icon and the pay button. Tapping the button without a chosen card shows an error; otherwise it
 * opens a web view on the configured payment URL and, when that view completes, runs the callback
 * given to create. The navigation overrides only keep the top bar icon visible for users who are
 * not logged in.
 */
namespace Scripts.Pages
{
	using DataModels;
	using Gui3D.Controls;
	using MyLibs;
	using MyLibs.MyStyle;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Page that must be set up by calling create before it is shown, because the constructor adds
	/// no content.
	/// </summary>
	public class CybenoTvSeleccionTipoPago02Page : MyPage
	{
		public CybenoTvSeleccionTipoPago02Page()
			: base()
		{
		}

		/// <summary>
		/// Each of the four navigation overrides runs the base behaviour first and then, while
		/// Session.logueado is false, activates the top bar icon, so the icon is turned on
		/// whichever way navigation enters or leaves this page.
		/// </summary>
		public override void navigatedToPage()
		{
			base.navigatedToPage();

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		public override void navigatedBackToPage()
		{
			base.navigatedBackToPage();

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		public override void navigatedBackFromPage(bool destroy)
		{
			base.navigatedBackFromPage(destroy);

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		public override void navigatedFromPage()
		{
			base.navigatedFromPage();

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Builds the whole page in one pass and returns this same instance, so a caller can use
		/// the result straight after instantiating. pagoCallback may be null, in which case a
		/// finished payment triggers nothing here.
		/// </summary>
		public CybenoTvSeleccionTipoPago02Page create(double monto = 0.00, Action pagoCallback = null)
		{
			// Every label, error text and the payment URL below are read from this one screen
			// model, so changing a key here means changing it in the screen data too.
			PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);
			var title = pantalla.getEtiqueta("tituloPagina").valor.Trim();
			base.init(title);
			VerticalStack mainStack = MyGameObject.Instantiate<VerticalStack>();
			// The main stack takes the full page size and stacks its children from the top down,
			// so the order of the AddChildren calls below is the order on screen.
			mainStack.ActualDimentions = this.ActualDimentions;
			mainStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			this.AddChildren(mainStack);
            
            EmptySpace topSpace = MyGameObject.Instantiate<EmptySpace>();
            // A 0.4 tall spacer that only serves as the parent of the progress circle.
            topSpace.ActualDimentions = new Vector3(mainStack.ActualDimentions.x, 0.4f);
            mainStack.AddChildren(topSpace);

            Controls.CircleNavigationControl circle = MyGameObject.Instantiate<Controls.CircleNavigationControl>();
            circle.create(5, 5);
            circle.transform.localScale = Vector3.one * 0.75f;
            topSpace.AddChildren(circle);

            CybenoBoldWhiteTextBox labelCuentaCybeno = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            labelCuentaCybeno.create(pantalla.getEtiqueta("tituloPagoDeServiciosContado").valor, 0.093f);
            labelCuentaCybeno.AligmentMode = CCText.AlignmentMode.Right;
            labelCuentaCybeno.ActualDimentions = new Vector3(mainStack.ActualDimentions.x * 0.85f, 0.093f);
            labelCuentaCybeno.FontColor = MyColors.blueInput;
            labelCuentaCybeno.MarginProperty.Bottom = 0.01f;
            mainStack.AddChildren(labelCuentaCybeno);

            // Font size, colour and row size are shared by the section label and both horizontal
            // rows, so the rows line up at 85% of the page width.
            float fontSize = 0.08f;
            UnityEngine.Color tituloPaqueteColor = MyColors.grayInput;
            Vector3 actualDimensions = new Vector3(mainStack.ActualDimentions.x * 0.85f, 0.18f);
            HorizontalStack actualHorizontalStack = null;

            CybenoWhiteFormLabel labelSaldoADebitar = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            labelSaldoADebitar.create(pantalla.getEtiqueta("etiquetaSaldoADebitar").valor, 0.063f);
            labelSaldoADebitar.AligmentMode = CCText.AlignmentMode.Right;
            labelSaldoADebitar.ActualDimentions = new Vector3(mainStack.ActualDimentions.x * 0.85f, 0.073f);
            labelSaldoADebitar.FontColor = tituloPaqueteColor;
            labelSaldoADebitar.FontSize = fontSize;
            labelSaldoADebitar.MarginProperty.Bottom = 0.01f;
            mainStack.AddChildren(labelSaldoADebitar);

            // First row, right aligned: the card label followed by the card drop-down.
            actualHorizontalStack = MyGameObject.Instantiate<HorizontalStack>();
            actualHorizontalStack.ActualDimentions = actualDimensions;
            actualHorizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
            actualHorizontalStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
            mainStack.AddChildren(actualHorizontalStack);

            CybenoWhiteFormLabel labelTarjeta = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
            labelTarjeta.create(pantalla.getEtiqueta("etiquetaTarjeta").valor, 0.063f);
            labelTarjeta.AligmentMode = CCText.AlignmentMode.Right;
            labelTarjeta.FontColor = tituloPaqueteColor;
            labelTarjeta.FontSize = fontSize;
            labelTarjeta.MarginProperty.Right = 0.01f;
            actualHorizontalStack.AddChildren(labelTarjeta);

            // Each dictionary entry becomes one option, with the key as the option key and the
            // value as its visible text, in insertion order; for example key "0" is listed with
            // text "VISA".
            Dictionary<string,string> tarjetas = new Dictionary<string,string>();
            tarjetas.Add("0", "VISA");
            tarjetas.Add("1", "Tarjeta 01");
            tarjetas.Add("2", "Tarjeta 02");

            var strOption = new List<Controls.BaseDropDown.DropDownOption>();
            foreach (var item in tarjetas)
            {
                strOption.Add(new Controls.BaseDropDown.DropDownOption(item.Key, item.Value));
            }

            // The etiquetaTarjetaDefault text is passed in as the drop-down's default label, and
            // the second argument is left null.
            var cmbTarjeta = Controls.BaseSpriteDropDown.create<Controls.SingleSpriteDropDown, CybenoBlackTextBox>(
                strOption,
                null,
                pantalla.getEtiqueta("etiquetaTarjetaDefault").valor,
                Controls.BaseDropDown.ButtonConfiguration.MediumWhite
            );
            cmbTarjeta.textAlignment = CCText.AlignmentMode.Right;
            cmbTarjeta.labelColor = MyColors.blueInput;
            cmbTarjeta.fontSize = fontSize;
            actualHorizontalStack.AddChildren(cmbTarjeta);

            // Second row reuses the same size and variable; from here on actualHorizontalStack
            // refers to the row holding the lock icon and the pay button.
            actualHorizontalStack = MyGameObject.Instantiate<HorizontalStack>();
            actualHorizontalStack.ActualDimentions = actualDimensions;
            actualHorizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
            actualHorizontalStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
            mainStack.AddChildren(actualHorizontalStack);

            EmptySpace labelIcono = MyGameObject.Instantiate<EmptySpace>();
            labelIcono.ActualDimentions = Vector3.one * 0.14f;
            labelIcono.setBackground("Textures/ElrevanTextures/Icons/iconCandado", false);
            actualHorizontalStack.AddChildren(labelIcono);

            /* boton */
            Controls.MyColorButton btnSiguiente = MyGameObject.Instantiate<Controls.MyColorButton>();
            btnSiguiente.create(pantalla.getEtiqueta("botonPagarContado").valor, Controls.MyColorButton.ButtonColor.Green, 0.53f);
            btnSiguiente.MarginProperty.Left = 0.11f;
            btnSiguiente.createColiderBackground();

            // The handler captures cmbTarjeta, pantalla and pagoCallback, so it reads the
            // drop-down's choice at tap time, not at build time.
            btnSiguiente.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                // A null or empty ChosenKey counts as no card chosen: an error notification is
                // shown and the handler returns before any web view is made.
                if (string.IsNullOrEmpty(cmbTarjeta.ChosenKey))
                {
                	Controls.MyMessageBox.Notification(
						pantalla.getEtiqueta("errorTarjetaContado").valor,
						"Aceptar",
						"Cybeno",
						null);
					return;
                }

                // Each tap that passes the check creates a new web view object, parented to this
                // page so it lives under the page's transform.
                GameObject webViewObject = new GameObject("MyWebView");
                webViewObject.transform.parent = this.transform;
                var webView = webViewObject.AddComponent<MyWebView>();

                // The completion handler is attached before Init, so a completion raised during or
                // after Init still reaches it.
                webView.OnCompleted += delegate(object webViewSender, Sharer.CompletedEventArgs webViewEventArgs)
                {
                    // Only the callback is run; nothing from the completion event arguments is
                    // read.
                    if (pagoCallback != null) pagoCallback();

                    return;
                };

                // The web view is started with its object's name and the payment URL taken from
                // the UrlPagoContado label.
                webView.Init (webViewObject.name, pantalla.getEtiqueta("UrlPagoContado").valor);
            };
            actualHorizontalStack.AddChildren(btnSiguiente);

			this.correctCenter(false);
			return this;
		}
	}
}
