/*
 * Builds the package list for one package type and runs the purchase choices for each package
 * shown. create takes one of two paths. With two or more subtypes it adds a tappable option per
 * subtype, and the expandirOpcion coroutine fills in that option's packages on demand. Otherwise
 * it lists the packages at once. Both paths apply the same company-permission filter and pass each
 * package to mostrarPaquete, which draws a card with buy, third-party and recurring buttons. Those
 * buttons' handlers pick a payment method and lead to buttonComprarTapEvent,
 * comprarPaqueteTarjetaCredito or ConfigurarPaqueteRecurrentePage. actualExpandido,
 * wrapperExpandido and isAnimating carry state between taps, so opening one subtype first
 * collapses the one already open.
 */
using System;
using UnityEngine;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.MyLibs.MyStyle;
using System.Collections;
using System.Collections.Generic;
using Scripts.MyLibs;
using System.Linq;
using Scripts.Data;
using Scripts.Pages;
using Scripts.JsonModels.Operacion;
using LitJson;
using Scripts.JsonModels.Actualizacion;

/// <summary>
/// Page for a single package type; the three private state fields below are only touched by the
/// tap-driven expand and collapse path, never by the non-subtype layout.
/// </summary>
public class OpcionesPaquetesPage : MyPage
{
    /// <summary>
    /// Vertical list holding the top spacer and then, per subtype, an option followed by its
    /// wrapper; every expand or collapse ends by calling refresh and correctCenter on it before
    /// recentring the page.
    /// </summary>
    private Menu menu;
    /// <summary>
    /// Subtype option that is currently open, or null when none is; expandirOpcion compares it by
    /// reference with the tapped option to tell a toggle-close from a switch to another subtype.
    /// </summary>
    private OpcionPaquete actualExpandido;
    /// <summary>
    /// Wrapper filled for actualExpandido; while open it is parented under a temporary Pivot
    /// object, and it is reset to null once it has been emptied and moved back beside the options.
    /// </summary>
    public VerticalStack wrapperExpandido;
    private bool isAnimating;
    public OpcionesPaquetesPage() : base() {

    }

