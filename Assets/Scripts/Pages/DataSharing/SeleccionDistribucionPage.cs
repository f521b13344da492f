/*
 * Builds a page where the user chooses how the available bonus amount (bolsa) is split across the
 * assigned numbers, either shared in full or divided per number, and then moves on to a summary
 * page. create stores the inputs, decides the starting distribution type, lays out the fixed parts
 * of the screen and wires up the radio buttons and the Back and Next buttons. createTableBody
 * empties tableWrapper and refills it with rows for the current tipoDistribucion, and runs again
 * whenever the user switches type. The Next handler reads tipoDistribucion and the
 * incrementalControllers built by the last rebuild, checks the amounts, and passes a
 * number-to-amount dictionary to ResumenPage. create must run before createTableBody, because
 * tableWrapper is only assigned and sized inside create.
 */
using Gui3D.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui3D.Base;
using static CCText;
using Scripts.JsonModels.Operacion.DataSharing;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;

namespace Scripts.Pages.DataSharing
{
	public class SeleccionDistribucionPage: MyPage
	{
		/// <summary>
		/// Screen model for the dataSharing screen; every getEtiqueta lookup for labels and
		/// messages on this page goes through it.
		/// </summary>
		private DataModels.PantallaModel p;
		/// <summary>
		/// Holds the table rows; createTableBody clears and refills it, and the row widths are
		/// taken from its size.
		/// </summary>
		private Menu tableWrapper; 
		private List<string> numerosAsignados;
		private RequestDataSharingObtenerInfo.RootObject rootObject;
		private RequestDataSharingObtenerInfo.BonusList bolsa;
	    private RequestDataSharingValidaBolsasAfectadas.RootObject bolsasAfectadas;
		/// <summary>
		/// Only the per-number branch of createTableBody rebuilds this list; the Next handler reads
		/// it only in BolsaPorNumero mode.
		/// </summary>
		private List<IncrementalController> incrementalControllers;
		/// <summary>
		/// Not read on this page; it is passed unchanged to ResumenPage.
		/// </summary>
		private Dictionary<string,string> numbersToSubscriberIds;

		/// <summary>
		/// Shared mode gives every assigned number the whole amount, while per-number mode lets the
		/// user set an amount for each number.
		/// </summary>
		public enum TipoDistribucion{
			BolsaCompartida = 1,
			BolsaPorNumero = 2
		}

		/// <summary>
		/// Starts as shared; create can switch it to per-number before the table is first built.
		/// </summary>
		private TipoDistribucion tipoDistribucion = TipoDistribucion.BolsaCompartida;

		public SeleccionDistribucionPage():base(){
		}

