/*
 * Lets the user move balance from the money side of a saldoDatosPortar record to the data side, or
 * back, with tipo picking the direction. create lays out a header, a stack of row captions, two
 * value columns around a swap button, and a confirm button. createLeftColumn and createRightColumn
 * read tipo to decide which column gets the numeric input and which gets labelChange. Leaving the
 * input runs a calculation request that fills labelChange and both totals. The confirm button
 * sends the change request, and the swap button animates, flips tipo and rebuilds both columns.
 */
using static Bootstrap;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Globalization;
using UnityEngine;

namespace Scripts.Pages
{
    /// <summary>
    /// Holds state shared by create, the two column builders and the handlers; inputChange,
    /// labelChange and both totals are replaced each time the columns are rebuilt.
    /// </summary>
    public class SmartControl : MyPage
    {
        /// <summary>
        /// Every caption and message on the page is read through p.getEtiqueta by key; p is only
        /// assigned in create, so the builders and handlers need create to have run first.
        /// </summary>
        private PantallaModel p;
        /// <summary>
        /// Starts as VozADatos in create and is flipped only in switchCompleted; it is read to
        /// build columns and format messages, and is cast to int for both request URLs.
        /// </summary>
        private Tipo tipo;
        private readonly float fontSize = 0.06f;
        private readonly float leftMargin = 0.05f;
        /// <summary>
        /// Holds 30% of the page width while create builds the caption stack, then 21% for every
        /// column build after that, including rebuilds; with a width of 2.0 that is 0.6 and then
        /// 0.42.
        /// </summary>
        private float labelWidth;
        private readonly float animationTime = 0.25f;
        private VerticalStack leftColumn;
        private VerticalStack rightColumn;
        /// <summary>
        /// Set on the swap tap and cleared only in scaleUpCompleted, so taps during the shrink,
        /// rebuild or grow phases are ignored.
        /// </summary>
        private bool animationInProgress = false;
        /// <summary>
        /// The columns move by +0.5 and -0.5 on X during the swap, so they cross each other.
        /// </summary>
        private readonly float traslateX = 0.5f;
        private readonly float marginBottom = 0.085f;
        /// <summary>
        /// Always points to the latest input built, whichever column holds it; the confirm handler
        /// reads it at tap time.
        /// </summary>
        private MyCybenoTextInput inputChange;
        private CybenoBlackTextBox labelChange;
        /// <summary>
        /// labelLeftTotal always comes from createLeftColumn and so always shows the money total;
        /// labelRightTotal always shows the data total, whichever side each is drawn on after a
        /// swap.
        /// </summary>
        private CybenoBlackTextBox labelLeftTotal;
        private CybenoBlackTextBox labelRightTotal;
        private EmptySpace switchButton;
        /// <summary>
        /// Balance snapshot given to create and only assigned there; its amounts and units fill
        /// both columns and are the base that calculated credits are added to.
        /// </summary>
        private RequestGetSaldoDatoPortar.RootObject rootObject;
        /// <summary>
        /// The explicit values 1 and 2 are what (int)tipo sends to both URL builders.
        /// </summary>
        private enum Tipo
        {
            VozADatos = 1,
            DatosAVoz = 2
        }

        public SmartControl()
        {
        }

