/*
 * Builds a modal invoice-detail popup from a FacturaDetalleRootObject and tears it down when
 * closed. `create` must run first: it fills every layout field and then calls `correctCenter`,
 * which assumes those fields exist. The nesting is popupcolor, then popUp, then a title row, the
 * header stack and a scrollable resultsWrapper with the invoice rows, plus a charges section when
 * `rootObject.cargos` holds at least one charge. The popup closes through the close button's tap
 * handler, which destroys the whole object and then runs the caller's callback. An optional
 * send-by-email button validates the form and then sends a request for the invoice's process
 * number.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using static Scripts.Pages.SaldoPostpago;
using Scripts.MyLibs;
using Scripts.JsonModels.Operacion;
using UnityEngine;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Controls
{
	// Muestra el popup de detalle de factura
	public class PopupSaldoPostpago : MyGameObject
	{
		/// <summary>
		/// Full-screen translucent layer behind the popup; tapping it closes the popup just as the
		/// close button does.
		/// </summary>
		BlackTransparentBackground background;
        /// <summary>
        /// Column of invoice rows placed inside the scrollable; correctCenter looks up its
        /// "BackgroundPlane" child, so its background must be set before that call.
        /// </summary>
        VerticalStack resultsWrapper;
        VerticalStack encabezadoPopup;
        VerticalStack popUp;
        /// <summary>
        /// Outermost visible stack wrapping popUp; correctCenter moves its background plane to z
        /// 11, behind the popUp content.
        /// </summary>
        VerticalStack popupcolor;
        HorizontalStack title;
        /// <summary>
        /// Created only in the branch that shows the address field; it stays null in every other
        /// case.
        /// </summary>
        MyCybenoTextInput correoElectronico;
        /// <summary>
        /// Recreated on each create call, so it is never null when the send button's handler runs;
        /// it only gets a validator when the address field is shown.
        /// </summary>
        Form formulario;
        /// <summary>
        /// Its TapEvent handler is the one place that destroys the popup; close() and the
        /// background tap both call its OnTap.
        /// </summary>
        EmptySpace closeButton;
		/// <summary>
		/// Set by create and run after the popup's GameObject is queued for destruction; it may be
		/// null.
		/// </summary>
		Action callback;
        readonly float marginBottom = 0.02f;
        readonly float fontSize = 0.1f;

        /// <summary>
        /// Popup width is 85% of the screen's world width, read once when the instance is built;
        /// e.g. a 6-unit-wide screen gives 5.1.
        /// </summary>
        readonly float width = Helpers.getScreenWorldDimentions().x * 0.85f;
		/// <summary>
		/// Upper bound for the content area; the scrollable uses 85% of it and resultsWrapper 75%,
		/// e.g. 6.5 gives 5.525 and 4.875.
		/// </summary>
		readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.65f;

        readonly string layer = "TopOrthCamera";

        // Constructor
		public PopupSaldoPostpago (){}

		// Alinea al centro de la pantalla
		public override void correctCenter(bool animated = false){

			// The base centering runs first, and the depth and layer overrides below are applied
			// on top of its result.
			base.correctCenter (animated);

			// Keeps the full-screen background at z 12, behind every popup element, which all sit
			// at z 11 or less.
			background.transform.localPosition = new Vector3 (0, 0, 12);

            // Content and title are put on the top camera's layer, while the background planes go
            // to the all-cameras layer, so the text renders over them.
            Helpers.setLayerRecursively(resultsWrapper.transform.FindChild("BackgroundPlane").gameObject, "TopOrthCamera");
            Helpers.setLayerRecursively(background.gameObject, "AllOrthCameras");
            Helpers.setLayerRecursively(title.gameObject, layer);
            Helpers.setLayerRecursively(popUp.transform.FindChild("BackgroundPlane").gameObject, "AllOrthCameras");
            Helpers.setLayerRecursively(popupcolor.backgroundPlaneGo, "AllOrthCameras");

            // Local z values give the back-to-front order: results at 0, header at 3, popUp at 8,
            // the color plane at 11 and the dark background at 12.
            resultsWrapper.transform.localPosition = new Vector3(resultsWrapper.transform.localPosition.x, resultsWrapper.transform.localPosition.y, 0);
            encabezadoPopup.transform.localPosition = new Vector3(encabezadoPopup.transform.localPosition.x, encabezadoPopup.transform.localPosition.y, 3);

            popUp.transform.localPosition = new Vector3(popUp.transform.localPosition.x, popUp.transform.localPosition.y, 8);
            popupcolor.backgroundPlaneGo.transform.localPosition = new Vector3(popupcolor.backgroundPlaneGo.transform.localPosition.x, popupcolor.backgroundPlaneGo.transform.localPosition.y, 11);

            // Pushes the whole popup to z 85 relative to its parent; only x and y are kept from
            // the base centering.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 85f);
        }

        // Cierra
        public void close(){

            // Reuses the close button's tap path, so closing from code also destroys the object
            // and runs the stored callback.
            closeButton.OnTap ();
        }

        // Crea el popup y muestra el contenido
        public void create(FacturaDetalleRootObject rootObject, Action callback){

            // Stored in a field because the close handler reads this.callback and not the
            // parameter.
            this.callback = callback;
            background = Instantiate<BlackTransparentBackground>();
            background.create(Helpers.getScreenWorldDimentions());
            background.BackgroundColor = MyColors.TransparentBlack;
            background.createColiderBackground ();
            // Forwards a tap on the dimmed area to the close button's OnTap rather than closing
            // directly, so both routes share the same teardown.
            background.TapEvent += delegate(MyGameObject sender, EventArgs e) {
                this.closeButton.OnTap ();
            };
            AddChildren(background);

            popupcolor = Instantiate<VerticalStack>();
            popUp = Instantiate<VerticalStack>();
			title = Instantiate<HorizontalStack> ();
            CybenoBlackBoldTextBox tituloPopup = Instantiate<CybenoBlackBoldTextBox>();
            // The title shows the month text from the root object across the full popup width.
            tituloPopup.create(rootObject.mes, width, 0.12f, 0.04f);
            tituloPopup.FontSize = fontSize;
            tituloPopup.AligmentMode = CCText.AlignmentMode.Left;
            tituloPopup.MarginProperty.Top = 0.05f;
            tituloPopup.MarginProperty.Bottom = marginBottom;
            tituloPopup.FontColor = MyColors.grayText;
            tituloPopup.FontSize = 0.09f;
			title.AddChildren (tituloPopup);
			closeButton = Instantiate<EmptySpace> ();
			closeButton.ActualDimentions = new Vector3 (0.104f, 0.104f, 0.1f);
			closeButton.ChildHorizontalAlignmentProperty = Gui3D.Controls.EmptySpace.HorizontalAligment.Right;
			closeButton.ChildVerticalAlignmentProperty = Gui3D.Controls.EmptySpace.VerticalAlignment.Top;
			closeButton.setBackground ("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
			closeButton.createColiderBackground();
			// Destroy is called first and the callback runs afterward; in Unity the object stays
			// alive until the end of the frame, so the callback can still read it.
			closeButton.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				UnityEngine.Object.Destroy( gameObject );
				if (this.callback != null){
					this.callback();
				}
			};
			closeButton.MarginProperty.Bottom = 0.05f;
			closeButton.MarginProperty.Right = 0.05f;
			title.AddChildren (closeButton);
			title.MarginProperty.Top = 0.03f;
			title.MarginProperty.Bottom = 0.03f;
			popUp.AddChildren (title);

            encabezadoPopup = Instantiate<VerticalStack>();
            // Keeps the header's current height but caps it at maxHeight, and forces its width to
            // the popup width.
            encabezadoPopup.ActualDimentions = new Vector3(width, Mathf.Min(encabezadoPopup.ActualDimentions.y, maxHeight), encabezadoPopup.ActualDimentions.z);
            popUp.AddChildren(encabezadoPopup);
            Helpers.setLayerRecursively(encabezadoPopup.gameObject, layer);

			Scrollable scrollable = Instantiate<Scrollable>();
			// The scroll viewport is taller than resultsWrapper (0.85 against 0.75 of maxHeight),
			// which leaves room at the bottom of the visible area.
			scrollable.ActualDimentions = new Vector3 (width, maxHeight * 0.85f);
			scrollable.ScrollingDirectionProperty = Gui3D.Controls.Scrollable.ScrollingDirection.Vertical;

            resultsWrapper = Instantiate<VerticalStack>();
            // Content is aligned to the top so that short invoices start under the header and do
            // not float in the middle.
            resultsWrapper.ActualDimentions = new Vector3(width, maxHeight * 0.75f);
            resultsWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			resultsWrapper.setBackground (MyColors.TRANSPARENT);

			HorizontalStack subtitlesHorizontal = MyGameObject.Instantiate<HorizontalStack> ();
			VerticalStack stackLabels = MyGameObject.Instantiate<VerticalStack> ();
			stackLabels.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			stackLabels.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

			tituloPopup = Instantiate<CybenoBlackBoldTextBox> ();
            tituloPopup.create(new EtiquetasModel(CodPantalla.saldoPostpago, "labelSaldo").valor, 0.08f);
            tituloPopup.MarginProperty.Left = -0.06f;
            tituloPopup.MarginProperty.Top = 0.01f;
            tituloPopup.FontColor = MyColors.grayText;
			stackLabels.AddChildren (tituloPopup);

            // The balance caption is always added; the pending caption and the balance value on
            // the right only appear when the company has this label permission.
            if (PermisosEmpresas.tienePermisoEtiqueta("labelPendiente"))
            {
				tituloPopup = Instantiate<CybenoBlackBoldTextBox> ();
                tituloPopup.create(new EtiquetasModel(CodPantalla.saldoPostpago, "labelPendiente").valor, 0.08f);
                tituloPopup.MarginProperty.Left = -0.06f;
                tituloPopup.MarginProperty.Top = -0.03f;
                tituloPopup.FontColor = MyColors.grayText;
				stackLabels.AddChildren (tituloPopup);
			}
			// Each column is 42% of the popup width (0.5 × 0.84); with width 5.1 that is 2.142 per
			// column.
			stackLabels.ActualDimentions = new Vector3 (width * 0.5f * 0.84f, stackLabels.ActualDimentions.y, 0.1f);
			subtitlesHorizontal.AddChildren (stackLabels);


			VerticalStack valoresLabels = MyGameObject.Instantiate<VerticalStack> ();
			valoresLabels.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			valoresLabels.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Right;

            // Same permission check as the left column, so the balance value only appears next to
            // the pending caption.
            if (PermisosEmpresas.tienePermisoEtiqueta("labelPendiente"))
            {

				CybenoWhiteTextBox label = Instantiate<CybenoWhiteTextBox> ();
                label.create(rootObject.factura.saldo, 0.08f);
                label.MarginProperty.Left = 0.02f;
                label.MarginProperty.Top = -0.03f;
                label.FontColor = MyColors.grayText;
				valoresLabels.AddChildren (label);

			}
			valoresLabels.ActualDimentions = new Vector3 (width * 0.5f * 0.84f, valoresLabels.ActualDimentions.y, 0.1f);
			subtitlesHorizontal.AddChildren (valoresLabels);


			resultsWrapper.AddChildren (subtitlesHorizontal);



            VerticalStack expasionableLabelWrapper = Instantiate<VerticalStack>();

            subtitlesHorizontal = Instantiate<HorizontalStack>();
            tituloPopup = Instantiate<CybenoBlackBoldTextBox>();
            // Each date or number row pairs a caption 40% wide with a right-aligned value 48%
            // wide, so the two fill 88% of the popup width.
            tituloPopup.create(new EtiquetasModel(CodPantalla.saldoPostpago, "venceTabla").valor, width * 0.4f, 0, 0);
            tituloPopup.FontSize = 0.08f;
            tituloPopup.MarginProperty.Left = -0.06f;
            tituloPopup.MarginProperty.Top = 0.02f;
            tituloPopup.FontColor = MyColors.grayText;
            subtitlesHorizontal.AddChildren(tituloPopup);
            CybenoWhiteTextBox contentLabel = Instantiate<CybenoWhiteTextBox>();
            contentLabel.create(rootObject.factura.fechaVencimiento, width * 0.48f, 0, 0);
            contentLabel.AligmentMode = CCText.AlignmentMode.Right;
            contentLabel.FontSize = 0.08f;
            contentLabel.MarginProperty.Top = 0.02f;
            contentLabel.FontColor = MyColors.grayText;
            subtitlesHorizontal.AddChildren(contentLabel);
            expasionableLabelWrapper.AddChildren(subtitlesHorizontal);
            expasionableLabelWrapper.ActualDimentions = new Vector3(width, expasionableLabelWrapper.ActualDimentions.y, expasionableLabelWrapper.ActualDimentions.z);



            resultsWrapper.AddChildren(expasionableLabelWrapper);

            expasionableLabelWrapper = Instantiate<VerticalStack>();
            subtitlesHorizontal = Instantiate<HorizontalStack>();

            tituloPopup = Instantiate<CybenoBlackBoldTextBox>();
            tituloPopup.create(new EtiquetasModel(CodPantalla.saldoPostpago, "emitidaTabla").valor, width * 0.4f, 0, 0);
            tituloPopup.FontSize = 0.08f;
            tituloPopup.MarginProperty.Left = -0.06f;
            tituloPopup.MarginProperty.Top = 0.04f;
            tituloPopup.FontColor = MyColors.grayText;
            subtitlesHorizontal.AddChildren(tituloPopup);
            contentLabel = Instantiate<CybenoWhiteTextBox>();
            contentLabel.create(rootObject.factura.fechaEmision, width * 0.48f, 0, 0);
            contentLabel.AligmentMode = CCText.AlignmentMode.Right;
            contentLabel.FontSize = 0.08f;
            contentLabel.MarginProperty.Top = 0.04f;
            contentLabel.FontColor = MyColors.grayText;
            subtitlesHorizontal.AddChildren(contentLabel);
            expasionableLabelWrapper.AddChildren(subtitlesHorizontal);
            expasionableLabelWrapper.ActualDimentions = new Vector3(width, expasionableLabelWrapper.ActualDimentions.y, expasionableLabelWrapper.ActualDimentions.z);
            // The negative top margin pulls the issue-date row up toward the due-date row above
            // it.
            expasionableLabelWrapper.MarginProperty.Top = -0.05f;

            resultsWrapper.AddChildren(expasionableLabelWrapper);



            expasionableLabelWrapper = Instantiate<VerticalStack>();
            subtitlesHorizontal = Instantiate<HorizontalStack>();

            tituloPopup = Instantiate<CybenoBlackBoldTextBox>();
            tituloPopup.create(new EtiquetasModel(CodPantalla.saldoPostpago, "facturaTabla").valor, width * 0.4f, 0, 0);
            tituloPopup.FontSize = 0.08f;
            tituloPopup.MarginProperty.Left = -0.06f;
            tituloPopup.FontColor = MyColors.grayText;
            subtitlesHorizontal.AddChildren(tituloPopup);
            contentLabel = Instantiate<CybenoWhiteTextBox>();
            contentLabel.create(rootObject.factura.numFactura, width * 0.48f, 0, 0);
			contentLabel.AligmentMode = CCText.AlignmentMode.Right;
			contentLabel.FontSize = 0.08f;
			contentLabel.FontColor = MyColors.grayText;
            subtitlesHorizontal.AddChildren(contentLabel);
            expasionableLabelWrapper.AddChildren(subtitlesHorizontal);
            expasionableLabelWrapper.MarginProperty.Top = 0.04f;
            expasionableLabelWrapper.ActualDimentions = new Vector3(width, expasionableLabelWrapper.ActualDimentions.y, expasionableLabelWrapper.ActualDimentions.z);

            resultsWrapper.AddChildren(expasionableLabelWrapper);

            // Built before the charges check so that isValid and getFirstErrorMessage have a form
            // to act on even when no validator is added.
            formulario = new Form();
            // The charges section, and with it the email button, is only built when the charge
            // list is present and non-empty; a null cargos, a null list or zero items all skip it.
            if (rootObject.cargos != null  && rootObject.cargos.cargo != null && rootObject.cargos.cargo.Count > 0)
            {
				HorizontalStack cargosWrapper = Instantiate<HorizontalStack>();
				cargosWrapper.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Left;
				cargosWrapper.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Center;

				VerticalStack wrapperStack = Instantiate<VerticalStack>();
				wrapperStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

				if (PermisosEmpresas.tienePermisoEtiqueta("botonEnviarEmail"))
				{
					// The address field appears only for a session with MC and without an ELREVAN
					// account. Only in that case does the form get a required validator for it.
					if (Session.SesionConMC && !Session.tieneCuentaEnELREVAN)
					{
						StaticGrid grid = Instantiate<StaticGrid>();
						// The caption goes in cell (0,0) and the input in cell (1,0) of this grid.
						grid.create(2, 3);

						CybenoBlackBoldTextBox label = Instantiate<CybenoBlackBoldTextBox> ();
						label.create("Correo electronico", width * 0.28f, 0, 0);
						label.MarginProperty.Left = -0.04f;
						label.MarginProperty.Right = 0.02f;
						label.MarginProperty.Top = -0.03f;
						label.FontColor = MyColors.grayText;
						grid.addChildren (0, 0, label);


						this.correoElectronico = MyGameObject.Instantiate<MyCybenoTextInput>();
						this.correoElectronico.create(MyCybenoTextInput.BackgroundColor.Gray);
						this.correoElectronico.FontColor = MyColors.grayInput;
						this.correoElectronico.InputTypeProperty = TextInput.InputType.AlphaNumeric;
						// Tapping the input clears its error highlight so the user can retype
						// after a failed validation.
						this.correoElectronico.TapEvent += delegate(MyGameObject sender, EventArgs e) {
							this.correoElectronico.clearErrorState ();
						};

						grid.addChildren (1, 0, this.correoElectronico);
						wrapperStack.AddChildren (grid);

						// Validation fails when the field is empty, with the message key passed
						// here as the error.
						this.formulario.addValidator(this.correoElectronico, new RequiredValidator("correoElectronicoErrorVacio"));
					}


					MyColorButton enviarEmailButton = Instantiate<MyColorButton>();
					enviarEmailButton.create(new EtiquetasModel(CodPantalla.saldoPostpago, "botonEnviarEmail").valor, MyColorButton.ButtonColor.Green, 0.7f);
					enviarEmailButton.MarginProperty.Top = 0.08f;
					enviarEmailButton.createColiderBackground ();

					enviarEmailButton.TapEvent += delegate(MyGameObject sender, EventArgs e) {

						// With no validators registered, the form counts as valid and the request
						// is sent straight away.
						if (this.formulario.isValid()){

							// The session's stored email is used first; the typed address is only
							// read when that value is null or empty.
							String email = Session.email;
							if (String.IsNullOrEmpty(Session.email)){
								email = this.correoElectronico.Text;
							}

							// Declared before it is assigned so that the completion delegate can
							// read root.rootObject once the request finishes.
							RequestEnvioFacturaEmail root = null;
							root = new RequestEnvioFacturaEmail(Urls.getUrlEnvioFacturaEmail(rootObject.factura.numProceso, email ), delegate() {
								RequestEnvioFacturaEmail.RootObject result = ((RequestEnvioFacturaEmail.RootObject)root.rootObject);
								// Only a result code of "0" counts as success; any other code
								// leaves the popup open with no message from this handler.
								if(result.mensaje.codResultado.Equals("0"))
								{
									// Accepting the success notification closes the popup through
									// close(), which also runs the caller's callback.
									MyMessageBox.Notification (new EtiquetasModel(CodPantalla.saldoPostpago, "labelEnvioEmail").valor, "Aceptar", "Cybeno")
										.Callback += delegate(bool response) {
										this.close();
									};

								}
							}, new EtiquetasModel(CodPantalla.saldoPostpago, "labelEnviandoFactura").valor);

						} else {
							// A blank or whitespace-only error message is not shown, so failed
							// validation with no message passes silently.
							String errorMessage = this.formulario.getFirstErrorMessage();
							if (errorMessage.Trim().Length > 0){
								MyMessageBox.Notification (errorMessage, "Aceptar", "Cybeno");
							}

						}
					};

					wrapperStack.AddChildren(enviarEmailButton);
				}

				wrapperStack.ActualDimentions = new Vector3(width, wrapperStack.ActualDimentions.y, wrapperStack.ActualDimentions.z);

				tituloPopup = Instantiate<CybenoBlackBoldTextBox>();
				tituloPopup.create(new EtiquetasModel(CodPantalla.saldoPostpago, "labelDetalleConsumo").valor, width, 0, 0);
				tituloPopup.FontSize = 0.08f;
				tituloPopup.AligmentMode = CCText.AlignmentMode.Left;
				tituloPopup.MarginProperty.Top = 0.065f;
				tituloPopup.MarginProperty.Bottom = 0.04f;
				tituloPopup.FontColor = MyColors.grayText;
				wrapperStack.AddChildren(tituloPopup);


				string imageType = "Textures/ElrevanTextures/Button/closeButton";
				// Each charge adds one block: a row with a bullet image and the description, and
				// below it the currency and amount on a second line.
				foreach (RequestConsultaCargos.Cargo cargo in rootObject.cargos.cargo)
				{
					VerticalStack stackContenido = Instantiate<VerticalStack>();
					stackContenido.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
					stackContenido.MarginProperty.Bottom = 0.02f;

					HorizontalStack tap = Instantiate<HorizontalStack>();
					tap.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					tap.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;

					EmptySpace imageBullet = Instantiate<EmptySpace>();
					imageBullet.ActualDimentions = new Vector3(0.07f, 0.07f, 0.07f);
					imageBullet.setBackground(imageType, true);
					imageBullet.MarginProperty.Left = 0.02f;
					imageBullet.MarginProperty.Right = imageBullet.MarginProperty.Left;
					tap.AddChildren(imageBullet);

					CybenoWhiteTextBox cargoLabel = Instantiate<CybenoWhiteTextBox>();
                    // The description width is 90% of the popup width minus the bullet width, e.g.
                    // 5.1 × 0.9 − 0.07 = 4.52.
                    cargoLabel.create(string.Format("{0}", cargo.desConcepto), width * 0.9f - imageBullet.ActualDimentions.x, 0, 0);

					// The box grows to at least the measured text size on both axes, so long
					// descriptions that wrap are not clipped by the preset dimensions.
					cargoLabel.ActualDimentions = new Vector3(Mathf.Max(cargoLabel.ActualDimentions.x, cargoLabel.ccTextYellowDimentions.x),Mathf.Max(cargoLabel.ActualDimentions.y, cargoLabel.ccTextYellowDimentions.y), cargoLabel.ActualDimentions.z);
					cargoLabel.FontColor = MyColors.grayText;
					cargoLabel.AligmentMode = CCText.AlignmentMode.Left;
					tap.AddChildren(cargoLabel);


					stackContenido.AddChildren(tap);

					cargoLabel = Instantiate<CybenoWhiteTextBox>();
					cargoLabel.create(string.Format(" {0} {1}", cargo.moneda, cargo.monto), 0.06f);
					// The left margin equals the bullet width plus its two side margins, 0.07 +
					// 0.02 + 0.02 = 0.11, so the amount lines up under the description text.
					cargoLabel.MarginProperty.Left = imageBullet.ActualDimentions.x
						+ imageBullet.MarginProperty.Left
						+ imageBullet.MarginProperty.Right;
					cargoLabel.FontColor = MyColors.grayText;
					cargoLabel.AligmentMode = CCText.AlignmentMode.Left;
					stackContenido.AddChildren(cargoLabel);

					wrapperStack.AddChildren(stackContenido);

					// The width is set after the block is added, matching the wrapper stack's full
					// popup width.
					stackContenido.ActualDimentions = new Vector3(wrapperStack.ActualDimentions.x, stackContenido.ActualDimentions.y, stackContenido.ActualDimentions.z);
				}

				cargosWrapper.AddChildren(wrapperStack);
				cargosWrapper.MarginProperty.Top = 0.02f;
				cargosWrapper.ActualDimentions = new Vector3 (width, cargosWrapper.ActualDimentions.y, cargosWrapper.ActualDimentions.z);
				resultsWrapper.AddChildren(cargosWrapper);
			}

			// The results are put inside the scrollable only after every row and the charges
			// section are added.
			scrollable.AddChildren (resultsWrapper);
            popUp.AddChildren(scrollable);
			popUp.ActualDimentions = new Vector3(width, popUp.ActualDimentions.y);
            popUp.setBackground(MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");

            popupcolor.AddChildren(popUp);
            popupcolor.setBackground(Scripts.MyLibs.MyStyle.MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
            // Attached last, so the finished tree is in place when correctCenter sets its layers
            // and depths.
            AddChildren(popupcolor);

            // Pone al centro
            correctCenter (false);

        }
    }
}
