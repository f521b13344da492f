/*
 * Lists the phone numbers linked to the session's account. The page has a numeric search box, a
 * button that starts adding a number through PIN validation, and per-row icons to verify a pending
 * number or delete one. create builds the fixed header and passes the first server response to
 * llenarListado, which builds the numeros stack from either the full list or the search hits.
 * Searching removes and destroys the current stack before redrawing, and refetches through
 * nuevoResultadoCallBack do the same. Numbers and their states are kept as pairs of lists with
 * matching indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts;
using Scripts.Data;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.Pages
{
	public class NumerosAfiliados : MyPage, IDisposable
	{
		private Menu menu;
		private PantallaModel pantalla;
		/// <summary>
		/// Last response given to llenarListado; an empty search rebuilds the full list from it
		/// without another request.
		/// </summary>
		private RequestObtenerNumerosAfiliados.RootObject obtencionNumeros;
		/// <summary>
		/// Numbers from the last full response, kept index-aligned with estadoNumerosEncontrados;
		/// searches filter these two lists.
		/// </summary>
		private readonly List<string> numerosEncontrados = new List<string>();
		private readonly List<string> estadoNumerosEncontrados = new List<string>();
		/// <summary>
		/// Subset of the found lists that matched the last non-empty query, still index-aligned.
		/// </summary>
		private readonly List<string> numerosEncontradosBusqueda = new List<string>();
		private readonly List<string> estadoNumerosEncontradosBusqueda = new List<string> ();
		/// <summary>
		/// What the current build draws, copied from either the full lists or the search lists.
		/// </summary>
		private readonly List<string> numerosMostrar = new List<string>();
		private readonly List<string> estadoNumerosMostrar = new List<string> ();
		/// <summary>
		/// Decides between drawing rows and the no-match text. It is only reassigned when a
		/// response has a retorno list or when a search runs.
		/// </summary>
		private int totalItems;
		/// <summary>
		/// Stack holding the rows. llenarListado creates a new one each time, so callers remove and
		/// destroy the old one first.
		/// </summary>
		private VerticalStack numeros;
		/// <summary>
		/// Refetch request whose rootObject nuevoResultadoCallBack reads; it is disposed with the
		/// page.
		/// </summary>
		private RequestObtenerNumerosAfiliados requestNumerosAfiliados;

		public NumerosAfiliados()
		{

		}

		/// <summary>
		/// Builds the header (info text, add button, search box) once, then hands the initial
		/// response to llenarListado for the rows.
		/// </summary>
		public void create(RequestObtenerNumerosAfiliados.RootObject respuesta)
		{
			pantalla = new PantallaModel(CodPantalla.numerosAfiliados);

			init(pantalla.getEtiqueta ("titulo").valor);

			menu = MyGameObject.Instantiate<Menu> ();
			menu.ActualDimentions = this.ActualDimentions;

			CybenoBlackTextBox textCantAfiliados = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			textCantAfiliados.create (pantalla.getEtiqueta ("informacionAfiliados").valor, ActualDimentions.x*0.6f, 0.01f, 0.01f);
			textCantAfiliados.AligmentMode = CCText.AlignmentMode.Left;
			textCantAfiliados.MarginProperty.Top = 0.05f;
			textCantAfiliados.FontColor = MyColors.grayText;

			MyColorButton botonAgregar = MyGameObject.Instantiate<MyColorButton> ();
			botonAgregar.create (pantalla.getEtiqueta("botonAgregar").valor, MyColorButton.ButtonColor.Blue, ActualDimentions.x * 0.3f);

			// Adding a number opens ValidarPinUsuario, created with false, as a forward
			// navigation.
			botonAgregar.TapEvent += delegate(MyGameObject sender, EventArgs e) 
			{
				ValidarPinUsuario validarPin = MyGameObject.Instantiate<ValidarPinUsuario>();
				validarPin.create(false);

				Navigation.navigateForwardTo(validarPin);
			};

			HorizontalStack hsBotones = MyGameObject.Instantiate<HorizontalStack> ();
			hsBotones.AddChildren (textCantAfiliados);
			hsBotones.AddChildren (botonAgregar);
			menu.Add (hsBotones);

			BuscadorAzul oBuscador = MyGameObject.Instantiate<BuscadorAzul> ();
			oBuscador.create (ActualDimentions.x*0.85f);
			oBuscador.textInput.InputTypeProperty = TextInput.InputType.Numeric;
			// The search button filters the loaded numbers; an empty box restores the full list.
			oBuscador.button.TapEvent += delegate {
				//Se filtran por los numeros que se encuentran
				generateResults(oBuscador.textInput.Text);
			};
			oBuscador.textInput.FontColor = MyColors.blueMenu;
			oBuscador.MarginProperty.Top = 0.1f;
			oBuscador.MarginProperty.Bottom = 0.1f;
			menu.Add (oBuscador);

			llenarListado (respuesta,false);
		}

		public override void navigatedBackToPage ()
		{
			base.navigatedBackToPage ();

			// On returning to this page, asks the server again for the session email and country;
			// nuevoResultadoCallBack redraws when it answers.
			requestNumerosAfiliados = new RequestObtenerNumerosAfiliados(Urls.getUrlObtenerNumeros(Session.email,Session.codPais.ToString()),new Action(nuevoResultadoCallBack),new EtiquetasModel(CodPantalla.configuracion,"loading").valor);
		}

		public void llenarListado (RequestObtenerNumerosAfiliados.RootObject respuesta, bool esBusqueda)
		{
			obtencionNumeros = respuesta;

			numeros = MyGameObject.Instantiate<VerticalStack> ();
			numeros.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			numerosMostrar.Clear ();
 			estadoNumerosMostrar.Clear ();

			// Search path: copies the hits into the display lists, and the hit count becomes
			// totalItems.
			if (esBusqueda) 
			{
				for (int i = 0; i < numerosEncontradosBusqueda.Count; i++)
				{
					numerosMostrar.Add (numerosEncontradosBusqueda[i]);
				}
				for (int j = 0; j < estadoNumerosEncontradosBusqueda.Count; j++) 
				{
					estadoNumerosMostrar.Add (estadoNumerosEncontradosBusqueda[j]);
				}
				totalItems = numerosEncontradosBusqueda.Count;
			} 
			else 
			{
				// Full path: rebuilds the found lists from respuesta. A null respuesta leaves both
				// lists empty.
				numerosEncontrados.Clear ();
				estadoNumerosEncontrados.Clear ();
			
				if (obtencionNumeros != null) 
				{
					if (obtencionNumeros.retorno != null) {
						totalItems = obtencionNumeros.retorno.Count;

						foreach (RequestObtenerNumerosAfiliados.Retorno numero in obtencionNumeros.retorno) {
							// A num_celular of 0 is dropped. Example: retorno holding 0 and 1155
							// keeps only "1155", while totalItems still counts 2.
							if (!numero.num_celular.ToString ().Equals (String.Empty) && numero.num_celular != 0) 
							{
								numerosEncontrados.Add (numero.num_celular.ToString ());
								estadoNumerosEncontrados.Add (numero.estado);
							}
						}
					}

					for (int i = 0; i < numerosEncontrados.Count; i++)
					{
						numerosMostrar.Add (numerosEncontrados[i]);
					}
					for (int j = 0; j < estadoNumerosEncontrados.Count; j++) 
					{
						estadoNumerosMostrar.Add (estadoNumerosEncontrados[j]);
					}
				}
			}

			if (totalItems > 0) 
			{
				VerticalStack stackInterno = MyGameObject.Instantiate<VerticalStack> ();
				stackInterno.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

				//Si todavia no tiene un piloto, se setea el primero
				if (Session.numeroPiloto.Equals ("0")) {
					if (numerosEncontrados.Count == 1) {
						Session.numeroPiloto = numerosEncontrados [0];
					}
				}

				for (int i = 0; i < numerosMostrar.Count; i++) 
				{
					HorizontalStack numeroElegido = MyGameObject.Instantiate<HorizontalStack> ();
					numeroElegido.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

					EmptySpace iconoPiloto = MyGameObject.Instantiate<EmptySpace> ();
					iconoPiloto.ActualDimentions = Vector3.one * 0.1f;
					iconoPiloto.MarginProperty.Left = Margins.MARGIN_LEFT_FORMS;

					// The check mark goes beside the number equal to Session.telefono; every other
					// row keeps an empty 0.1 slot there.
					if (numerosMostrar[i].Equals (Session.telefono)) {
						iconoPiloto.setBackground ("Textures/ElrevanTextures/Navigation/blue-check");
					} 

					EmptySpace iconoValidar = MyGameObject.Instantiate<EmptySpace> ();
					iconoValidar.ActualDimentions = Vector3.one * 0.1f;
					iconoValidar.MarginProperty.Left = Margins.MARGIN_LEFT_FORMS;

					// Only the state "PENDIENTE DE ASIGNAR" gets the verify button. For other
					// states iconoValidar is a blank 0.1 square that still takes its width in the
					// row.
					if (estadoNumerosMostrar [i].Equals ("PENDIENTE DE ASIGNAR")) {
						iconoValidar.setBackground (MyColors.blue, "Mobile/Particles/Alpha Blended");

						EmptySpace iconoVerficacion = MyGameObject.Instantiate<EmptySpace> ();
						iconoVerficacion.ActualDimentions = iconoValidar.ActualDimentions * 0.8f;
						iconoVerficacion.setBackground ("Textures/ElrevanTextures/Navigation/user-check");
						iconoValidar.AddChildren (iconoVerficacion);

						// The number travels on menuPlaceHolder because a C# for loop shares i
						// across closures; a handler reading i would get its final value.
						iconoValidar.menuPlaceHolder = numerosMostrar [i];
						iconoValidar.createColiderBackground ();
						iconoValidar.TapEvent += delegate(MyGameObject sender, EventArgs e) {
							string numeroElegido = sender.menuPlaceHolder as string;

							// Calls the RecordarPin URL for this number, email and country, and
							// opens ValidarPinUsuario for the number once that request completes.
							RequestRecordarPin requestRecordarPin = new RequestRecordarPin (
								                                        Urls.getUrlRecordarPin (numeroElegido, Session.email, Session.codPais.ToString ()),
								                                        new Action (() => {
								ValidarPinUsuario oValidarPUsuario = MyGameObject.Instantiate<ValidarPinUsuario> ();
								oValidarPUsuario.create (Session.email, numeroElegido, Session.codPais, false, false, false, false);
								Navigation.navigateForwardTo (oValidarPUsuario);
							}), new EtiquetasModel (CodPantalla.ElegirPiloto, "enviandoCodigoDeConfirmacion").valor, numeroElegido);
						};
					}

					EmptySpace iconoElimiar = MyGameObject.Instantiate<EmptySpace> ();
					iconoElimiar.ActualDimentions = Vector3.one * 0.1f;
					iconoElimiar.MarginProperty.Left = Margins.MARGIN_LEFT_FORMS;
					iconoElimiar.MarginProperty.Right = Margins.MARGIN_LEFT_FORMS;
					iconoElimiar.setBackground (MyColors.blue,"Mobile/Particles/Alpha Blended");

					EmptySpace iconoEliminar = MyGameObject.Instantiate<EmptySpace> ();
					iconoEliminar.ActualDimentions = iconoElimiar.ActualDimentions * 0.8f;
					iconoEliminar.setBackground ("Textures/ElrevanTextures/Navigation/user-delete");
					iconoElimiar.AddChildren (iconoEliminar);

					iconoElimiar.createColiderBackground ();
					iconoElimiar.menuPlaceHolder = numerosMostrar [i];
					iconoElimiar.TapEvent += delegate(MyGameObject sender, EventArgs e) {
						string numeroEliminado = sender.menuPlaceHolder as string;

						// The confirmation text replaces @valor with the number being deleted.
						MyMessageBox.Question(pantalla.getEtiqueta ("deseaEliminar").valor.Replace("@valor",numeroEliminado)).Callback += delegate (bool response) {
							if (response)
							{
								// After confirmation there are three cases. First, the pilot or
								// telefono number while several numbers exist: delete, then log
								// out. Second, the pilot when it is the only number: a second
								// warning, then delete and log out. Third, anything else: delete
								// and fetch the list again. Example: deleting "1155" that is
								// neither pilot nor telefono takes the third case.
								if ((numeroEliminado.Equals (Session.numeroPiloto) || numeroEliminado.Equals (Session.telefono)) && numerosEncontrados.Count != 1) {
									RequestEliminarNumeroAfiliado requestEliminarNumero = new RequestEliminarNumeroAfiliado (
										                                                      Urls.getUrlEliminarNumeroAfiliado (numeroEliminado),
										                                                      new Action (() => {
										MyMessageBox.Notification (new EtiquetasModel (CodPantalla.numerosAfiliados, "eliminacionExitosa").valor, "Aceptar", "Cybeno").Callback += delegate (bool r) {
											// Logout starts as a coroutine only after the user
											// closes the success notice.
											Coroutiner.StartCoroutine (Bootstrap.Script.logout ());
										};
									}), new EtiquetasModel (CodPantalla.configuracion, "loading").valor);
								} 
								else if (numeroEliminado.Equals (Session.numeroPiloto) && numerosEncontrados.Count == 1) {
									MyMessageBox.Question (pantalla.getEtiqueta ("labelAdvertenciaPiloto").valor).Callback += delegate (bool r) {
										if (r) {
											RequestEliminarNumeroAfiliado requestEliminarNumero = new RequestEliminarNumeroAfiliado (
												                                                      Urls.getUrlEliminarNumeroAfiliado (numeroEliminado),
												                                                      new Action (() => {
												MyMessageBox.Notification (new EtiquetasModel (CodPantalla.numerosAfiliados, "eliminacionExitosa").valor, "Aceptar", "Cybeno").Callback += delegate (bool c) {
													Coroutiner.StartCoroutine (Bootstrap.Script.logout ());
												};
											}), new EtiquetasModel (CodPantalla.configuracion, "loading").valor);
										}
									};
								} 
								else {
									RequestEliminarNumeroAfiliado requestEliminarNumero = new RequestEliminarNumeroAfiliado (
										                                                      Urls.getUrlEliminarNumeroAfiliado (numeroEliminado),
										                                                      new Action (() => {
										MyMessageBox.Notification (new EtiquetasModel (CodPantalla.numerosAfiliados, "eliminacionExitosa").valor, "Aceptar", "Cybeno").Callback += delegate (bool r) {
											// The refreshed list arrives through
											// nuevoResultadoCallBack, which replaces the numeros
											// stack.
											requestNumerosAfiliados = new RequestObtenerNumerosAfiliados (Urls.getUrlObtenerNumeros (Session.email, Session.codPais.ToString ()), new Action (nuevoResultadoCallBack), new EtiquetasModel (CodPantalla.configuracion, "loading").valor);
										};
									}), new EtiquetasModel (CodPantalla.configuracion, "loading").valor);
								}
							}
						};
					};

					CybenoBlackTextBox numeroCelular = MyGameObject.Instantiate<CybenoBlackTextBox> ();
					// Text width is 95% of the page width minus the three icon widths and their
					// left and right margins. Example: page width 1 with 0.1 icons leaves 0.95 −
					// 0.3 − margins.
					numeroCelular.create (numerosMostrar [i], this.ActualDimentions.x * 0.95f - iconoValidar.ActualDimentions.x - iconoPiloto.ActualDimentions.x - iconoPiloto.MarginProperty.Left - iconoPiloto.MarginProperty.Right - iconoValidar.MarginProperty.Left - iconoValidar.MarginProperty.Right - iconoElimiar.ActualDimentions.x - iconoElimiar.MarginProperty.Left - iconoElimiar.MarginProperty.Right, 0, 0);
					numeroCelular.FontColor = MyColors.grayText;

					// Row order is: check slot, number, verify slot, delete button.
					numeroElegido.AddChildren (iconoPiloto);
					numeroElegido.AddChildren (numeroCelular);
					numeroElegido.AddChildren (iconoValidar);
					numeroElegido.AddChildren (iconoElimiar);

					numeroElegido.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;

					stackInterno.AddChildren (numeroElegido);
				}

				numeros.AddChildren (stackInterno);
			}		
			else 
			{
				// Shown when totalItems is 0, for example when a response has an empty retorno
				// list.
				CybenoBlackTextBox noResultados = MyGameObject.Instantiate<CybenoBlackTextBox>();
				noResultados.create (pantalla.getEtiqueta ("noCoincidencias").valor, this.ActualDimentions.x * 0.95f, 0, 0);
				noResultados.FontColor = MyColors.grayText;
				numeros.AddChildren (noResultados);
			}

			menu.Add (numeros);
			AddChildren(menu);
			correctCenter ();
		}

		/// <summary>
		/// Handles a refetch. A response without retorno resets the pilot to "0", and any estado
		/// other than "OK" is passed on as null, so no numbers from it are shown.
		/// </summary>
		private void nuevoResultadoCallBack()
		{
			RequestObtenerNumerosAfiliados.RootObject respuesta = requestNumerosAfiliados.rootObject as RequestObtenerNumerosAfiliados.RootObject;

			if (respuesta.retorno == null) 
			{
				Session.numeroPiloto = "0";
			}

			if (!respuesta.estado.Equals ("OK")) {
				respuesta = null;
			}

			// The old stack must leave the menu and be destroyed before llenarListado adds a new
			// one; otherwise both would show.
			menu.remove (numeros);

			GameObject.Destroy (numeros.gameObject);

			llenarListado (respuesta,false);
		}

		/// <summary>
		/// Redraws the rows for a query, matched against the numbers from the last full response.
		/// </summary>
		private void generateResults(string query = "")
		{
			this.menu.remove (this.numeros);
			GameObject.Destroy (this.numeros.gameObject);


			// An empty query rebuilds the full list from obtencionNumeros without a request.
			if (query.Equals (String.Empty)) 
			{
				llenarListado (obtencionNumeros,false);
			} 
			else 
			{
				numerosEncontradosBusqueda.Clear ();
				estadoNumerosEncontradosBusqueda.Clear ();

				// Substring match on the digits. Example: query "55" over "1155" and "2233" keeps
				// "1155" together with its state.
				for (int i = 0; i < numerosEncontrados.Count; i++) 
				{
					if (numerosEncontrados[i].Contains (query)) 
					{
						numerosEncontradosBusqueda.Add (numerosEncontrados[i]);
						estadoNumerosEncontradosBusqueda.Add (estadoNumerosEncontrados [i]);
					}
				}

				// With no hits, draws the no-match text directly and leaves the found lists and
				// obtencionNumeros unchanged.
				if (numerosEncontradosBusqueda.Count == 0) 
				{
					numeros = MyGameObject.Instantiate<VerticalStack> ();

					CybenoBlackTextBox noResultados = MyGameObject.Instantiate<CybenoBlackTextBox>();
					noResultados.create (pantalla.getEtiqueta ("noCoincidencias").valor, this.ActualDimentions.x * 0.95f,0,0);
					noResultados.FontColor = MyColors.grayText;
					numeros.AddChildren (noResultados);

					menu.Add (numeros);
					correctCenter ();
				} 
				else 
				{
					llenarListado (obtencionNumeros,true);
				}
			}
		}

		/// <summary>
		/// Disposes the refetch request if one was made; the other requests live only in local
		/// variables.
		/// </summary>
		public void Dispose()
		{
			if (requestNumerosAfiliados != null) 
			{
				requestNumerosAfiliados.Dispose ();
			}
		}
	}
}