        /// <summary>
        /// Order matters here: p must exist before init and any caption, and tipo and rootObject
        /// must be set before the column builders, which branch on and read them.
        /// </summary>
        public void create(RequestGetSaldoDatoPortar.RootObject rootObject)
        {
            p = new PantallaModel(CodPantalla.smartControl);
            init(p.getEtiqueta("tituloSmartControl").valor);

            Menu m = Instantiate<Menu>();
            m.ActualDimentions = this.ActualDimentions;

            // Must be set before createLeftColumn and createRightColumn, which choose their layout
            // from it.
            this.tipo = Tipo.VozADatos;
            this.labelWidth = this.ActualDimentions.x * 0.3f;
            
            this.rootObject = rootObject;

            // Instruction text spans the page width between the page margins.
            CybenoBlackTextBox label = Instantiate<CybenoBlackTextBox>();
            label.create(p.getEtiqueta("etiquetaInstrucciones").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            label.MarginProperty.Bottom = 0.1f;
            label.FontColor = MyColors.blue;
            label.MarginProperty.Top = 0.05f;
            m.Add(label);

            HorizontalStack wrapper = Instantiate<HorizontalStack>();
            wrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            wrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;

            // Five row captions (blank title row, labelActual, a spacer, labelCambio, labelTotal),
            // one for each of the five rows every column builder adds.
            VerticalStack staticLabelsStack = Instantiate<VerticalStack>();
            staticLabelsStack.MarginProperty.Top = 0.09f;

            label = Instantiate<CybenoBlackTextBox>();
            label.create(" ", this.labelWidth, 0.05f , 0f);
            label.FontSize = fontSize;
            label.FontColor = MyColors.blue;
            staticLabelsStack.AddChildren(label);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(p.getEtiqueta("labelActual").valor, this.labelWidth, 0.05f, 0f);
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontSize = fontSize;
            label.FontColor = MyColors.blue;
            staticLabelsStack.AddChildren(label);

            // The larger 0.15 font makes this blank row taller, leaving room for the input row
            // beside it.
            label = Instantiate<CybenoBlackTextBox>();
            label.create(" ", this.labelWidth, 0.05f, 0f);
            label.FontSize = 0.15f;
            label.FontColor = MyColors.blue;
            staticLabelsStack.AddChildren(label);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(p.getEtiqueta("labelCambio").valor, this.labelWidth, 0.05f, 0f);
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontSize = fontSize;
            label.MarginProperty.Bottom = Margins.MARGIN_TOP;
            label.FontColor = MyColors.blue;
            staticLabelsStack.AddChildren(label);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(p.getEtiqueta("labelTotal").valor, this.labelWidth, 0.05f, 0f);
            label.MarginProperty.Top = Margins.MARGIN_TOP;
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontSize = fontSize;
            label.FontColor = MyColors.blue;
            staticLabelsStack.AddChildren(label);
            wrapper.AddChildren(staticLabelsStack);

            // Narrows the width for the value columns; the field keeps this value for later
            // rebuilds.
            this.labelWidth = this.ActualDimentions.x * 0.21f;
            this.leftColumn = Instantiate<VerticalStack>();
            // The builder only configures and fills the stack it is given; switchCompleted later
            // passes the opposite field to each builder.
            this.createLeftColumn(ref this.leftColumn);
            wrapper.AddChildren(this.leftColumn);
            
            // Also five items (switch plus four blanks), so its height tracks the caption stack
            // and the columns.
            VerticalStack switchContainer = Instantiate<VerticalStack>();
            EmptySpace switchBackground = Instantiate<EmptySpace>();
            switchBackground.ActualDimentions = Vector3.one * 0.1f;
            switchBackground.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

            // The icon is 0.8 of the 0.1 background, so 0.08; it is the part that rotates, while
            // taps are caught by the background.
            switchButton = Instantiate<EmptySpace>();
            switchButton.ActualDimentions = switchBackground.ActualDimentions * 0.8f;
            switchButton.setBackground("Textures/ElrevanTextures/Icons/iconIntercambio", true);
            switchBackground.AddChildren(switchButton);
            // The collider is made after the icon is added; the TapEvent below is attached to this
            // background.
            switchBackground.createColiderBackground();

            switchContainer.MarginProperty.Left = -0.03f;
            switchContainer.AddChildren(switchBackground);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(" ", this.labelWidth, 0f, 0f);
            label.FontSize = fontSize;
            label.MarginProperty.Top = 0.08f;
            label.FontColor = MyColors.blue;
            switchContainer.AddChildren(label);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(" ", this.labelWidth, 0f, 0f);
            label.FontSize = fontSize;
            label.FontColor = MyColors.blue;
            switchContainer.AddChildren(label);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(" ", this.labelWidth, 0f, 0f);
            label.FontSize = fontSize;
            label.FontColor = MyColors.blue;
            switchContainer.AddChildren(label);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(" ", this.labelWidth, 0f, 0f);
            label.FontSize = fontSize;
            label.FontColor = MyColors.blue;
            switchContainer.AddChildren(label);
            wrapper.AddChildren(switchContainer);

            this.rightColumn = Instantiate<VerticalStack>();
            this.createRightColumn(ref this.rightColumn);
            wrapper.AddChildren(this.rightColumn);
            // Forces the row to the full page width after its children have been added.
            wrapper.ActualDimentions = new Vector3(this.ActualDimentions.x, wrapper.ActualDimentions.y, wrapper.ActualDimentions.z);
            m.Add(wrapper);

            MyColorButton changeButton = Instantiate<MyColorButton>();
            changeButton.create(p.getEtiqueta("botonCambio").valor, MyColorButton.ButtonColor.Green, 0.74f);
            changeButton.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            // Validates the amount, asks for confirmation, then sends the change request.
            changeButton.TapEvent += (sender, e) =>
            {
                float cantidad = 0f;
                // A failed parse leaves cantidad at 0, which the check below rejects.
                float.TryParse(this.inputChange.Text.Trim(), out cantidad);

                // Requires both non-empty text and a positive amount; anything else only shows
                // errorCantidadRequerida.
                if(this.inputChange.Text.Trim().Length > 0 && cantidad > 0)
                {
                    MyMessageBox alert = null;
                    if (tipo == Tipo.VozADatos)
                    {
                        // For an amount of 12.5 the header's @valor becomes the moneda followed by
                        // 12.50; the footer's @valor takes labelChange.Text, the credit shown
                        // after the last calculation.
                        alert = MyMessageBox.Question(string.Format("{0} {1}", p.getEtiqueta("mensajeConfirmacionHeader").valor.Trim().Replace("@valor", string.Format("{0} {1}", this.rootObject.saldoDatosPortar.moneda, cantidad.ToString("0.00"))), p.getEtiqueta("mensajeConfirmacionFooter").valor.Trim().Replace("@valor", labelChange.Text)));
                    } else
                    {
                        // In this direction the amount comes first and the unidadMedida after it.
                        alert = MyMessageBox.Question(string.Format("{0} {1}", p.getEtiqueta("mensajeConfirmacionHeader").valor.Trim().Replace("@valor", string.Format("{0} {1}", cantidad.ToString("0.00"), this.rootObject.saldoDatosPortar.unidadMedida)), p.getEtiqueta("mensajeConfirmacionFooter").valor.Trim().Replace("@valor", labelChange.Text)));
                    }
                    alert.Callback += (r) =>
                    {
                        // r is true only when the user accepts the question.
                        if (r)
                        {
                            // The URL carries (int)tipo and cantidad; on success a notification is
                            // shown, and once it is dismissed the page navigates back to
                            // Script.NavigateBackToPageIndex if back navigation is possible.
                            RequestRealizarCambioPortabilidad request = new RequestRealizarCambioPortabilidad(MyLibs.Urls.getUrlRealizarAjustePortabilidad((int)tipo, cantidad), () =>
                            {
                                MyMessageBox.Notification(p.getEtiqueta("operacionExitosa").valor, "Aceptar", "Cybeno", null).Callback += (r2) =>
                                {
                                    if (Navigation.CanNavigateBack)
                                        Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
                                };
                            }, p.getEtiqueta("cambiandoLoading").valor);
                        }
                    };


                } else
                {
                    MyMessageBox.Notification(p.getEtiqueta("errorCantidadRequerida").valor, "Aceptar", "Cybeno");
                }
            };
            m.Add(changeButton);

            // Starts the swap: the icon rotates while both columns shrink and cross, and the rest
            // continues in switchCompleted.
            switchBackground.TapEvent += (sender, e) =>
            {
                if (animationInProgress)
                    return;

                this.animationInProgress = true;
                // Quarter-second 270 degree turn around the Z axis.
                LeanTween.rotateAround(this.switchButton.gameObject, new Vector3(0, 0, 1), 270f, this.animationTime);

                // Both columns shrink to 0.15 while moving in opposite directions over the same
                // 0.25 s.
                LeanTween.scale(this.leftColumn.gameObject, new Vector3(0.15f, 0.15f, 0.15f), this.animationTime);
                LeanTween.moveX(this.leftColumn.gameObject, this.traslateX, this.animationTime);
                LeanTween.moveX(this.rightColumn.gameObject, this.traslateX * -1, this.animationTime);
                // Only this tween carries the completion callback; all four share one duration, so
                // switchCompleted runs after the whole shrink. The wrapper goes in as the
                // completion parameter.
                LeanTween.scale(this.rightColumn.gameObject, new Vector3(0.15f, 0.15f, 0.15f), this.animationTime).setOnComplete(this.switchCompleted).setOnCompleteParam(new System.Collections.Hashtable() { { "wrapper", wrapper } });
            };
            this.AddChildren(m);
            // Runs after the Menu is attached, so centering covers the full content.
            this.correctCenter(false);
        }

        /// <summary>
        /// Clears both columns and resets their scale, flips tipo and rebuilds them, then grows
        /// them from zero back to full size.
        /// </summary>
        private void switchCompleted(object switchParams)
        {
            this.leftColumn.deleteAllChildren();
            this.rightColumn.deleteAllChildren();

            // The scale goes back to one before the rebuild, so the new children are laid out at
            // full size rather than at the shrunken 0.15.
            this.leftColumn.transform.localScale = Vector3.one;
            this.rightColumn.transform.localScale = Vector3.one;

            this.leftColumn.deactivateAll();
            this.rightColumn.deactivateAll();

            // After the flip, the leftColumn stack gets the data content and the rightColumn stack
            // the money content, and the following swap puts them back.
            if(this.tipo == Tipo.VozADatos)
            {
                this.tipo = Tipo.DatosAVoz;
                this.createRightColumn(ref this.leftColumn);
                this.createLeftColumn(ref this.rightColumn);
            }else
            {
                this.tipo = Tipo.VozADatos;
                this.createLeftColumn(ref this.leftColumn);
                this.createRightColumn(ref this.rightColumn);
            }
            
            // Centering runs on the rebuilt content while it is still at full scale, before the
            // columns are hidden for the grow animation.
            this.correctCenter(false);

            // Zero scale, then activation, so the new content appears growing from nothing instead
            // of popping in.
            this.leftColumn.transform.localScale = Vector3.zero;
            this.rightColumn.transform.localScale = Vector3.zero;

            this.leftColumn.activateAll();
            this.rightColumn.activateAll();

            LeanTween.scale(this.leftColumn.gameObject, new Vector3(1f, 1f, 1f), this.animationTime);
            // Completion is tied to the right column's tween, which has the same duration as the
            // left one.
            LeanTween.scale(this.rightColumn.gameObject, new Vector3(1f, 1f, 1f), this.animationTime).setOnComplete(scaleUpCompleted);
        }

        /// <summary>
        /// Last step of the swap; only after this can the switch be tapped again.
        /// </summary>
        private void scaleUpCompleted()
        {
            this.animationInProgress = false;
        }

        /// <summary>
        /// Builds the money column: title, current money, then either the input row (VozADatos) or
        /// labelChange, and finally labelLeftTotal.
        /// </summary>
        private void createLeftColumn(ref VerticalStack leftColumn)
        {
            leftColumn.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

            HorizontalStack hStack = Instantiate<HorizontalStack>();
            CybenoBlackTextBox label = Instantiate<CybenoBlackTextBox>();
            label.create(p.getEtiqueta("tituloVoz").valor, this.labelWidth, 0.027f, 0f);
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontSize = this.fontSize;
            label.FontColor = MyColors.blue;
            hStack.AddChildren(label);
            hStack.MarginProperty.Bottom = this.marginBottom;
            leftColumn.AddChildren(hStack);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(string.Format("{0} {1}", rootObject.saldoDatosPortar.moneda, rootObject.saldoDatosPortar.disponibleDinero),
                this.labelWidth, this.leftMargin, 0f);
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontSize = this.fontSize;
            label.FontColor = MyColors.grayText;
            leftColumn.AddChildren(label);
            
            label = Instantiate<CybenoBlackTextBox>();
            // In VozADatos money is the source, so this column takes the input; otherwise it shows
            // the credit.
            if(this.tipo == Tipo.VozADatos)
            {
                label.create(" ", this.labelWidth, this.leftMargin, 0f);
                label.AligmentMode = CCText.AlignmentMode.Left;
                label.FontColor = MyColors.grayText;
                // Blank spacer row, made tall by the 0.14 font.
                label.FontSize = 0.14f;
                label.FontColor = MyColors.grayText;
                leftColumn.AddChildren(label);

                hStack = Instantiate<HorizontalStack>();
                label = Instantiate<CybenoBlackTextBox>();
                label.create(string.Format("{0}", rootObject.saldoDatosPortar.moneda), this.fontSize);
                label.FontColor = MyColors.grayText;
                label.MarginProperty.Right = 0.01f;
                label.MarginProperty.Left = this.leftMargin;
                hStack.AddChildren(label);
                
                // Replaces inputChange; losing focus triggers the calculation request.
                this.inputChange = Instantiate<MyCybenoTextInput>();
                this.inputChange.create(MyCybenoTextInput.BackgroundColor.ExtraSmallGray);
                this.inputChange.InputTypeProperty = Gui3D.Base.TextInput.InputType.Numeric;
                this.inputChange.LostFocus += this.inputChangeLostFocus;
                this.inputChange.FontColor = MyColors.grayInput;
                hStack.AddChildren(this.inputChange);
                hStack.MarginProperty.Bottom = 0.017f;

                leftColumn.AddChildren(hStack);
            }else
            {
                label.create(" ", this.labelWidth * 0.8f, this.leftMargin, 0.0f);
                label.AligmentMode = CCText.AlignmentMode.Left;
                label.FontSize = 0.14f;
                label.FontColor = MyColors.grayText;
                leftColumn.AddChildren(label);

                this.labelChange = Instantiate<CybenoBlackTextBox>();
                // 0.0000.ToString("0.00") gives 0.00, so the row starts as the moneda followed by
                // 0.00 until a calculation fills it.
                this.labelChange.create(string.Format("{0} {1}", rootObject.saldoDatosPortar.moneda, 0.0000.ToString("0.00")),
                this.labelWidth, this.leftMargin, 0f);
                this.labelChange.AligmentMode = CCText.AlignmentMode.Center;
                this.labelChange.FontSize = fontSize;
                this.labelChange.FontColor = MyColors.grayText;
                this.labelChange.MarginProperty.Bottom = Margins.MARGIN_TOP;
                leftColumn.AddChildren(this.labelChange);
            }
            
            // Starts equal to the current money and is overwritten by inputChangeLostFocus.
            this.labelLeftTotal = Instantiate<CybenoBlackTextBox>();
            this.labelLeftTotal.create(string.Format("{0} {1}", rootObject.saldoDatosPortar.moneda, rootObject.saldoDatosPortar.disponibleDinero),
                this.labelWidth, this.leftMargin, 0f);
            this.labelLeftTotal.AligmentMode = CCText.AlignmentMode.Center;
            this.labelLeftTotal.FontSize = fontSize;
            this.labelLeftTotal.MarginProperty.Top = Margins.MARGIN_TOP;
            this.labelLeftTotal.FontColor = MyColors.grayText;
            leftColumn.AddChildren(this.labelLeftTotal);

            leftColumn.MarginProperty.Left = -0.03f;
        }

        /// <summary>
        /// Mirror of createLeftColumn for the data side: the input row goes here in DatosAVoz, and
        /// labelChange in VozADatos.
        /// </summary>
        private void createRightColumn(ref VerticalStack rightColumn)
        {
            rightColumn.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

            HorizontalStack hStack = Instantiate<HorizontalStack>();
            CybenoBlackTextBox label = Instantiate<CybenoBlackTextBox>();
            // The title is 0.05 narrower in DatosAVoz; with a column width of 0.42 it becomes
            // 0.37.
            label.create(p.getEtiqueta("tituloDatos").valor, (this.tipo == Tipo.DatosAVoz) ? this.labelWidth - 0.05f : this.labelWidth, this.leftMargin, 0.0f);
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontSize = this.fontSize;
            label.FontColor = MyColors.blue;
            hStack.MarginProperty.Bottom = this.marginBottom;
            hStack.AddChildren(label);
            rightColumn.AddChildren(hStack);

            label = Instantiate<CybenoBlackTextBox>();
            label.create(string.Format("{0} {1}", rootObject.saldoDatosPortar.disponibleDatos, rootObject.saldoDatosPortar.unidadMedida),
                this.labelWidth, this.leftMargin, 0f);
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontSize = this.fontSize;
            label.FontColor = MyColors.grayText;
            rightColumn.AddChildren(label);

            if (this.tipo == Tipo.VozADatos)
            {
                label = Instantiate<CybenoBlackTextBox>();
                label.create(" ", this.labelWidth * 0.8f, this.leftMargin, 0f);
                label.AligmentMode = CCText.AlignmentMode.Left;
                label.FontColor = MyColors.grayText;
                label.FontSize = 0.14f;
                rightColumn.AddChildren(label);

                this.labelChange = Instantiate<CybenoBlackTextBox>();
                // Starts as 0.00 followed by the unidadMedida until a calculation fills it.
                this.labelChange.create(string.Format("{0} {1}", 0.000.ToString("0.00"), rootObject.saldoDatosPortar.unidadMedida),
                this.labelWidth, this.leftMargin, 0f);
                this.labelChange.AligmentMode = CCText.AlignmentMode.Center;
                this.labelChange.FontSize = fontSize;
                this.labelChange.MarginProperty.Bottom = Margins.MARGIN_TOP;
                this.labelChange.FontColor = MyColors.grayText;
                rightColumn.AddChildren(this.labelChange);

            }else
            {
                label = Instantiate<CybenoBlackTextBox>();
                label.create(" ", this.labelWidth, this.leftMargin, 0f);
                label.AligmentMode = CCText.AlignmentMode.Left;
                label.FontColor = MyColors.grayText;
                label.FontSize = 0.14f;
                rightColumn.AddChildren(label);

                hStack = Instantiate<HorizontalStack>();
                // Here the input comes before the unit label, so the amount reads ahead of its
                // unit.
                this.inputChange = Instantiate<MyCybenoTextInput>();
                this.inputChange.create(MyCybenoTextInput.BackgroundColor.ExtraSmallGray);
                this.inputChange.InputTypeProperty = Gui3D.Base.TextInput.InputType.Numeric;
                this.inputChange.MarginProperty.Left = this.leftMargin;
                this.inputChange.LostFocus += this.inputChangeLostFocus;
                this.inputChange.FontColor = MyColors.grayText;
                hStack.AddChildren(this.inputChange);

                label = Instantiate<CybenoBlackTextBox>();
                label.create(string.Format("{0}", rootObject.saldoDatosPortar.unidadMedida), this.fontSize);
                label.FontColor = MyColors.grayText;
                hStack.AddChildren(label);
                hStack.MarginProperty.Bottom = 0.017f;

                rightColumn.AddChildren(hStack);
            }
            
            // Starts at the current data total; the calculation response overwrites it.
            this.labelRightTotal = Instantiate<CybenoBlackTextBox>();
            this.labelRightTotal.create(string.Format("{0} {1}", rootObject.saldoDatosPortar.disponibleDatos, rootObject.saldoDatosPortar.unidadMedida),
                this.labelWidth, this.leftMargin, 0f);
            this.labelRightTotal.FontColor = MyColors.grayText;
            this.labelRightTotal.AligmentMode = CCText.AlignmentMode.Center;
            this.labelRightTotal.FontSize = fontSize;
            this.labelRightTotal.MarginProperty.Top = Margins.MARGIN_TOP;
            this.labelRightTotal.FontColor = MyColors.grayText;
            rightColumn.AddChildren(this.labelRightTotal);

            rightColumn.MarginProperty.Left = -0.03f;
        }


        /// <summary>
        /// Normalises the typed amount, then asks the server what the change would produce and
        /// shows it in labelChange and both totals.
        /// </summary>
        private void inputChangeLostFocus(TextInput sender)
        {
            if(sender.Text.Trim().Length > 0)
            {
                
                float cantidad = 0f;
                float.TryParse(sender.Text, out cantidad);
                // The text is reformatted before validation, so 7 becomes 7.00, and unparseable
                // text becomes 0.00 and is then rejected.
                sender.Text = cantidad.ToString("0.00");

                // Zero or negative stops here without sending any request.
                if(cantidad <= 0)
                {
                    MyMessageBox.Notification(p.getEtiqueta("errorCantidadRequerida").valor, "Aceptar", "Cybeno");
                    return;
                }
                
                // Declared first so the callback closure can read it; the variable only holds the
                // request once the constructor has returned.
                RequestCalcularSaldoDatosPortar request = null;
                request = new RequestCalcularSaldoDatosPortar(MyLibs.Urls.getUrlCalcualrSaldoDatosPortar((int)this.tipo, cantidad), () =>
                {
                    // Guards against a callback that runs before the assignment above or with no
                    // parsed response; both cases clear the input and show the generic error.
                    if (request != null && request.rootObject != null)
                    {
                        Scripts.JsonModels.Operacion.RequestCalcularSaldoDatosPortar.RootObject r = (Scripts.JsonModels.Operacion.RequestCalcularSaldoDatosPortar.RootObject)request.rootObject;
                        if (r != null && r.aprovisionamientoPortacion != null)
                            {
                            float tragado = 0f;
                            // The credited amount is parsed with the invariant culture, so a
                            // decimal point is expected; a failed parse leaves tragado at 0.
                            float.TryParse(r.aprovisionamientoPortacion.cantidadAcreditar, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tragado);

                            // In VozADatos the money total shows the remainder and labelChange the
                            // credit. The data total adds tragado to the original disponibleDatos,
                            // e.g. 1.5 + 2.25 shows 3.75.
                            if (this.tipo == Tipo.VozADatos)
                            {
                                this.labelLeftTotal.Text = string.Format("{0} {1}", r.aprovisionamientoPortacion.unidadRestante, r.aprovisionamientoPortacion.cantidadRestante);
                                this.labelChange.Text = string.Format("{0} {1}", r.aprovisionamientoPortacion.cantidadAcreditar, r.aprovisionamientoPortacion.unidadAcreditar);

                                float disponibleRight = 0f;
                                float.TryParse(this.rootObject.saldoDatosPortar.disponibleDatos, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out disponibleRight);

                                this.labelRightTotal.Text = string.Format("{0} {1}", (tragado + disponibleRight).ToString("0.00"), r.aprovisionamientoPortacion.unidadAcreditar);
                            }
                            else
                            {
                                // Mirror for DatosAVoz: the data total shows the remainder, and
                                // the money total is disponibleDinero plus tragado, e.g. 10 + 4.5
                                // shows 14.50.
                                this.labelRightTotal.Text = string.Format("{0} {1}", r.aprovisionamientoPortacion.cantidadRestante, r.aprovisionamientoPortacion.unidadRestante);
                                this.labelChange.Text = string.Format("{0} {1}", r.aprovisionamientoPortacion.unidadAcreditar, r.aprovisionamientoPortacion.cantidadAcreditar);

                                float disponibleLeft = 0f;
                                float.TryParse(this.rootObject.saldoDatosPortar.disponibleDinero, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out disponibleLeft);

                                this.labelLeftTotal.Text = string.Format("{0} {1}", r.aprovisionamientoPortacion.unidadAcreditar, (disponibleLeft + tragado).ToString("0.00"));
                            }

                        }
                        else
                        {
                            // A response without aprovisionamientoPortacion clears the input; a
                            // notification is shown only when codResultado equals "0".
                            sender.Text = string.Empty;
                            if(r != null && r.mensaje != null && r.mensaje.codResultado != null && r.mensaje.codResultado.Equals("0"))
                            {
                                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
                            }
                        }
                    }
                    else
                    {
                        // No response object at all: the input is cleared and the generic error is
                        // always shown.
                        sender.Text = string.Empty;
                        MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
                    }
                }, p.getEtiqueta("calculandoLoading").valor);
            }
            else
            {
                // Leaving the input empty only shows the required-amount message and sends
                // nothing.
                MyMessageBox.Notification(p.getEtiqueta("errorCantidadRequerida").valor, "Aceptar", "Cybeno");
            }
        }
    }
}
