/*
 * Shows a paginated terms-and-conditions modal with a checkbox, a cancel button and an accept
 * button. create splits the text into fixed-size pages, then builds the close header, the white
 * content panel with the page text and optional arrows, the checkbox row and the button row, and
 * finishes with correctCenter. The checkbox is initialised from the shared FormsDataRegistroDTH
 * instance and written back on accept; wasChecked records the box state at the last accept tap.
 * The close and cancel controls only hide the popup when the box is checked now and was checked at
 * that tap, and otherwise destroy it. acceptCallback runs only when accept is tapped with the box
 * checked, and Escape destroys the popup in Update.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;
using System.Collections.Generic;

public class PopupTerminosYCondiciones : MyGameObject
{
    private readonly float width = Helpers.getScreenWorldDimentions().x * 0.85f;
    private readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.85f;
    private readonly float widthRatio = 0.91f;
    private readonly float fontSize = 0.048f;
    /// <summary>
    /// Page size in characters used by splitIntoPages.
    /// </summary>
    private readonly int charsPerPage = 1100;

	private BlackTransparentBackground background;
    private VerticalStack encabezadoPopup;
    private VerticalStack popUp;
    private string[] splitContent;
    /// <summary>
    /// Public field, but create overwrites it with its argument.
    /// </summary>
    public Action acceptCallback;
    private MyCheckbox chkTerminos;
    /// <summary>
    /// Index into splitContent. It starts at 0, so the first page is shown.
    /// </summary>
    private int currentPage;
    /// <summary>
    /// Stays false until the accept button is tapped, so before that, close and cancel always
    /// destroy.
    /// </summary>
    private bool wasChecked;

    /// <summary>
    /// Reads false before create has made the checkbox, and the setter does nothing until then.
    /// </summary>
    public bool isChecked
    {
        get
        {
            return chkTerminos != null ? chkTerminos.IsChecked : false;
        }

        set
        {
            if (chkTerminos != null)
            {
                chkTerminos.IsChecked = value;
            }
        }
    }

    public void create(Action acceptCallback, string titulo, string terminos, string labelCheckbox,
        string labelBotonAceptar, string labelBotonCancelar, string uncheckedError = "")
    {
        this.acceptCallback = acceptCallback;

        background = Instantiate<BlackTransparentBackground>();
        background.create(Helpers.getScreenWorldDimentions());
        background.BackgroundColor = MyColors.TransparentBlack;
        AddChildren(background);
        
        popUp = Instantiate<VerticalStack>();
        popUp.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
        // The popup is fixed at 85% of the screen on both axes, whatever the text length.
        popUp.ActualDimentions = new Vector3(width, maxHeight);
        popUp.setBackground(MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
        AddChildren(popUp);

        HorizontalStack encabezadoPopup = Instantiate<HorizontalStack>();
        encabezadoPopup.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
        encabezadoPopup.ActualDimentions = new Vector3(popUp.ActualDimentions.x * widthRatio, 0.06f);
        popUp.AddChildren(encabezadoPopup);

        var closeButton = Instantiate<EmptySpace>();
        closeButton.ActualDimentions = new Vector3(encabezadoPopup.ActualDimentions.y, encabezadoPopup.ActualDimentions.y, 0.1f);
        closeButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
        closeButton.createColiderBackground();
        // The top margin is half the side gutter that widthRatio leaves. For example, a popUp 8.5
        // wide gives 8.5 * 0.09 / 2 = 0.3825 on top and 0.19125 below.
        closeButton.MarginProperty.Top = popUp.ActualDimentions.x * (1f - widthRatio) / 2f;
        closeButton.MarginProperty.Bottom = closeButton.MarginProperty.Top / 2f;
        closeButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
        {
            // Hiding keeps the object and its checkbox state for reuse. Any other case removes the
            // popup entirely.
            if (isChecked && wasChecked)
            {
                Hidden = true;
            }
            else
            {
                Destroy(gameObject);
            }
                       
        };
        encabezadoPopup.AddChildren(closeButton);

        splitContent = splitIntoPages(terminos);
        VerticalStack contenidoPopup = Instantiate<VerticalStack>();
        // The height is the popup height minus the header strip and minus the top margin gutter
        // computed above.
        contenidoPopup.ActualDimentions = new Vector3(popUp.ActualDimentions.x * widthRatio,
            popUp.ActualDimentions.y - encabezadoPopup.ActualDimentions.y - popUp.ActualDimentions.x * (1f - widthRatio) * 0.5f);
        contenidoPopup.setBackground(Color.white);
        popUp.AddChildren(contenidoPopup);

        Menu textContainer = Instantiate<Menu>();
        // Leaves 0.35 below the text, exactly the 0.15 checkbox row plus the 0.2 button row.
        textContainer.ActualDimentions = new Vector3(contenidoPopup.ActualDimentions.x, contenidoPopup.ActualDimentions.y - 0.35f);
        textContainer.VerticalAlignment = VerticalStack.VerticalAligmentOption.Top;
        contenidoPopup.AddChildren(textContainer);

        CybenoBoldWhiteTextBox title = Instantiate<CybenoBoldWhiteTextBox>();
        title.create(titulo, fontSize);
        title.ActualDimentions = new Vector3(textContainer.ActualDimentions.x - 0.08f, fontSize * 2.3f);
        title.FontColor = MyColors.grayInput;
        textContainer.AddBeforeScroll(title);
        
        CybenoWhiteFormLabel txtContenido = Instantiate<CybenoWhiteFormLabel>();
        string text = splitContent[currentPage];
        txtContenido.create(text, title.ActualDimentions.x, 0f, 0.01f);
        // The body is at least fontSize * 25 = 1.2 tall, so a short last page does not shrink the
        // area.
        txtContenido.ActualDimentions = new Vector3(Mathf.Max(txtContenido.ActualDimentions.x, txtContenido.ccTextYellowDimentions.x),
            Mathf.Max(fontSize * 25, txtContenido.ccTextYellowDimentions.y));
        txtContenido.FontSize = this.fontSize;
        txtContenido.FontColor = MyColors.grayInput;
        textContainer.Add(txtContenido);

        // Page arrows are built only when the text spans more than one page.
        if (splitContent.Length > 1)
        {
            MyColorButton botonNext = null, botonBack = null;

            HorizontalStack botonesPagina = Instantiate<HorizontalStack>();
            botonesPagina.ActualDimentions = new Vector3(textContainer.ActualDimentions.x, 0.12f);
            botonesPagina.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            textContainer.Add(botonesPagina);

            botonBack = Instantiate<MyColorButton>();
            (botonBack as MyColorButton).create("<", MyColorButton.ButtonColor.EmptyBlue, 0.12f);
            botonBack.createColiderBackground();
            botonBack.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                // The index is pre-decremented before the lookup. With 3 pages, going back from
                // page 1 shows page 0 and hides the back arrow; the next arrow is always revealed
                // again. textContainer is re-laid out because the text height changed.
                if (currentPage > 0)
                {
                    txtContenido.Text = splitContent[--currentPage];

                    botonNext.Hidden = false;
                    if (currentPage == 0)
                    {
                        botonBack.Hidden = true;
                    }

                    textContainer.correctCenter();
                }
            };
            botonBack.MarginProperty = new MyGameObject.Margin(0.03f);
            // Hidden at first because the first page is shown.
            botonBack.Hidden = true;
            botonesPagina.AddChildren(botonBack);

            botonNext = Instantiate<MyColorButton>();
            (botonNext as MyColorButton).create(">", MyColorButton.ButtonColor.EmptyBlue, 0.12f);
            botonNext.createColiderBackground();
            botonNext.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                // This mirrors the back handler: with 3 pages, moving from page 1 to page 2 hides
                // the next arrow.
                if (currentPage < splitContent.Length - 1)
                {
                    txtContenido.Text = splitContent[++currentPage];

                    botonBack.Hidden = false;
                    if (currentPage == splitContent.Length - 1)
                    {
                        botonNext.Hidden = true;
                    }

                    textContainer.correctCenter();

                }
            };
            botonNext.MarginProperty = new MyGameObject.Margin(0.03f);
            botonesPagina.AddChildren(botonNext);
            // The whole arrow row is drawn at 72% scale.
            botonesPagina.transform.localScale = Vector3.one * 0.72f;
        }

        HorizontalStack checkBoxContainer = Instantiate<HorizontalStack>();
        checkBoxContainer.ActualDimentions = new Vector3(contenidoPopup.ActualDimentions.x, 0.15f);
        checkBoxContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
        checkBoxContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
        contenidoPopup.AddChildren(checkBoxContainer);

        chkTerminos = Instantiate<MyCheckbox>();
        chkTerminos.isResizable = true;
        chkTerminos.ActualDimentions = new Vector3(0.11f, 0.08f);
        chkTerminos.changeTextures("Textures/ElrevanTextures/Other/checkboxTrue", "Textures/ElrevanTextures/Other/checkboxFalse");
        // Restores the last stored acceptance, so reopening shows the previous choice.
        chkTerminos.IsChecked = FormsDataRegistroDTH.getInstance().terminosAceptados;
        checkBoxContainer.AddChildren(chkTerminos);

        CybenoWhiteFormLabel lblCheckbox = Instantiate<CybenoWhiteFormLabel>();
        lblCheckbox.create(labelCheckbox, checkBoxContainer.ActualDimentions.x * 0.6f, 0.05f, 0f);
        lblCheckbox.FontSize = this.fontSize;
        lblCheckbox.FontColor = MyColors.grayInput;
        checkBoxContainer.AddChildren(lblCheckbox);

        HorizontalStack botonesContainer = Instantiate<HorizontalStack>();
        botonesContainer.ActualDimentions = new Vector3(contenidoPopup.ActualDimentions.x, 0.2f);
        botonesContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
        botonesContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
        contenidoPopup.AddChildren(botonesContainer);

        MyColorButton botonCancelar = Instantiate<MyColorButton>();
        botonCancelar.create(labelBotonCancelar, MyColorButton.ButtonColor.Green, botonesContainer.ActualDimentions.x * 0.42f);
        botonCancelar.createColiderBackground();
        // Same hide-or-destroy rule as the close control.
        botonCancelar.TapEvent += delegate (MyGameObject sender, EventArgs e)
        {
            if (isChecked && wasChecked)
            {
                Hidden = true;
            }
            else
            {
                Destroy(gameObject);                
            }
        };
        botonesContainer.AddChildren(botonCancelar);

        MyColorButton botonAceptar = Instantiate<MyColorButton>();
        botonAceptar.create(labelBotonAceptar, MyColorButton.ButtonColor.Green, botonCancelar.ActualDimentions.x);
        botonAceptar.createColiderBackground();
        botonAceptar.MarginProperty.Left = 0.21f;
        // The handler sits on the accept button; a tap on it stores the checkbox state and either
        // warns or runs the callback.
        botonAceptar.TapEvent += delegate (MyGameObject sender, EventArgs e)
        {
            // The state is stored before the branch, so an unchecked accept also clears the stored
            // flag and wasChecked.
            FormsDataRegistroDTH.getInstance().terminosAceptados = chkTerminos.IsChecked;
            wasChecked = chkTerminos.IsChecked;
            if(chkTerminos.IsChecked==false){
                if (!string.IsNullOrEmpty(uncheckedError))
                {
                    MyMessageBox box = MyMessageBox.Notification(uncheckedError, "Aceptar", "Cybeno");
                    // Moves the notification to z 10 while keeping its x and y. The warning
                    // appears only when uncheckedError is non-empty; otherwise an unchecked accept
                    // does nothing visible.
                    box.transform.localPosition = new Vector3(box.transform.localPosition.x, box.transform.localPosition.y, 10);
                }
            } else if (this.acceptCallback != null){                
                this.acceptCallback();
            }
        };

        botonesContainer.AddChildren(botonAceptar);
        botonesContainer.transform.localScale = Vector3.one * 0.77f;

        correctCenter();
        popUp.correctCenter();
    }

    /// <summary>
    /// Escape destroys the popup regardless of the checkbox state.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Destroy(gameObject);
        }
    }

    public override void correctCenter(bool animated = false)
    {
        // The layer is set on the whole hierarchy before base layout. Then the backdrop goes to z
        // 12, the popup to 8 and the object to 15.
        Helpers.setLayerRecursively(this.gameObject, "AllOrthCameras");
        base.correctCenter(animated);

        background.transform.localPosition = new Vector3(0, 0, 12f);
        popUp.transform.localPosition = new Vector3(popUp.transform.localPosition.x, popUp.transform.localPosition.y, 8f);
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 15f);
    }

    /// <summary>
    /// Cuts at fixed character counts, ignoring word boundaries. For example, 2500 characters give
    /// ceil(2500 / 1100) = 3 pages of 1100, 1100 and 300 characters.
    /// </summary>
    private string[] splitIntoPages(string terminos)
    {
        List<string> pages = new List<string>();

        for (int i = 0; i < Math.Ceiling((double)terminos.Length / charsPerPage); i++)
        {
            pages.Add(terminos.Substring(i * charsPerPage, Math.Min(charsPerPage, terminos.Length - i * charsPerPage)));
        }

        return pages.ToArray();
    }
}