		/// <summary>
		/// The ref parameter is never reassigned here; its value is copied into a field, and
		/// ResumenPage later receives a ref to that field, not to the caller's variable.
		/// </summary>
		public void create(List<string> numerosAsignados , RequestDataSharingObtenerInfo.RootObject rootObject , 
		                   RequestDataSharingObtenerInfo.BonusList bolsa,
		                   ref RequestDataSharingValidaBolsasAfectadas.RootObject bolsasAfectadas,
						   Dictionary<string,string> numbersToSubscriberIds){

			this.rootObject = rootObject;

			// A postpaid account that is not fully migrated forces per-number mode, and its step
			// overwrites multiploDistribucion on the passed-in rootObject, which createTableBody
			// then uses as bonusLimit.
			if (this.rootObject.postPaidInfoDataSharing != null && this.rootObject.postPaidInfoDataSharing.postPaid && !this.rootObject.postPaidInfoDataSharing.everythingMigrated) {
				this.rootObject.multiploDistribucion = this.rootObject.postPaidInfoDataSharing.step;
				this.tipoDistribucion = TipoDistribucion.BolsaPorNumero;
			}
			// Session.codPais == 506 also forces per-number mode, whatever the postpaid data says.
			if (Scripts.DataModels.Session.codPais == 506) {
				this.tipoDistribucion = TipoDistribucion.BolsaPorNumero;
			}

			this.numerosAsignados	= numerosAsignados;
			this.bolsa 				= bolsa;
		    this.bolsasAfectadas = bolsasAfectadas;
			this.numbersToSubscriberIds=numbersToSubscriberIds;
		
			// Labels on this page come from the dataSharing screen, but the page title comes from
			// the subMenuPage entry "botonDataSharing".
			this.p = new DataModels.PantallaModel (DataModels.CodPantalla.dataSharing);
			base.init (new DataModels.EtiquetasModel (DataModels.CodPantalla.subMenuPage,"botonDataSharing").valor);

			VerticalStack screenWrapper 					= Instantiate<VerticalStack>();
			screenWrapper.VerticalAligment					= VerticalStack.VerticalAligmentOption.Top;
			// The wrapper takes 95% of the page height; the table's height is later derived from
			// this value.
			screenWrapper.ActualDimentions 					= new Vector3 ( this.ActualDimentions.x , this.ActualDimentions.y * 0.95f , this.ActualDimentions.z);

			CircleNavigationControl circleControl 			= Instantiate<CircleNavigationControl>();
			circleControl.create(4,3);
			circleControl.MarginProperty.Bottom				=	0.04f;
			screenWrapper.AddChildren ( circleControl );

			CybenoBlackTextBox tituloTextBox 				= Instantiate<CybenoBlackTextBox>();
			tituloTextBox.create(this.p.getEtiqueta("informacionDistribucion").valor,this.ActualDimentions.x,Margins.MARGIN_LEFT_PAGES/2.0f,Margins.MARGIN_RIGHT_PAGES/2.0f);
			tituloTextBox.FontSize											= 0.06f;
			tituloTextBox.FontColor											= MyColors.grayText;
			tituloTextBox.MarginProperty.Bottom								= 0.04f;
			screenWrapper.AddChildren ( tituloTextBox );

			// Two cells side by side: the "available amount" label in column 0 and the amount with
			// its unit in column 1.
			StaticGrid cantidadDisponibleGrid 			= Instantiate<StaticGrid>();
			cantidadDisponibleGrid.create(2,1);

			CybenoBlackBoldTextBox cantidadDisponibleTitleTextbox			= Instantiate<CybenoBlackBoldTextBox>();
			cantidadDisponibleTitleTextbox.create(this.p.getEtiqueta("labelCantidadDisponible").valor,screenWrapper.ActualDimentions.x * 0.5f,0.0f,0.0f);
			cantidadDisponibleTitleTextbox.FontColor						= MyColors.grayText;
			cantidadDisponibleTitleTextbox.FontSize							= 0.07f;
			cantidadDisponibleGrid.addChildren(0,0,cantidadDisponibleTitleTextbox);

			// The same variable is reused for the right-hand value cell; the first text box is
			// already in the grid.
			cantidadDisponibleTitleTextbox									= Instantiate<CybenoBlackBoldTextBox>();
			cantidadDisponibleTitleTextbox.create(string.Format("{0} {1}",bolsa.amount,bolsa.amountType),screenWrapper.ActualDimentions.x * 0.45f,0.0f,0.0f);
			cantidadDisponibleTitleTextbox.AligmentMode						= AlignmentMode.Right;
			cantidadDisponibleTitleTextbox.FontColor						= MyColors.grayText;
			cantidadDisponibleTitleTextbox.FontSize							= 0.07f;
			cantidadDisponibleGrid.addChildren(1,0,cantidadDisponibleTitleTextbox);
			
			screenWrapper.AddChildren(cantidadDisponibleGrid);

			List<RadioButton> botonesCompartir				= new List<RadioButton>();

			// When per-number mode is forced (the same condition as in the mode checks above), the
			// shared option is never created, so the list below holds only the per-number button.
			if ( 
				(this.rootObject.postPaidInfoDataSharing != null && this.rootObject.postPaidInfoDataSharing.postPaid && !this.rootObject.postPaidInfoDataSharing.everythingMigrated) || 
				Scripts.DataModels.Session.codPais == 506) {
			} else {
				RadioButton opcBolsaCompartida					= Instantiate<RadioButton>();
				opcBolsaCompartida.create(this.p.getEtiqueta("opcionBolsaCompartida").valor,"Default",screenWrapper.ActualDimentions.x * 0.49f);
				opcBolsaCompartida.Label.FontColor				= MyColors.grayText;
				opcBolsaCompartida.Label.FontSize				= 0.05f;
				opcBolsaCompartida.Label.MarginProperty.Right	= 0f;
				opcBolsaCompartida.Icon.MarginProperty.Left		= 0.01f;
				// Starts selected to match the default BolsaCompartida value of tipoDistribucion.
				opcBolsaCompartida.isSelected						= true;
				// The table is rebuilt only when the type actually changes, so tapping the option
				// that is already active does nothing.
				opcBolsaCompartida.TapEvent							+= delegate {
					if(this.tipoDistribucion != TipoDistribucion.BolsaCompartida){
						this.tipoDistribucion = TipoDistribucion.BolsaCompartida;
						createTableBody();
					}
				};
				botonesCompartir.Add(opcBolsaCompartida);
			}
			
			RadioButton opcBolsaPorNumero					= Instantiate<RadioButton>();
			opcBolsaPorNumero.create(this.p.getEtiqueta("opcionBolsaPorNumero").valor,"Default",screenWrapper.ActualDimentions.x * 0.49f);
			opcBolsaPorNumero.Label.FontColor				= MyColors.grayText;
			opcBolsaPorNumero.Label.FontSize				= 0.05f;
			opcBolsaPorNumero.Icon.MarginProperty.Left		= 0.01f;
			// In the forced case the per-number button is the only choice and starts selected.
			if ((this.rootObject.postPaidInfoDataSharing != null && this.rootObject.postPaidInfoDataSharing.postPaid && !this.rootObject.postPaidInfoDataSharing.everythingMigrated) ||
				Scripts.DataModels.Session.codPais == 506) {
				opcBolsaPorNumero.isSelected					= true;
			} else {
				// Otherwise it starts selected only when the shared-option label text is empty or
				// whitespace.
				opcBolsaPorNumero.isSelected					= ( p.getEtiqueta("opcionBolsaCompartida").valor.Trim().Length == 0 );
			}
			botonesCompartir.Add(opcBolsaPorNumero);
			opcBolsaPorNumero.TapEvent						+= delegate {
				if(this.tipoDistribucion != TipoDistribucion.BolsaPorNumero){
					this.tipoDistribucion = TipoDistribucion.BolsaPorNumero;
					createTableBody();
				}
			};

			RadioButtonList tipoIncremento						= Instantiate<RadioButtonList>();
			tipoIncremento.create(botonesCompartir,Gui3D.Controls.RadioButtonList.Disposition.Vertical);
			// When per-number mode is forced, the whole radio list is hidden, because there is
			// nothing to choose.
			if ( 
				(this.rootObject.postPaidInfoDataSharing != null && this.rootObject.postPaidInfoDataSharing.postPaid && !this.rootObject.postPaidInfoDataSharing.everythingMigrated) ||
				Scripts.DataModels.Session.codPais == 506) {
				tipoIncremento.Hidden = true;
			}
			screenWrapper.AddChildren(tipoIncremento);

			CybenoBlackBoldTextBox infosTextbox			= Instantiate<CybenoBlackBoldTextBox>();
			// Created now so its height can be subtracted when the table is sized; it is added to
			// the screen only after the table.
			infosTextbox.create(this.p.getEtiqueta("labelNumeroPrincipal").valor,this.ActualDimentions.x,Margins.MARGIN_LEFT_PAGES/2.0f,Margins.MARGIN_RIGHT_PAGES/2.0f);
			infosTextbox.FontSize							= 0.06f;
			infosTextbox.FontColor							= MyColors.grayText;

			HorizontalStack labelsWrapper					= Instantiate<HorizontalStack>();
			labelsWrapper.HorizontalAligment				= HorizontalStack.HorizontalAligmentOption.Left;
			CybenoBlackTextBox textBox					= Instantiate<CybenoBlackTextBox>();
			textBox.create(this.p.getEtiqueta("tablaLabelNumero").valor,0.45f,0f,0f);
			textBox.FontSize								= 0.06f;
			textBox.FontColor								= MyColors.grayText;
			labelsWrapper.AddChildren(textBox);
			textBox											= Instantiate<CybenoBlackTextBox>();
			textBox.create(this.p.getEtiqueta("tablaLabelDistribucion").valor,0.45f,0f,0f);
			textBox.FontSize								= 0.06f;
			textBox.FontColor								= MyColors.grayText;
			labelsWrapper.AddChildren(textBox);
			// The header row uses 90% of the wrapper width, the same width as tableWrapper, so the
			// column captions sit over the table columns.
			labelsWrapper.ActualDimentions					= new Vector3(screenWrapper.ActualDimentions.x * 0.9f,labelsWrapper.ActualDimentions.y,labelsWrapper.ActualDimentions.z);
			screenWrapper.AddChildren(labelsWrapper);
			labelsWrapper.MarginProperty.Left				= 0.05f;

			HorizontalStack buttonsWrapper					= Instantiate<HorizontalStack>();
			MyColorButton boton                             = Instantiate<MyColorButton>();
			boton.create(this.p.getEtiqueta("botonAtras").valor,MyColorButton.ButtonColor.Green,this.ActualDimentions.x * 0.3f);
			boton.TapEvent                                  += delegate(MyGameObject sender, EventArgs e) {
				Navigation.navigateBackward();
			};
			boton.MarginProperty.Right						= 0.05f;

			MyColorButton boton2								= Instantiate<MyColorButton>();
			boton2.create(this.p.getEtiqueta("botonSiguiente").valor,MyColorButton.ButtonColor.Green,this.ActualDimentions.x * 0.3f);

			buttonsWrapper.AddChildren(boton);
			buttonsWrapper.AddChildren(boton2);

			tableWrapper 									= Instantiate<Menu>();
			// The table gets whatever height is left after subtracting the other children and some
			// of their bottom margins from the wrapper's height, so the other controls must be
			// sized before this line.
			tableWrapper.ActualDimentions					= new Vector3(screenWrapper.ActualDimentions.x * 0.9f, 
				screenWrapper.ActualDimentions.y   				
				- tituloTextBox.ActualDimentions.y
				- tituloTextBox.MarginProperty.Bottom 
				- labelsWrapper.ActualDimentions.y 
				- cantidadDisponibleGrid.ActualDimentions.y 
				- tipoIncremento.ActualDimentions.y 
				- buttonsWrapper.ActualDimentions.y
 				- circleControl.ActualDimentions.y 
				- circleControl.MarginProperty.Bottom
				- infosTextbox.ActualDimentions.y,0.1f);
			tableWrapper.MarginProperty.Bottom				= 0.04f;

			// The first build runs here, after tableWrapper has been sized, because every row's
			// width is computed from tableWrapper.ActualDimentions.x.
			createTableBody();

			tableWrapper.setBackground(MyColors.tableBackground);
			screenWrapper.AddChildren ( tableWrapper );
			// The order of AddChildren sets the vertical order: table, then the main-number note,
			// then the buttons.
			screenWrapper.AddChildren ( infosTextbox );
			screenWrapper.AddChildren(buttonsWrapper);

		    // The Next handler checks the chosen amounts and turns them into a dictionary keyed by
		    // number for ResumenPage.
		    boton2.TapEvent += delegate
		    {

                Dictionary<string, int> values = new Dictionary<string, int>();

				int valorTotal = 0;
				// If bolsa.amount does not parse, valorTotal stays 0; for example "500" gives 500.
				int.TryParse (bolsa.amount, out valorTotal);

				if (tipoDistribucion == TipoDistribucion.BolsaPorNumero) {
				
		            // Every number must get a non-zero amount; the first zero stops the handler
		            // with a notification.
		            foreach (IncrementalController control in incrementalControllers) {
		                if (control.CurrentValue == 0) {
		                    MyMessageBox.Notification(this.p.getEtiqueta("mensajeDistribucionPendiente").valor, "Aceptar", "Cybeno", null);
		                    return;
		                }
		            }

		            int totalUtilizado = 0;

		            // Example: amount 500 with controls at 100, 200 and 300 sums to 600, which
		            // exceeds 500 and is rejected just below.
		            totalUtilizado = incrementalControllers.Sum(x => x.CurrentValue);

					if (totalUtilizado > valorTotal) {		            
						MyMessageBox.Notification (this.p.getEtiqueta ("mensajeDistribucionExcedente").valor.Replace ("@valor", string.Format ("{0} {1}", bolsa.amount, bolsa.amountType)), "Aceptar", "Cybeno", null);
		                return;
		            }

					// For codPais 506, using the whole amount is also rejected (for example 500 of
					// 500), so something must remain for the main line; the message shows
					// multiploDistribucion with the unit.
					if (Scripts.DataModels.Session.codPais == 506 && totalUtilizado == valorTotal) {		            
						MyMessageBox.Notification (this.p.getEtiqueta ("mensajeLineaPrincipalVacia").valor.Replace("@numero",Scripts.DataModels.Session.telefono).Replace ("@valor", string.Format ("{0} {1}", this.rootObject.multiploDistribucion, bolsa.amountType)), "Aceptar", "Cybeno", null);
						return;
					}

		            foreach (IncrementalController control in incrementalControllers) {
		                // Keys come from menuPlaceHolder, which createTableBody sets to the row's
		                // number; a number listed twice would make Dictionary.Add throw.
		                values.Add(control.menuPlaceHolder as string, control.CurrentValue);
		            }
				} else {
					// In shared mode no controllers are read: each assigned number is mapped to
					// the full parsed amount.
					foreach (string numeroAsignado in this.numerosAsignados) {						
						values.Add(numeroAsignado,valorTotal);
					}
				}

		        ResumenPage mPage = Instantiate<ResumenPage>();
		        // ResumenPage receives a ref to this page's field, so a reassignment made there is
		        // visible here.
		        mPage.create(values,rootObject,bolsa , this.tipoDistribucion , ref this.bolsasAfectadas , numbersToSubscriberIds);
		        Navigation.navigateForwardTo(mPage);
		    };

			this.AddChildren(screenWrapper);
			this.correctCenter(false);

		}

