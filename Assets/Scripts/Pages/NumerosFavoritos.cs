/*
 * Builds the favourite-numbers page from a server response. create keeps only the entries that
 * have usable data, groups them by group name and records the lists they belong to. It then lays
 * out a vertical menu: a title row, and either one heading per group with one row per number, or a
 * "no matches" message. The add button fetches the available lists from the server before opening
 * ConfigurarNumeroFavorito. The edit icons open that page with the lists gathered from this
 * response, and the delete icons confirm, send a delete request and then navigate back.
 */
using System;
using System.Collections.Generic;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using static Bootstrap;
using UnityEngine;

namespace Scripts.Pages
{
	public class NumerosFavoritos : MyPage
	{
		public NumerosFavoritos ()
		{
		}

		/// <summary>
		/// Builds every child of the page in one pass, so call it once on a freshly instantiated
		/// page; init must run first so that ActualDimentions is set before the widths below are
		/// taken from it.
		/// </summary>
		public void create (RequestNumerosFavoritos.RootObject rootObject)
		{
			// Keyed by the group's display text (grupo), not by codGrupo, so two codes that share
			// a name fall under one heading.
			Dictionary<string,List<RequestNumerosFavoritos.Listado>> grupos = new Dictionary<string, List<RequestNumerosFavoritos.Listado>> ();
			PantallaModel pel = new PantallaModel (CodPantalla.numerosFavoritos);

			init (pel.getEtiqueta ("tituloFavoritos").valor);

			Menu menu = MyGameObject.Instantiate <Menu> ();
			menu.ActualDimentions = ActualDimentions;

			EmptySpace separacion = MyGameObject.Instantiate <EmptySpace> ();
			separacion.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
			menu.Add (separacion);

			// Becomes true once any entry passes the filter; it decides between drawing the groups
			// and showing the no-matches text.
			bool agregarCosas = false;

			// Maps codLista to the list name for every list seen in this response; the edit
			// handlers capture it, so each edit page offers exactly these lists. The first name
			// seen for a repeated code is kept.
			Dictionary<string, string> listasDisponibles = new Dictionary<string, string> ();

			if (rootObject.listado != null && rootObject.listado.Count > 0) { 
				foreach (RequestNumerosFavoritos.Listado item in rootObject.listado) {
				
					// An entry needs a non-blank codGrupo, grupo and numero; codLista is optional.
					// For example, numero "555" with grupo "  " is dropped because the group name
					// trims to empty.
					if (item.codGrupo != null && item.codGrupo.Trim ().Length > 0 && 
						item.grupo != null && item.grupo.Trim ().Length > 0 &&
						item.numero != null && item.numero.Trim ().Length > 0) {
                    
						if (!grupos.ContainsKey (item.grupo)) {
							grupos [item.grupo] = new List<RequestNumerosFavoritos.Listado> ();
						}
				
						// A null lista is still stored as the value; only the key is checked.
						if (item.codLista != null && !listasDisponibles.ContainsKey (item.codLista)) {
							listasDisponibles.Add (item.codLista, item.lista);
						}

						grupos [item.grupo].Add (item);
						agregarCosas = true;
                    
					}
				}
			}



			HorizontalStack titulo = MyGameObject.Instantiate <HorizontalStack> ();
			titulo.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

			CybenoBlackTextBox tituloForm = MyGameObject.Instantiate <CybenoBlackTextBox> ();
			// The title takes half the page width, leaving room for the 0.3-wide button and its
			// 0.1 left margin.
			tituloForm.create (pel.getEtiqueta ("tituloListadoFavoritos").valor, this.ActualDimentions.x * 0.5f, 0);
			tituloForm.FontColor = MyColors.grayText;

			titulo.AddChildren (tituloForm);

			// The button's label also acts as its switch: a blank label means no add button.
			if (pel.getEtiqueta ("botonAgregar").valor.Trim ().Length > 0) {

				MyColorButton botonAgregar = MyGameObject.Instantiate <MyColorButton> ();
				botonAgregar.create (pel.getEtiqueta ("botonAgregar").valor, MyColorButton.ButtonColor.Blue, this.ActualDimentions.x * 0.3f);
				botonAgregar.MarginProperty.Left = 0.1f; 

				botonAgregar.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					// Declared before it is assigned so that the completion delegate can refer to
					// this same request and read its rootObject; the loading text comes from the
					// main-menu screen's labels.
					RequestValidarListasNumerosFavoritos request = null;
					request = new RequestValidarListasNumerosFavoritos (Urls.getUrlValidarListasNumerosFavoritos (), delegate {
						RequestValidarListasNumerosFavoritos.RootObject rootObject1 = (RequestValidarListasNumerosFavoritos.RootObject) request.rootObject;

						// When the server returns no list collection, nothing happens and the page
						// stays as it is.
						if (rootObject1.listaNumFavoritos != null) {
							Dictionary<string,string> listas = new Dictionary<string, string> ();

							foreach (RequestValidarListasNumerosFavoritos.ListaNumFavorito lista in  rootObject1.listaNumFavoritos) {
								// An entry is kept when it has a non-blank codigoLista and
								// descripcion, but the value stored is nombre; for a repeated
								// code, only the first entry is used.
								if (lista.codigoLista != null && lista.codigoLista.Trim ().Length > 0 &&
									lista.descripcion != null && lista.descripcion.Trim ().Length > 0 &&
									!listas.ContainsKey (lista.codigoLista)) {

									listas.Add (lista.codigoLista, lista.nombre);
                            
								}
							}

							ConfigurarNumeroFavorito pagina = MyGameObject.Instantiate <ConfigurarNumeroFavorito> ();
							// Opened with an empty number and an empty list code, and with the
							// flag set to true, whereas the edit handler passes false.
							pagina.create (string.Empty, listas, true, string.Empty);
							Navigation.navigateForwardTo (pagina);
						}

					}, new EtiquetasModel (CodPantalla.menuPrincipal, "numerosFavoritosLoading").valor);
				};

				titulo.AddChildren (botonAgregar);
			}
			

