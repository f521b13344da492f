/*
 * Builds the detail screen for one personalized offer as a single top-aligned vertical stack:
 * spacer, title, description, an optional content area chosen by tipo_oferta, and a row of up to
 * two buttons. To accept, the user taps the first button or, when tipo_oferta is 4, a key tile;
 * after confirmation the offer list is requested again, and ACEPTADO is sent only if suscripcion
 * is 1 or the offer id is still in that list. Rejecting sends RECHAZADO with no such check. Both
 * successful purchases navigate back to Bootstrap.Script.NavigateBackToPageIndex. The buttons are
 * created before the content area because its height is what remains after them.
 */
using UnityEngine;
using System;
using System.Linq;

using Scripts.DataModels;
using Scripts.Controls;
using Scripts.MyLibs;
using Scripts.Pages;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Operacion;

using Gui3D.Base;
using Gui3D.Controls;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.Pages{
	/// <summary>Detalle de oferta personalizada</summary>
	public class MisOfertasDetallePage : MyPage
	{
		/// <summary>Crea el detalle de la oferta personalizada</summary>
		/// <param name="rootObj">El objeto del retorno de la oferta</param>
		public void create(RequestOfertaPersonalizada.Retorno rootObj)
		{
			// p holds the offer screen's labels and supplies the button texts, confirmation texts
			// and loading messages used below.
			PantallaModel p = new PantallaModel(CodPantalla.ofertaPersonalizada);
			
			// The page title comes from the main menu's labels, not from p.
			this.init(
				new EtiquetasModel(
					CodPantalla.menuPrincipal,
					DicNames.misOfertas
					).valor
			);
			
			VerticalStack principalStack = MyGameObject.Instantiate<VerticalStack>();	
			principalStack.ActualDimentions = ActualDimentions;
			principalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
				
			// iz reads this spacer's height before emp is reused further down for the image and
			// the key icons.
			EmptySpace emp = MyGameObject.Instantiate<EmptySpace>();
			emp.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
			principalStack.AddChildren(emp);
			
			CybenoBlackTextBox titulo = MyGameObject.Instantiate<CybenoBlackTextBox>();
			// The title spans the full page width with zero side margins, while the description
			// gets form margins on both sides.
			titulo.create(rootObj.nombre, ActualDimentions.x, 0, 0);
			titulo.AligmentMode = CCText.AlignmentMode.Center;
			titulo.FontSize = 0.08f;
			titulo.FontColor = MyColors.blue;
			titulo.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			principalStack.AddChildren(titulo);
			
			CybenoBlackTextBox descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
			descripcion.create(rootObj.descripcion, ActualDimentions.x, Margins.MARGIN_LEFT_FORMS, Margins.MARGIN_LEFT_FORMS);
			descripcion.AligmentMode = CCText.AlignmentMode.Center;
			descripcion.FontSize = 0.07f;
			descripcion.FontColor = MyColors.grayText;
			descripcion.MarginProperty.Top = Margins.MARGIN_TOP;
			descripcion.MarginProperty.Bottom = Margins.MARGIN_TOP;
			principalStack.AddChildren(descripcion);

			string sizeText = string.Empty;
			// Max compares the strings themselves, so it returns the label that sorts last, not
			// necessarily the longest; with no matching label it returns null. Both buttons are
			// created from this same text, and setText then puts in the real label.
			sizeText = p.etiquetas.Where(x => x.nombre.Equals(DicNames.botonSolicitarBono) || 
				x.nombre.Equals(DicNames.botonSolicitarCambio) || 
				x.nombre.Equals(DicNames.botonRechazar)
			).Max(x => x.valor);
			
			MyColorButton botonFirst = null;
			// Type 4 has no first button, because its accepts come from the key tiles; type 0 uses
			// the bonus labels and any other type uses the plan-change labels.
			if(rootObj.tipo_oferta != 4)
			{
				botonFirst = MyGameObject.Instantiate<MyColorButton>();
				botonFirst.create(sizeText, MyColorButton.ButtonColor.Green, 0.37f);
				botonFirst.setText(rootObj.tipo_oferta == 0? p.getEtiqueta(DicNames.botonSolicitarBono).valor : p.getEtiqueta(DicNames.botonSolicitarCambio).valor);
				
				botonFirst.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					string objString = string.Empty;
					if(rootObj.tipo_oferta == 0)
					{
						// @valor in the confirmation label is replaced with the offer name.
						objString=p.getEtiqueta(DicNames.confirmacionBono).valor.Replace("@valor", rootObj.nombre);
					}
					else
					{
						objString=p.getEtiqueta(DicNames.confirmacionCambio).valor.Replace("@valor", rootObj.nombre);
					}
					MyMessageBox.Question(objString).Callback+= delegate(bool response){
						if(response)
						{
							// request is declared before it is assigned so the completion callback
							// can read request.rootObject from the finished request.
							RequestOfertaPersonalizada request = null;
							request = new RequestOfertaPersonalizada(
								Urls.getUrlObtenerOfertaPersonalizada(),
								new Action(delegate{
									RequestOfertaPersonalizada.RootObject objRoot = (RequestOfertaPersonalizada.RootObject) request.rootObject;
									// The purchase goes ahead only when the offer is a
									// subscription, or when the fresh list still has a non-null
									// entry with a positive id equal to this offer's id; otherwise
									// the error label is shown.
									if(rootObj.suscripcion == 1 || (objRoot != null && objRoot.retorno != null && objRoot.retorno.Any(x=>x != null && x.tcamtofertapersonalizadaid > 0 && x.tcamtofertapersonalizadaid.Equals(rootObj.tcamtofertapersonalizadaid))))
									{
										// A null or blank bono_mth is sent as an empty string.
										new RequestCompraPaqueteClave(
											Urls.getUrlCompraPaqueteClave(
												rootObj.tcamtofertapersonalizadaid,
												"ACEPTADO",
												rootObj.bono_mth == null || rootObj.bono_mth.Trim().Length == 0? string.Empty : rootObj.bono_mth
											),
											new Action(delegate{	
												string msgError = string.Empty;
												// The success message depends only on whether
												// bono_mth has non-blank text.
												if(rootObj.bono_mth != null && rootObj.bono_mth.Trim().Length > 0)
												{
													msgError = p.getEtiqueta(DicNames.mensajeConfirmacionBono).valor;
												}
												else
												{
													msgError = p.getEtiqueta(DicNames.mensajeConfirmacionCambioPlan).valor;
												}
												MyMessageBox.Notification(msgError, "Aceptar", "Cybeno").Callback+=
													delegate(bool r) {
														// Navigation back happens only after the user
														// dismisses the success notification.
														Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
													};
											}),
											p.getEtiqueta(DicNames.mensajeCargando).valor
										);
									}
									else
									{
										// On failure the user stays on this page.
										MyMessageBox.Notification(
											new EtiquetasModel(
												CodPantalla.ofertaPersonalizada,
												DicNames.errorOfertaAceptada
											).valor,
											"Aceptar",
											"Cybeno"
										);
									}
								}),
								p.getEtiqueta(DicNames.mensajeCargando).valor
							);
						}
					};
				};
			}
			
			MyColorButton botonSecond = null;
			if(rootObj.boton_rechazar == 1 && rootObj.tipo_oferta != 4)
			{
				botonSecond = MyGameObject.Instantiate<MyColorButton>();
				botonSecond.create(sizeText, MyColorButton.ButtonColor.Blue, 0.37f);
				botonSecond.setText(p.getEtiqueta(DicNames.botonRechazar).valor);
				
				botonSecond.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					// Rejecting sends RECHAZADO at once, with no confirmation and no list check,
					// and navigates back when the request completes.
					new RequestCompraPaqueteClave(
						Urls.getUrlCompraPaqueteClave(
							rootObj.tcamtofertapersonalizadaid,
							"RECHAZADO",
							rootObj.bono_mth == null || rootObj.bono_mth.Trim().Length == 0? string.Empty : rootObj.bono_mth
						),
						new Action(delegate{	
							Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
						}),
						p.getEtiqueta(DicNames.mensajeCargando).valor
					);
				};
			}
			
			// The content area is 90% of the page width wide, and its height is whatever is left.
			// For example, a page 3.0 tall minus a 0.1 spacer, a 0.2 title with 0.1 margins, a 0.5
			// description with 0.05 + 0.05 margins, and buttons of 0.3 and 0.25 plus a 0.1 margin
			// leaves 3.0 − 0.1 − 0.3 − 0.6 − 0.4 = 1.6.
			Vector3 iz = new Vector3(
				ActualDimentions.x * 0.9f,
				ActualDimentions.y
					- emp.ActualDimentions.y
					- titulo.ActualDimentions.y
					- titulo.MarginProperty.Top
					- titulo.MarginProperty.Bottom
					- descripcion.ActualDimentions.y
					- descripcion.MarginProperty.Top
					- descripcion.MarginProperty.Bottom
					- (Mathf.Max(
						botonFirst != null? botonFirst.ActualDimentions.y: 0,
						botonSecond != null? botonSecond.ActualDimentions.y: 0
					) + Margins.MARGIN_TOP_FORMS)
				,
				ActualDimentions.z
			);
			
			// Type 0 gets no content area. Types 1, 2 and 4 fill the menu. Any other type, or a
			// type 2 or 4 missing its data, adds an empty menu whose size is never set here.
			if(rootObj.tipo_oferta != 0)
			{
				Menu internalMenu = MyGameObject.Instantiate<Menu>();
				
				if(rootObj.tipo_oferta == 1)//IMAGEN
				{
					internalMenu.ActualDimentions = iz;
					emp = MyGameObject.Instantiate<EmptySpace>();
					// The image is 90% of the menu width and twice as tall; with iz.x 1.8 it is
					// 1.62 by 3.24.
					emp.ActualDimentions = new Vector3(internalMenu.ActualDimentions.x * 0.9f, internalMenu.ActualDimentions.x * 0.9f * 2f, 0.1f);
					// If img64 is not valid base64 the exception is swallowed and the image space
					// stays without a background.
					try{
						emp.setBackgroundFromBytes(Convert.FromBase64String(rootObj.img64));
					}catch(Exception){}
					internalMenu.Add(emp);
				}
				else if(rootObj.tipo_oferta == 2 && rootObj.detalle != null)//GRAFICO
				{
					// Each of a row's three columns is 30% of the content width.
					float tamgrafico = iz.x * 0.3f;
					MyGameObject.Margin marginGeneral = new MyGameObject.Margin(0.003f);
					VerticalStack graficoStack = MyGameObject.Instantiate<VerticalStack>();
					
					// Each detail row shows tipo_valor in gray, valor_actual on blue and
					// valor_sugerido on green.
					foreach(RequestOfertaPersonalizada.Detalle f in rootObj.detalle)
					{
						HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
						hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
						
						VerticalStack v1 = MyGameObject.Instantiate<VerticalStack>();
						titulo = MyGameObject.Instantiate<CybenoBlackTextBox>();
						titulo.create(
							string.Format("{0}", f.tipo_valor),
							tamgrafico
						);
						titulo.FontColor = MyColors.grayText;
						titulo.AligmentMode = CCText.AlignmentMode.Center;
						v1.AddChildren(titulo);
						hs.AddChildren(v1);
						
						VerticalStack v2 = MyGameObject.Instantiate<VerticalStack>();
						titulo = MyGameObject.Instantiate<CybenoBlackTextBox>();
						titulo.create(
							string.Format("{0}", f.valor_actual),
							tamgrafico
						);
						titulo.FontColor = Color.white;
						titulo.AligmentMode = CCText.AlignmentMode.Center;
						titulo.MarginProperty.Top = Margins.MARGIN_TOP;
						titulo.MarginProperty.Bottom = Margins.MARGIN_TOP;
						v2.AddChildren(titulo);
						hs.AddChildren(v2);
						
						VerticalStack v3 = MyGameObject.Instantiate<VerticalStack>();
						titulo = MyGameObject.Instantiate<CybenoBlackTextBox>();
						titulo.create(
							string.Format("{0}", f.valor_sugerido),
							tamgrafico
						);
						titulo.FontColor = Color.white;
						titulo.AligmentMode = CCText.AlignmentMode.Center;
						titulo.MarginProperty.Top = Margins.MARGIN_TOP;
						titulo.MarginProperty.Bottom = Margins.MARGIN_TOP;
						v3.AddChildren(titulo);
						hs.AddChildren(v3);
						
						// Once all three columns are in the row, each is stretched to the row
						// height so their backgrounds line up.
						v1.ActualDimentions = new Vector3(v1.ActualDimentions.x, hs.ActualDimentions.y, v1.ActualDimentions.z);
						v2.ActualDimentions = new Vector3(v2.ActualDimentions.x, hs.ActualDimentions.y, v2.ActualDimentions.z);
						v3.ActualDimentions = new Vector3(v3.ActualDimentions.x, hs.ActualDimentions.y, v3.ActualDimentions.z);
						
						v2.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");
						v3.setBackground(MyColors.greenText, "Mobile/Particles/Alpha Blended");
						
						v1.MarginProperty = marginGeneral;
						v2.MarginProperty = marginGeneral;
						v3.MarginProperty = marginGeneral;
						graficoStack.AddChildren(hs);
					}
					
					// The menu is capped at the space left; shorter content shrinks the menu to
					// fit.
					if(graficoStack.ActualDimentions.y >= iz.y)
					{
						internalMenu.ActualDimentions = iz;
					}
					else
					{
						internalMenu.ActualDimentions = graficoStack.ActualDimentions;
					}
					internalMenu.Add(graficoStack);
				}
				else if(rootObj.tipo_oferta == 4 && rootObj.claves != null && rootObj.claves.Count > 0)
				{
					// Each key tile is 45% of the content width, and tiles sit two per row.
					float tamgrafico = iz.x * 0.45f;
					MyGameObject.Margin marginGeneral = new MyGameObject.Margin(0);
					marginGeneral.Left = 0.003f;
					marginGeneral.Right = marginGeneral.Left;
					marginGeneral.Top = 0.06f;
					VerticalStack grilla = MyGameObject.Instantiate<VerticalStack>();
					StaticGrid grid = MyGameObject.Instantiate<StaticGrid>();
					// Rows are count/2 rounded up, so 5 keys give 3 rows and the last row holds
					// one tile.
					grid.create(2, Mathf.CeilToInt(rootObj.claves.Count/2f));
					int columnRow = 0;
					int indexC =0;
					// Because the test is strictly longer, the first of several equally long
					// descriptions is kept.
					string maxStr = rootObj.claves.Aggregate(string.Empty, (seed, f) => f.descripcion.Length > seed.Length ? f.descripcion : seed);
					foreach(RequestOfertaPersonalizada.Clave f in rootObj.claves)
					{
						VerticalStack stackDentro = MyGameObject.Instantiate<VerticalStack>();
						stackDentro.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
						stackDentro.ActualDimentions = new Vector3(tamgrafico, 0.8f, 1);
						stackDentro.MarginProperty = marginGeneral;
						
						//IMAGEN
						emp = MyGameObject.Instantiate<EmptySpace>();
						emp.ActualDimentions = Vector3.one * 0.15f;
						emp.setBackground("Textures/ElrevanTextures/Icons/iconGratuitoVerde", true);
						stackDentro.AddChildren(emp);
						
						//TITULO
						CybenoBlackBoldTextBox txtCurrentMinBolBlack = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
						txtCurrentMinBolBlack.create(
							string.Format("{0}", f.nombre),
							stackDentro.ActualDimentions.x
						);
						txtCurrentMinBolBlack.FontColor = MyColors.grayText;
						txtCurrentMinBolBlack.AligmentMode = CCText.AlignmentMode.Center;
						stackDentro.AddChildren(txtCurrentMinBolBlack);
						
						//DESCRIPCION
						titulo = MyGameObject.Instantiate<CybenoBlackTextBox>();
						// The text box is created with the longest description so every tile is
						// sized for it, then shows its own text. Its size keeps the larger of the
						// box and ccTextYellowDimentions on each axis.
						titulo.create(
							string.Format("{0}", maxStr),
							stackDentro.ActualDimentions.x
						);
						titulo.Text = f.descripcion;
						titulo.ActualDimentions = new Vector3(Mathf.Max(titulo.ActualDimentions.x, titulo.ccTextYellowDimentions.x), Mathf.Max(titulo.ActualDimentions.y, titulo.ccTextYellowDimentions.y), 0);
						titulo.FontColor = MyColors.grayText;
						titulo.AligmentMode = CCText.AlignmentMode.Center;
						stackDentro.AddChildren(titulo);
						
						stackDentro.createColiderBackground();
						// The key is stored on the tile and read back from sender in the handler
						// instead of capturing the loop variable.
						stackDentro.menuPlaceHolder = f;
						stackDentro.TapEvent+= delegate(MyGameObject sender, EventArgs e) {
							RequestOfertaPersonalizada.Clave f1 = (RequestOfertaPersonalizada.Clave) sender.menuPlaceHolder;
							// Every key uses the bonus confirmation label, with its own name in
							// place of @valor.
							string objString=p.getEtiqueta(DicNames.confirmacionBono).valor.Replace("@valor", f1.nombre);
							MyMessageBox.Question(objString).Callback+= delegate(bool response){
								if(response)
								{
									RequestOfertaPersonalizada request = null;
									request = new RequestOfertaPersonalizada(
										Urls.getUrlObtenerOfertaPersonalizada(),
										new Action(delegate{
											RequestOfertaPersonalizada.RootObject objRoot = (RequestOfertaPersonalizada.RootObject) request.rootObject;
											if(rootObj.suscripcion == 1 || (objRoot != null && objRoot.retorno != null && objRoot.retorno.Any(x=>x != null && x.tcamtofertapersonalizadaid > 0 && x.tcamtofertapersonalizadaid.Equals(rootObj.tcamtofertapersonalizadaid))))
											{
												// The key's palabra_clave is sent in place of
												// bono_mth, but the success message is still chosen
												// by bono_mth.
												new RequestCompraPaqueteClave(
													Urls.getUrlCompraPaqueteClave(
														rootObj.tcamtofertapersonalizadaid,
														"ACEPTADO",
														f1.palabra_clave
													),
													new Action(delegate{	
														string msgError = string.Empty;
														if(rootObj.bono_mth != null && rootObj.bono_mth.Trim().Length > 0)
														{
															msgError = p.getEtiqueta(DicNames.mensajeConfirmacionBono).valor;
														}
														else
														{
															msgError = p.getEtiqueta(DicNames.mensajeConfirmacionCambioPlan).valor;
														}
														MyMessageBox.Notification(msgError, "Aceptar", "Cybeno").Callback+=
															delegate(bool r) {
																Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
															};
													}),
													p.getEtiqueta(DicNames.mensajeCargando).valor
												);
											}
											else
											{
												MyMessageBox.Notification(
													new EtiquetasModel(
														CodPantalla.ofertaPersonalizada,
														DicNames.errorOfertaAceptada
													).valor,
													"Aceptar",
													"Cybeno"
												);
											}
										}),
										p.getEtiqueta(DicNames.mensajeCargando).valor
									);
								}
							};
						};
						stackDentro.setBackground("Textures/ElrevanTextures/Backgrounds/menuPrincipal", true);
						
						// indexC alternates between 0 and 1 and columnRow advances after every
						// second tile, so tiles fill each row left then right.
						grid.addChildren(indexC, columnRow, stackDentro);
						
						if(indexC == 0)
						{
							indexC = 1;
						}
						else
						{
							indexC =0;
							columnRow++;
						}
					}
					grilla.AddChildren(grid);
					
					if(grilla.ActualDimentions.y >= iz.y)
					{
						internalMenu.ActualDimentions = iz;
					}
					else
					{
						internalMenu.ActualDimentions = grilla.ActualDimentions;
					}
					internalMenu.Add(grilla);
				}
				
				// Only the image type gets the blue header background.
				if(rootObj.tipo_oferta == 1)
				{
					internalMenu.setBackground(MyColors.blueHeader, "Mobile/Particles/Alpha Blended");
				}
				principalStack.AddChildren(internalMenu);
			}
			
			HorizontalStack hsb = MyGameObject.Instantiate<HorizontalStack>();
			if(botonFirst != null)
			{
				hsb.AddChildren(botonFirst);
			}
			if(rootObj.boton_rechazar == 1 && botonSecond != null)
			{
				// The left margin separates the reject button from the accept button when both are
				// shown.
				botonSecond.MarginProperty.Left = 0.05f;
				hsb.AddChildren(botonSecond);
			}
			hsb.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			principalStack.AddChildren(hsb);
			
			this.AddChildren(principalStack);
			// correctCenter runs after every child is added so it sees the final layout.
			this.correctCenter(false);
		}				
	}
}
