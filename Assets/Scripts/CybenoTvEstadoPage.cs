/*
 * Shows the state of one DTH service order on a page. The three create overloads turn a login
 * response, a single order or a full response into one RootObject and then share a single path.
 * That path picks the order whose id equals Session.ordenServicio, falling back to the first order
 * and writing its id and state back into Session. drawOrder then lays out the title and an info
 * row inside a scrolling menu. The top bar shows the Cybeno TV icon while this page is built, and
 * navigatedBackFromPage puts the phone icon back.
 */
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestObtenerOrdenesServicioDTH;
using Scripts.MyLibs.MyStyle;
using Scripts.Pages;
using System.Collections.Generic;
using System.Linq;
using Gui3D.Controls;

public class CybenoTvEstadoPage : MyPage
{
    /// <summary>
    /// Labels of the contratacionDTH screen, read by drawOrder for the section title.
    /// </summary>
    readonly PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);

    public CybenoTvEstadoPage()
    {

    }

    /// <summary>
    /// Going back puts the phone icon back and, for a session that is not Cybeno TV, the phone
    /// number in the top bar.
    /// </summary>
    public override void navigatedBackFromPage(bool destroy)
    {
        base.navigatedBackFromPage(destroy);
        TopBar.icono.setBackground("Textures/ElrevanTextures/Icons/iconTelefonoCirculo");

        if (Session.esCybenoTv == esCybenoTvState.noCybenoTv && !string.IsNullOrEmpty(Session.telefono))
        {
            TopBar.telefono.Text = Session.telefono;
        }
    }

    public override void navigatedToPage()
    {
        base.navigatedToPage();
        // The page title is set again on every arrival, using the same label that AwakeContent
        // passes to init.
        Bootstrap.Script.topBar.setPageTitle(new EtiquetasModel(CodPantalla.contratacionDTH, "tituloPageEstado").valor.Trim());
    }

    public override void AwakeContent()
    {
        base.AwakeContent();
        Bootstrap.Script.hideBars(false);
        init(new EtiquetasModel(CodPantalla.contratacionDTH, "tituloPageEstado").valor.Trim());

        TopBar.icono.setBackground("Textures/ElrevanTextures/Icons/iconCybenoTv");
    }

    /// <summary>
    /// Only the login response's ordenesServicio is carried over, so order selection works the same
    /// as for a full response.
    /// </summary>
    public void create(Scripts.JsonModels.Operacion.RequestLoginUsuario.RootObject rootObject)
    {
        var _rootObject = new RootObject();
        _rootObject.ordenesServicio = rootObject.ordenesServicio;

        create(_rootObject);
    }

    /// <summary>
    /// A single order becomes a one-element list. If its id differs from Session.ordenServicio, the
    /// fallback below still picks it and stores it in Session.
    /// </summary>
    public void create(OrdenesServicio orden)
    {
        var _rootObject = new RootObject();
        _rootObject.ordenesServicio = new List<OrdenesServicio>();
        _rootObject.ordenesServicio.Add(orden);

        create(_rootObject);
    }

    public void create(RootObject rootObject)
    {
        TopBar.icono.setBackground("Textures/ElrevanTextures/Icons/iconCybenoTv");
        TopBar.telefono.Text = new EtiquetasModel(CodPantalla.contratacionDTH, "tituloCybenoTv").valor;

        var page = Instantiate<Gui3D.Controls.VerticalStack>();

        var menu = Instantiate<Gui3D.Controls.Menu>();
        menu.ActualDimentions = ActualDimentions;
        // Null entries and entries without an id are skipped. For example, with orders "A" and "B"
        // and Session.ordenServicio "B", order "B" is picked. A null rootObject or null list gives
        // null.
        var ordenDeServicio = rootObject != null && rootObject.ordenesServicio != null
            ? rootObject.ordenesServicio.FirstOrDefault(x => (x != null && x.id_orden_servicio != null) && x.id_orden_servicio.Equals(Session.ordenServicio))
            : null;
        // With no match, the first order is used, and Session is updated to that order's id and
        // state so it agrees with what is drawn.
        if(ordenDeServicio == null && rootObject != null && rootObject.ordenesServicio != null && rootObject.ordenesServicio.Any())
        {
			ordenDeServicio = rootObject.ordenesServicio[0]; 
			Session.ordenServicio = rootObject.ordenesServicio[0].id_orden_servicio;
			Session.estadoOrdenServicio = rootObject.ordenesServicio[0].estado;
        }
        // A null order is allowed here; drawOrder then shows only the title and the info icon.
        drawOrder(page, ordenDeServicio);
        menu.Add(page);
        this.AddChildren(menu);
        correctCenter(true);
    }

    /// <summary>
    /// The status text is added only when the order, its id and its state are all non-null. It is
    /// 0.7 of the row width, so with a page width of 1.0 the row is 0.8 and the text is 0.56.
    /// </summary>
    void drawOrder(VerticalStack container, OrdenesServicio orden)
    {
        var etiqueta = Instantiate<CybenoBoldWhiteTextBox>();
        etiqueta.create(pantalla.getEtiqueta("tituloEstado").valor, ActualDimentions.x * 0.8f, 0);
        etiqueta.FontColor = MyColors.facturasBlue;
        etiqueta.MarginProperty.Top = 0.1f;
        container.AddChildren(etiqueta);

        var horizontalStack = Instantiate<HorizontalStack>();

        var deco = Instantiate<EmptySpace>();
        deco.ActualDimentions = new UnityEngine.Vector3(.08f, .08f, deco.ActualDimentions.z);
        deco.setBackground("Textures/ElrevanTextures/Icons/iconInfo");
        horizontalStack.AddChildren(deco);

        if (orden != null && orden.id_orden_servicio != null && orden.estado != null)
        {
            etiqueta = Instantiate<CybenoBoldWhiteTextBox>();
            etiqueta.create(orden.id_orden_servicio + ": " + orden.estado, ActualDimentions.x * 0.8f * 0.7f, 0);
            etiqueta.FontColor = MyColors.barGray;
            etiqueta.MarginProperty.Left = 0.03f;
            horizontalStack.AddChildren(etiqueta);
        }

        horizontalStack.MarginProperty.Top = 0.1f;

        // The row is forced to the title's 80% width and left-aligned, so the icon and the text
        // start at the row's left edge.
        horizontalStack.ActualDimentions = new UnityEngine.Vector3(ActualDimentions.x * 0.8f, horizontalStack.ActualDimentions.y, horizontalStack.ActualDimentions.z);

        horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

        container.AddChildren(horizontalStack);
    }
}
