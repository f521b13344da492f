/*
 * Builds a screen for buying a package with a saved card: it shows the package name, description
 * and price, a dropdown of active cards, and two buttons. The second create overload turns a
 * card-query result into TarjetaTokenizadaModel items and hands them to the first, which lays out
 * the page. The form holds a required-card validator that the purchase button checks before it
 * asks for confirmation. The purchase request is chosen by country code, and on success the page
 * navigates back and records analytics events. The other button opens MisFormasPagoPage, first
 * fetching automatic-debit data for prepaid DTH sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Scripts.Controls;
using static Scripts.Controls.BaseDropDown;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
	public class CompraPaqueteTarjetaCreditoPage : MyPage
	{		
		/// <summary>
		/// tarjetasTokenizadas may be null or empty; then the dropdown gets no options and starts
		/// on an empty key.
		/// </summary>
		public void create (PaquetesModel paquete, List<TarjetaTokenizadaModel> tarjetasTokenizadas)
		{						
			Form form = new Form ();

			PantallaModel pantalla = new PantallaModel (CodPantalla.compraPaquetes);
			init (pantalla.getEtiqueta("titulo").valor);
			
			Gui3D.Controls.Menu contentBox = Instantiate<Gui3D.Controls.Menu>();
			contentBox.ActualDimentions =  ActualDimentions;
			Gui3D.Controls.EmptySpace emptySpace = Instantiate<Gui3D.Controls.EmptySpace>();
			// A uniform empty block sized by MARGIN_TOP_FORMS pushes the content down from the
			// page top.
			emptySpace.ActualDimentions = UnityEngine.Vector3.one * Margins.MARGIN_TOP_FORMS;
			contentBox.Add(emptySpace);				
		
			Gui3D.Controls.CybenoBlackTextBox label;
			Gui3D.Controls.CybenoBlackBoldTextBox title = Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();		
			title.create (paquete.nombre, ActualDimentions.x,Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
			title.MarginProperty.Top = Margins.MARGIN_TOP;
			title.FontColor = MyColors.grayText;
			contentBox.Add (title);

			label = Instantiate<Gui3D.Controls.CybenoBlackTextBox>();		
			label.create (paquete.descripcion, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
			label.MarginProperty.Top = Margins.MARGIN_TOP;
			label.FontColor = MyColors.grayText;
			contentBox.Add (label);

			title = Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();		
			// The price line joins a label from the paquetesDisponibles screen and preciof with
			// one space, giving "{label} {preciof}".
			title.create (string.Format("{0} {1}", new EtiquetasModel(CodPantalla.paquetesDisponibles,"precioPaquete").valor ,paquete.preciof), ActualDimentions.x,Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
			title.MarginProperty.Top = Margins.MARGIN_TOP;
			title.FontColor = MyColors.grayText;
			contentBox.Add (title);			
			
			List<DropDownOption> options = new List<DropDownOption>();
			if(tarjetasTokenizadas != null && tarjetasTokenizadas.Count > 0)
			{
				// Entries with a null estado are skipped, and ToUpperInvariant lets "activa" or
				// "Activa" match. Each option uses the token as key and the mask as text, and
				// carries the model itself.
				foreach(TarjetaTokenizadaModel tarjeta in tarjetasTokenizadas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
				{					
					options.Add(new DropDownOption(tarjeta.token,tarjeta.mascara,tarjeta));
				}
			}
							
			Gui3D.Controls.StaticGrid tarjetaTextb = Instantiate<Gui3D.Controls.StaticGrid>();
			// The grid puts the caption at cell (0,0) and the dropdown at cell (1,0).
			tarjetaTextb.create(2,1);
			// The first active card's token is preselected, or string.Empty when there are none;
			// setKey then applies the same value again.
			SingleSpriteDropDown tarjetasComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown,Gui3D.Controls.CybenoBlackTextBox> (options, options.Count > 0 ? options[0].key : string.Empty, null,ButtonConfiguration.SimpleBlue);
			tarjetasComboBox.setKey(options.Count > 0 ? options[0].key : string.Empty); 
			tarjetasComboBox.labelColor = MyColors.grayInput;
			
			Gui3D.Controls.CybenoBlackBoldTextBox tarjetaText = Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();		
			tarjetaText.create(pantalla.getEtiqueta("labelTarjeta").valor, 0.42f, Margins.MARGIN_LEFT_FORMS);
			tarjetaText.FontSize = 0.08f;
			tarjetaText.FontColor = MyColors.grayText;
			tarjetaText.AligmentMode = CCText.AlignmentMode.Left;
			tarjetaText.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
			
			tarjetaTextb.addChildren(0,0,tarjetaText);
			tarjetaTextb.addChildren(1,0,tarjetasComboBox);
			form.addValidator(tarjetasComboBox, new RequiredValidator(pantalla.getEtiqueta("errorTarjetaRequerida").valor));
											
			contentBox.Add (tarjetaTextb);
			
			Gui3D.Controls.HorizontalStack buttonStack = Instantiate<Gui3D.Controls.HorizontalStack>();	
			MyColorButton misDatosButton = Instantiate<MyColorButton>();		
			// Each button is 0.85 × 0.45 of the page width, so a page 2.0 wide gives buttons 0.765
			// wide; only this button has a right margin.
			misDatosButton.create (pantalla.getEtiqueta("botonMisFormasDePago").valor, MyColorButton.ButtonColor.Green,(ActualDimentions.x*0.85f*0.45f));
			misDatosButton.MarginProperty.Right = 0.04f;						
			misDatosButton.TapEvent += delegate {
				
				if(Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH))
				{
					// requestDA is declared before it is assigned so that the lambda can read
					// rootObject through the captured variable when the request completes.
					RequestConsultaDebitoAutomaticoDTH requestDA = null;
					requestDA = new RequestConsultaDebitoAutomaticoDTH(Urls.getUrlObtenerDebitoAutomaticoDTH(), () => {
						// The `as` cast yields null if rootObject is of another type, and that
						// null is passed on to MisFormasPagoPage.create.
						RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
						MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate(Type t) {		
						
							MisFormasPagoPage misFormasPago = Instantiate<MisFormasPagoPage>();
							misFormasPago.create(tarjetasTokenizadas, rootDA);
							Navigation.navigateForwardTo(misFormasPago);
						});
					}, RequestConsultaDebitoAutomaticoDTH.getPostRootString(), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
				}
				else
				{				
					// Sessions that are not prepaid DTH skip the debit query and pass only the
					// card list.
					MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate(Type t) {		
					
						MisFormasPagoPage misFormasPago = Instantiate<MisFormasPagoPage> ();	
						misFormasPago.create (tarjetasTokenizadas);
						Navigation.navigateForwardTo(misFormasPago);
						
					});	
				}			
			};			
			MyColorButton confirmarButton = Instantiate<MyColorButton>();		
			confirmarButton.create (pantalla.getEtiqueta("botonCompra").valor,MyColorButton.ButtonColor.Green,ActualDimentions.x*0.85f*0.45f);						
			confirmarButton.TapEvent += delegate {
				
				if(form.isValid())
				{						
					// Three labels each have "@valor" replaced, by the package name, the session
					// phone and the price in that order, and are joined with no separator.
					string mensaje = pantalla.getEtiqueta("confirmacionHeader").valor.Replace("@valor", paquete.nombre);
					mensaje += pantalla.getEtiqueta("confirmacionBody").valor.Replace("@valor", Session.telefono);
					mensaje += pantalla.getEtiqueta("confirmacionFooter").valor.Replace("@valor", paquete.preciof);
					// Nothing happens when the user answers no.
					MyMessageBox.Question(mensaje).Callback += delegate(bool response) {
						if(response)
						{	
							// When codPais equals 507, the purchase goes as a JSON body holding
							// the chosen card token, session token and app version. Any other
							// country instead passes the package code and card token to the URL
							// builder and sends no body.
							if(Session.codPais == 507)
							{
								RequestCompraPaqueteTarjetaAfiliada.PostRootObject postRootCompraEcuador = new RequestCompraPaqueteTarjetaAfiliada.PostRootObject 
								{
									canal = "ELREVAN",
									codArea = Session.codPais.ToString(),
									codPaquete = paquete.codPaquete.ToString(),
									correoElectronico = Session.email,
									numTelefono = Session.telefono,
									palabraClave = paquete.clave_credito,
									tarjetaCredito = new RequestCompraPaqueteTarjetaAfiliada.TarjetaCredito 
									{
										tokenTarjeta = tarjetasComboBox.chosenKey
									},
									token = Session.token,
									version = MyHelpers.versionApp
								};
								// This success callback matches the one in the other branch line
								// for line. It sets recargarConsumos, navigates back to the stored
								// page index, runs the survey, and logs the three analytics
								// events; a change here should be mirrored there.
								new RequestCompraPaqueteTarjetaAfiliada(Urls.getUrlCompraPaqueteTC(), () => {									
									Bootstrap.Script.recargarConsumos = true;
									Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);							
									PaisesModel.realizarEncuesta(Session.codPais);																			
									Data.AppEvents.registrarCompraPaquete(paquete.nombre, paquete.preciof);																																																									
									Data.AppEvents.rastrearCompras();
									Data.AppEvents.rastrearIngresos(paquete.preciof,Session.codPais.ToString());					

								}, JsonMapper.ToJson(postRootCompraEcuador), new EtiquetasModel(CodPantalla.paquetesDisponibles,"botonCompraLoading").valor);
							}
							else
							{
								// Demas paises
								new RequestCompraPaquete(Urls.getUrlCompraPaqueteTarjetaAfiliadaPGP(paquete.codPaquete, tarjetasComboBox.chosenKey), () => {
									Bootstrap.Script.recargarConsumos = true;																										
									Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);			
									PaisesModel.realizarEncuesta(Session.codPais);									
									Data.AppEvents.registrarCompraPaquete(paquete.nombre, paquete.preciof);																																																													
									Data.AppEvents.rastrearCompras();
									Data.AppEvents.rastrearIngresos(paquete.preciof,Session.codPais.ToString());					
							
								}, new EtiquetasModel(CodPantalla.paquetesDisponibles,"botonCompraLoading").valor);
							}					
						}
					};
				}
				else
				{
					// Only the first validation error is shown, and a blank message shows no
					// notification.
					string firstError = form.getFirstErrorMessage();
					if(firstError.Trim().Length > 0)
					{
						MyMessageBox.Notification(firstError, "Aceptar", "Cybeno");
					}
				}
			};			
			// The buttons are added left to right: payment methods first, then purchase.
			buttonStack.AddChildren(misDatosButton);
			buttonStack.AddChildren(confirmarButton);
			buttonStack.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
			contentBox.Add(buttonStack);
						
			AddChildren (contentBox);
			// correctCenter runs after contentBox is attached, so it acts on the finished layout.
			correctCenter(false);			
		}
		
		/// <summary>
		/// root, root.tarjetas or an empty card list all lead to an empty list, so the page still
		/// opens with an empty dropdown.
		/// </summary>
		public void create(PaquetesModel paquete, RequestConsultarTarjetasAfiliadas.RootObject root = null)
		{			
			List<TarjetaTokenizadaModel> tarjetas = new List<TarjetaTokenizadaModel>();
			if(root != null && root.tarjetas != null && root.tarjetas.Count > 0)
			{
				// This is the same "ACTIVA" test that the first overload applies again, so both
				// filters must be kept in step.
				foreach(RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in root.tarjetas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
				{				
					// mascaraTarjeta and tokenTarjeta are renamed to mascara and token, which
					// become the dropdown text and key.
					TarjetaTokenizadaModel tarjetaModel = new TarjetaTokenizadaModel() 
					{						
						estado = tarjeta.estado,
						mascara = tarjeta.mascaraTarjeta,
						nombreTitular = tarjeta.nombreTitular,
						numeroTarjeta = tarjeta.numeroTarjeta,
						tipoTarjeta = tarjeta.tipoTarjeta,
						token = tarjeta.tokenTarjeta
					};					
					tarjetas.Add(tarjetaModel);
				}
			}			
			create (paquete, tarjetas);
		}
	}
}
