/*
 * Builds an account-summary page from a server response object by stacking text boxes, balance
 * tiles and a button into one Menu container, which is attached to the page at the end. Each
 * optional row depends on a screen label read from a PantallaModel. A row appears only when that
 * label's text is non-blank and, for rows fed by the response, the matching field is non-null and
 * non-blank. Business users, flagged by Session.esUsuarioEmpresas, never see the balance tiles or
 * the contract-details block. The recurring-payments button sends a history request, and that
 * request's callback opens a HistorialPagosRecurrentesPage.
 */
using System;
using Gui3D.Controls;
using UnityEngine;
using Scripts.MyLibs.MyStyle;
using static CCText;
using Gui3D.Base;
using Scripts.DataModels;
using Scripts.Controls;
using Scripts.JsonModels.Operacion;
using Scripts.JsonModels.Actualizacion;
using Scripts.MyLibs;

namespace Scripts.Pages{
	public class MiCuenta : MyPage {
		/// <summary>
		/// Horizontal padding passed as both the left and right margin of the full-width text
		/// boxes. Each balance tile's side margins use a quarter of it (0.025).
		/// </summary>
		private readonly float leftMargin = 0.1f;

		public MiCuenta() : base() {
		}

		/// <summary>
		/// Single entry point that builds the whole page in one pass. Widgets are added to root in
		/// the order they are created, so that order is the order they appear in the container.
		/// Each call creates a fresh root and adds it, so the method expects one call per page
		/// instance. Every label key used here must resolve to a label whose valor is non-null,
		/// because valor is trimmed without a null check.
		/// </summary>
		public void create(RequestMiCuenta.RootObject rootObject){
			// Row labels are looked up in this screen's model, but the page title passed to init
			// comes from the main-menu screen's "miCuenta" label.
			PantallaModel pantallaMiCuenta = new PantallaModel (CodPantalla.miCuenta);
			this.init(new EtiquetasModel (CodPantalla.menuPrincipal, "miCuenta").valor);
			// root copies the page's dimensions, so this comes after init. The page width is then
			// read again for every text box below.
			Menu root = MyGameObject.Instantiate<Gui3D.Controls.Menu>();	
			root.ActualDimentions = this.ActualDimentions;

			// Square spacer whose sides equal MARGIN_TOP_FORMS, giving a gap above the first row.
			// The same variable is reused for the closing spacer of the contract block.
			EmptySpace mes = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
			mes.ActualDimentions = UnityEngine.Vector3.one * Margins.MARGIN_TOP_FORMS;
			root.Add(mes);

			// necText is reused for every box in the method. Each box is a new instance and is
			// added to its parent before the variable is reassigned, so no earlier box is lost.
			Gui3D.Controls.CybenoWhiteTextBox necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
			necText.create (rootObject.nombreCliente, ActualDimentions.x, leftMargin, leftMargin);
			necText.FontColor = MyColors.green;
			necText.FontSize = 0.085f;
			necText.correctCenter (false);
			// correctCenter(false) runs first, then the height is raised to at least
			// ccTextYellowDimentions.y so the box is never shorter than that measured text height.
			// Depth is fixed at 0.1. For example, a laid-out height of 0.08 against a measured
			// 0.11 gives 0.11.
			necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
			necText.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			root.Add (necText);

			necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
			necText.create (rootObject.direccionCliente, ActualDimentions.x, leftMargin, leftMargin);
			necText.FontColor = MyColors.green;
			necText.FontSize = 0.085f;
			necText.correctCenter (false);
			necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
			root.Add (necText);

			// The email row keeps the size create gave it: there is no correctCenter or height
			// adjustment here, unlike the name and address rows.
			necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
			necText.create (rootObject.correoCliente, ActualDimentions.x, leftMargin, leftMargin);
			necText.FontColor = MyColors.grayText;
			necText.FontSize = 0.07f;
			necText.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			root.Add (necText);

			// The phone row depends only on its label. Its value comes from Session.telefono, not
			// from the response, so no null or blank check is made on it.
			if (pantallaMiCuenta.getEtiqueta ("numero").valor.Trim ().Length > 0) {
				necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
				necText.create (Session.telefono, ActualDimentions.x, leftMargin, leftMargin);
				necText.FontColor = MyColors.grayText;
				necText.FontSize = 0.07f;
				root.Add (necText);
			}
			// The terminal description row needs both a non-blank "equipo" label and a non-blank
			// descTerminal.
			if (pantallaMiCuenta.getEtiqueta ("equipo").valor.Trim ().Length > 0 && rootObject.descTerminal != null && rootObject.descTerminal.Trim ().Length > 0) {
				necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
				necText.create (rootObject.descTerminal, ActualDimentions.x, leftMargin, leftMargin);
				necText.FontColor = MyColors.grayText;
				necText.FontSize = 0.07f;
				root.Add (necText);
			}
			// Balance tiles are shown to non-business users only. The centred row gets up to three
			// tiles and is added to root with its margins even when none of the tiles qualifies.
			if (!Session.esUsuarioEmpresas) {
				HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
				hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
				if (pantallaMiCuenta.getEtiqueta ("saldoPendiente").valor.Trim ().Length > 0 && rootObject.saldoPendiente != null && rootObject.saldoPendiente.Trim ().Length > 0) {
					VerticalStack vs = MyGameObject.Instantiate<Gui3D.Controls.VerticalStack> ();	
					vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
					// Each tile is 0.4 wide and 0.34 tall. Its text boxes are 0.95 × 0.4 = 0.38
					// wide with no side padding, leaving a 0.02 border. Three tiles plus six
					// quarter-margins of 0.025 need 1.2 + 0.15 = 1.35 units of width.
					vs.ActualDimentions = new Vector3 (0.4f, 0.34f, 0.1f);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					// The amount goes first, in the larger 0.08 font, with its caption below it in
					// the 0.07 font and a 0.02 gap.
					necText.create (rootObject.saldoPendiente, vs.ActualDimentions.x * 0.95f, 0, 0);
					necText.FontSize = 0.08f;
					necText.AligmentMode = AlignmentMode.Center;
					necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
					vs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("saldoPendiente").valor, vs.ActualDimentions.x * 0.95f, 0, 0);
					necText.FontSize = 0.07f;
					necText.AligmentMode = AlignmentMode.Center;
					necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
					necText.MarginProperty.Top = 0.02f;
					vs.AddChildren (necText);
					// The pending-balance and overdue tiles share this darker green; the total
					// tile uses a lighter one.
					vs.setBackground (Helpers.RGBColor (122, 198, 98), "Mobile/Particles/Alpha Blended");
					vs.MarginProperty.Left = leftMargin / 4;
					vs.MarginProperty.Right = leftMargin / 4;
					hs.AddChildren (vs);
				}
				// The overdue tile follows the same pattern, keyed by the "saldoMora" label and
				// the saldoMora field.
				if (pantallaMiCuenta.getEtiqueta ("saldoMora").valor.Trim ().Length > 0 && rootObject.saldoMora != null && rootObject.saldoMora.Trim ().Length > 0) {
					VerticalStack vs = MyGameObject.Instantiate<Gui3D.Controls.VerticalStack> ();	
					vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
					vs.ActualDimentions = new Vector3 (0.4f, 0.34f, 0.1f);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.saldoMora, vs.ActualDimentions.x * 0.95f, 0, 0);
					necText.FontSize = 0.08f;
					necText.AligmentMode = AlignmentMode.Center;
					necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
					vs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("saldoMora").valor, vs.ActualDimentions.x * 0.95f, 0, 0);
					necText.FontSize = 0.07f;
					necText.AligmentMode = AlignmentMode.Center;
					necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
					necText.MarginProperty.Top = 0.02f;
					vs.AddChildren (necText);
					vs.setBackground (Helpers.RGBColor (122, 198, 98), "Mobile/Particles/Alpha Blended");
					vs.MarginProperty.Left = leftMargin / 4;
					vs.MarginProperty.Right = leftMargin / 4;
					hs.AddChildren (vs);
				}
				// The "saldoTotal" label is paired with the saldoPrepago field, not with a field
				// of the same name.
				if (pantallaMiCuenta.getEtiqueta ("saldoTotal").valor.Trim ().Length > 0 && rootObject.saldoPrepago != null && rootObject.saldoPrepago.Trim ().Length > 0) {
					VerticalStack vs = MyGameObject.Instantiate<Gui3D.Controls.VerticalStack> ();	
					vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
					vs.ActualDimentions = new Vector3 (0.4f, 0.34f, 0.1f);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.saldoPrepago, vs.ActualDimentions.x * 0.95f, 0, 0);
					necText.FontSize = 0.08f;
					necText.AligmentMode = AlignmentMode.Center;
					necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
					vs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("saldoTotal").valor, vs.ActualDimentions.x * 0.95f, 0, 0);
					necText.FontSize = 0.07f;
					necText.AligmentMode = AlignmentMode.Center;
					necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
					necText.MarginProperty.Top = 0.02f;
					vs.AddChildren (necText);
					vs.setBackground (Helpers.RGBColor (145, 208, 126), "Mobile/Particles/Alpha Blended");
					vs.MarginProperty.Left = leftMargin / 4;
					vs.MarginProperty.Right = leftMargin / 4;
					hs.AddChildren (vs);
				}
				hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
				hs.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;
				root.Add (hs);
			}
			// Unlike the tiles and contract block, the recurring-payments button does not depend
			// on the user type; only its label must be non-blank.
			if (pantallaMiCuenta.getEtiqueta ("botonCobroRecurrente").valor.Trim ().Length > 0) {
				HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
				MyColorButton mcb = MyGameObject.Instantiate<Scripts.Controls.MyColorButton> ();
				mcb.create (pantallaMiCuenta.getEtiqueta ("botonCobroRecurrente").valor, MyColorButton.ButtonColor.Green, 0.5f);
				// Each tap builds a new request. The Urls.getUrlHistorialPagos() address is
				// evaluated at tap time, and "Cargando" is passed as the request's last argument.
				mcb.TapEvent += (sender, e) => {
					// The variable is declared before the constructor call so the anonymous
					// callback can refer to it. Because the callback reads rootObject from it, it
					// relies on being invoked only after this assignment has completed.
					RequestHistorialPagosRecurrentes requestPagos = null;
					requestPagos = new RequestHistorialPagosRecurrentes(Urls.getUrlHistorialPagos(),
						delegate {
							// The response is cast to the history request's own RootObject type,
							// passed to the new page's create, and the page is pushed with
							// navigateForwardTo.
							RequestHistorialPagosRecurrentes.RootObject r = (RequestHistorialPagosRecurrentes.RootObject)requestPagos.rootObject;
							HistorialPagosRecurrentesPage p = MyGameObject.Instantiate<HistorialPagosRecurrentesPage>();
							p.create(r);
							Navigation.navigateForwardTo(p);
						}
					, "Cargando");
				};
				hs.AddChildren (mcb);
				hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
				hs.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;
				root.Add (hs);
			}
			// The contract block is skipped for business users even when its heading label exists.
			// When the block is skipped, its detail rows and closing spacer are skipped too. The
			// heading box is 0.9 of the page width.
			if (pantallaMiCuenta.getEtiqueta ("infoContrato").valor.Trim ().Length > 0 && !Session.esUsuarioEmpresas) {
				necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
				necText.create (pantallaMiCuenta.getEtiqueta ("infoContrato").valor, ActualDimentions.x * 0.9f, leftMargin, leftMargin);
				necText.FontColor = MyColors.green;
				necText.FontSize = 0.085f;
				necText.correctCenter (false);
				necText.ActualDimentions = new Vector3 (necText.ActualDimentions.x, Mathf.Max(necText.ActualDimentions.y, necText.ccTextYellowDimentions.y), 0.1f);
				necText.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
				root.Add (necText);
				// Each detail row pairs a green caption with a gray value, each box 0.45 of the
				// page width with leftMargin on both sides. On a page 1.0 wide, that is two 0.45
				// boxes, each padded by 0.1. The row is added only when both the caption label and
				// the response field are non-blank.
				if (pantallaMiCuenta.getEtiqueta ("cliente").valor.Trim ().Length > 0 && rootObject.codCliente != null && rootObject.codCliente.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("cliente").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.codCliente, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// The "cuenta" caption is paired with codCuenta.
				if (pantallaMiCuenta.getEtiqueta ("cuenta").valor.Trim ().Length > 0 && rootObject.codCuenta != null && rootObject.codCuenta.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("cuenta").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.codCuenta, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// The "tipoPlan" caption is paired with planTarifario.
				if (pantallaMiCuenta.getEtiqueta ("tipoPlan").valor.Trim ().Length > 0 && rootObject.planTarifario != null && rootObject.planTarifario.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("tipoPlan").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.planTarifario, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// The "activacion" caption is paired with fechaActivacion. The date is shown as
				// the string received, without formatting.
				if (pantallaMiCuenta.getEtiqueta ("activacion").valor.Trim ().Length > 0 && rootObject.fechaActivacion != null && rootObject.fechaActivacion.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("activacion").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.fechaActivacion, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// The "renovacion" caption is paired with fechaUltRenov, also shown as received.
				if (pantallaMiCuenta.getEtiqueta ("renovacion").valor.Trim ().Length > 0 && rootObject.fechaUltRenov != null && rootObject.fechaUltRenov.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("renovacion").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.fechaUltRenov, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// The "duracion" caption is paired with mesesContrato.
				if (pantallaMiCuenta.getEtiqueta ("duracion").valor.Trim ().Length > 0 && rootObject.mesesContrato != null && rootObject.mesesContrato.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("duracion").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.mesesContrato, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// The "financiamiento" caption is paired with saldoFinanciamiento.
				if (pantallaMiCuenta.getEtiqueta ("financiamiento").valor.Trim ().Length > 0 && rootObject.saldoFinanciamiento != null && rootObject.saldoFinanciamiento.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("financiamiento").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.saldoFinanciamiento, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// The "mesesFinanciamiento" caption is paired with numCuota.
				if (pantallaMiCuenta.getEtiqueta ("mesesFinanciamiento").valor.Trim ().Length > 0 && rootObject.numCuota != null && rootObject.numCuota.Trim ().Length > 0) {
					HorizontalStack hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
					hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (pantallaMiCuenta.getEtiqueta ("mesesFinanciamiento").valor, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.green;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					necText = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox>();
					necText.create (rootObject.numCuota, ActualDimentions.x * 0.45f, leftMargin, leftMargin);
					necText.FontColor = MyColors.grayText;
					necText.FontSize = 0.07f;
					hs.AddChildren (necText);
					hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					root.Add (hs);
				}
				// A closing spacer is added only inside the contract block, so pages without that
				// block end directly after the button or tiles.
				mes = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
				mes.ActualDimentions = UnityEngine.Vector3.one * Margins.MARGIN_TOP_FORMS;
				root.Add(mes);
			}
			// root is attached to the page only after all of its children are in place, and the
			// page is re-centred last.
			this.AddChildren(root);
			this.correctCenter (false);
		}
	}
}