		/// <summary>
		/// Rebuilds the table rows for the current tipoDistribucion; it is called once from create
		/// and then from the radio button handlers.
		/// </summary>
		public void createTableBody (){

			List<MyGameObject> temp = new List<MyGameObject> ();
			// Children are first copied into a separate list, so the removal loop walks its own
			// list rather than the one getStackChildren returned.
			foreach (MyGameObject child in this.tableWrapper.getStackChildren() ) {
				temp.Add (child);
			}

			foreach (MyGameObject child in temp) {
				// Failures while removing or destroying a child are ignored one by one, so one bad
				// child does not stop the rest from being cleared.
				try{
					this.tableWrapper.remove (child);
				}
				catch(Exception){}
				try{
					// DestroyImmediate removes the object at once instead of at the end of the
					// frame, so old rows are gone before new ones are added.
					UnityEngine.Object.DestroyImmediate(child.gameObject);
				}
				catch(Exception){}
			}

			// Shared mode shows read-only rows: the session's own number, then each assigned
			// number, each at "100 %".
			if (tipoDistribucion == TipoDistribucion.BolsaCompartida) {
			
				HorizontalStack lineaPrincipalWrapper			= Instantiate<HorizontalStack>();
				lineaPrincipalWrapper.HorizontalAligment		= HorizontalStack.HorizontalAligmentOption.Left;
				CybenoBlackBoldTextBox itemTextbox			= Instantiate<CybenoBlackBoldTextBox>();
				// The "* " prefix marks the session's own number as the main line in both modes.
				itemTextbox.create("* " + DataModels.Session.telefono,0.45f,0f,0f);
				itemTextbox.FontSize							= 0.06f;
				itemTextbox.FontColor							= MyColors.grayText;
				lineaPrincipalWrapper.AddChildren(itemTextbox);			
				itemTextbox										= Instantiate<CybenoBlackBoldTextBox>();
				itemTextbox.create("100 %",0.1f);
				itemTextbox.FontSize							= 0.06f;
				itemTextbox.FontColor							= MyColors.grayText;
				lineaPrincipalWrapper.AddChildren(itemTextbox);
				lineaPrincipalWrapper.ActualDimentions			= new Vector3(this.tableWrapper.ActualDimentions.x * 0.95f
				                                                              ,lineaPrincipalWrapper.ActualDimentions.y
				                                                              ,lineaPrincipalWrapper.ActualDimentions.z );
				lineaPrincipalWrapper.MarginProperty.Top		= 0.068f;
				lineaPrincipalWrapper.MarginProperty.Left		= 0.0065f;
				this.tableWrapper.Add(lineaPrincipalWrapper);
				
				EmptySpace separador							= Instantiate<EmptySpace>();
				separador.ActualDimentions						= new Vector3(this.tableWrapper.ActualDimentions.x * 0.9f , 0.005f);
				separador.MarginProperty.Top					= 0.066f;
				separador.setBackground(Helpers.RGBColor(80f,83f,90f),"Mobile/Particles/Alpha Blended");
				this.tableWrapper.Add(separador);

				// One row plus one separator per assigned number, in list order.
				foreach(var numero in this.numerosAsignados){

					HorizontalStack dataSharingWrapper			= Instantiate<HorizontalStack>();
					dataSharingWrapper.HorizontalAligment		= HorizontalStack.HorizontalAligmentOption.Left;
					CybenoBlackTextBox dataSharingItemTextbox	= Instantiate<CybenoBlackTextBox>();
					dataSharingItemTextbox.create(numero,0.45f,0f,0f);
					dataSharingItemTextbox.FontSize				= 0.06f;
					dataSharingItemTextbox.FontColor			= MyColors.grayText;
					dataSharingWrapper.AddChildren(dataSharingItemTextbox);			
					dataSharingItemTextbox						= Instantiate<CybenoBlackTextBox>();
					dataSharingItemTextbox.create("100 %",0.1f);
					dataSharingItemTextbox.FontSize				= 0.06f;
					dataSharingItemTextbox.FontColor			= MyColors.grayText;
					dataSharingWrapper.AddChildren(dataSharingItemTextbox);
					dataSharingWrapper.ActualDimentions			= new Vector3(this.tableWrapper.ActualDimentions.x * 0.95f
					                                                              ,dataSharingWrapper.ActualDimentions.y
					                                                              ,dataSharingWrapper.ActualDimentions.z );
					dataSharingWrapper.MarginProperty.Top		= 0.068f;
					dataSharingWrapper.MarginProperty.Left		= 0.0065f;
					this.tableWrapper.Add(dataSharingWrapper);

					separador									= Instantiate<EmptySpace>();
					separador.ActualDimentions					= new Vector3(this.tableWrapper.ActualDimentions.x * 0.9f , 0.005f);
					separador.MarginProperty.Top				= 0.066f;
					separador.setBackground(Helpers.RGBColor(80f,83f,90f),"Mobile/Particles/Alpha Blended");
					this.tableWrapper.Add(separador);
				}
			} else {

				// Stays 0 when rootObject is null; otherwise multiploDistribucion (possibly
				// overwritten by the postpaid step in create) is passed to every
				// IncrementalController.create.
				int bonusLimit					= 0;

				if(this.rootObject != null){
                    bonusLimit					= this.rootObject.multiploDistribucion;
				}
			
				// A fresh list on every rebuild, so the sums and the Next handler see only the
				// controllers of the current rows.
				this.incrementalControllers		= new List<IncrementalController> ();

				HorizontalStack lineaPrincipalWrapper			= Instantiate<HorizontalStack>();
				lineaPrincipalWrapper.HorizontalAligment		= HorizontalStack.HorizontalAligmentOption.Left;
				CybenoBlackBoldTextBox itemTextbox			= Instantiate<CybenoBlackBoldTextBox>();
				itemTextbox.create("* " + DataModels.Session.telefono,0.45f,0f,0f);
				itemTextbox.FontSize							= 0.06f;
				itemTextbox.FontColor							= MyColors.grayText;
				lineaPrincipalWrapper.AddChildren(itemTextbox);

				EmptySpace													spacer		=	Instantiate<EmptySpace>();
				spacer.ActualDimentions										= new Vector3(0.1f,0.1f,0.1f);
				spacer.MarginProperty.Right									= 0.1f;
				lineaPrincipalWrapper.AddChildren(spacer);

				// Shows the amount still left for the main line; it starts at the full amount and
				// OnChanged updates it.
				CybenoBlackBoldTextBox valorLineaPrincipal				= Instantiate<CybenoBlackBoldTextBox>();
				valorLineaPrincipal.create(string.Format("{0} {1}",bolsa.amount,bolsa.amountType),0.25f,0f,0f);
				valorLineaPrincipal.FontSize								= 0.06f;
				valorLineaPrincipal.FontColor								= MyColors.grayText;
				lineaPrincipalWrapper.AddChildren(valorLineaPrincipal);

				spacer														= Instantiate<EmptySpace>();
				spacer.ActualDimentions										= new Vector3(0.1f,0.1f,0.1f);
				spacer.MarginProperty.Left									= 0.1f;
				lineaPrincipalWrapper.AddChildren(spacer);

				lineaPrincipalWrapper.ActualDimentions			= new Vector3(this.tableWrapper.ActualDimentions.x * 0.95f
				                                                              ,lineaPrincipalWrapper.ActualDimentions.y
				                                                              ,lineaPrincipalWrapper.ActualDimentions.z );
				lineaPrincipalWrapper.MarginProperty.Top		= 0.05f;
				lineaPrincipalWrapper.MarginProperty.Left		= 0.005f;
				this.tableWrapper.Add(lineaPrincipalWrapper);
				
				EmptySpace separador							= Instantiate<EmptySpace>();
				separador.ActualDimentions						= new Vector3(this.tableWrapper.ActualDimentions.x * 0.9f , 0.005f);
				separador.MarginProperty.Top					= 0.05f;
				separador.setBackground(Helpers.RGBColor(80f,83f,90f),"Mobile/Particles/Alpha Blended");
				this.tableWrapper.Add(separador);

				foreach(var numero in this.numerosAsignados){

					HorizontalStack dataSharingWrapper			= Instantiate<HorizontalStack>();
					dataSharingWrapper.HorizontalAligment		= HorizontalStack.HorizontalAligmentOption.Left;
					CybenoBlackTextBox dataSharingItemTextbox	= Instantiate<CybenoBlackTextBox>();
					dataSharingItemTextbox.create(numero,0.45f,0f,0f);
					dataSharingItemTextbox.FontSize				= 0.06f;
					dataSharingItemTextbox.FontColor			= MyColors.grayText;
					dataSharingWrapper.AddChildren(dataSharingItemTextbox);			

					IncrementalController incrementalController	= Instantiate<IncrementalController>();
					incrementalController.create(bonusLimit,string.Empty,bolsa.amountType);
					// The number is stored on the controller so the Next handler can use it as the
					// dictionary key.
					incrementalController.menuPlaceHolder		= numero;
					// After any change, all controllers are summed against the parsed amount;
					// example: amount 1000 with controls at 400 and 500 shows "100" left, and a
					// change that brings the sum to 1100 calls substract on the changed control
					// and shows the excess message instead.
					incrementalController.OnChanged				+= delegate(IncrementalController sender, EventArgs e) {
						int limite = 0;
						int.TryParse(bolsa.amount,out limite);

						int utilizado = this.incrementalControllers.Sum(x => x.CurrentValue);

						if(utilizado > limite){
							sender.substract();
							MyMessageBox.Notification(this.p.getEtiqueta("mensajeDistribucionExcedente").valor.Replace("@valor" , string.Format("{0} {1}",bolsa.amount,bolsa.amountType)) , "Aceptar", "Cybeno", null);
						}else{
							// The closure refers to the valorLineaPrincipal built in this rebuild,
							// so only the current main-line row is updated.
							valorLineaPrincipal.Text				= string.Format("{0} {1}",limite - utilizado,bolsa.amountType);
						}

					};
					this.incrementalControllers.Add(incrementalController);
					dataSharingWrapper.AddChildren(incrementalController);

					dataSharingWrapper.ActualDimentions			= new Vector3(this.tableWrapper.ActualDimentions.x * 0.95f
					                                                              ,dataSharingWrapper.ActualDimentions.y
					                                                              ,dataSharingWrapper.ActualDimentions.z );
						dataSharingWrapper.MarginProperty.Top		= 0.05f;
					dataSharingWrapper.MarginProperty.Left		= 0.005f;
					this.tableWrapper.Add(dataSharingWrapper);

					separador									= Instantiate<EmptySpace>();
					separador.ActualDimentions					= new Vector3(this.tableWrapper.ActualDimentions.x * 0.9f , 0.005f);
					separador.MarginProperty.Top				= 0.05f;
					separador.setBackground(Helpers.RGBColor(80f,83f,90f),"Mobile/Particles/Alpha Blended");
					this.tableWrapper.Add(separador);
				}


			}

			// After the rows are rebuilt, the table is recentred and, if it scrolls, its scroll
			// bar object is destroyed and the reference cleared so the bar is not shown.
			this.tableWrapper.correctCenter (false);
			if (this.tableWrapper.hasScrollable) {
				Scrollable scrollable = this.tableWrapper.GetComponentInChildren<Scrollable>();
				scrollable.hideScrollBar = true;
				UnityEngine.Object.DestroyImmediate(scrollable.scrollBar.gameObject);
				scrollable.scrollBar = null;
			}
		}	
	}
}
