/*
 * Builds a form page that either adds a favourite number to a list or changes an existing one,
 * depending on esNuevo. A new entry gets a phone input and a drop-down built from
 * listasDisponibles. An edit shows the current list as fixed text and a phone input prefilled with
 * numeroTelefono. The save button checks the Form's validators and asks for confirmation with a
 * message built from labels. It then sends an add or modify request whose completion navigates
 * back to Bootstrap.Script.NavigateBackToPageIndex.
 */
using System;
using System.Collections.Generic;
using Gui3D;
using Gui3D.Controls;
using UnityEngine;
using Gui3D.Base;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Operacion;

namespace Scripts.Pages
{
	public class ConfigurarNumeroFavorito : MyPage
	{
		public ConfigurarNumeroFavorito()
		{
		}

		/// <summary>
		/// listasDisponibles maps list keys to display names; listaSeleccionada is the key of the
		/// number's current list when editing. Every text comes from the favourites screen labels
		/// loaded first.
		/// </summary>
		public void create(string numeroTelefono,Dictionary<string,string> listasDisponibles, bool esNuevo, string listaSeleccionada)
		{
			PantallaModel pantalla=new PantallaModel(CodPantalla.numerosFavoritos);
			this.init( pantalla.getEtiqueta("tituloFavoritos").valor );

			Menu menu = Menu.Instantiate<Menu>();
			menu.ActualDimentions = this.ActualDimentions;

			// The spacer puts MARGIN_TOP_FORMS of space on every axis above the instructions.
			EmptySpace separadorInicial= Gui3D.Controls.EmptySpace.Instantiate<EmptySpace>();
			separadorInicial.ActualDimentions=Vector3.one*Margins.MARGIN_TOP_FORMS;
			menu.Add(separadorInicial);

			// Both stay null or empty unless their branch sets them: dropListas only for a new
			// entry, nombreLista only when editing with a known list key. The save handler
			// captures both.
			SingleSpriteDropDown dropListas=null;
			string nombreLista=string.Empty;
			if(esNuevo)
			{
				CybenoBlackTextBox instrucciones = MyGameObject.Instantiate<CybenoBlackTextBox>();
				instrucciones.create( pantalla.getEtiqueta("labelInstruccionesNuevoFavorito").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				instrucciones.MarginProperty.Top= Margins.MARGIN_TOP_FORMS;
				instrucciones.MarginProperty.Bottom=Margins.MARGIN_TOP_FORMS;
				instrucciones.FontColor=MyColors.grayText;
				menu.Add( instrucciones);
			}
			else
			{
				CybenoBlackTextBox instrucciones = MyGameObject.Instantiate<CybenoBlackTextBox>();
				instrucciones.create( pantalla.getEtiqueta("labelInstruccionesEditarFavorito").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				instrucciones.MarginProperty.Top= Margins.MARGIN_TOP_FORMS;
				instrucciones.MarginProperty.Bottom=Margins.MARGIN_TOP_FORMS;
				instrucciones.FontColor=MyColors.grayText;
				menu.Add( instrucciones);
			}

			// Two columns by two rows; addChildren takes column then row, so labels sit
			// left-aligned in column 0 and inputs in column 1. A new entry puts the phone in row 0
			// and the list in row 1; an edit swaps them.
			Form formulario = new Form();
			StaticGrid inputList= StaticGrid.Instantiate<StaticGrid>();
			inputList.create(2,2); // creamos una grilla para los 2 campos
			StaticGrid.ChildrenSetting leftSetting = new StaticGrid.ChildrenSetting(); // alineacion de los childrens a la izquierda
			leftSetting.HorizontalAligment= StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;
			StaticGrid.ChildrenSetting rightSetting = new StaticGrid.ChildrenSetting(); // alineacion de los childrens a la derecha
			rightSetting.HorizontalAligment= StaticGrid.ChildrenSetting.HorizontalAligmentOption.Right;
			MyCybenoPlaceholderTextInput telefono;
			if(esNuevo)
			{

				CybenoBlackBoldTextBox labelTelefono = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				labelTelefono.create( pantalla.getEtiqueta("telefono").valor, .08f);
				labelTelefono.AligmentMode =  CCText.AlignmentMode.Left;
				labelTelefono.MarginProperty.Right=.15f;
				labelTelefono.MarginProperty.Top=.05f;
				labelTelefono.FontColor = MyColors.grayText;
				inputList.addChildren( 0, 0, labelTelefono) ;
				inputList.addChildrenSetting( 0, 0, leftSetting);


				telefono = MyGameObject.Instantiate<MyCybenoPlaceholderTextInput>();

				telefono.create(string.Empty, MyColors.grayInput, MyColors.darkGrayText );
				telefono.InputTypeProperty =TextInput.InputType.Numeric;
				telefono.Text=numeroTelefono;
				telefono.MarginProperty.Top=.05f;
				telefono.FontColor = MyColors.grayText;

				inputList.addChildren( 1, 0, telefono) ;  
				formulario.addValidator(telefono, new RequiredValidator(pantalla.getEtiqueta("telefonoErrorVacio").valor));
				// The length check runs at validation time and looks up the country on each call.
				// The trimmed text must have exactly maxNumero characters: with maxNumero 8, "
				// 71234567 " passes and "7123456" fails.
				formulario.addValidator(telefono, new CustomValidator(delegate()
				                                                      {
					var paisesModel= new PaisesModel(Session.codPais);
					return telefono.Text.Trim().Length==paisesModel.maxNumero;
				},pantalla.getEtiqueta("telefonoError").valor));


				CybenoBlackBoldTextBox labelLista = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				labelLista.create(  pantalla.getEtiqueta("lista").valor, .08f);
				labelLista.AligmentMode =  CCText.AlignmentMode.Left;
				labelLista.MarginProperty.Right=.15f;
				labelLista.MarginProperty.Top=.05f;
				labelLista.FontColor = MyColors.grayText;
				inputList.addChildren( 0, 1, labelLista) ;
				inputList.addChildrenSetting( 0, 1, leftSetting);
					
				List<Scripts.Controls.BaseDropDown.DropDownOption> opciones = new List<Scripts.Controls.BaseDropDown.DropDownOption>();	
				// Each dictionary entry becomes one option, key first and display name second, in
				// the dictionary's enumeration order.
				foreach(string key in listasDisponibles.Keys)
				{
					opciones.Add( new Scripts.Controls.BaseDropDown.DropDownOption( key+string.Empty, listasDisponibles[key] ));
				}
				// Inside this branch esNuevo is true, so both the drop-down and setKey start on
				// the key " " rather than on listaSeleccionada.
				dropListas = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(opciones, esNuevo?" ":listaSeleccionada, null, Scripts.Controls.BaseDropDown.ButtonConfiguration.SimpleBlue ); // creamos el drop down para las listas
				dropListas.labelColor = MyColors.grayText;
				dropListas.setKey( esNuevo?" ":listaSeleccionada );
				dropListas.MarginProperty.Top=0.05f;
				inputList.addChildren( 1, 1,dropListas) ;  
				formulario.addValidator(dropListas, new RequiredValidator(pantalla.getEtiqueta("listaErrorVacia").valor));
			}
			else
			{

				CybenoBlackBoldTextBox labelLista = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				labelLista.create(  pantalla.getEtiqueta("lista").valor, .08f);
				labelLista.AligmentMode =  CCText.AlignmentMode.Left;
				labelLista.MarginProperty.Right=.25f;
				labelLista.MarginProperty.Top=.05f;
				labelLista.FontColor = MyColors.grayText;
				inputList.addChildren( 0, 0, labelLista) ;
				inputList.addChildrenSetting( 0, 0, leftSetting);

				// If the dictionary is null or lacks the key, nombreLista stays empty and the
				// label below shows no text.
				if(listasDisponibles!=null && listasDisponibles.ContainsKey(listaSeleccionada))
				{
					nombreLista=listasDisponibles[listaSeleccionada];
				}

				labelLista = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				// In edit mode the list name is only displayed; no drop-down is built, so the
				// request later sends listaSeleccionada unchanged.
				labelLista.create( nombreLista,this.ActualDimentions.x*.4f , 0,0);
				labelLista.FontSize=.08f;
				labelLista.AligmentMode =  CCText.AlignmentMode.Left;
				labelLista.MarginProperty.Right=.03f;
				labelLista.MarginProperty.Top=.05f;
				labelLista.FontColor = MyColors.grayText;
				inputList.addChildren( 1, 0, labelLista) ;
				inputList.addChildrenSetting( 1, 0, leftSetting);

				labelLista = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				labelLista.create( pantalla.getEtiqueta("telefono").valor, .08f);
				labelLista.AligmentMode =  CCText.AlignmentMode.Left;
				labelLista.MarginProperty.Right=.15f;
				labelLista.MarginProperty.Top=.05f;
				labelLista.FontColor = MyColors.grayText;
				inputList.addChildren( 0, 1, labelLista) ;
				inputList.addChildrenSetting( 0, 1, leftSetting);


				// The edit-mode phone input starts with the current number and gets the same
				// required and length validators as a new entry.
				telefono = MyGameObject.Instantiate<MyCybenoPlaceholderTextInput>();
				telefono.create(string.Empty, MyColors.grayInput, MyColors.grayInput );
				telefono.InputTypeProperty =TextInput.InputType.Numeric;
				telefono.Text=numeroTelefono;
				telefono.MarginProperty.Top=.05f;
				telefono.FontColor = MyColors.grayText;

				inputList.addChildren( 1, 1, telefono) ;  
				formulario.addValidator(telefono, new RequiredValidator(pantalla.getEtiqueta("telefonoErrorVacio").valor));
				formulario.addValidator(telefono, new CustomValidator(delegate()
				                                                      {
					var paisesModel= new PaisesModel(Session.codPais);
					return telefono.Text.Trim().Length==paisesModel.maxNumero;
				},pantalla.getEtiqueta("telefonoError").valor));
			}
			menu.Add(inputList);

			Scripts.Controls.MyColorButton agregarButton = MyGameObject.Instantiate<MyColorButton>();
			agregarButton.create(pantalla.getEtiqueta("botonGuardar").valor, Scripts.Controls.MyColorButton.ButtonColor.Blue,.74f);
			agregarButton.MarginProperty.Top=Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
			agregarButton.TapEvent += (sender, e) =>
			{
				// Only a valid form reaches confirmation. The message swaps the placeholders for
				// typed or chosen values: adding 71234567 to a list named Familia replaces @numero
				// with 71234567 and @lista with Familia.
				if(formulario.isValid())
				{
					string message=string.Empty;
					if(esNuevo)
					{
                        message=pantalla.getEtiqueta("labelConfirmarAgregar").valor;
						message=message.Replace("@numero",telefono.Text);
						message=message.Replace("@lista",esNuevo?dropListas.ChosenValue:nombreLista);
					}
					else
					{
                        message=pantalla.getEtiqueta("labelModificarNumero").valor;
						message=message.Replace("@numeroViejo",numeroTelefono);
						message=message.Replace("@numeroNuevo",telefono.Text);
						// Here esNuevo is false, so @lista becomes nombreLista, which is empty
						// when the list key was not found.
						message=message.Replace("@lista",esNuevo?dropListas.ChosenValue:nombreLista);
					}
					MyMessageBox.Question(message).Callback += (bool response) =>
					{
						if(response)
						{
							if(esNuevo)
							{
								// A new entry sends the typed number with the drop-down's chosen
								// key, and an edit sends the old number, the new number and
								// listaSeleccionada. Either way, the guardarCargando label is the
								// waiting text, and completion returns to the page index stored in
								// Bootstrap.Script.
								RequestIngresoNumeroFavorito serv = new RequestIngresoNumeroFavorito(Urls.getUrlIngresoNumeroFavorito(telefono.Text,dropListas.chosenKey),
				                                                                                     new System.Action(()=>{
									Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
								}),pantalla.getEtiqueta("guardarCargando").valor);
							}
							else
							{
								RequestModificarNumeroFavorito serv= new RequestModificarNumeroFavorito(Urls.getUrlModificarNumeroFavorito(numeroTelefono, telefono.Text, esNuevo?dropListas.chosenKey:listaSeleccionada),
								                                                                        new System.Action(()=>{
									Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
								}),pantalla.getEtiqueta("guardarCargando").valor);
							}
						}
					};
	
				}
				else
				{
					// Only the first validator error is shown, and an error made only of
					// whitespace shows nothing.
					string error=formulario.getFirstErrorMessage();

					if(error.Trim().Length >0 )
					{
						MyMessageBox.Notification(error,"Aceptar","Cybeno");
					}
				}
			};
			menu.Add(agregarButton);

			this.AddChildren( menu );
			this.correctCenter(); // centra todos los elementos dentro de la pantalla
		}
	}
}