    /// <summary>
    /// Expected to be called once right after instantiation: init sets the page title from the type
    /// name, and the menu copies this page's dimensions, so they must already be set. All layout
    /// here is synchronous; only the subtype path defers building package cards until a tap.
    /// </summary>
    public void create(TiposPaqueteModel tipoPaquete)
    {
        this.init(tipoPaquete.nombre);
        menu = Instantiate<Menu>();
        menu.ActualDimentions = this.ActualDimentions;

        // Square spacer whose side is the form top margin, pushing the first option or card down
        // from the page header.
        EmptySpace espacio = Instantiate<EmptySpace>();
        espacio.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
        menu.Add(espacio);

        // Subtype options are used only when at least two subtypes exist; with exactly one, the
        // else branch shows that subtype's packages directly, so the user never has to open a lone
        // option.
        if (PaquetesModel.tieneSubtipos(tipoPaquete.codTipoPaquete) && PaquetesModel.getSubTipos(tipoPaquete).Count > 1)
        {
            foreach (PaquetesModel subtipo in PaquetesModel.getSubTipos(tipoPaquete))
            {
                OpcionPaquete opcion = Instantiate<OpcionPaquete>();
                opcion.create(string.Format("{0}", subtipo.nombreSubtipo));
                // Any tap handlers the option already had are removed first, so a tap only runs
                // the loading box and expansion added below.
                opcion.clearTapEvents();
                // The loading message box is shown first and the coroutine is started from its
                // callback, so the expansion runs after the box is up; sender is the tapped
                // option, which expandirOpcion uses to reach its wrapper.
                opcion.TapEvent += delegate(MyGameObject sender, EventArgs e)
                {
                    Scripts.Controls.MyMessageBox.Loading(new EtiquetasModel(CodPantalla.menuPrincipal, "paquetesLoading").valor, delegate(Type t)
                    {
                        StartCoroutine(expandirOpcion(sender));
                    });
                };
                menu.Add(opcion);

                // Empty placeholder stack placed right under its option. Its height is a third of
                // the option's, so an option 0.3 high leaves a 0.1 gap until packages are loaded
                // into it.
                VerticalStack wrapper = Instantiate<VerticalStack>();
                // Link chain read back in expandirOpcion: the option's menuPlaceHolder is this
                // wrapper, and the wrapper's menuPlaceHolder is the subtype model whose
                // obtenerHijos supplies the packages.
                wrapper.menuPlaceHolder = subtipo;
                wrapper.ActualDimentions = new Vector3(opcion.ActualDimentions.x, opcion.ActualDimentions.y / 3f, opcion.ActualDimentions.z);
                opcion.menuPlaceHolder = wrapper;
                menu.Add(wrapper);
            }
        }
        else
        {
            // In this path a single wrapper collects every package card of the type.
            VerticalStack wrapper = Instantiate<VerticalStack>();
            // Becomes true once any package passes the filter. It stays false for an empty list or
            // when every package is filtered out, which adds the no-matches label instead.
            bool tienePaquetes = false;
            List<PaquetesModel> paquetesMostrar = new List<PaquetesModel>();

            // With exactly one subtype, that subtype's code selects the packages. With none, or
            // with several when tieneSubtipos was false, 0 is passed as the subtype.
            List<PaquetesModel> lstSubTipos = PaquetesModel.getSubTipos(tipoPaquete);
            if (lstSubTipos.Count == 1)
                paquetesMostrar = PaquetesModel.getPaquetes(tipoPaquete, lstSubTipos[0].subtipo);
            else
                paquetesMostrar = PaquetesModel.getPaquetes(tipoPaquete, 0);

            // Non-company users see every package. A company user sees a package only when at
            // least one of its six purchase flags equals 1 together with the matching permission
            // label, and never while the sinMetodoCompra permission is held. For example, a
            // package whose only flag is aplicaCompraTercero shows for a company user holding
            // aTerceros, but not for one holding only CompraInmediata.
            foreach (PaquetesModel paq in paquetesMostrar)
            {
                if (!Session.esUsuarioEmpresas)
                {
                    tienePaquetes = true;
                    mostrarPaquete(paq, ref wrapper);
                }
                else if (Session.esUsuarioEmpresas)
                {
                    if ((PermisosEmpresas.tienePermisoEtiqueta("ConCargoFactura") && paq.aplicaCargoFactura == 1) ||
                        (PermisosEmpresas.tienePermisoEtiqueta("CompraInmediata") && paq.aplicaCompraDirecta == 1) ||
                        (PermisosEmpresas.tienePermisoEtiqueta("InmediataTarjetaCredito") && paq.aplicaTarjetaCredito == 1) ||
                        (paq.aplicaCompraTercero == 1 && PermisosEmpresas.tienePermisoEtiqueta("aTerceros")) ||
                        (paq.aplicaCompraRecurrente == 1 && PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrente")) ||
                        (paq.aplicaCompraRecurrenteyTarjetaCredito == 1 && PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrenteTarjetaCredito")))
                    {
                        if (!PermisosEmpresas.tienePermisoEtiqueta("sinMetodoCompra"))
                        {
                            tienePaquetes = true;
                            mostrarPaquete(paq, ref wrapper);
                        }
                    }
                }
            }

            // Layout is corrected before the optional label is added; the label is then placed by
            // the page-level correctCenter at the end.
            wrapper.correctCenter(false);
            if (!tienePaquetes)
            {
                // No-matches label at 80 percent of page width, shown in gray on this path.
                CybenoBlackBoldTextBox label = Instantiate<CybenoBlackBoldTextBox>();
                label.create(new EtiquetasModel(CodPantalla.paquetesDisponibles, "noCoincidencias").valor, this.ActualDimentions.x * .8f, 0f, 0f);
                label.MarginProperty.Top = .02f;
                label.FontColor = MyColors.grayText;
                wrapper.AddChildren(label);
            }
            // Bottom margin keeps the last card clear of the page edge.
            wrapper.MarginProperty.Bottom = .04f;

            menu.Add(wrapper);
        }

        // The menu is attached only after all its children exist, then the whole page is recentred
        // once.
        this.AddChildren(menu);
        this.correctCenter(false);
    }

    /// <summary>
    /// Runs synchronously up to its single final yield; the visible timing comes from the LeanTween
    /// scale, not from the coroutine itself. It always collapses whatever is open, then opens the
    /// tapped option unless that option was the one just collapsed.
    /// </summary>
    IEnumerator expandirOpcion(MyGameObject sender)
    {
        // A second tap while an expand or collapse is still running is dropped. isAnimating is
        // cleared only when the expand tween completes, or when the option is toggled closed.
        if (isAnimating)
        {
            yield break;
        }
        
        #region ANIMATION
        // Set before any layout work so that taps arriving during the tween are ignored by the
        // guard above.
        isAnimating = true;
        // The previous option's visual state is flipped back before its content is removed, so its
        // look matches the collapse.
        if (actualExpandido != null && actualExpandido.state == OpcionPaquete.State.Expanded)
            actualExpandido.changeState();

        // Collapse step: the open wrapper's children are destroyed, the wrapper is moved off the
        // Pivot to the tapped option's parent, and the emptied Pivot is destroyed only after the
        // layout pass, when the wrapper is no longer its child.
        if (actualExpandido != null)
        {
            // The Pivot must be captured here, because the reparenting two lines below means the
            // wrapper's parent is no longer the Pivot.
            GameObject pivot = wrapperExpandido.transform.parent.gameObject;
            wrapperExpandido.deleteAllChildren();
            wrapperExpandido.transform.parent = sender.transform.parent;

            // A child named BackgroundPlane, if present, is destroyed immediately rather than at
            // frame end, so it is already gone for the layout pass that follows.
            if (wrapperExpandido.transform.FindChild("BackgroundPlane"))
                GameObject.DestroyImmediate(wrapperExpandido.transform.FindChild("BackgroundPlane").gameObject);

            // Layout is recomputed bottom-up: wrapper, then menu, then page.
            wrapperExpandido.correctCenter(false);
            menu.refresh();
            menu.correctCenter(false);
            this.correctCenter(false);
            GameObject.DestroyImmediate(pivot);
            wrapperExpandido = null;
        }

        // A different option was tapped, or none was open: open this one. Tapping the open option
        // again lands in the else branch and leaves everything closed.
        if (actualExpandido != sender)
        {
            actualExpandido = (OpcionPaquete)sender;
            // Follows the chain set in create: option to wrapper to subtype model.
            VerticalStack wrapper = (VerticalStack)sender.menuPlaceHolder;
            PaquetesModel paquete = (PaquetesModel)wrapper.menuPlaceHolder;
            wrapperExpandido = wrapper;
            bool tienePaquetes = false;
            // Same visibility filter as in create, applied to the children of the tapped subtype.
            foreach (PaquetesModel paq in paquete.obtenerHijos())
            {
                if (!Session.esUsuarioEmpresas)
                {
                    tienePaquetes = true;
                    mostrarPaquete(paq, ref wrapper);
                }
                else if (Session.esUsuarioEmpresas)
                {
                    if ((PermisosEmpresas.tienePermisoEtiqueta("ConCargoFactura") && paq.aplicaCargoFactura == 1) ||
                        (PermisosEmpresas.tienePermisoEtiqueta("CompraInmediata") && paq.aplicaCompraDirecta == 1) ||
                        (PermisosEmpresas.tienePermisoEtiqueta("InmediataTarjetaCredito") && paq.aplicaTarjetaCredito == 1) ||
                        (paq.aplicaCompraTercero == 1 && PermisosEmpresas.tienePermisoEtiqueta("aTerceros")) ||
                        (paq.aplicaCompraRecurrente == 1 && PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrente")) ||
                        (paq.aplicaCompraRecurrenteyTarjetaCredito == 1 && PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrenteTarjetaCredito")))
                    {
                        if (!PermisosEmpresas.tienePermisoEtiqueta("sinMetodoCompra"))
                        {
                            tienePaquetes = true;
                            mostrarPaquete(paq, ref wrapper);
                        }
                    }
                }
            }
            wrapper.correctCenter(false);
            if (!tienePaquetes)
            {
                // No-matches label for an empty or fully filtered subtype; here it is blue, unlike
                // the gray one in create.
                CybenoBlackBoldTextBox label = Instantiate<CybenoBlackBoldTextBox>();
                label.create(new EtiquetasModel(CodPantalla.paquetesDisponibles, "noCoincidencias").valor, this.ActualDimentions.x * .8f, 0f, 0f);
                label.MarginProperty.Top = .02f;
                label.FontColor = MyColors.blue;
                wrapper.AddChildren(label);
                wrapper.correctCenter(false);
            }
            // Layout runs while the wrapper is still a direct child at full scale; only afterwards
            // is it reparented under the Pivot for the animation.
            menu.refresh();
            menu.correctCenter(false);
            this.correctCenter(false);
            // New Pivot placed at the tapped option's position. Because the wrapper becomes its
            // child and the Pivot's Y scale grows from 0 to 1, the content unfolds from the
            // option's position rather than from the wrapper's own centre.
            GameObject pivot = new GameObject("Pivot");
            pivot.transform.parent = wrapper.transform.parent;
            pivot.transform.position = new Vector3(sender.transform.position.x, sender.transform.position.y * 1f, sender.transform.position.z);

            wrapper.transform.parent = pivot.transform;
            // Y scale 0 hides the content entirely until the tween starts.
            pivot.transform.localScale = new Vector3(1, 0, 1);
            
            // The new option's state flips to expanded, so the check at the top collapses it on
            // the next tap.
            actualExpandido.changeState();
            // Half-second ease-out scale to full height; its completion callback is the only place
            // the open path clears isAnimating.
            LeanTween.scaleY(pivot, 1, .5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate() 
            {
                isAnimating = false;
            });
        }
        else
        {
            // Toggle-close: the option stays collapsed and nothing is marked open.
            isAnimating = false;
            actualExpandido = null;
        }            
        #endregion

        // One yield keeps the method a valid iterator for StartCoroutine; everything above has
        // already run in the first step.
        yield return null;
    }

    /// <summary>
    /// Appends one package card to wrapper: bold name, description, price line, a centred row of up
    /// to three buttons and a thin separator. Each button stores the package in menuPlaceHolder,
    /// and its tap handler reads it back from the sender. wrapper is only read and appended to, and
    /// its width sets the widths of the button row and the card.
    /// </summary>
    private void mostrarPaquete(PaquetesModel paq, ref VerticalStack wrapper)
    {
        #region create paquete
        VerticalStack wrapperPaquete = Instantiate<VerticalStack>();

        CybenoBlackBoldTextBox nombreText = Instantiate<CybenoBlackBoldTextBox>();
        // Text width comes from the menu, with the page side margin applied on both left and
        // right.
        nombreText.create(paq.nombre, menu.ActualDimentions.x,
            Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_LEFT_PAGES);
        nombreText.FontSize = .08f;
        nombreText.FontColor = MyColors.darkGray;
        nombreText.MarginProperty.Top = .04f;

        wrapperPaquete.AddChildren(nombreText);

        CybenoBlackTextBox descripcionText = Instantiate<CybenoBlackTextBox>();
        descripcionText.create(paq.descripcion, menu.ActualDimentions.x,
            Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_LEFT_PAGES);
        descripcionText.FontColor = MyColors.darkGray;
        descripcionText.FontSize = .07f;
        descripcionText.MarginProperty.Top = .02f;
        // On each axis the description takes the larger of its own size and
        // ccTextYellowDimentions, keeping its depth, so the card reserves space for whichever
        // measurement is bigger.
        descripcionText.ActualDimentions = new Vector3(
            Mathf.Max(descripcionText.ActualDimentions.x, descripcionText.ccTextYellowDimentions.x),
            Mathf.Max(descripcionText.ActualDimentions.y, descripcionText.ccTextYellowDimentions.y),
            descripcionText.ActualDimentions.z
        );
        wrapperPaquete.AddChildren(descripcionText);

        CybenoBlackBoldTextBox precioText = Instantiate<CybenoBlackBoldTextBox>();
        // Price line is the trimmed price label, one space, then preciof exactly as the model
        // formats it.
        precioText.create(new Scripts.DataModels.EtiquetasModel(CodPantalla.paquetesDisponibles, "precioPaquete").valor.Trim() + " " + paq.preciof, menu.ActualDimentions.x,
            Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_LEFT_PAGES);
        precioText.FontSize = .06f;
        precioText.MarginProperty.Top = .02f;
        precioText.MarginProperty.Bottom = .05f;
        precioText.FontColor = MyColors.darkGray;
        wrapperPaquete.AddChildren(precioText);

        // Button row is centred horizontally and aligned to the top, so buttons of different
        // heights line up at their tops.
        HorizontalStack buttonWrapper = Instantiate<HorizontalStack>();
        buttonWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
        buttonWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
        buttonWrapper.MarginProperty.Top = .04f;

        //BOTON CON SALDO O CARGO FACTURA
        if (((paq.aplicaCargoFactura == 1 || paq.aplicaCompraDirecta == 1 || paq.aplicaTarjetaCredito == 1) && !Session.esUsuarioEmpresas) ||
            (Session.esUsuarioEmpresas && ((PermisosEmpresas.tienePermisoEtiqueta("ConCargoFactura") && paq.aplicaCargoFactura == 1) ||
                (PermisosEmpresas.tienePermisoEtiqueta("CompraInmediata") && paq.aplicaCompraDirecta == 1) ||
                (PermisosEmpresas.tienePermisoEtiqueta("InmediataTarjetaCredito") && paq.aplicaTarjetaCredito == 1))))
        {
            // Buy button. It is shown to non-company users when any of the three immediate methods
            // applies. Company users get it only when a flag equals 1 together with its permission
            // label.
            MyColorButton button = Instantiate<MyColorButton>();
            // Each button is 27 percent of the menu width, so all three fit in one row with the
            // left margins added to the later ones.
            button.create(new EtiquetasModel(CodPantalla.compraPaquetes, "botonCompra").valor, MyColorButton.ButtonColor.Green, menu.ActualDimentions.x * .27f);
            button.menuPlaceHolder = paq;
            button.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                PaquetesModel paqueteSeleccionado = (PaquetesModel)sender.menuPlaceHolder;

                // For company users the three immediate flags on the selected package are narrowed
                // to those their permissions allow, so the count below counts only permitted
                // methods. These assignments change the model read from the button, so later reads
                // of it see the narrowed flags.
                if (Session.esUsuarioEmpresas)
                {
                    if (PermisosEmpresas.tienePermisoEtiqueta("ConCargoFactura") && paq.aplicaCargoFactura == 1)
                        paqueteSeleccionado.aplicaCargoFactura = 1;
                    else
                        paqueteSeleccionado.aplicaCargoFactura = 0;

                    if (PermisosEmpresas.tienePermisoEtiqueta("CompraInmediata") && paq.aplicaCompraDirecta == 1)
                        paqueteSeleccionado.aplicaCompraDirecta = 1;
                    else
                        paqueteSeleccionado.aplicaCompraDirecta = 0;

                    if (PermisosEmpresas.tienePermisoEtiqueta("InmediataTarjetaCredito") && paq.aplicaTarjetaCredito == 1)
                        paqueteSeleccionado.aplicaTarjetaCredito = 1;
                    else
                        paqueteSeleccionado.aplicaTarjetaCredito = 0;
                }

                // Counts enabled methods by summing the 0/1 flags. Factura 1, directa 1 and
                // tarjeta 0 give 2, which asks a two-way question. A single 1 falls through to the
                // direct calls at the end. A total of 0 matches no branch, so the tap does
                // nothing.
                int metodoCompra = paqueteSeleccionado.aplicaCargoFactura + paqueteSeleccionado.aplicaCompraDirecta + paqueteSeleccionado.aplicaTarjetaCredito;

                //Seleccionar metodo de compra para tres metodos activos
                if (metodoCompra == 3)
                {
                    // Three-way dialog: the saldo answer buys with the sms_cargo keyword, the
                    // factura answer with clave_factura, and any other button index goes to the
                    // card purchase.
                    MyMessageBox.ThreeButtonAlert(new EtiquetasModel(CodPantalla.compraPaquetes, "tituloFormaDePago").valor, new EtiquetasModel(CodPantalla.compraPaquetes, "botonConSaldo").valor,
                        new EtiquetasModel(CodPantalla.compraPaquetes, "botonCargoFactura").valor, new EtiquetasModel(CodPantalla.compraPaquetes, "botonTarjetaCredito").valor).ThreeButtonCallback += delegate(int selectedButton)
                    {
                        switch (selectedButton)
                        {
                            case (int)MyMessageBox.RespuestaCompra.saldo:
                                buttonComprarTapEvent(sender, paqueteSeleccionado.sms_cargo);
                                break;
                            case (int)MyMessageBox.RespuestaCompra.factura:
                                buttonComprarTapEvent(sender, paqueteSeleccionado.clave_factura);
                                break;
                            default:
                                // Card purchase is reached only from the default case, and only
                                // while the card flag is still 1.
                                if (paqueteSeleccionado.aplicaTarjetaCredito == 1)
                                    comprarPaqueteTarjetaCredito(paqueteSeleccionado);
                                break;
                        }
                    };
                }
                //Seleccionar metodo de compra, solo existen dos metodos de compra activos
                else if (metodoCompra == 2)
                {
                    //Se toma en cuenta tres posibilidades por II cuatrimestre
                    //cargo a factura o saldo
                    //cargo a factura o tcppusuariotokenid
                    //saldo o tcppusuariotokenid

                    if (paqueteSeleccionado.aplicaCargoFactura == 1 && paqueteSeleccionado.aplicaCompraDirecta == 1)
                    {
                        // Saldo or factura: the true answer maps to the first label passed (saldo,
                        // sms_cargo) and false to the second (factura, clave_factura), so swapping
                        // the label order would swap the charges.
                        MyMessageBox.Question(new EtiquetasModel(CodPantalla.compraPaquetes, "tituloFormaDePago").valor,
                            new EtiquetasModel(CodPantalla.compraPaquetes, "botonConSaldo").valor, new EtiquetasModel(CodPantalla.compraPaquetes, "botonCargoFactura").valor).Callback += delegate(bool response)
                                {
                                    if (response)
                                    {
                                        buttonComprarTapEvent(sender, paqueteSeleccionado.sms_cargo);
                                    }
                                    else
                                    {
                                        buttonComprarTapEvent(sender, paqueteSeleccionado.clave_factura);
                                    }
                                };
                    }
                    else if (paqueteSeleccionado.aplicaCargoFactura == 1 && paqueteSeleccionado.aplicaTarjetaCredito == 1)
                    {
                        // Factura or card: true charges with clave_factura, false opens the card
                        // flow.
                        MyMessageBox.Question(new EtiquetasModel(CodPantalla.compraPaquetes, "tituloFormaDePago").valor,
                            new EtiquetasModel(CodPantalla.compraPaquetes, "botonCargoFactura").valor, new EtiquetasModel(CodPantalla.compraPaquetes, "botonTarjetaCredito").valor).Callback += delegate(bool response)
                                {
                                    if (response)
                                    {
                                        buttonComprarTapEvent(sender, paqueteSeleccionado.clave_factura);
                                    }
                                    else
                                    {
                                        comprarPaqueteTarjetaCredito(paqueteSeleccionado);
                                    }
                                };
                    }
                    else if (paqueteSeleccionado.aplicaCompraDirecta == 1 && paqueteSeleccionado.aplicaTarjetaCredito == 1)
                    {
                        // Saldo or card: true charges with sms_cargo, false opens the card flow.
                        MyMessageBox.Question(new EtiquetasModel(CodPantalla.compraPaquetes, "tituloFormaDePago").valor,
                            new EtiquetasModel(CodPantalla.compraPaquetes, "botonConSaldo").valor, new EtiquetasModel(CodPantalla.compraPaquetes, "botonTarjetaCredito").valor).Callback += delegate(bool response)
                                {
                                    if (response)
                                    {
                                        buttonComprarTapEvent(sender, paqueteSeleccionado.sms_cargo);
                                    }
                                    else
                                    {
                                        comprarPaqueteTarjetaCredito(paqueteSeleccionado);
                                    }
                                };
                    }
                }
                //En caso de que sea un metodo de compra unicamente
                else if (paqueteSeleccionado.aplicaCargoFactura == 1)
                {
                    // With exactly one method the checks run in the order factura, saldo, card,
                    // and only the first flag found set is used.
                    buttonComprarTapEvent(sender, paqueteSeleccionado.clave_factura);
                }
                else if (paqueteSeleccionado.aplicaCompraDirecta == 1)
                {
                    buttonComprarTapEvent(sender, paqueteSeleccionado.sms_cargo);
                }
                else if (paqueteSeleccionado.aplicaTarjetaCredito == 1)
                {
                    comprarPaqueteTarjetaCredito(paqueteSeleccionado);
                }
            };

            buttonWrapper.AddChildren(button);
        }

        //BOTON COMPRAR TERCERO
        if ((paq.aplicaCompraTercero == 1 && !Session.esUsuarioEmpresas) ||
            (paq.aplicaCompraTercero == 1 && Session.esUsuarioEmpresas && PermisosEmpresas.tienePermisoEtiqueta("aTerceros")))
        {
            // Third-party button, shown when aplicaCompraTercero is 1, and for company users only
            // with the aTerceros permission. It opens ConfigurarPaqueteRecurrentePage with its
            // fourth argument true, where every recurring path below passes false.
            MyColorButton button = Instantiate<MyColorButton>();
            button.create(new EtiquetasModel(CodPantalla.compraPaquetes, "botonCompraTercero").valor, MyColorButton.ButtonColor.Green, menu.ActualDimentions.x * .27f);
            // Left margin separates this button from a buy button placed before it in the row.
            button.MarginProperty.Left = .08f;
            button.menuPlaceHolder = paq;
            button.TapEvent += delegate(MyGameObject sender2, EventArgs e2)
            {
                PaquetesModel p = (PaquetesModel)sender2.menuPlaceHolder;
                ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                page.create(p, false, null, true, null);
                Navigation.navigateForwardTo(page, Navigation.Effect.Default);
            };
            buttonWrapper.AddChildren(button);
        }

        //BOTON COMPRA RECURRENTE
        if ((paq.aplicaCompraRecurrente == 1 && !Session.esUsuarioEmpresas) ||
                (paq.aplicaCompraRecurrenteyTarjetaCredito == 1 && !Session.esUsuarioEmpresas) ||
                ((paq.aplicaCompraRecurrente == 1 && PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrente") ||
                (paq.aplicaCompraRecurrenteyTarjetaCredito == 1 && PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrenteTarjetaCredito"))) && Session.esUsuarioEmpresas))
        {
            // Recurring button, shown for either recurring flag. For company users, each flag
            // counts only together with its permission, InmediataRecurrente or
            // InmediataRecurrenteTarjetaCredito.
            MyColorButton button = Instantiate<MyColorButton>();
            button.create(new EtiquetasModel(CodPantalla.compraPaquetes, "botonCompraRecurrente").valor, MyColorButton.ButtonColor.Green, menu.ActualDimentions.x * .27f);
            button.MarginProperty.Left = .08f;
            button.menuPlaceHolder = paq;
            button.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                PaquetesModel paqueteSeleccionado = (PaquetesModel)sender.menuPlaceHolder;

                if (Session.esUsuarioEmpresas)
                {
                    // Same narrowing as the buy button, but for the two recurring flags, and again
                    // written onto the model read from the button.
                    if (PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrente") && paq.aplicaCompraRecurrente == 1)
                        paqueteSeleccionado.aplicaCompraRecurrente = 1;
                    else
                        paqueteSeleccionado.aplicaCompraRecurrente = 0;

                    if (PermisosEmpresas.tienePermisoEtiqueta("InmediataRecurrenteTarjetaCredito") && paq.aplicaCompraRecurrenteyTarjetaCredito == 1)
                        paqueteSeleccionado.aplicaCompraRecurrenteyTarjetaCredito = 1;
                    else
                        paqueteSeleccionado.aplicaCompraRecurrenteyTarjetaCredito = 0;
                }

                //Seleccionar metodo de compra
                if (paqueteSeleccionado.aplicaCompraRecurrenteyTarjetaCredito == 1)
                {
                    // Within the card-enabled branch: with both recurring flags set, the user
                    // chooses saldo or card. With only the card flag set, the card lookup runs at
                    // once in the else below. Plain recurring without card goes to the outer else
                    // at the end.
                    if (paqueteSeleccionado.aplicaCompraRecurrente == 1 && paqueteSeleccionado.aplicaCompraRecurrenteyTarjetaCredito == 1)
                    {
                        MyMessageBox.Question(new EtiquetasModel(CodPantalla.compraPaquetes, "tituloFormaDePago").valor, new EtiquetasModel(CodPantalla.compraPaquetes, "botonConSaldo").valor, new EtiquetasModel(CodPantalla.compraPaquetes, "botonTarjetaCredito").valor).Callback += delegate(bool response)
                        {
                            if (response)
                            {
                                // The card flag is zeroed only while the page is created and
                                // navigated to, then set back to 1. The page is therefore built as
                                // a saldo recurring purchase, and the model keeps its flag
                                // afterwards.
                                paqueteSeleccionado.aplicaCompraRecurrenteyTarjetaCredito = 0;
                                ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                                page.create(paqueteSeleccionado, false, null, false, null);
                                Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                                paqueteSeleccionado.aplicaCompraRecurrenteyTarjetaCredito = 1;                                
                            }
                            else
                            {
                                // Request body is filled from session data; every card lookup in
                                // this class fills the same fields the same way.
                                RequestConsultarTarjetasAfiliadas.PostRootObject obj = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                                obj.canal = "ELREVAN";
                                obj.codArea = Session.codPais.ToString();
                                obj.correoElectronico = Session.email;
                                obj.numTelefono = Session.telefono;
                                obj.token = Session.token;
                                obj.version = Session.versionApps;

                                // Country code 507 uses the card query whose raw rootObject is
                                // passed straight to the page. Every other code uses the PGP query
                                // and converts its result into TarjetaTokenizadaModel items first.
                                if (Session.codPais == 507)
                                {
                                    // Declared null first so the completion delegate can read
                                    // rootObject from the very request it is passed to.
                                    RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate()
                                    {
                                        // Mirror of the saldo case: the plain recurring flag is 0
                                        // while the page is built for card payment, then restored
                                        // to 1.
                                        paqueteSeleccionado.aplicaCompraRecurrente = 0;
                                        ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                                        page.create(paqueteSeleccionado, false, null, false, 
                                            (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
                                        Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                                        paqueteSeleccionado.aplicaCompraRecurrente = 1;
                                    }, JsonMapper.ToJson(obj),
                                    new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                                }
                                else
                                {
                                    RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
                                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate()
                                    {
                                        paqueteSeleccionado.aplicaCompraRecurrente = 0;
                                        RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasModel = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
                                        List<TarjetaTokenizadaModel> tarjetas = new List<TarjetaTokenizadaModel>();
                                        if (tarjetasModel != null && tarjetasModel.tarjetaRegistrada != null && tarjetasModel.tarjetaRegistrada.Count > 0)
                                        {
                                            // Keeps only cards whose estado upper-cases to ACTIVA,
                                            // so Activa or activa pass and a null estado is
                                            // skipped. A null or empty response leaves the list
                                            // empty, and the page is still opened.
                                            foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tr in tarjetasModel.tarjetaRegistrada.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                                            {
                                                TarjetaTokenizadaModel tarjeta = new TarjetaTokenizadaModel();
                                                tarjeta.tcppusuariotokenid = tr.tcppusuariotokenid;
                                                tarjeta.estado = tr.estado;
                                                tarjeta.mascara = tr.destoken;
                                                tarjeta.numeroTarjeta = tr.num_tarjeta;
                                                tarjeta.tipoTarjeta = tr.emisor;
                                                tarjeta.token = tr.token;
                                                tarjetas.Add(tarjeta);
                                            }
                                        }
                                        ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                                        // This create overload takes the converted card list
                                        // instead of a raw response.
                                        page.create(paqueteSeleccionado, tarjetas, false, null, false);
                                        Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                                        paqueteSeleccionado.aplicaCompraRecurrente = 1;
                                    }, JsonMapper.ToJson(obj),
                                    new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                                }
                            }
                        };
                    }
                    else if (paqueteSeleccionado.aplicaCompraRecurrente == 1)
                    {
                        ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                        page.create(paqueteSeleccionado, false, null, false, null);
                        Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                    }
                    else
                    {
                        // Only the card recurring flag is set: cards are fetched straight away
                        // without a question.
                        RequestConsultarTarjetasAfiliadas.PostRootObject obj = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                        obj.canal = "ELREVAN";
                        obj.codArea = Session.codPais.ToString();
                        obj.correoElectronico = Session.email;
                        obj.numTelefono = Session.telefono;
                        obj.token = Session.token;
                        obj.version = Session.versionApps;

                        if (Session.codPais == 507)
                        {
                            RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                            tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate()
                            {
                                ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                                page.create(paqueteSeleccionado, false, null, false, 
                                    (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
                                Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                            }, JsonMapper.ToJson(obj),
                            new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                        }
                        else
                        {
                            RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
                            tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate()
                            {
                                // On the PGP path the plain recurring flag is zeroed around page
                                // creation and restored after navigation, as in the question
                                // branch.
                                paqueteSeleccionado.aplicaCompraRecurrente = 0;
                                RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasModel = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
                                List<TarjetaTokenizadaModel> tarjetas = new List<TarjetaTokenizadaModel>();
                                if (tarjetasModel != null && tarjetasModel.tarjetaRegistrada != null && tarjetasModel.tarjetaRegistrada.Count > 0)
                                {
                                    foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tr in tarjetasModel.tarjetaRegistrada.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                                    {
                                        TarjetaTokenizadaModel tarjeta = new TarjetaTokenizadaModel();
                                        tarjeta.tcppusuariotokenid  = tr.tcppusuariotokenid;
                                        tarjeta.estado = tr.estado;
                                        tarjeta.mascara = tr.destoken;
                                        tarjeta.numeroTarjeta = tr.num_tarjeta;
                                        tarjeta.tipoTarjeta = tr.emisor;
                                        tarjeta.token = tr.token;
                                        tarjetas.Add(tarjeta);
                                    }
                                }
                                ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                                page.create(paqueteSeleccionado, tarjetas, false, null, false);
                                Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                                paqueteSeleccionado.aplicaCompraRecurrente = 1;
                            }, JsonMapper.ToJson(obj),
                            new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                        }
                    }
                }
                else
                {
                    // No card flag: the recurring page opens directly without any card lookup.
                    ConfigurarPaqueteRecurrentePage page = Instantiate<ConfigurarPaqueteRecurrentePage>();
                    page.create(paqueteSeleccionado, false, null, false, null);
                    Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                }
            };

            buttonWrapper.AddChildren(button);
        }

        buttonWrapper.ActualDimentions = new Vector3(wrapper.ActualDimentions.x, buttonWrapper.ActualDimentions.y, buttonWrapper.ActualDimentions.z);
        buttonWrapper.MarginProperty.Bottom = .04f;

        wrapperPaquete.AddChildren(buttonWrapper);
        wrapperPaquete.ActualDimentions = new Vector3(wrapper.ActualDimentions.x * .90f, wrapperPaquete.ActualDimentions.y, wrapperPaquete.ActualDimentions.z);

        EmptySpace linea = Instantiate<EmptySpace>();
        linea.ActualDimentions = new Vector3(wrapperPaquete.ActualDimentions.x, 0.005f, 0.08f);
        linea.setBackground(Helpers.RGBColor(233, 233, 231), "Mobile/Particles/Alpha Blended");
        linea.MarginProperty.Bottom = .1f;
        wrapperPaquete.AddChildren(linea);
        wrapper.AddChildren(wrapperPaquete);
        wrapper.MarginProperty.Bottom = .04f;
        #endregion
    }

    /// <summary>
    /// Confirms and then runs an immediate purchase of the package stored on the tapped button.
    /// palabra_clave is the charge keyword, set by callers to sms_cargo for saldo or clave_factura
    /// for factura, and it ends up in the purchase URL.
    /// </summary>
    private void buttonComprarTapEvent(MyGameObject sender, string palabra_clave)
    {
        PaquetesModel paquete = (PaquetesModel)sender.menuPlaceHolder;
        PantallaModel pantalla = new PantallaModel(CodPantalla.compraPaquetes);

        // Confirmation text joins three labels, replacing @valor with the package name in the
        // header, the phone number in the body and the formatted price in the footer.
        string sms = pantalla.getEtiqueta("confirmacionHeader").valor.Replace("@valor", paquete.nombre);
        sms += pantalla.getEtiqueta("confirmacionBody").valor.Replace("@valor", Session.telefono);
        sms += pantalla.getEtiqueta("confirmacionFooter").valor.Replace("@valor", paquete.preciof);

        MyMessageBox.Question(sms).Callback += delegate(bool response)
        {
            if (response)
            {
                // Only prepaid devices fetch and check their balance before buying; every other
                // device goes straight to comprarPaquete once the user confirms.
                if (Session.codEquipo == (int)DataFijaPrefijo.Prepago)
                {
                    RequestSaldoPrepago reqSaldoActual = null;
                    // Declared null first so the completion delegate can read the response of this
                    // same request.
                    reqSaldoActual = new RequestSaldoPrepago(Urls.getUrlSaldoPrepago(), delegate()
                    {
                        if (reqSaldoActual != null)
                        {
                            RequestSaldoPrepago.RootObject r = (RequestSaldoPrepago.RootObject)reqSaldoActual.rootObject;
                            // Balance is the sum over all bolsas. Blank saldo strings are skipped,
                            // and a value that the regex helper and float parse cannot read counts
                            // as 0. For example, bolsas parsing to 3.5 and 2 give 5.5, so a
                            // package priced 6 is refused while one priced 5.5 goes ahead.
                            float saldoActual = 0.0f;
                            if (r.bolsas != null)
                            {
                                foreach (RequestSaldoPrepago.Bolsa bolsa in r.bolsas)
                                {
                                    float temp = 0.0f;
                                    if (bolsa.saldo != null && bolsa.saldo.Trim().Length > 0)
                                    {
                                        try
                                        {
                                            // Parsed with the invariant culture so the decimal
                                            // separator does not depend on the device locale.
                                            temp = float.Parse(MyHelpers.obtenerNumeroRegExp(bolsa.saldo), System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                        catch (Exception)
                                        {
                                            temp = 0.0f;
                                        }

                                        saldoActual += temp;
                                    }
                                }
                            }

                            //Antes de comprar validar si el customer tiene saldo suficiente
                            if (paquete.precio > saldoActual)
                            {
                                // Guard so the balance top-up page is opened at most once, even if
                                // the notification callback fires more than once.
                                bool navigated = false;
                                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraError").valor, "Aceptar")
                                .Callback += delegate(bool response2)
                                {
                                    if (!navigated)
                                    {
                                        EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.recargas, "compraSaldo");
                                        // The top-up page opens only when the compraSaldo label
                                        // has text and the compraSaldo permission holds; otherwise
                                        // the notification just closes.
                                        if (etiqueta.valor.Trim().Length > 0 &&
                                            PermisosEmpresas.tienePermisoEtiqueta("compraSaldo"))
                                        {
                                            etiqueta.GoToPage();
                                        }
                                    }
                                    navigated = true;
                                };
                            }
                            else
                            {
                                comprarPaquete(paquete, pantalla, palabra_clave);
                            }
                        }
                    }, new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraLoading").valor, true);
                }
                else
                {
                    comprarPaquete(paquete, pantalla, palabra_clave);
                }
            }
        };
    }

    /// <summary>
    /// Fetches the user's registered cards and opens CompraPaqueteTarjetaCreditoPage with them,
    /// splitting on country code 507 as the recurring flow does. Both requests are given the
    /// editarFormasPago loading label.
    /// </summary>
    private void comprarPaqueteTarjetaCredito(PaquetesModel paqueteSeleccionado)
    {
        //Consulta de tarjetas registradas
        RequestConsultarTarjetasAfiliadas.PostRootObject obj = new RequestConsultarTarjetasAfiliadas.PostRootObject();
        obj.canal = "ELREVAN";
        obj.codArea = Session.codPais.ToString();
        obj.correoElectronico = Session.email;
        obj.numTelefono = Session.telefono;
        obj.token = Session.token;
        obj.version = Session.versionApps;

        if (Session.codPais == 507)
        {
            RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
            tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate()
            {
                CompraPaqueteTarjetaCreditoPage page = Instantiate<CompraPaqueteTarjetaCreditoPage>();
                page.create(paqueteSeleccionado, (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
                Navigation.navigateForwardTo(page, Navigation.Effect.Default);
            }, JsonMapper.ToJson(obj),
            new Scripts.DataModels.EtiquetasModel(Scripts.DataModels.CodPantalla.editarFormasPago, "mensajeCargando").valor);
        }
        else
        {
            RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
            tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate()
            {
                List<TarjetaTokenizadaModel> listaTarjetas = new List<TarjetaTokenizadaModel>();
                // A missing request or response leaves listaTarjetas empty, and the purchase page
                // still opens with no cards.
                if (tarjetasRegistradasRequest != null && tarjetasRegistradasRequest.rootObject != null)
                {
                    RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasModel = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
                    if (tarjetasModel != null && tarjetasModel.tarjetaRegistrada != null && tarjetasModel.tarjetaRegistrada.Count > 0)
                    {
                        foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tr in tarjetasModel.tarjetaRegistrada.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                        {
                            TarjetaTokenizadaModel tarjeta = new TarjetaTokenizadaModel();
                            tarjeta.estado = tr.estado;
                            tarjeta.numeroTarjeta = tr.num_tarjeta;
                            tarjeta.tipoTarjeta = tr.emisor;
                            tarjeta.token = tr.token;
                            tarjeta.mascara = tr.destoken;
                            listaTarjetas.Add(tarjeta);
                        }
                    }
                }
                CompraPaqueteTarjetaCreditoPage page = Instantiate<CompraPaqueteTarjetaCreditoPage>();
                page.create(paqueteSeleccionado, listaTarjetas);
                Navigation.navigateForwardTo(page, Navigation.Effect.Default);
            }, JsonMapper.ToJson(obj),
            new Scripts.DataModels.EtiquetasModel(Scripts.DataModels.CodPantalla.editarFormasPago, "mensajeCargando").valor);
        }
    }

    /// <summary>
    /// Purchase call for codPaquete with palabra_clave placed in the URL. Nothing follows the
    /// request here; all follow-up work is in the success delegate.
    /// </summary>
    private void comprarPaquete(PaquetesModel paquete, PantallaModel pantalla, string palabra_clave)
    {
        RequestCompraPaquete reqCompra = new RequestCompraPaquete(
                Urls.getUrlCompraPaquetes(paquete.codPaquete, palabra_clave),
                delegate(){
                    // Marks consumption data for reloading, then navigates back to the stored page
                    // index, so the user leaves the package list after a purchase.
                    Bootstrap.Script.recargarConsumos = true;
                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
                    // After navigation: the per-country survey runs, then three analytics events
                    // record the package name, a purchase and revenue using the formatted price
                    // and country code.
                    PaisesModel.realizarEncuesta(Session.codPais);
                    AppEvents.registrarCompraPaquete(paquete.nombre, paquete.preciof);
                    AppEvents.rastrearCompras();
                    AppEvents.rastrearIngresos(paquete.preciof, Session.codPais.ToString());
                },
                pantalla.getEtiqueta("botonCompraLoading").valor
            );
    }
}
