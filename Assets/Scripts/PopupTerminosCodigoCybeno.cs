/*
 * Builds a modal over a dimmed full-screen backdrop that shows a terms text, an accept toggle and
 * a green action button. create assembles the tree from the inside out: a title row with a close
 * control, an empty header stack, the terms text, the toggle grid and the button all go into
 * popUp. The terms text is wrapped in a vertical Scrollable when it is taller than maxHeight.
 * popUp then sits inside the slightly larger popupcolor frame, and create ends with correctCenter,
 * which fixes render layers and depth after layout. A tap on the backdrop calls close, and the
 * action button sends a request only while the toggle is on.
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
using UnityEngine;

public class PopupTerminosCodigoCybeno : MyGameObject
{
    private readonly float marginBottom = 0.02f;
    private readonly float fontSize = 0.1f;
    /// <summary>
    /// Both sizes are computed once, when the object is constructed, from the screen's world
    /// dimensions. For example, a screen 10 units tall gives maxHeight 4, and a scroll viewport of
    /// 4 * 0.65 = 2.6.
    /// </summary>
    private readonly float width = Helpers.getScreenWorldDimentions().x * 0.65f;
    private readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.4f;
    private readonly string layer = "AllOrthCameras";

    private BlackTransparentBackground background;
    private VerticalStack resultsWrapper;
    private VerticalStack encabezadoPopup;
    private VerticalStack popUp;
    private VerticalStack popupcolor;
    private VerticalStack botonesWrapper;
    private HorizontalStack title;
    private EmptySpace closeButton;
    private MyCheckButton checkAceptar;
    private Scrollable scroll;
	
	/// <summary>
	/// Lets the base class lay out first, then assigns render layers and rewrites only local z, so
	/// each layer sits at its own depth: backdrop 12, frame plane 11, popup 8, inner stacks 0, and
	/// the whole object 85. It dereferences fields set in create, so it can only run after create
	/// has built them.
	/// </summary>
	public override void correctCenter(bool animated = false)
	{
		base.correctCenter(animated);

		background.transform.localPosition = new Vector3(0, 0, 12f);

		Helpers.setLayerRecursively(resultsWrapper.transform.FindChild("BackgroundPlane").gameObject, "TopOrthCamera");
		Helpers.setLayerRecursively(background.gameObject, "AllOrthCameras");
		Helpers.setLayerRecursively(title.gameObject, layer);
		Helpers.setLayerRecursively(botonesWrapper.gameObject, "AllOrthCameras");
		Helpers.setLayerRecursively(popUp.transform.FindChild("BackgroundPlane").gameObject, "AllOrthCameras");
		Helpers.setLayerRecursively(popupcolor.backgroundPlaneGo, "AllOrthCameras");
		Helpers.setLayerRecursively(gameObject, "AllOrthCameras");

		botonesWrapper.transform.localPosition = new Vector3(botonesWrapper.transform.localPosition.x, botonesWrapper.transform.localPosition.y, 0);
		resultsWrapper.transform.localPosition = new Vector3(resultsWrapper.transform.localPosition.x, resultsWrapper.transform.localPosition.y, 0);
        // scroll exists only when the terms text overflowed maxHeight in create, hence the null
        // check.
        if (scroll != null) { scroll.transform.localPosition = new Vector3(scroll.transform.localPosition.x, scroll.transform.localPosition.y, 0); }
        encabezadoPopup.transform.localPosition = new Vector3(encabezadoPopup.transform.localPosition.x, encabezadoPopup.transform.localPosition.y, 0);
		popUp.transform.localPosition = new Vector3(popUp.transform.localPosition.x, popUp.transform.localPosition.y, 8f);
        popupcolor.backgroundPlaneGo.transform.localPosition = new Vector3(popupcolor.backgroundPlaneGo.transform.localPosition.x, popupcolor.backgroundPlaneGo.transform.localPosition.y, 11f);
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 85f);
    }

	/// <summary>
	/// Goes through closeButton.OnTap, so the backdrop tap and outside callers use the close
	/// control's path instead of a separate teardown.
	/// </summary>
	public void close()
    {
        closeButton.OnTap();
    }


    public void create(string terminos)
    {
		background = Instantiate<BlackTransparentBackground>();
        background.create(Helpers.getScreenWorldDimentions());
        background.BackgroundColor = MyColors.TransparentBlack;
        // The collider lets the full-screen backdrop receive taps, so a tap outside the popup
        // closes it.
        background.createColiderBackground();
        background.TapEvent += delegate (MyGameObject sender, EventArgs e)
        {
            close();
        };

        AddChildren(background);

		popupcolor = Instantiate<VerticalStack>();
        popUp = Instantiate<VerticalStack>();

        title = Instantiate<HorizontalStack>();

        CybenoBlackBoldTextBox encabezado = Instantiate<CybenoBlackBoldTextBox>();
        // The title text is looked up by page code and key. FontSize is assigned twice, and the
        // later 0.08 is the value that stays.
        encabezado.create(new EtiquetasModel(CodPantalla.codigoCybenoPage, "tituloPopupTerminos").valor, width, 0, 0);
        encabezado.FontSize = fontSize;
        encabezado.AligmentMode = CCText.AlignmentMode.Center;
        encabezado.MarginProperty.Bottom = marginBottom;
        encabezado.MarginProperty.Left = 0.12f;
        encabezado.FontColor = MyColors.grayText;
        encabezado.FontSize = 0.08f;
        title.AddChildren(encabezado);

        closeButton = Instantiate<EmptySpace>();
        closeButton.ActualDimentions = new Vector3(0.104f, 0.104f, 0.1f);
        closeButton.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Right;
        closeButton.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Top;
        closeButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
        closeButton.createColiderBackground();
        // Destroying this object removes the backdrop and the whole popup, since both were added
        // as its children.
        closeButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
        {
            Destroy(gameObject);
        };
        closeButton.MarginProperty.Bottom = marginBottom;
        closeButton.MarginProperty.Right = 0.05f;
        title.AddChildren(closeButton);
        title.MarginProperty.Top = 0.03f;
        title.MarginProperty.Bottom = marginBottom;
        popUp.AddChildren(title);

        encabezadoPopup = Instantiate<VerticalStack>();
        // Forces the empty header stack to the popup width and caps its height at maxHeight.
        encabezadoPopup.ActualDimentions = new Vector3(width, Mathf.Min(encabezadoPopup.ActualDimentions.y, maxHeight), encabezadoPopup.ActualDimentions.z);
        popUp.AddChildren(encabezadoPopup);
        Helpers.setLayerRecursively(encabezadoPopup.gameObject, layer);

        resultsWrapper = Instantiate<VerticalStack>();
        resultsWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
        resultsWrapper.setBackground(MyColors.TRANSPARENT);

        CybenoWhiteTextBox terms = Instantiate<CybenoWhiteTextBox>();
        // The text is padded with a newline above and below, and it is created at popup width so
        // wrapping happens at that width.
        terms.create("\n" + terminos + "\n", width, 0, 0);
        terms.AligmentMode = CCText.AlignmentMode.Center;
		// Grows the declared size to at least the rendered text size, so the wrapper's height
		// reflects the whole text; the overflow test below depends on that height.
		terms.ActualDimentions = new Vector3(Mathf.Max(terms.ActualDimentions.x, terms.ccTextYellowDimentions.x), Mathf.Max(terms.ActualDimentions.y, terms.ccTextYellowDimentions.y));
		terms.FontColor = MyColors.grayText;
		resultsWrapper.AddChildren(terms);
        terms.correctCenter(true);

        // With maxHeight 4 and text that wraps to 5 units tall, the wrapper goes into a vertical
        // Scrollable 2.6 tall and width + 0.1 wide. Text 4 units tall or shorter is added directly
        // with no scrolling.
        if (resultsWrapper.ActualDimentions.y > maxHeight)
        {
            scroll = Instantiate<Scrollable>();
            scroll.ActualDimentions = new Vector3(width + 0.1f, maxHeight * 0.65f);
            scroll.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Vertical;
            scroll.AddChildren(resultsWrapper);

            popUp.AddChildren(scroll);
        }
        else
        {
            popUp.AddChildren(resultsWrapper);
        }
            
		botonesWrapper = Instantiate<VerticalStack>();

		var stackCheckboxes = Instantiate<StaticGrid>();
		// Three columns in one row: label, toggle and a spacer that fills the remainder.
		stackCheckboxes.create(3, 1);
		StaticGrid.ChildrenSetting defaultChkSetting = new StaticGrid.ChildrenSetting();
		defaultChkSetting.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Center;
		defaultChkSetting.VerticalAligment = StaticGrid.ChildrenSetting.VerticalAligmentOption.Center;
		var labelAceptarTerminos = Instantiate<CybenoWhiteTextBox>();
		labelAceptarTerminos.create(new EtiquetasModel(CodPantalla.codigoCybenoPage, "labelAceptarTerminos").valor, width * 0.3f, 0, 0);
		labelAceptarTerminos.AligmentMode = CCText.AlignmentMode.Left;
		labelAceptarTerminos.FontSize = 0.04f;
		labelAceptarTerminos.FontColor = MyColors.grayText;
		stackCheckboxes.addChildren(0, 0, labelAceptarTerminos);
		stackCheckboxes.addChildrenSetting(0, 0, defaultChkSetting);
					
		checkAceptar = Instantiate<MyCheckButton>();
		checkAceptar.createSlider(0.16f);
		// The toggle starts on. Each tap inverts it and reapplies the popup layer to the toggle's
		// hierarchy.
		checkAceptar.IsChecked = true;
		checkAceptar.TapEvent += delegate (MyGameObject sender, EventArgs e)
		{
			checkAceptar.IsChecked = !checkAceptar.IsChecked;
			Helpers.setLayerRecursively(checkAceptar.gameObject, layer);
		};
		stackCheckboxes.addChildren(1, 0, checkAceptar);
		checkAceptar.MarginProperty.Left = 0.05f;
		stackCheckboxes.addChildrenSetting(1, 0, defaultChkSetting);
		
		stackCheckboxes.ActualDimentions = new Vector3(width, stackCheckboxes.ActualDimentions.y, stackCheckboxes.ActualDimentions.z);

		var space = Instantiate<EmptySpace>();
		// The spacer takes the width left over. For example, width 6.5, label 6.5 * 0.3 = 1.95 and
		// a toggle 0.5 wide give a spacer of 4.05, so the row spans the popup.
		space.ActualDimentions = new Vector3(width - checkAceptar.ActualDimentions.x - labelAceptarTerminos.ActualDimentions.x, stackCheckboxes.ActualDimentions.y, stackCheckboxes.ActualDimentions.z);
		stackCheckboxes.addChildren(2,0, space);
		stackCheckboxes.addChildrenSetting(2, 0, defaultChkSetting);

		stackCheckboxes.MarginProperty.Top = 0.05f;
		botonesWrapper.AddChildren(stackCheckboxes);
		
		MyColorButton botonIniciar = Instantiate<MyColorButton>();
        botonIniciar.create(new EtiquetasModel(CodPantalla.codigoCybenoPage, "botonCrearCodigo").valor, MyColorButton.ButtonColor.Green, 0.54f);		
		botonIniciar.MarginProperty.Top = 0.05f;
		botonIniciar.MarginProperty.Bottom = 0.05f;
        
        botonIniciar.TapEvent += delegate (MyGameObject sender, EventArgs e)
		{
			// With the toggle on, the request is built with a callback that closes the popup and,
			// when navigation allows going back, returns to Script.NavigateBackToPageIndex. With
			// the toggle off, only a notification is shown.
			if (checkAceptar.IsChecked){
				new RequestCodigoCybenoAsigModif(Urls.getUrlAsigModifCodigoCybeno(" "), delegate ()
				{
					close();
					if (Navigation.CanNavigateBack){
						Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, false);
					}										
				}, new EtiquetasModel(CodPantalla.codigoCybenoPage, "mensajeCargando").valor);
			} else {
				MyMessageBox.Notification(new EtiquetasModel(CodPantalla.codigoCybenoPage, "errorDebeAceptarTerminos").valor, "Aceptar", "Cybeno");
			}
		};

		botonesWrapper.AddChildren(botonIniciar);

		popUp.AddChildren(botonesWrapper);
		// The width is forced after all children are added, and popUp gets a light gray
		// background.
		popUp.ActualDimentions = new Vector3(width, popUp.ActualDimentions.y);
		popUp.setBackground(Helpers.RGBColor(232, 235, 237, 255));
		popupcolor.AddChildren(popUp);

		// The frame grows 0.02 beyond its content on x and y, so its gray background shows as a
		// thin border around popUp.
		popupcolor.ActualDimentions = new Vector3(popupcolor.ActualDimentions.x + 0.02f, popupcolor.ActualDimentions.y + 0.02f, popupcolor.ActualDimentions.z);
		popupcolor.setBackground(MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
		AddChildren(popupcolor);
		// Runs last so that layers and depths apply to the finished tree.
		correctCenter();
    }
}