			titulo.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			titulo.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;

			menu.Add (titulo);

			if (agregarCosas) {
				EmptySpace separacion0 = MyGameObject.Instantiate <EmptySpace> ();
				// A thin full-width divider, 0.005 high, drawn only when there are groups to show.
				separacion0.ActualDimentions = new Vector3 (ActualDimentions.x, 0.005f, 0.1f);
				separacion0.setBackground (Helpers.RGBColor (233f, 233f, 231f), "Mobile/Particles/Alpha Blended");
				menu.Add (separacion0);


				foreach (KeyValuePair<string, List<RequestNumerosFavoritos.Listado>> item in grupos) {

					CybenoBlackTextBox tituloGrupo = MyGameObject.Instantiate <CybenoBlackTextBox> ();
					tituloGrupo.create (item.Key, this.ActualDimentions.x * 0.9f);
					tituloGrupo.FontSize = 0.09f;
					tituloGrupo.FontColor = MyColors.blue;
					tituloGrupo.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					tituloGrupo.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;
					menu.Add (tituloGrupo);


                
					foreach (RequestNumerosFavoritos.Listado numeroLista in item.Value) {
						HorizontalStack numeros = MyGameObject.Instantiate <HorizontalStack> ();
						numeros.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;


						// The 0.1 square slot is added even when editing is not allowed, so the
						// numbers line up across rows whether or not the icon appears.
						EmptySpace iconoPlaceholder = MyGameObject.Instantiate<EmptySpace> ();
						iconoPlaceholder.ActualDimentions = Vector3.one * 0.1f;
						iconoPlaceholder.MarginProperty.Right = 0.08f;

						// The permission arrives as a string, and only the exact value "1" enables
						// the icon; null or any other value leaves the slot blank and not
						// tappable.
						if (numeroLista.puedeModificar != null && numeroLista.puedeModificar.Equals ("1")) {
							iconoPlaceholder.setBackground (MyColors.blue, "Mobile/Particles/Alpha Blended");
							EmptySpace iconoModificar = MyGameObject.Instantiate<EmptySpace> ();
							iconoModificar.ActualDimentions = iconoPlaceholder.ActualDimentions * 0.8f;
							iconoModificar.setBackground ("Textures/ElrevanTextures/Navigation/user-change", true);

							iconoPlaceholder.AddChildren (iconoModificar);
							iconoPlaceholder.createColiderBackground ();		
							// The entry is attached to the widget, and the handler reads it back
							// from sender rather than from the loop variable.
							iconoPlaceholder.menuPlaceHolder = numeroLista;

							iconoPlaceholder.TapEvent += delegate(MyGameObject sender, EventArgs e) {

								RequestNumerosFavoritos.Listado listado = (RequestNumerosFavoritos.Listado)sender.menuPlaceHolder;
									
								ConfigurarNumeroFavorito pagina = MyGameObject.Instantiate <ConfigurarNumeroFavorito> ();
								pagina.create (listado.numero, listasDisponibles, false, listado.codLista);
								Navigation.navigateForwardTo (pagina);

							};
						}

						numeros.AddChildren (iconoPlaceholder);

						EmptySpace iconoPlaceholderEliminar = MyGameObject.Instantiate<EmptySpace> ();
						iconoPlaceholderEliminar.ActualDimentions = Vector3.one * 0.1f;
						iconoPlaceholderEliminar.MarginProperty.Right = 0.08f;

						if (numeroLista.puedeEliminar != null && numeroLista.puedeEliminar.Equals ("1")) {
							iconoPlaceholderEliminar.setBackground (MyColors.blue, "Mobile/Particles/Alpha Blended");
							EmptySpace iconoEliminar = MyGameObject.Instantiate<EmptySpace> ();
							iconoEliminar.ActualDimentions = iconoPlaceholderEliminar.ActualDimentions * 0.8f;
							iconoEliminar.setBackground ("Textures/ElrevanTextures/Navigation/user-delete", true);

							iconoPlaceholderEliminar.AddChildren (iconoEliminar);
							iconoPlaceholderEliminar.createColiderBackground ();		
							iconoPlaceholderEliminar.menuPlaceHolder = numeroLista;

							iconoPlaceholderEliminar.TapEvent += delegate(MyGameObject sender, EventArgs e) {

								RequestNumerosFavoritos.Listado numero = (RequestNumerosFavoritos.Listado)sender.menuPlaceHolder;

								string labelConfirmar = pel.getEtiqueta ("labelConfirmarEliminar").valor;
								// The confirmation label holds @numero and @lista placeholders,
								// which are filled from the tapped entry.
								labelConfirmar = labelConfirmar.Replace ("@numero", numero.numero);
								labelConfirmar = labelConfirmar.Replace ("@lista", numero.lista);

								MyMessageBox.Question (labelConfirmar).Callback += delegate(bool response) {
									if (response) {
										new RequestEliminarNumeroFavorito (Urls.getUrlEliminarNumeroFavorito (numero.numero, numero.codLista), delegate {
											// After a successful delete, this page is not rebuilt
											// in place; navigation returns to the page index
											// stored in Script.NavigateBackToPageIndex.
											Navigation.navigateBackwardToPageIndex (Script.NavigateBackToPageIndex);
										}, pel.getEtiqueta ("guardarCargando").valor);
									}
								};

							};
						}

						numeros.AddChildren (iconoPlaceholderEliminar);

						CybenoBlackTextBox textoNumero = MyGameObject.Instantiate <CybenoBlackTextBox> ();
						// The width is taken after both icon slots were added, so the text gets
						// the page width left over by the row; AddChildrenFirst then places the
						// text before the icons.
						textoNumero.create (numeroLista.numero, this.ActualDimentions.x - numeros.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES);
						textoNumero.FontColor = MyColors.grayText;

						numeros.AddChildrenFirst (textoNumero);                    

						numeros.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;

						menu.Add (numeros);
					}
				}
			} else {
				// Shown when no entry passed the filter, which includes a null or empty listado.
				CybenoBlackTextBox noCoincidenciasTxt = MyGameObject.Instantiate <CybenoBlackTextBox> ();
				noCoincidenciasTxt.create (pel.getEtiqueta ("noCoincidencias").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				noCoincidenciasTxt.AligmentMode = CCText.AlignmentMode.Left;
				noCoincidenciasTxt.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				noCoincidenciasTxt.FontColor = MyColors.grayText;
				menu.Add (noCoincidenciasTxt);
			}

			AddChildren (menu);
			// Runs after the menu has been attached, so that the centring takes the full built
			// content into account.
			correctCenter (false);


		}
	}
}
