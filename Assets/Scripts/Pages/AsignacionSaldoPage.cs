/*
 * Builds the form that assigns part of the available balance to one line of a group, then calls
 * the assignment service. The page stacks an explanatory text, the current balance, a line-number
 * input and an amount input with a save button inside one Menu. A Form holds validators for both
 * inputs. Each validator is a lambda over the inputs and the received rootObject, so it reads the
 * current text only when the button asks the form whether it is valid. The service is called only
 * after the form passes and the user confirms the dialog, and success navigates back.
 */
using Gui3D;
using Gui3D.Base;
using Gui3D.Controls;
using static Bootstrap;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Scripts.Pages
{
    /// <summary>
    /// Página para asignación de saldo
    /// </summary>
    public class AsignacionSaldoPage : MyPage
    {
        public AsignacionSaldoPage()
            : base()
        {

        }

        /// <summary>
        /// create must run before the page is shown: init sets the title, and every control is
        /// sized from this.ActualDimentions, so the menu and rows take the page width.
        /// </summary>
        public void create(string tituloPagina, RequestPlanesAlaMedidaObtenerGrupos.RootObject rootObject)
        {
            init(tituloPagina);

            Form formulario = new Form();

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            EmptySpace esp = MyGameObject.Instantiate<EmptySpace>();
            esp.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(esp);

            // Every label and message on this page comes from the planesAlaMedida screen through
            // p.getEtiqueta, so text changes belong there and not in this code.
            PantallaModel p = new PantallaModel(CodPantalla.planesAlaMedida);

            CybenoBlackTextBox informacionAsignacion = MyGameObject.Instantiate<CybenoBlackTextBox>();
            informacionAsignacion.create(p.getEtiqueta("informacionAsignacion").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES * 0.5f, Margins.MARGIN_RIGHT_PAGES * 0.5f);
            informacionAsignacion.FontSize = 0.065f;
            informacionAsignacion.AligmentMode = CCText.AlignmentMode.Justify;
            informacionAsignacion.FontColor = MyColors.grayText;
            informacionAsignacion.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST;
            informacionAsignacion.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            menu.Add(informacionAsignacion);

            // Saldo Actual
            HorizontalStack hsGridcell = MyGameObject.Instantiate<HorizontalStack>();

            CybenoBlackBoldTextBox labelInfoSaldo = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            labelInfoSaldo.create(p.getEtiqueta("labelSaldoActual").valor, this.ActualDimentions.x *0.5f, Margins.MARGIN_LEFT_PAGES * 0.35f, Margins.MARGIN_RIGHT_PAGES * 0.5f);
            labelInfoSaldo.FontSize = 0.065f;
            labelInfoSaldo.AligmentMode = CCText.AlignmentMode.Left;
            labelInfoSaldo.FontColor = MyColors.grayText;
            labelInfoSaldo.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            hsGridcell.AddChildren(labelInfoSaldo);

            CybenoBlackBoldTextBox infoSaldo = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            // When saldoDisponibleAsignacionSaldos has no value the balance shows as "$0.00"; with
            // 1234.5 the format "#0.00" gives "$1234.50".
            infoSaldo.create("$" + (rootObject.saldoDisponibleAsignacionSaldos.HasValue ? rootObject.saldoDisponibleAsignacionSaldos.Value.ToString("#0.00") : "0.00"), this.ActualDimentions.x * 0.5f, Margins.MARGIN_LEFT_PAGES * 0.5f, Margins.MARGIN_RIGHT_PAGES * 0.45f);
            infoSaldo.FontSize = 0.065f;
            infoSaldo.AligmentMode = CCText.AlignmentMode.Right;
            infoSaldo.FontColor = MyColors.grayText;
            infoSaldo.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            hsGridcell.AddChildren(infoSaldo);
            hsGridcell.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;

            menu.Add(hsGridcell);

            // Linea
            hsGridcell = MyGameObject.Instantiate<HorizontalStack>();

            labelInfoSaldo = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            labelInfoSaldo.create(p.getEtiqueta("labelLinea").valor, this.ActualDimentions.x * 0.4f, Margins.MARGIN_LEFT_PAGES * 0.25f, Margins.MARGIN_RIGHT_PAGES * 0.15f);
            labelInfoSaldo.FontSize = 0.065f;
            labelInfoSaldo.AligmentMode = CCText.AlignmentMode.Left;
            labelInfoSaldo.FontColor = MyColors.grayText;
            labelInfoSaldo.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            hsGridcell.AddChildren(labelInfoSaldo);

            MyCybenoTextInput lineasDisponibles = MyGameObject.Instantiate<MyCybenoTextInput>();
            lineasDisponibles.create(MyCybenoTextInput.BackgroundColor.Gray);
            // The Numeric input type only affects which keyboard is offered; the validators below
            // still decide whether the number entered is accepted.
            lineasDisponibles.InputTypeProperty = Gui3D.Base.TextInput.InputType.Numeric;
            lineasDisponibles.MarginProperty.Right = Margins.MARGIN_RIGHT_PAGES * 0.25f;
            lineasDisponibles.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;

            // Validators for one input are attached in order, and the first failing message is
            // what getFirstErrorMessage shows when the button is tapped.
            formulario.addValidator(lineasDisponibles, new RequiredValidator(p.getEtiqueta("mensajeLineaRequerida").valor));
            formulario.addValidator(lineasDisponibles, new CustomValidator(() =>
            {
                // This check passes only when a group list exists and the typed line differs from
                // Session.telefono; with a null or empty group list it fails, so the form cannot
                // pass without group data.
                if (rootObject.grupoPlanMedida != null && rootObject.grupoPlanMedida.Count > 0)
                {
                    return !(lineasDisponibles.Text.Equals(Session.telefono));
                }
                return false;
            }, p.getEtiqueta("mensajeLineaPiloto").valor));
            formulario.addValidator(lineasDisponibles, new CustomValidator(() =>
            {
                if (rootObject.grupoPlanMedida != null && rootObject.grupoPlanMedida.Count > 0)
                {
                    // The typed line must match exactly one telefono in the first group's
                    // detalleNumero; zero matches or a number listed twice both fail with the
                    // "incorrect line" message.
                    return rootObject.grupoPlanMedida[0].detalleNumero.Count(x => x.telefono.Equals(lineasDisponibles.Text)) == 1;
                }
                return false;
            }, p.getEtiqueta("mensajeLineaIncorrecta").valor));

            hsGridcell.AddChildren(lineasDisponibles);
            hsGridcell.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;

            menu.Add(hsGridcell);

            // Saldo a asignar
            VerticalStack vsSaldoAsignar = MyGameObject.Instantiate<VerticalStack>();

            HorizontalStack fieldStack = MyGameObject.Instantiate<HorizontalStack>();

            labelInfoSaldo = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            labelInfoSaldo.create(p.getEtiqueta("labelSaldoaAsignar").valor, this.ActualDimentions.x * 0.4f, Margins.MARGIN_LEFT_PAGES * 0.25f, Margins.MARGIN_RIGHT_PAGES * 0.15f);
            labelInfoSaldo.FontSize = 0.065f;
            labelInfoSaldo.AligmentMode = CCText.AlignmentMode.Left;
            labelInfoSaldo.FontColor = MyColors.grayText;
            labelInfoSaldo.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            fieldStack.AddChildren(labelInfoSaldo);

            MyCybenoTextInput input = MyGameObject.Instantiate<MyCybenoTextInput>();
            input.create(MyCybenoTextInput.BackgroundColor.Gray);
            input.AligmentMode = CCText.AlignmentMode.Center;
            input.FontColor = MyColors.grayText;
            input.MarginProperty.Right = Margins.MARGIN_RIGHT_PAGES * 0.25f;
            input.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            input.InputTypeProperty = Gui3D.Base.TextInput.InputType.NumbersAndPunctuation;
            // On losing focus the amount is rewritten with two decimals in the invariant culture:
            // "12.5" becomes "12.50". Text that does not parse, such as "abc" or "12,5", leaves
            // valor at 0 and becomes "0.00", which the non-zero check below then rejects.
            input.LostFocus += (Gui3D.Base.TextInput sender) =>
            {
                float valor = 0;
                float.TryParse(sender.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out valor);
                sender.Text = valor.ToString("#0.00", CultureInfo.InvariantCulture);
            };

            formulario.addValidator(input, new RequiredValidator(p.getEtiqueta("mensajeSaldoVacio").valor));
            // Blank text fails here as well as in the required check, and any parsed amount of
            // exactly zero fails, so "0.00" never reaches the service.
            formulario.addValidator(input, new CustomValidator(() =>
            {
                if (input.Text.Trim().Length == 0)
                {
                    return false;
                }
                // The text is read with the invariant culture, matching the dot the focus handler writes.
                float monto;
                return float.TryParse(input.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out monto) && (monto != 0);
            }, p.getEtiqueta("mensajeSaldoVacio").valor));
            formulario.addValidator(input, new CustomValidator(() =>
            {
                if (input.Text.Trim().Length == 0)
                {
                    return false;
                }
                float monto;
                if (!float.TryParse(input.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out monto))
                {
                    return false;
                }
                // The amount is compared with the available balance, or with -1 when no balance
                // was received. With a balance of 50.00, "50.00" passes and "60.00" fails.
                return monto <= (rootObject.saldoDisponibleAsignacionSaldos.HasValue ? rootObject.saldoDisponibleAsignacionSaldos.Value : -1);
            }, p.getEtiqueta("mensajeSaldoExcedente").valor));

            fieldStack.AddChildren(input);
            // The row takes the menu's full width and the amount input's height, so the label and
            // input sit on one line of that size.
            fieldStack.ActualDimentions = new Vector3(menu.ActualDimentions.x, input.ActualDimentions.y, 0.01f);
            vsSaldoAsignar.AddChildren(fieldStack);

            // Boton guardar
            MyColorButton myColorButton = MyGameObject.Instantiate<MyColorButton>();
            myColorButton.create(p.getEtiqueta("botonGuardar").valor, MyColorButton.ButtonColor.Green, 0.74f);
            myColorButton.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            myColorButton.TapEvent += (MyGameObject sender, EventArgs e) =>
            {
                // isValid runs every validator lambda at tap time, so it sees the text the user
                // has typed by then, not the text present when the page was built.
                if (formulario.isValid())
                {
                    // float.Parse here relies on the validators having already parsed this same
                    // text with the same culture and style.
                    float valor = float.Parse(input.Text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    // The confirmation label's @valor placeholder gets the amount with a "$ "
                    // prefix and two decimals, and @telefono gets the typed line.
                    MyMessageBox.Question(p.getEtiqueta("mensajeConfirmacionAsignacion").valor.Replace("@valor", "$ " + valor.ToString("#0.00")).Replace("@telefono", lineasDisponibles.Text)).Callback +=
                        (bool response) =>
                        {
                            // Only a positive answer sends the request; the line and amount go
                            // into the URL, and the loading label is shown while it runs.
                            if (response)
                            {
                                // Llamada al servicio.
                                new RequestPlanesAlaMedidaAsignarSaldo(Urls.getUrlPlanesAlaMedidaAsignacionSaldo(lineasDisponibles.Text, valor), () =>
                                {
                                    // On completion the app returns to the page index stored in
                                    // Script.NavigateBackToPageIndex instead of just the previous
                                    // page.
                                    Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex);
                                }, p.getEtiqueta("mensajeCargando").valor);
                            }
                        };
                }
                else
                {
                    // On a failed form only the first error message is shown, in a notification
                    // with a fixed "Aceptar" button.
                    MyMessageBox.Notification(formulario.getFirstErrorMessage(), "Aceptar", "Cybeno");
                }
            };

            vsSaldoAsignar.AddChildren(myColorButton);
            vsSaldoAsignar.ActualDimentions = new Vector3(menu.ActualDimentions.x, vsSaldoAsignar.ActualDimentions.y, 0.01f);
            menu.Add(vsSaldoAsignar);

            this.AddChildren(menu);
            // correctCenter runs after the menu is added so it positions the finished content.
            this.correctCenter();
        }
    }
}
