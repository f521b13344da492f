/*
 * Builds the top-up page: a description, a one-row amount form and a green send button, all placed
 * in a Menu that becomes the page's child. Two flows exist, chosen by Session.codPais. In the 507
 * flow the form is built only after a scoring request answers, the amount is picked from a
 * dropdown of server options, and the send goes to the top-up SOS URL by option id. In the other
 * flow the amount is typed into a numeric input, checked against the session minimum and maximum,
 * and sent as a value to the recarga SOS URL.
 */
using System;
using System.Collections.Generic;
using BaseDropDown = Scripts.Controls.BaseDropDown;
using DropDownOption = Scripts.Controls.BaseDropDown.DropDownOption;
using MyColorButton = Scripts.Controls.MyColorButton;
using MyMessageBox = Scripts.Controls.MyMessageBox;
using MyCybenoTextInput = Scripts.Controls.MyCybenoTextInput;
using UnityEngine;
using Scripts.Controls;
using Gui3D.Controls;
using Gui3D.Base;
using static Bootstrap;
using Scripts.MyLibs;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
    /// <summary>
    /// Page whose whole layout is produced by create; the constructor does nothing.
    /// </summary>
    public class RecargasSOS : MyPage
    {
        /// <summary>
        /// Width passed to the amount label's create call, shared by both flows.
        /// </summary>
        private readonly float colWidth = 0.22f;

        public RecargasSOS()
        {   
        }

        public void create()
        {
            // All visible texts come from this screen model by label key, so each key used below
            // must exist for the recargaSOS screen.
            PantallaModel p = new PantallaModel(CodPantalla.recargaSOS);
            init(p.getEtiqueta("titulo").valor);


            Menu menu = Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            CybenoBlackTextBox descripcionAfiliado = Instantiate<CybenoBlackTextBox>();
            descripcionAfiliado.create(p.getEtiqueta("descripcionRecargaSos").valor, Helpers.getScreenWorldDimentions().x, 0.05f, 0.04f);
            descripcionAfiliado.AligmentMode = CCText.AlignmentMode.Justify;
            descripcionAfiliado.MarginProperty.Top = 0.18f;
            descripcionAfiliado.FontColor = MyColors.grayText;
            // Keeps the label's own height and narrows it to 80% of the page width.
            descripcionAfiliado.ActualDimentions = new Vector3(ActualDimentions.x * 0.8f, descripcionAfiliado.ActualDimentions.y);
            descripcionAfiliado.MarginProperty.Bottom = 0.18f;

            // Left alignment applied only to the label's cell at (0,1); the input cell at (1,1)
            // gets no setting.
            StaticGrid.ChildrenSetting acs = new StaticGrid.ChildrenSetting();
            acs.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;

            StaticGrid formGrid = Instantiate<StaticGrid>();
            // Two by two grid, of which only the second row is filled: label in column 0, input
            // stack in column 1.
            formGrid.create(2, 2);
            Form formulario = new Form();

            CybenoBlackTextBox lblMonto = Instantiate<CybenoBlackTextBox>();
            lblMonto.create(p.getEtiqueta("labelMonto").valor, colWidth, 0f, 0f);
            lblMonto.FontSize = 0.08f;
            lblMonto.AligmentMode = CCText.AlignmentMode.Left;
            lblMonto.MarginProperty.Right = 0.08f;
            lblMonto.MarginProperty.Left = 0.08f;
            lblMonto.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            lblMonto.FontColor = MyColors.grayText;
            formGrid.addChildren(0, 1, lblMonto);
            formGrid.addChildrenSetting(0, 1, acs);

            HorizontalStack hs = Instantiate<HorizontalStack>();

            // Created in both flows, but only the second flow adds it to the layout; in the 507
            // flow it serves only as the key the validator is registered under.
            MyCybenoTextInput monto = Instantiate<MyCybenoTextInput>();
            monto.create(MyCybenoTextInput.BackgroundColor.Gray);
            monto.InputTypeProperty = TextInput.InputType.Numeric;
            monto.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
            monto.FontColor = MyColors.grayText;

            if (Session.codPais == 507) // panama
            {
                RequestScoringSos request = null;
                // Declared as null first so the callback lambda can read request.rootObject from
                // the same variable once the response arrives.
                request = new RequestScoringSos(Urls.getUrlScoringSos(), () =>
                {
                    RequestScoringSos.RootObject r = request.rootObject as RequestScoringSos.RootObject;

                    // Any result code in this list sends the user back instead of showing the
                    // form, so menu, grid and button are never added to the page in that case.
                    if (!r.mensaje.codResultado.Equals("-8701") && !r.mensaje.codResultado.Equals("-8702") &&
                        !r.mensaje.codResultado.Equals("-8703") && !r.mensaje.codResultado.Equals("-8704") &&
                        !r.mensaje.codResultado.Equals("-8705") && !r.mensaje.codResultado.Equals("-8706") &&
                        !r.mensaje.codResultado.Equals("-8707") && !r.mensaje.codResultado.Equals("-8708") &&
                        !r.mensaje.codResultado.Equals("-8709") && !r.mensaje.codResultado.Equals("-8799") && !r.mensaje.codResultado.Equals("-8403"))
                    {
                        List<DropDownOption> opciones = new List<DropDownOption>();
                        // Placeholder entry with an empty key; the validator treats an empty
                        // chosen key as no selection.
                        opciones.Add(new DropDownOption(string.Empty, "Seleccionar Monto"));

                        foreach (RequestScoringSos.OpcionesSOS opcionSOS in r.opcionesSOS)
                        {
                            // Each option's key is the numeric id as text and its label is the
                            // currency followed by the formatted amount, e.g. id 3 with currency
                            // "USD" and "5.00" gives key "3" and label "USD 5.00".
                            opciones.Add(new DropDownOption(opcionSOS.id + string.Empty, r.currency + " " + opcionSOS.montoFormateado));
                        }

                        SingleSpriteDropDown dropDownMonto = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(opciones, "1", null, BaseDropDown.ButtonConfiguration.RegularBlue);
                        dropDownMonto.labelColor = MyColors.grayText;
                        dropDownMonto.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS + 0.03f;
                        // Selects the placeholder so the form starts invalid until a real amount
                        // is chosen.
                        dropDownMonto.setKey(string.Empty);
                        hs.AddChildren(dropDownMonto);

                        EmptySpace emptySpace = Instantiate<EmptySpace>();
                        emptySpace.ActualDimentions = new Vector3(0.1f, 0.1f, 0f);
                        emptySpace.MarginProperty.Left = 0.03f;
                        hs.AddChildren(emptySpace);

                        formGrid.addChildren(1, 1, hs);
                        // Both values are captured by the validator and the tap handler; the
                        // validator fills them, so they hold the chosen option only after isValid
                        // has run.
                        string valorMonto = string.Empty;
                        int montoId = 0;
                        // Checks the dropdown, not the text input: an empty key shows
                        // errorCampoVacio and fails; otherwise it stores the shown label and the
                        // id parsed from the key.
                        formulario.addValidator(monto, new CustomValidator(delegate ()
                        {
                            float minimo = 0;
                            float maximo = 0;
                            float.TryParse(Session.montoMinRecargaSOS, out minimo);
                            float.TryParse(Session.montoMaxRecargaSOS, out maximo);

                            if (dropDownMonto.chosenKey.Trim() == string.Empty)
                            {
                                MyMessageBox.Notification(p.getEtiqueta("errorCampoVacio").valor);
                                return false;
                            }
                            else
                            {
                                valorMonto = dropDownMonto.ChosenValue;
                                // A key that is not an integer leaves montoId at 0, since TryParse
                                // writes 0 on failure.
                                int.TryParse(dropDownMonto.chosenKey, out montoId);
                                return true;
                            }
                        }, string.Empty));

                        MyColorButton botonEnviarRecarga = Instantiate<MyColorButton>();
                        botonEnviarRecarga.create(p.getEtiqueta("botonEnviarRecarga").valor, MyColorButton.ButtonColor.Green, 0.54f);
                        botonEnviarRecarga.TapEvent += delegate (MyGameObject sender, EventArgs e) {
                            if (formulario.isValid())
                            {
                                // The question text substitutes @monto with the dropdown label and
                                // @numero with the session phone; the request is made only when
                                // the user answers yes.
                                MyMessageBox.Question(p.getEtiqueta("labelPreguntaMonto").valor.Replace("@monto", valorMonto).Replace("@numero", Session.telefono)).Callback += delegate (bool response)
                                {
                                    if (response)
                                    {
                                        RequestTopUpSos requestTopUpSos = null;
                                        // The id goes into the URL; the returned page index
                                        // navigation runs right after the request is constructed,
                                        // not inside its callback.
                                        requestTopUpSos = new RequestTopUpSos(Urls.getUrlTopUpSos(montoId.ToString()), () =>
                                        {
                                            RequestTopUpSos.RootObject rr = request.rootObject as RequestTopUpSos.RootObject;
                                        }, p.getEtiqueta("labelLoading").valor);

                                        if (Navigation.CanNavigateBack) Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                    }
                                };
                            }
                            else
                            {
                                // Shown only when non-blank; the validators here pass an empty
                                // message and post their own notifications instead.
                                string msg = formulario.getFirstErrorMessage();
                                if (msg.Trim().Length > 0)
                                {
                                    MyMessageBox.Notification(msg);
                                }
                            }
                        };
                        botonEnviarRecarga.MarginProperty.Top = 0.07f;

                        menu.Add(descripcionAfiliado);
                        menu.Add(formGrid);
                        menu.Add(botonEnviarRecarga);
                        this.AddChildren(menu);
                        this.correctCenter(false);
                    }
                    else
                    {
                        // Blocked result codes end here, returning to the configured page without
                        // building any content.
                        if (Navigation.CanNavigateBack) Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                    }
                });
            }

            else
            {
                // Second flow: the free text amount input sits in the stack, followed by a small
                // spacer.
                hs.AddChildren(monto);

                EmptySpace emptySpace = Instantiate<EmptySpace>();
                emptySpace.ActualDimentions = new Vector3(0.1f, 0.1f, 0f);
                emptySpace.MarginProperty.Left = 0.03f;
                hs.AddChildren(emptySpace);

                formGrid.addChildren(1, 1, hs);
                // Filled by the validator's TryParse and then read by the tap handler, so the
                // question and the request rely on isValid having run first.
                float valorMonto = 0;
                formulario.addValidator(monto, new CustomValidator(delegate ()
                {
                    // Unparsable session limits stay 0, since TryParse writes 0 on failure; with a
                    // maximum of 0 every positive amount fails the maximum check.
                    float minimo = 0;
                    float maximo = 0;
                    float.TryParse(Session.montoMinRecargaSOS, out minimo);
                    float.TryParse(Session.montoMaxRecargaSOS, out maximo);

                    if (monto.Text.Trim().Length == 0)
                    {
                        MyMessageBox.Notification(p.getEtiqueta("errorCampoVacio").valor);
                        return false;
                    }
                    else if (float.TryParse(monto.Text, out valorMonto))
                    {
                        if (valorMonto <= 0)
                        {
                            MyMessageBox.Notification(p.getEtiqueta("errorMontoCero").valor);
                            return false;
                        }
                        else if (valorMonto < minimo)
                        {
                            MyMessageBox.Notification(p.getEtiqueta("errorMontoMinimo").valor.Replace("@minimo", minimo.ToString("0.00")));
                            return false;
                        }
                        else if (valorMonto > maximo)
                        {
                            MyMessageBox.Notification(p.getEtiqueta("errorMontoMaximo").valor.Replace("@maximo", maximo.ToString("0.00")));
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        MyMessageBox.Notification(p.getEtiqueta("errorMonto").valor);
                        return false;
                    }
                }, string.Empty));


                MyColorButton botonEnviarRecarga = Instantiate<MyColorButton>();
                botonEnviarRecarga.create(p.getEtiqueta("botonEnviarRecarga").valor, MyColorButton.ButtonColor.Green, 0.54f);
                botonEnviarRecarga.TapEvent += delegate (MyGameObject sender, EventArgs e) {
                    if (formulario.isValid())
                    {
                        // Amount shown with two decimals, e.g. 12.5 becomes "12.50".
                        MyMessageBox.Question(p.getEtiqueta("labelPreguntaMonto").valor.Replace("@monto", valorMonto.ToString("0.00")).Replace("@numero", Session.telefono)).Callback += delegate (bool response)
                        {
                            if (response)
                            {
                                // Here the return navigation waits for the request's callback,
                                // unlike the 507 flow.
                                RequestRecargaSOS requestRecargaSOS = new RequestRecargaSOS(Urls.getUrlRecargaSos(valorMonto), () =>
                                {
                                    if (Navigation.CanNavigateBack) Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                }, p.getEtiqueta("labelLoading").valor);
                            }
                        };

                    }
                    else
                    {
                        string msg = formulario.getFirstErrorMessage();
                        if (msg.Trim().Length > 0)
                        {
                            MyMessageBox.Notification(msg);
                        }
                    }
                };

                botonEnviarRecarga.MarginProperty.Top = 0.07f;

                menu.Add(descripcionAfiliado);
                menu.Add(formGrid);
                menu.Add(botonEnviarRecarga);
                this.AddChildren(menu);
                this.correctCenter(false);
            }                    
        }
    }
}
