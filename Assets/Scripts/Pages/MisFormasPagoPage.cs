/*
 * Builds a page listing the user's registered payment cards, with buttons to add, edit or delete
 * cards. navigatedBackToPage clears the page and queries one of two card services, chosen by
 * Session.codPais. For a DTH login with client type "PREPAGADO" it also fetches the automatic
 * debit record. The create overloads convert either response into a list of TarjetaTokenizadaModel
 * and pass it to the list overload, which builds the layout and calls generarSubMenu for the
 * per-card rows. The list overload sets the shared label field p, which generarSubMenu and
 * eliminarTarjetaTapEvent read afterwards. A successful deletion chains two requests and then
 * calls navigatedBackToPage to rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
namespace Scripts.Pages
{
	public class MisFormasPagoPage : MyPage
	{
		/// <summary>
		/// Screen labels for the formasPagoPage code. The list overload of create assigns this on
		/// every build, so the row builder and the delete handler depend on create having run
		/// first.
		/// </summary>
		private PantallaModel p;
		/// <summary>
		/// Stays true until navigatedBackToPage first runs, so only builds done before that call
		/// init with the page title.
		/// </summary>
		private bool isNew = true;
		
		public MisFormasPagoPage () : base()
		{
		}
		/// <summary>
		/// Rebuilds the whole page whenever it is shown again. The delete flow also calls this
		/// after a successful removal, so the list reflects the server state.
		/// </summary>
		public override void navigatedBackToPage ()
		{
			base.navigatedBackToPage ();
			// The old layout is removed before the asynchronous request, so the next create call
			// does not stack a second menu on top of the previous one.
			deleteAllChildren ();
			// From here on create skips init, because the title is already in place.
			isNew = false;
			// One request body serves both services; it is serialized once below, before the
			// branch.
			RequestConsultarTarjetasAfiliadas.PostRootObject post = new RequestConsultarTarjetasAfiliadas.PostRootObject ();
			post.canal = "ELREVAN";
			post.codArea = Session.codPais.ToString ();
			post.correoElectronico = Session.email;
			post.numTelefono = Session.telefono;
			post.token = Session.token;
			post.version = Session.versionApps;
			var postS = LitJson.JsonMapper.ToJson (post);

			// When codPais is 507 the response is handed as is to the create overload that takes
			// RequestConsultarTarjetasAfiliadas.RootObject. Any other value goes to the PGP
			// endpoint, whose response is converted inline below.
			if (Session.codPais == 507) {
				// The variable is declared as null first so the callback lambda can capture it and
				// read rootObject once the request has finished.
				RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
				tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas (
					Urls.getUrlConsultarTarjetasAfiliadas (), () => {
						RequestConsultarTarjetasAfiliadas.RootObject root = (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;
						// The automatic debit record is fetched here only for a DTH login whose
						// client type is "PREPAGADO". Passing rootDA on lets the overload skip its
						// own fetch. If the as-cast yields null, that overload requests the record
						// once more.
						if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals (Session.tipoClienteDTH)) {
							RequestConsultaDebitoAutomaticoDTH requestDA = null;
							requestDA = new RequestConsultaDebitoAutomaticoDTH (Urls.getUrlObtenerDebitoAutomaticoDTH (), () => {
								RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
								create (root, rootDA);
							}, RequestConsultaDebitoAutomaticoDTH.getPostRootString (), new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
						} else {
							create (root);
						}
					}, postS, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
			} else {
				RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
				tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP (
					Urls.getUrlObtenerTarjetasAfiliadasPGP (), () => {
						RequestConsultarTarjetasAfiliadasPGP.RootObject root = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
						// This mapping repeats the one in the PGP create overload, so a change to
						// one should be made to the other as well.
						List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel> ();
						// A null root, a null list or an empty list leaves tarjetasTokenizadas
						// empty. generarSubMenu then shows the noCoincidencias message instead of
						// rows.
						if (root != null && root.tarjetaRegistrada != null && root.tarjetaRegistrada.Count > 0) {
							foreach (var item in root.tarjetaRegistrada) {
								// In PGP data destoken becomes the mask, emisor becomes the card
								// type and fecha_vence the expiry. nombreTitular is never set
								// here, so it keeps its default.
								TarjetaTokenizadaModel model = new TarjetaTokenizadaModel () {
									estado = item.estado,
									mascara = item.destoken,
									numeroTarjeta = item.num_tarjeta,
									tcppusuariotokenid = item.tcppusuariotokenid,
									tipoTarjeta = item.emisor,
									token = item.token,
									fechaVencimiento = item.fecha_vence
								};
								tarjetasTokenizadas.Add (model);
							}
						}
						if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals (Session.tipoClienteDTH)) {
							RequestConsultaDebitoAutomaticoDTH requestDA = null;
							requestDA = new RequestConsultaDebitoAutomaticoDTH (Urls.getUrlObtenerDebitoAutomaticoDTH (), () => {
								RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
								create (tarjetasTokenizadas, rootDA);
							}, RequestConsultaDebitoAutomaticoDTH.getPostRootString (), new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
						} else {
							create (tarjetasTokenizadas);
						}
					}, postS, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
			}
		}
		/// <summary>
		/// Converts a PGP card response into the common model. For DTH prepaid users without a
		/// supplied rootDA, it defers the build until its own debit request completes; otherwise it
		/// builds immediately.
		/// </summary>
		public void create (RequestConsultarTarjetasAfiliadasPGP.RootObject root, RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = null)
		{
			List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel> ();
			if (root != null && root.tarjetaRegistrada != null && root.tarjetaRegistrada.Count > 0) {
				foreach (var item in root.tarjetaRegistrada) {
					TarjetaTokenizadaModel model = new TarjetaTokenizadaModel () {
						estado = item.estado,
						mascara = item.destoken,
						numeroTarjeta = item.num_tarjeta,
						tcppusuariotokenid = item.tcppusuariotokenid,
						tipoTarjeta = item.emisor,
						token = item.token,
						fechaVencimiento = item.fecha_vence
					};
					tarjetasTokenizadas.Add (model);
				}
			}
			if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals (Session.tipoClienteDTH)) {
				if (rootDA != null) {
					create (tarjetasTokenizadas, rootDA);
				} else {
					RequestConsultaDebitoAutomaticoDTH requestDA = null;
					requestDA = new RequestConsultaDebitoAutomaticoDTH (Urls.getUrlObtenerDebitoAutomaticoDTH (), () => {
						// The lambda reassigns the captured parameter before forwarding it to the
						// list overload.
						rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
						create (tarjetasTokenizadas, rootDA);
					}, RequestConsultaDebitoAutomaticoDTH.getPostRootString (), new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
				}
			} else {
				create (tarjetasTokenizadas);
			}
		}
		/// <summary>
		/// Converts the affiliated-cards response. Here the mask comes from mascaraTarjeta, the
		/// token from tokenTarjeta, and nombreTitular is filled in. tcppusuariotokenid and
		/// fechaVencimiento are left unset.
		/// </summary>
		public void create (RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject, RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = null)
		{
			List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel> ();
			if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetas != null && tarjetasAfiliadasRootObject.tarjetas.Count > 0) {
				foreach (var item in tarjetasAfiliadasRootObject.tarjetas) {
					TarjetaTokenizadaModel model = new TarjetaTokenizadaModel () {
						estado = item.estado,
						mascara = item.mascaraTarjeta,
						nombreTitular = item.nombreTitular,
						numeroTarjeta = item.numeroTarjeta,
						tipoTarjeta = item.tipoTarjeta,
						token = item.tokenTarjeta
					};
					tarjetasTokenizadas.Add (model);
				}
			}
			if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals (Session.tipoClienteDTH)) {
				if (rootDA != null) {
					create (tarjetasTokenizadas, rootDA);
				} else {
					RequestConsultaDebitoAutomaticoDTH requestDA = null;
					requestDA = new RequestConsultaDebitoAutomaticoDTH (Urls.getUrlObtenerDebitoAutomaticoDTH (), () => {
						rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
						create (tarjetasTokenizadas, rootDA);
					}, RequestConsultaDebitoAutomaticoDTH.getPostRootString (), new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
				}
			} else {
				create (tarjetasTokenizadas);
			}
		}
		/// <summary>
		/// Final step of every load path: it marks the automatic debit card, builds the title
		/// (first time only), the instructions and the add button, and appends the card list.
		/// </summary>
		public void create (List<TarjetaTokenizadaModel> tarjetasTokenizadas, RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = null)
		{
			StaticGrid.ChildrenSetting horizontalSetting = new StaticGrid.ChildrenSetting ();
			horizontalSetting.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Center;
			p = new PantallaModel (CodPantalla.formasPagoPage);

			// Marking only requires a DTH login, not the prepaid type. In practice rootDA arrives
			// only from the prepaid path, so other users get no flag.
			if (Session.esCybenoTv == esCybenoTvState.loginDTH) {
				if (rootDA != null && rootDA.cliente != null && !string.IsNullOrEmpty (rootDA.cliente.token) && tarjetasTokenizadas != null) {
					// Only the first card whose token equals the debit client's token is flagged.
					// For example, with tokens A, B, B and a client token of B, only the second
					// card gets esDebitoAutomatico.
					var tarjetaDa = tarjetasTokenizadas.FirstOrDefault (x => x.token.Equals (rootDA.cliente.token));
					if (tarjetaDa != null)
						tarjetaDa.esDebitoAutomatico = true;
				}
			}

			if (isNew)
				init (p.getEtiqueta ("titulo").valor);
			
			Menu menu = Instantiate<Menu> ();
			menu.ActualDimentions = ActualDimentions;
			
			var emptySpace = Instantiate<EmptySpace> ();
			// A fixed 0.08-high spacer the width of the page pushes the content below the title
			// area.
			emptySpace.ActualDimentions = new Vector3 (ActualDimentions.x, 0.08f, 0);
			menu.Add (emptySpace);
			
			VerticalStack submenu = Instantiate<VerticalStack> ();
			// The submenu gets 18% of the menu height as its starting size and centers its
			// children vertically.
			submenu.ActualDimentions = new Vector3 (menu.ActualDimentions.x, menu.ActualDimentions.y * 0.18f, 0.01f);
			submenu.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			
			CybenoBlackTextBox instrucciones = Instantiate<CybenoBlackTextBox> ();
			instrucciones.create (p.getEtiqueta ("instrucciones").valor, ActualDimentions.x * 0.95f);
			instrucciones.FontSize = 0.067f;
			instrucciones.AligmentMode = CCText.AlignmentMode.Center;
			instrucciones.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 0.5f + 0.08f;
			instrucciones.FontColor = MyColors.grayText;
			
			MyColorButton agregarTarjetaButton = Instantiate<MyColorButton> ();
			agregarTarjetaButton.create (p.getEtiqueta ("botonAgregar").valor, MyColorButton.ButtonColor.Green, 0.74f);
			agregarTarjetaButton.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
			// Adding a card opens EditarFormasPagoPage with no card and false, in contrast to the
			// edit buttons, which pass the card and true.
			agregarTarjetaButton.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				EditarFormasPagoPage page = Instantiate<EditarFormasPagoPage> ();
				page.create (null, false);
				Navigation.navigateForwardTo (page, Navigation.Effect.HorizontalSlide);
			};
			
			submenu.AddChildren (instrucciones);
			submenu.AddChildren (agregarTarjetaButton);
			// Either the card rows or the empty-list message go below the add button.
			submenu.AddChildren (generarSubMenu (tarjetasTokenizadas));
			menu.Add (submenu);
			AddChildren (menu);
			// Called after every child has been added, so the centering takes the final content
			// into account.
			this.correctCenter (false);
		}
		/// <summary>
		/// Returns a vertical stack with one row per card. Each row has a details column on the
		/// left and a buttons column on the right. If there is nothing to show, the stack holds a
		/// single message instead.
		/// </summary>
		private VerticalStack generarSubMenu (List<TarjetaTokenizadaModel> tarjetasTokenizadas)
		{
			VerticalStack tarjetasMenu = Instantiate<VerticalStack> ();
			// Rows are drawn if at least one card has a non-null mask, and then every card is
			// rendered, including those without one. If every mask is null, the message is shown
			// instead.
			if (tarjetasTokenizadas != null && tarjetasTokenizadas.Any (x => x.mascara != null)) {
				foreach (var tarjeta in tarjetasTokenizadas) {
					HorizontalStack tarjeta_menu = Instantiate<HorizontalStack> ();
					VerticalStack parent = Instantiate<VerticalStack> ();
					parent.HorizontalAligment = Gui3D.Controls.VerticalStack.HorizontalAligmentOption.Center;

					// Sizing example: with ActualDimentions.x = 2, each detail row is 2·0.87·0.7 =
					// 1.218 wide, split into detailsWidth 0.548 and valuesWidth 0.670. The buttons
					// later get 2·0.87·0.27 = 0.470.
					float rightLargePercentage = 0.87f;
					float detailsWidth = ActualDimentions.x * rightLargePercentage * 0.7f * 0.45f;
					float valuesWidth = ActualDimentions.x * rightLargePercentage * 0.7f * 0.55f;
					HorizontalStack orLabelH = Instantiate<HorizontalStack> ();
					orLabelH.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Center;
					orLabelH.ActualDimentions = new Vector3 (ActualDimentions.x * rightLargePercentage * 0.7f, orLabelH.ActualDimentions.y, orLabelH.ActualDimentions.z);

					// The auto-debit check icon is shown unless the user is in the noCybenoTv
					// state. The negative left margin pulls the row left to make room for the 0.07
					// icon.
					if (Session.esCybenoTv != esCybenoTvState.noCybenoTv && tarjeta.esDebitoAutomatico) {
						EmptySpace dot = Instantiate<EmptySpace> ();
						dot.ActualDimentions = new Vector3 (0.07f, 0.07f, 0.07f);
						dot.setBackground ("Textures/ElrevanTextures/Icons/whiteBlueCheck", true);
						dot.MarginProperty.Right = 0.01f;
						orLabelH.AddChildren (dot);
						orLabelH.MarginProperty.Left = -0.08f;
					}
					// Left unassigned on purpose; each branch that uses it creates a fresh
					// instance first.
					CybenoBlackBoldTextBox tb;
					CybenoBlackTextBox tbb = Instantiate<CybenoBlackTextBox> ();
					// The first row shows only the masked number, with no label, in a larger 0.081
					// font.
					tbb.create (tarjeta.mascara, valuesWidth);
					tbb.FontSize = 0.081f;
					tbb.AligmentMode = CCText.AlignmentMode.Left;
					tbb.FontColor = MyColors.grayText;
					orLabelH.MarginProperty.Top = 0.05f;
					orLabelH.MarginProperty.Bottom = 0.05f;
					orLabelH.AddChildren (tbb);
					parent.AddChildren (orLabelH);
					// orLabelH is reused for every new row. After each row is added it points to a
					// new stack, so later margin changes affect only the most recent row.
					orLabelH = Instantiate<HorizontalStack> ();
					orLabelH.ActualDimentions = new Vector3 (ActualDimentions.x * rightLargePercentage * 0.7f, orLabelH.ActualDimentions.y, orLabelH.ActualDimentions.z);
					orLabelH.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
					orLabelH.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
					// The "numeroTarjeta" label appears only for codPais 507; other values show
					// the number without a label.
					if (Session.codPais == 507) {
						tb = Instantiate<CybenoBlackBoldTextBox> ();
						tb.create (p.getEtiqueta ("numeroTarjeta").valor, detailsWidth);
						tb.FontSize = 0.065f;
						tb.AligmentMode = CCText.AlignmentMode.Left;
						tb.FontColor = MyColors.grayText;
						orLabelH.AddChildren (tb);
					}
					tbb = Instantiate<CybenoBlackTextBox> ();
					tbb.create (tarjeta.numeroTarjeta, valuesWidth);
					tbb.FontSize = 0.065f;
					tbb.FontColor = MyColors.barGray;
					tbb.AligmentMode = CCText.AlignmentMode.Left;
					orLabelH.AddChildren (tbb);
					parent.AddChildren (orLabelH);
					
					// The holder name and card type rows exist only for codPais 507, where the
					// mapping fills in nombreTitular.
					if (Session.codPais == 507) {
						orLabelH = Instantiate<HorizontalStack> ();
						orLabelH.ActualDimentions = new Vector3 (ActualDimentions.x * rightLargePercentage * 0.7f, orLabelH.ActualDimentions.y, orLabelH.ActualDimentions.z);
						orLabelH.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
						tb = Instantiate<CybenoBlackBoldTextBox> ();
						// This label is read from the editarFormasPago screen, not from p.
						tb.create (new EtiquetasModel (CodPantalla.editarFormasPago, "nombreTitular").valor, detailsWidth);
						tb.FontSize = 0.065f;
						tb.AligmentMode = CCText.AlignmentMode.Left;
						tb.FontColor = MyColors.grayText;
						orLabelH.AddChildren (tb);
						tbb = Instantiate<CybenoBlackTextBox> ();
						tbb.create (tarjeta.nombreTitular, valuesWidth);
						tbb.FontSize = 0.065f;
						tbb.FontColor = MyColors.barGray;
						tbb.AligmentMode = CCText.AlignmentMode.Left;
						orLabelH.AddChildren (tbb);
						parent.AddChildren (orLabelH);
						
						orLabelH = Instantiate<HorizontalStack> ();
						orLabelH.ActualDimentions = new Vector3 (ActualDimentions.x * rightLargePercentage * 0.7f, orLabelH.ActualDimentions.y, orLabelH.ActualDimentions.z);
						orLabelH.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
						tb = Instantiate<CybenoBlackBoldTextBox> ();
						tb.create (p.getEtiqueta ("tipoTarjeta").valor, detailsWidth);
						tb.FontSize = 0.065f;
						tb.AligmentMode = CCText.AlignmentMode.Left;
						tb.FontColor = MyColors.grayText;
						orLabelH.AddChildren (tb);
						tbb = Instantiate<CybenoBlackTextBox> ();
						tbb.create (tarjeta.tipoTarjeta, valuesWidth);
						tbb.FontSize = 0.065f;
						tbb.FontColor = MyColors.barGray;
						tbb.AligmentMode = CCText.AlignmentMode.Left;
						orLabelH.AddChildren (tbb);
						parent.AddChildren (orLabelH);
					}

					orLabelH = Instantiate<HorizontalStack> ();
					orLabelH.ActualDimentions = new Vector3 (ActualDimentions.x * rightLargePercentage * 0.7f, orLabelH.ActualDimentions.y, orLabelH.ActualDimentions.z);
					orLabelH.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
					tb = Instantiate<CybenoBlackBoldTextBox> ();
					tb.create (p.getEtiqueta ("estado").valor, detailsWidth);
					tb.FontSize = 0.065f;
					tb.AligmentMode = CCText.AlignmentMode.Left;
					tb.FontColor = MyColors.grayText;
					orLabelH.AddChildren (tb);
					tbb = Instantiate<CybenoBlackTextBox> ();
					tbb.create (tarjeta.estado, valuesWidth);
					tbb.FontSize = 0.065f;
					tbb.FontColor = MyColors.barGray;
					tbb.AligmentMode = CCText.AlignmentMode.Left;
					orLabelH.AddChildren (tbb);
					parent.AddChildren (orLabelH);
					// Uses the same condition as the check icon above, so an icon and an
					// "Activado" row always appear together.
					if (Session.esCybenoTv != esCybenoTvState.noCybenoTv && tarjeta.esDebitoAutomatico) {
						orLabelH = Instantiate<HorizontalStack> ();
						orLabelH.ActualDimentions = new Vector3 (ActualDimentions.x * rightLargePercentage * 0.7f, orLabelH.ActualDimentions.y, orLabelH.ActualDimentions.z);
						tb = Instantiate<CybenoBlackBoldTextBox> ();
						tb.create (new EtiquetasModel (CodPantalla.contratacionDTH, "etiquetaDebitoAutomatico").valor, detailsWidth);
						tb.FontSize = 0.065f;
						tb.AligmentMode = CCText.AlignmentMode.Left;
						tb.FontColor = MyColors.grayText;
						orLabelH.AddChildren (tb);
						tbb = Instantiate<CybenoBlackTextBox> ();
						tbb.create ("Activado", valuesWidth);
						tbb.FontSize = 0.065f;
						tbb.FontColor = MyColors.barGray;
						tbb.AligmentMode = CCText.AlignmentMode.Left;
						orLabelH.AddChildren (tbb);
						parent.AddChildren (orLabelH);
					}

					// Gives bottom spacing to whichever row was added last: the status row, or the
					// automatic debit row when it is present.
					orLabelH.MarginProperty.Bottom = 0.05f;

					VerticalStack buttonsContainer = Instantiate<VerticalStack> ();
					buttonsContainer.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

					// The delete button is offered only when codPais is not 507. The card is
					// stored in menuPlaceHolder so the shared handler can read it back from the
					// sender.
					if (Session.codPais != 507) {
						MyColorButton eliminarTarjeta = Instantiate<MyColorButton> ();
						eliminarTarjeta.create (p.getEtiqueta ("btnEliminarTarjeta").valor, MyColorButton.ButtonColor.Green, ActualDimentions.x * rightLargePercentage * 0.27f);
						eliminarTarjeta.menuPlaceHolder = tarjeta;
						eliminarTarjeta.ActualDimentions = new Vector3 (eliminarTarjeta.ActualDimentions.x, eliminarTarjeta.ActualDimentions.y * 1f);
						eliminarTarjeta.TapEvent += new MyGameObject.TapEventHandler (eliminarTarjetaTapEvent);
						buttonsContainer.AddChildren (eliminarTarjeta);
					}
					MyColorButton editarTarjeta = Instantiate<MyColorButton> ();
					editarTarjeta.create (p.getEtiqueta ("botonEditar").valor, MyColorButton.ButtonColor.Green, ActualDimentions.x * rightLargePercentage * 0.27f);
					// The edit button is 1.5 times its default height. createColiderBackground is
					// called after the resize, so the tap area matches the new size.
					editarTarjeta.ActualDimentions = new Vector3 (editarTarjeta.ActualDimentions.x, editarTarjeta.ActualDimentions.y * 1.5f);
					editarTarjeta.createColiderBackground ();
					editarTarjeta.menuPlaceHolder = tarjeta;
					editarTarjeta.TapEvent += delegate(MyGameObject sender, EventArgs e) {
						EditarFormasPagoPage page = Instantiate<EditarFormasPagoPage> ();
						// The card is read from the sender, not from the loop variable, so each
						// button opens its own card.
						page.create ((TarjetaTokenizadaModel)sender.menuPlaceHolder, true);
						Navigation.navigateForwardTo (page, Navigation.Effect.HorizontalSlide);
					};
					buttonsContainer.AddChildren (editarTarjeta);
					
					tarjeta_menu.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Center;
					tarjeta_menu.AddChildren (parent);
					tarjeta_menu.AddChildren (buttonsContainer);
					tarjetasMenu.AddChildren (tarjeta_menu);
					// Width is set after the children are added so the row spans the page. The
					// next line centers the buttons vertically: for a row 0.6 high and buttons 0.2
					// high, the top margin is 0.3 − 0.1 = 0.2.
					tarjeta_menu.ActualDimentions = new Vector3 (ActualDimentions.x, tarjeta_menu.ActualDimentions.y, tarjeta_menu.ActualDimentions.z);
					buttonsContainer.MarginProperty.Top = tarjeta_menu.ActualDimentions.y / 2 - buttonsContainer.ActualDimentions.y / 2;
					tarjeta_menu.setBackground (MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
					tarjeta_menu.MarginProperty.Top = 0.12f;

				}
			} else {
				// Shown when the list is null, empty, or every mask is null.
				CybenoBlackBoldTextBox noCoincidencias = Instantiate<CybenoBlackBoldTextBox> ();
				noCoincidencias.create (p.getEtiqueta ("noCoincidencias").valor, ActualDimentions.x * 0.95f);
				noCoincidencias.FontSize = 0.08f;
				noCoincidencias.AligmentMode = CCText.AlignmentMode.Left;
				noCoincidencias.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				noCoincidencias.FontColor = MyColors.grayText;
				tarjetasMenu.AddChildren (noCoincidencias);
			}
			return tarjetasMenu;
		}

		/// <summary>
		/// Asks for confirmation, then sends a PGP delete. On the "APROBADA" description it sends a
		/// modify request marking the card "ELIMINADA". When codResultado is "0", it notifies and
		/// reloads. Any other description is shown to the user.
		/// </summary>
		void eliminarTarjetaTapEvent (MyGameObject sender, EventArgs e)
		{
			TarjetaTokenizadaModel tarjeta = (TarjetaTokenizadaModel)sender.menuPlaceHolder;
			MyMessageBox mmb = Scripts.Controls.MyMessageBox.Question (p.getEtiqueta ("confirmEliminaciont").valor);
			mmb.Callback += 
			    delegate(bool response) {
				
				// Declining the question sends nothing and leaves the page as it is.
				if (response) {
					RequestEliminarTarjetaPGP.PostRootObject post = new RequestEliminarTarjetaPGP.PostRootObject ();
					post.emisor = tarjeta.tipoTarjeta;
					post.codArea = Session.codPais.ToString ();
					post.canal = "ELREVAN";
					post.idUsuario = Session.email;
					post.token = tarjeta.token;
					// The phone field here is filled from Session.numeroPiloto.
					post.numTelefono = Session.numeroPiloto;
					post.version = Session.versionApps;
					post.tokenUsuario = Session.token;
					string postString = LitJson.JsonMapper.ToJson (post);
					
					RequestEliminarTarjetaPGP tarjetaEliminada = null;
					
					tarjetaEliminada = new RequestEliminarTarjetaPGP (
				Urls.getUrlEliminarTarjetasPGP (), () => {
						RequestEliminarTarjetaPGP.RootObject root = (RequestEliminarTarjetaPGP.RootObject)tarjetaEliminada.rootObject;
						if (root.mensaje != null) {
							if (root.mensaje.descripcion.Equals ("APROBADA")) {
								//tambien realizar peticion para modificar tarjeta
								RequestParametrosPGP.ModificarTarjetaRootObject post_modificar = new 
									RequestParametrosPGP.ModificarTarjetaRootObject ();
								post_modificar.canal = "ELREVAN";
								post_modificar.codArea = Session.codPais.ToString ();
								post_modificar.correoElectronico = Session.email;
								post_modificar.numTelefono = Session.telefono;
								// The card record is rebuilt from the model's fields, with estado
								// set to "ELIMINADA".
								post_modificar.tarjeta = new RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada () {
									tcppusuariotokenid = tarjeta.tcppusuariotokenid,
									cod_area = Session.codPais,
									usuario = Session.email,
									destoken = tarjeta.mascara,
									num_tarjeta = tarjeta.numeroTarjeta,
									emisor = tarjeta.tipoTarjeta,
									token = tarjeta.token,
									estado = "ELIMINADA"
								};
								post_modificar.token = Session.token;
								post_modificar.version = Session.versionApps;
								RequestParametrosPGP.ModificarTarjetaRootObject post_Modificar = post_modificar;
								string postS = LitJson.JsonMapper.ToJson (post_Modificar);
								//metodo modificar tarjeta.
								RequestModificarTarjeta tarjeta_modificar_eliminar = null;
								tarjeta_modificar_eliminar = new RequestModificarTarjeta (
						Urls.getUrlModificarTarjetaPGP (), () => {
									RequestModificarTarjeta.RootObject root_modificar = (RequestModificarTarjeta.RootObject)tarjeta_modificar_eliminar.rootObject;
									// If mensaje is null or the code differs, the page stays as it
									// is and no message appears.
									if (root_modificar.mensaje != null && root_modificar.mensaje.codResultado.Equals ("0")) { //El 0 es aprobada en la consulta de PGP	
										MyMessageBox.Notification ("Tarjeta eliminada con exito", "Aceptar", "Cybeno");
										// Reloads the card list from the server, which clears and
										// rebuilds the page without calling init.
										navigatedBackToPage ();
									}
								}, postS, "cargando");
							} else {
								// The service's own description is shown when deletion is not
								// approved. A null mensaje shows nothing.
								MyMessageBox.Notification (root.mensaje.descripcion, "Aceptar", "Cybeno");
							}
						}
					}, postString, "cargando");
				}
			};
			
			
		}
	}
}
