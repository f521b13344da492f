/*
 * Builds the balance-transfer form from the caller's prepaid balance text, from which create
 * derives a numeric balance and a currency prefix used by every amount shown. The phone and amount
 * inputs are registered with one Form, and its validators gate both the summary refresh when the
 * amount loses focus and the save button. Saving asks for confirmation, then sends the transfer
 * request. When that request's callback runs, it navigates back to Script.NavigateBackToPageIndex
 * if back navigation is possible.
 */
using System;
using Scripts.DataModels;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Controls;
using Scripts.Pages;
using Scripts.MyLibs;
using UnityEngine;
using static Bootstrap;
using MyEventArgs = System.EventArgs;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Operacion;

namespace Scripts.Pages
{
	public class PasaSaldoPage : MyPage
	{
		PantallaModel p;
		/// <summary>
		/// Holds every validator of the phone and amount inputs; the LostFocus handler and the save
		/// button both query it.
		/// </summary>
		Form formulario;
	
		public PasaSaldoPage ()
		{
		}

		public void create(string saldoPrepago){
			// numPattern is the numeric part of the balance text. If it fails to parse,
			// saldoDisponible stays 0, and the same holds for a missing or unparsable
			// Session.costoPasaSaldo, so every later check then works with zero.
			string numPattern = MyHelpers.obtenerNumeroRegExp(saldoPrepago);

			float saldoDisponible = 0;
			float.TryParse(numPattern, out saldoDisponible);
			float costoPasaSaldo = 0;
			float.TryParse(Session.costoPasaSaldo, out costoPasaSaldo);

			string moneda = string.Empty;
			// The currency is whatever precedes the number: if the helper returns "25.50" for "$
			// 25.50", IndexOf gives 2 and moneda is "$ ". If the number isn't found, the first
			// character is used. Any exception, such as from an empty balance string, leaves
			// moneda empty.
			try{
				if(saldoPrepago.IndexOf(numPattern, StringComparison.InvariantCulture)==-1)
					moneda = saldoPrepago.Substring(0,1);
				else
					moneda = saldoPrepago.Substring(0, saldoPrepago.IndexOf(numPattern, StringComparison.InvariantCulture));
				
			}catch(Exception){}



			p = new PantallaModel(CodPantalla.pasaSaldo);

			this.init(new EtiquetasModel(CodPantalla.pasaSaldo, "tituloPasaSaldo").valor);	

			Menu menu = MyGameObject.Instantiate<Menu>();
			menu.ActualDimentions = this.ActualDimentions;

			formulario = new Form();

			PaisesModel pais = new PaisesModel(Session.codPais);

			CybenoBlackTextBox explicacion = MyGameObject.Instantiate<CybenoBlackTextBox>();
			explicacion.create(p.getEtiqueta("descripcionPantalla").valor, menu.ActualDimentions.x, 0.05f, 0.04f);
			explicacion.AligmentMode = CCText.AlignmentMode.Left;
			explicacion.MarginProperty.Top = 0.1f;
			explicacion.MarginProperty.Bottom = 0.15f;
			explicacion.FontColor = MyColors.barGray;
			menu.Add(explicacion);

			float tamanhio = 0.24f;

			VerticalStack horContenido = MyGameObject.Instantiate<VerticalStack>();

			HorizontalStack horNumero = MyGameObject.Instantiate<HorizontalStack>();
			CybenoBoldWhiteTextBox labelNumero = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			// Both input labels take tamanhio (24%) of the page width, so the two input rows line
			// up.
			labelNumero.create(p.getEtiqueta("labelNumCybeno").valor, ActualDimentions.x * tamanhio, 0, 0);
			labelNumero.FontSize = 0.08f;
			labelNumero.FontColor = MyColors.darkGrayText;
			labelNumero.AligmentMode = CCText.AlignmentMode.Left;
			horNumero.AddChildren(labelNumero);
			MyCybenoTextInput numero = MyGameObject.Instantiate<MyCybenoTextInput>();
			numero.create(MyCybenoTextInput.BackgroundColor.Gray);
			numero.InputTypeProperty = TextInput.InputType.Numeric;
			numero.FontColor = MyColors.blue;
			formulario.addValidator(numero, new RequiredValidator(p.getEtiqueta("errorTelefonoVacio").valor));
			// Minimum and maximum are equal, so the number must have exactly the country's
			// maxNumero characters.
			formulario.addValidator(numero, new LengthValidator(pais.maxNumero, pais.maxNumero, p.getEtiqueta("errorTelefono").valor));
			// Rejects a transfer to the session's own phone number.
			formulario.addValidator(numero, new CustomValidator(delegate {
				return !numero.Text.Equals(Session.telefono);
			}, p.getEtiqueta("errorTelefonoSesion").valor));
			horNumero.AddChildren(numero);
			horNumero.MarginProperty.Top = 0.1f;
			horContenido.AddChildren(horNumero);

			HorizontalStack horMonto = MyGameObject.Instantiate<HorizontalStack>();
			CybenoBoldWhiteTextBox labelMonto = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			labelMonto.create(p.getEtiqueta("labelMonto").valor, ActualDimentions.x * tamanhio, 0, 0);
			labelMonto.FontSize = 0.08f;
			labelMonto.FontColor = MyColors.darkGrayText;
			labelMonto.AligmentMode = CCText.AlignmentMode.Left;
			horMonto.AddChildren(labelMonto);
			MyCybenoTextInput monto = MyGameObject.Instantiate<MyCybenoTextInput>();
			monto.create(MyCybenoTextInput.BackgroundColor.Gray);
			monto.InputTypeProperty = TextInput.InputType.NumbersAndPunctuation;
			monto.FontColor = MyColors.blue;
			formulario.addValidator(monto, new RequiredValidator(p.getEtiqueta("errorMontoVacio").valor));
			// Rejects zero, negative and unparsable amounts, since a failed parse leaves au at 0;
			// it reuses the empty-field message.
			formulario.addValidator(monto, new CustomValidator(delegate {
				float au = 0;
				float.TryParse(monto.Text, out au);
				return au>0;
			}, p.getEtiqueta("errorMontoVacio").valor));
			// The balance must cover the amount plus the service cost. With a balance of 20 and a
			// cost of 1, an amount of 19 passes through the equality branch (20 == 20), while 19.5
			// fails. The equality is an exact float comparison.
			formulario.addValidator(monto, new CustomValidator(delegate {
				bool result = false;
				float mon = 0;
				result = float.TryParse(monto.Text, out mon);
				if(result){
					result = saldoDisponible>(mon+costoPasaSaldo) || saldoDisponible.Equals((mon+costoPasaSaldo));
				}
				return result;
			}, p.getEtiqueta("errorMontoMayor").valor));
			horMonto.AddChildren(monto);
			horMonto.MarginProperty.Top = 0.05f;
			horContenido.AddChildren(horMonto);

			EmptySpace espacioLine = MyGameObject.Instantiate<EmptySpace>();
			espacioLine.ActualDimentions = new Vector3(menu.ActualDimentions.x, 0.003f, 0.1f);
			espacioLine.setBackground(Helpers.RGBColor(233f, 233f, 231f), "Mobile/Particles/Alpha Blended");
			espacioLine.MarginProperty.Top = 0.13f;
			horContenido.AddChildren(espacioLine);

			HorizontalStack horSaldoActual = MyGameObject.Instantiate<HorizontalStack>();
			horSaldoActual.MarginProperty.Top = 0.1f;
			CybenoBoldWhiteTextBox labelSaldoActual = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			labelSaldoActual.create(p.getEtiqueta("labelSaldoActual").valor, menu.ActualDimentions.x * 0.55f, -0.025f, 0);
			labelSaldoActual.FontColor = MyColors.darkGrayText;
			horSaldoActual.AddChildren(labelSaldoActual);
			CybenoBlackTextBox saldoActual = MyGameObject.Instantiate<CybenoBlackTextBox>();
			// The current balance is shown as the caller's original text, not reformatted.
			saldoActual.create(string.Format("{0}", saldoPrepago), menu.ActualDimentions.x * 0.3f , 0, -0.01f);
			saldoActual.FontColor = MyColors.barGray;
			saldoActual.AligmentMode = CCText.AlignmentMode.Right;
			horSaldoActual.AddChildren(saldoActual);
			horContenido.AddChildren(horSaldoActual);

			horSaldoActual = MyGameObject.Instantiate<HorizontalStack>();
			labelSaldoActual = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			labelSaldoActual.create(p.getEtiqueta("labelMontoATransferir").valor, menu.ActualDimentions.x * 0.55f, -0.025f, 0);
			labelSaldoActual.FontColor = MyColors.darkGrayText;
			horSaldoActual.AddChildren(labelSaldoActual);
			CybenoBlackTextBox montoATransferirLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
			// Starts at 0.00 and is rewritten by the LostFocus handler.
			montoATransferirLabel.create(string.Format("{0} {1}", moneda, "0.00"), menu.ActualDimentions.x * 0.3f , 0, -0.01f);
			montoATransferirLabel.AligmentMode = CCText.AlignmentMode.Right;
			montoATransferirLabel.FontColor = MyColors.barGray;
			horSaldoActual.AddChildren(montoATransferirLabel);
			horContenido.AddChildren(horSaldoActual);

			horSaldoActual = MyGameObject.Instantiate<HorizontalStack>();
			labelSaldoActual = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			labelSaldoActual.create(p.getEtiqueta("labelMontoServicio").valor, menu.ActualDimentions.x * 0.55f, -0.025f, 0);
			labelSaldoActual.FontColor = MyColors.darkGrayText;
			horSaldoActual.AddChildren(labelSaldoActual);
			saldoActual = MyGameObject.Instantiate<CybenoBlackTextBox>();
			saldoActual.create(string.Format("{0} {1}", moneda, costoPasaSaldo.ToString("0.00")), menu.ActualDimentions.x * 0.3f , 0, -0.01f);
			saldoActual.AligmentMode = CCText.AlignmentMode.Right;
			saldoActual.FontColor = MyColors.barGray;
			horSaldoActual.AddChildren(saldoActual);
			horContenido.AddChildren(horSaldoActual);

			horSaldoActual = MyGameObject.Instantiate<HorizontalStack>();
			labelSaldoActual = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			labelSaldoActual.create(p.getEtiqueta("labelSaldoRestante").valor, menu.ActualDimentions.x * 0.55f, -0.025f, 0);
			labelSaldoActual.FontColor = MyColors.darkGrayText;
			horSaldoActual.AddChildren(labelSaldoActual);
			CybenoBlackTextBox restanteLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
			// The initial remainder assumes an amount of zero: balance minus service cost only.
			restanteLabel.create(string.Format("{0} {1}", moneda, (saldoDisponible - costoPasaSaldo).ToString("0.00")), menu.ActualDimentions.x * 0.3f , 0, -0.01f);
			restanteLabel.FontColor = MyColors.barGray;
			restanteLabel.AligmentMode = CCText.AlignmentMode.Right;
			horSaldoActual.AddChildren(restanteLabel);
			horContenido.AddChildren(horSaldoActual);

			// Recomputes the summary only when every amount validator passes, so an invalid entry
			// keeps the previous figures. With a balance of 20, a cost of 1 and an amount of 5,
			// the transfer label shows 5.00 and the remainder 14.00.
			monto.LostFocus += delegate {
				if(formulario.validateFormElement(monto)){
					float mon = 0;
					float.TryParse(monto.Text, out mon);
					montoATransferirLabel.Text = string.Format("{0} {1}", moneda, mon.ToString("0.00"));
					restanteLabel.Text = string.Format("{0} {1}", moneda, (saldoDisponible - mon - costoPasaSaldo).ToString("0.00"));
				}
			};

			MyColorButton buttonGuardar = MyGameObject.Instantiate<MyColorButton>();
			buttonGuardar.create(p.getEtiqueta("botonGuardarPasaSaldo").valor, MyColorButton.ButtonColor.Green, 0.74f);
			buttonGuardar.MarginProperty.Top = 0.1f;
			// Halves the button's default width.
			buttonGuardar.ActualDimentions = new Vector3(buttonGuardar.ActualDimentions.x * 0.5f, buttonGuardar.ActualDimentions.y, buttonGuardar.ActualDimentions.z);
			buttonGuardar.TapEvent += delegate {
				// Validates both inputs before building the confirmation text.
				if(formulario.isValid()){
					float mon = 0;
					float.TryParse(monto.Text, out mon);
					string descripcion = p.getEtiqueta("confirmacionLabel").valor;
					// The confirmation label's @monto and @numero placeholders are replaced with
					// the formatted amount and the typed number.
					descripcion = descripcion.Replace("@monto", string.Format("{0} {1}", moneda, mon.ToString("0.00")));
					descripcion = descripcion.Replace("@numero", numero.Text);
					MyMessageBox respuesta = MyMessageBox.Question(descripcion);
					respuesta.Callback+= delegate (bool response) {
					    if (response)
					    {
                            // The URL receives the raw amount text, not the two-decimal value
                            // shown in the confirmation.
                            new RequestPasaSaldo(Urls.getUrlPasaSaldo(Session.codPais, Session.telefono, numero.Text, monto.Text), delegate
                           {
                                // Back navigation happens only inside the transfer request's
                                // callback, and only when Navigation.CanNavigateBack is true.
                                if (Navigation.CanNavigateBack)
                                {
                                    Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                }
                            }, p.getEtiqueta("cargandoLabel").valor);  
					    }
					};
				}else{
					// Only the first failing validator's message is shown.
					MyMessageBox.Notification(formulario.getFirstErrorMessage(), "Aceptar", "Cybeno");
				}
			};

			horContenido.AddChildren(buttonGuardar);

			// The content takes 80% of the page width.
			horContenido.ActualDimentions = new Vector3(ActualDimentions.x * 0.8f, 0.3f, horContenido.ActualDimentions.z);
			horContenido.MarginProperty.Top = -0.12f;
			menu.Add(horContenido);
			this.AddChildren(menu);
			this.correctCenter(false);
		}
	}
}
