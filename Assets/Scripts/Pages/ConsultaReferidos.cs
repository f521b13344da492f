/*
 * Shows referred numbers in two collapsible groups, those with a portability date and those
 * without, filtered by a search box. create builds the fixed layout and wires the taps.
 * expandirOpcion rebuilds the tapped group's table from the stored response each time that group
 * opens. At most one group is open at a time, because every open or search first tears down the
 * current list; actualExpandido and wrapperExpandido track that list. The open list sits under a
 * temporary pivot object, which is scaled in to animate the list and destroyed when it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestConsultaReferidos;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Pages
{
    public class ConsultaReferidos : MyPage
    {
        /// <summary>
        /// Chooses which referrals the open list shows: NumerosPortados keeps entries with a
        /// non-blank fechaPortabilidad, and NumerosSinPortar keeps those where it is null or blank.
        /// </summary>
        private enum Tipo
        {
            NumerosPortados,
            NumerosSinPortar
        }

        /// <summary>
        /// Label source for this screen; captions, the instructions and the column headers are read
        /// from it through getEtiqueta.
        /// </summary>
        private PantallaModel p;
        /// <summary>
        /// Scale passed to the first create call of each table cell, the call that sizes the cell
        /// from its column's longest string.
        /// </summary>
        private readonly float textScale = 0.06f;

        /// <summary>
        /// Response handed to create and never refetched, so every search and every expansion
        /// filters this same data.
        /// </summary>
        private RootObject respuesta;

        private Menu menu;
        private BuscadorAzul buscador;
        /// <summary>
        /// Group of the last tapped option; the search button re-expands this group, and both the
        /// filter and the fourth column depend on it.
        /// </summary>
        private Tipo tipoBusqueda;

        /// <summary>
        /// Option whose list is open, or null when none is; expandirOpcion compares the sender with
        /// it to decide between closing and opening.
        /// </summary>
        private OpcionPaquete actualExpandido;
        /// <summary>
        /// Placeholder stack that holds the open list; while the list is open its parent is the
        /// temporary pivot, which the teardown code finds through transform.parent and destroys.
        /// </summary>
        private VerticalStack wrapperExpandido;

        public ConsultaReferidos()
        {
        }

        /// <summary>
        /// Builds the page from top to bottom: a spacer, the instructions, the search box added
        /// through AddBeforeScroll rather than Add, then each option followed by its own empty
        /// VerticalStack placeholder for expandirOpcion to fill. It starts on NumerosPortados, so a
        /// search made before any tap lists ported numbers.
        /// </summary>
        public void create(RootObject r)
        {
            p = new PantallaModel(CodPantalla.referidos);
            tipoBusqueda = Tipo.NumerosPortados;

            var etiquetaPantalla = new EtiquetasModel(CodPantalla.referidos, "botonConsultaReferidos");
            init(etiquetaPantalla.valor);

            menu = Instantiate<Menu>();
            menu.ActualDimentions = ActualDimentions;
            var space = Instantiate<EmptySpace>();
            space.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(space);

            var texto = Instantiate<CybenoBlackTextBox>();
            texto.create(p.getEtiqueta("instruccionesConsultaReferidos").valor, ActualDimentions.x,
                Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            texto.FontColor = MyColors.barGray;
            texto.MarginProperty.Top = 0.1f;
            menu.Add(texto);

            // Stored before any tap handler can run, because expandirOpcion reads it.
            respuesta = r;

            // Declared here so the search handler's lambda can capture them; both are assigned
            // below, before any tap can fire.
            OpcionPaquete numerosPortados = null, numerosSinPortar = null;

            buscador = Instantiate<BuscadorAzul>();
            buscador.create(ActualDimentions.x * 0.85f);
            buscador.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            buscador.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;
            menu.AddBeforeScroll(buscador);
            // Search closes whatever list is open and clears both tracking fields, so the
            // expandirOpcion call that follows sees actualExpandido as null and opens the current
            // group with the new filter text instead of toggling it closed.
            buscador.button.TapEvent += (sender, e) =>
            {
                if (actualExpandido != null)
                {
                    // The wrapper's parent is the pivot created at the end of expandirOpcion; it
                    // is kept here and destroyed only after the wrapper has moved out, so the
                    // placeholder itself survives to be reused.
                    var go = wrapperExpandido.transform.parent.gameObject;
                    wrapperExpandido.deleteAllChildren();
                    wrapperExpandido.transform.parent = numerosPortados.transform.parent;
                    if (wrapperExpandido.transform.FindChild("BackgroundPlane"))
                        UnityEngine.Object.DestroyImmediate(wrapperExpandido.transform.FindChild("BackgroundPlane").gameObject);
                    wrapperExpandido.correctCenter(false);

                    // The emptied placeholder is recentered first, then the menu and the page, so
                    // the collapsed space is taken into account when the page layout is
                    // recomputed.
                    menu.refresh();
                    menu.correctCenter(false);
                    correctCenter(false);
                    UnityEngine.Object.DestroyImmediate(go);

                    wrapperExpandido = null;
                    actualExpandido = null;
                }

                if (tipoBusqueda == Tipo.NumerosPortados)
                    expandirOpcion(numerosPortados, EventArgs.Empty);
                else
                    expandirOpcion(numerosSinPortar, EventArgs.Empty);
            };

            numerosPortados = Instantiate<OpcionPaquete>();
            numerosPortados.create(p.getEtiqueta("labelNumerosPortados").valor, MyColors.blue);
            // Each option records its group before expanding, so the filter and the date column
            // follow the tapped option.
            numerosPortados.TapEvent += (sender, e) =>
            {
                tipoBusqueda = Tipo.NumerosPortados;
                expandirOpcion(sender, e);
            };
            menu.Add(numerosPortados);

            var menuPlaceHolder = Instantiate<VerticalStack>();
            // The option keeps a reference to its placeholder; expandirOpcion reads it back from
            // the sender to know where to build the list.
            numerosPortados.menuPlaceHolder = menuPlaceHolder;
            menu.Add(menuPlaceHolder);

            numerosSinPortar = Instantiate<OpcionPaquete>();
            numerosSinPortar.create(p.getEtiqueta("labelNumerosSinPortar").valor, MyColors.blue);
            numerosSinPortar.MarginProperty.Top = 0.1f;
            menu.Add(numerosSinPortar);

            menuPlaceHolder = Instantiate<VerticalStack>();
            numerosSinPortar.menuPlaceHolder = menuPlaceHolder;
            numerosSinPortar.TapEvent += (sender, e) =>
            {
                tipoBusqueda = Tipo.NumerosSinPortar;
                expandirOpcion(sender, e);
            };
            menu.Add(menuPlaceHolder);

            AddChildren(menu);

            correctCenter(false);
        }

        /// <summary>
        /// Toggles the tapped group: it closes any open list and then, unless the sender was the
        /// option already open, rebuilds that option's list from respuesta and animates it in.
        /// Tapping the open option again therefore only closes it and leaves actualExpandido null.
        /// </summary>
        private void expandirOpcion(MyGameObject sender, EventArgs e)
        {
            // Sets the previously open option's own visual state back to collapsed before its
            // content is removed.
            if (actualExpandido != null && actualExpandido.state == OpcionPaquete.State.Expanded)
            {
                actualExpandido.changeState();
            }

            if (actualExpandido != null)
            {
                // Same teardown as in the search handler: keep the pivot, empty the wrapper, move
                // it back beside the sender, drop its background plane, redo the layout, then
                // destroy the pivot.
                var go = wrapperExpandido.transform.parent.gameObject;
                wrapperExpandido.deleteAllChildren();
                wrapperExpandido.transform.parent = sender.transform.parent;
                if (wrapperExpandido.transform.FindChild("BackgroundPlane"))
                    UnityEngine.Object.DestroyImmediate(wrapperExpandido.transform.FindChild("BackgroundPlane").gameObject);
                wrapperExpandido.correctCenter(false);

                menu.refresh();
                menu.correctCenter(false);
                correctCenter(false);
                UnityEngine.Object.DestroyImmediate(go);

                wrapperExpandido = null;
            }

            // True when a different option is tapped or when none was open; false when the open
            // option is tapped again, which leads to the else branch.
            if (actualExpandido != (sender as OpcionPaquete))
            {
                actualExpandido = sender as OpcionPaquete;
                var wrapper = sender.menuPlaceHolder as VerticalStack;

                wrapperExpandido = wrapper;

                // Añadimos la lista de referidos
                // {numero, nombre, premio, fechaPremiacion}
                var widthIndex = string.Empty;
                var widthName = string.Empty;
                var widthPremio = string.Empty;
                var widthFecha = string.Empty;

                // Four parallel lists, one per column; index i in each list describes the same
                // referral.
                List<string> listaReferidosIndex = new List<string>(),
                    listaReferidosName = new List<string>(),
                    listaReferidosPremio = new List<string>(),
                    listaReferidoFecha = new List<string>();

                if (respuesta != null && respuesta.wsReferido != null && respuesta.wsReferido.Count > 0)
                {
                    // The search text is upper-cased once so that matching against the number and
                    // the name ignores case; blank text lets every complete entry through.
                    var textInput = buscador.textInput.Text.ToUpperInvariant();

                    foreach (var referido in respuesta.wsReferido)
                    {
                        // Entries that lack a number, a name or a prize are skipped in both
                        // groups.
                        if (referido.numReferido != null && referido.numReferido.Trim().Length > 0
                            && referido.nomReferido != null && referido.nomReferido.Trim().Length > 0
                            && referido.premioId != null && referido.premioId.Trim().Length > 0)
                        {
                            if (textInput.Trim().Length == 0
                                || referido.numReferido.ToUpperInvariant().Contains(textInput)
                                || referido.nomReferido.ToUpperInvariant().Contains(textInput))
                            {
                                if (tipoBusqueda == Tipo.NumerosPortados)
                                {
                                    // Example: an entry whose fechaPortabilidad is "  " trims to
                                    // length 0, so it counts as unported and appears only under
                                    // NumerosSinPortar.
                                    if (referido.fechaPortabilidad != null && referido.fechaPortabilidad.Trim().Length > 0)
                                    {
                                        listaReferidosIndex.Add(referido.numReferido);
                                        listaReferidosName.Add(referido.nomReferido);
                                        listaReferidosPremio.Add(referido.premioId);
                                        // A missing award date becomes an empty cell rather than
                                        // null, so Aggregate and create always receive a string.
                                        listaReferidoFecha.Add(referido.fechaPremiacion ?? string.Empty);
                                    }
                                }
                                else if (referido.fechaPortabilidad == null || referido.fechaPortabilidad.Trim().Length == 0)
                                {
                                    listaReferidosIndex.Add(referido.numReferido);
                                    listaReferidosName.Add(referido.nomReferido);
                                    listaReferidosPremio.Add(referido.premioId);
                                    listaReferidoFecha.Add(referido.fechaPremiacion ?? string.Empty);
                                }
                            }
                        }
                    }
                }

                // When nothing matches, or there is no data, the no-matches message from the
                // paquetesDisponibles screen labels is shown instead of a table.
                if (listaReferidosIndex.Count == 0)
                {
                    var texto = Instantiate<CybenoBlackBoldTextBox>();
                    texto.create(
                        new EtiquetasModel(CodPantalla.paquetesDisponibles, "noCoincidencias").valor,
                        ActualDimentions.x * 0.8f, 0, 0);
                    texto.MarginProperty.Top = 0.01f;
                    texto.FontColor = MyColors.barGray;
                    wrapper.AddChildren(texto);
                }
                else
                {
                    var listFrame = Instantiate<VerticalStack>();

                    // The header captions are appended as the last element of each list so that
                    // the widest-string search below includes them; the row loop then stops one
                    // short of Count to skip them.
                    listaReferidosIndex.Add(p.getEtiqueta("labelNumeroReferido").valor);
                    listaReferidosName.Add(p.getEtiqueta("labelNombreReferido").valor);
                    listaReferidosPremio.Add(p.getEtiqueta("labelPremio").valor);
                    listaReferidoFecha.Add(p.getEtiqueta("labelFechaPremiacion").valor);

                    // Each Aggregate keeps the longest string in its list, and the first one on
                    // ties. Example: numbers "7001" and "70012345" plus a 6-character caption give
                    // widthIndex = "70012345"; with a 10-character caption, the caption wins and
                    // sets the column width.
                    widthIndex = listaReferidosIndex.Aggregate(string.Empty, (seed, f) => f.Length > seed.Length ? f : seed);
                    widthName = listaReferidosName.Aggregate(string.Empty, (seed, f) => f.Length > seed.Length ? f : seed);
                    widthPremio = listaReferidosPremio.Aggregate(string.Empty, (seed, f) => f.Length > seed.Length ? f : seed);
                    widthFecha = listaReferidoFecha.Aggregate(string.Empty, (seed, f) => f.Length > seed.Length ? f : seed);

                    var cabecera = Instantiate<HorizontalStack>();

                    var cabeceraIndex = Instantiate<CybenoWhiteTextBox>();
                    // The first create sizes the box from the column's longest string at
                    // textScale. The second lays out the real caption, with its colon removed, in
                    // the width the first call produced, so the header and row cells of a column
                    // line up.
                    cabeceraIndex.create(widthIndex.ToUpperInvariant(), textScale);
                    cabeceraIndex.create(p.getEtiqueta("labelNumeroReferido").valor.Replace(":", string.Empty), cabeceraIndex.ActualDimentions.x, 0, 0);
                    cabeceraIndex.MarginProperty = new MyGameObject.Margin(0.02f);
                    cabeceraIndex.AligmentMode = CCText.AlignmentMode.Center;
                    cabeceraIndex.FontColor = Color.white;
                    cabecera.AddChildren(cabeceraIndex);
                    var cabeceraIndexSpace = Instantiate<EmptySpace>();
                    cabeceraIndexSpace.ActualDimentions = new Vector3(0.01f, 0.1f);
                    cabeceraIndexSpace.MarginProperty.Bottom = 0.05f;
                    cabeceraIndexSpace.MarginProperty.Top = 0.03f;
                    cabecera.AddChildren(cabeceraIndexSpace);

                    var cabeceraName = Instantiate<CybenoWhiteTextBox>();
                    cabeceraName.create(widthName.ToUpperInvariant(), textScale);
                    cabeceraName.create(p.getEtiqueta("labelNombreReferido").valor.Replace(":", string.Empty), cabeceraName.ActualDimentions.x, 0, 0);
                    cabeceraName.MarginProperty = new MyGameObject.Margin(0.02f);
                    cabeceraName.AligmentMode = CCText.AlignmentMode.Center;
                    cabeceraName.FontColor = Color.white;
                    cabecera.AddChildren(cabeceraName);
                    var cabeceraNameSpace = Instantiate<EmptySpace>();
                    cabeceraNameSpace.ActualDimentions = new Vector3(0.01f, 0.1f);
                    cabeceraNameSpace.MarginProperty.Bottom = 0.05f;
                    cabeceraNameSpace.MarginProperty.Top = 0.03f;
                    cabecera.AddChildren(cabeceraNameSpace);

                    var cabeceraPremio = Instantiate<CybenoWhiteTextBox>();
                    cabeceraPremio.create(widthPremio.ToUpperInvariant(), textScale);
                    cabeceraPremio.create(p.getEtiqueta("labelPremio").valor.Replace(":", string.Empty), cabeceraPremio.ActualDimentions.x, 0, 0);
                    cabeceraPremio.MarginProperty = new MyGameObject.Margin(0.02f);
                    cabeceraPremio.AligmentMode = CCText.AlignmentMode.Center;
                    cabeceraPremio.FontColor = Color.white;
                    cabecera.AddChildren(cabeceraPremio);

                    // The spacer and the award-date column exist only for ported numbers; the
                    // unported table has three columns.
                    if (tipoBusqueda == Tipo.NumerosPortados)
                    {
                        var cabeceraPremioSpace = Instantiate<EmptySpace>();
                        cabeceraPremioSpace.ActualDimentions = new Vector3(0.01f, 0.1f);
                        cabeceraPremioSpace.MarginProperty.Bottom = 0.05f;
                        cabeceraPremioSpace.MarginProperty.Top = 0.03f;
                        cabecera.AddChildren(cabeceraPremioSpace);
                    }

                    if (tipoBusqueda == Tipo.NumerosPortados)
                    {
                        var cabeceraFecha = Instantiate<CybenoWhiteTextBox>();
                        cabeceraFecha.create(widthFecha.ToUpperInvariant(), textScale);
                        cabeceraFecha.create(p.getEtiqueta("labelFechaPremiacion").valor.Replace(":", string.Empty), cabeceraFecha.ActualDimentions.x, 0, 0);
                        cabeceraFecha.MarginProperty = new MyGameObject.Margin(0.02f);
                        cabeceraFecha.AligmentMode = CCText.AlignmentMode.Center;
                        cabeceraFecha.FontColor = Color.white;
                        cabecera.AddChildren(cabeceraFecha);
                    }

                    listFrame.AddChildren(cabecera);

                    // Count - 1 leaves out the header captions appended at the end of each list.
                    for (int i = 0; i < listaReferidosIndex.Count - 1; i++)
                    {
                        var plan = Instantiate<HorizontalStack>();

                        var textoIndex = Instantiate<CybenoWhiteTextBox>();
                        // Same two-step sizing as the header: the width comes from widthIndex,
                        // then the referral's own value is laid out in it.
                        textoIndex.create(widthIndex.ToUpperInvariant(), textScale);
                        textoIndex.create(listaReferidosIndex[i], textoIndex.ActualDimentions.x, 0, 0);
                        textoIndex.MarginProperty = new MyGameObject.Margin(0.02f);
                        textoIndex.AligmentMode = CCText.AlignmentMode.Center;
                        textoIndex.FontColor = Color.white;
                        plan.AddChildren(textoIndex);
                        // Row spacers get no margins, unlike the header spacers, which have top
                        // and bottom margins.
                        var indexSpace = Instantiate<EmptySpace>();
                        indexSpace.ActualDimentions = new Vector3(0.01f, 0.1f);
                        plan.AddChildren(indexSpace);

                        var textoName = Instantiate<CybenoWhiteTextBox>();
                        textoName.create(widthName.ToUpperInvariant(), textScale);
                        textoName.create(listaReferidosName[i], textoName.ActualDimentions.x, 0, 0);
                        textoName.MarginProperty = new MyGameObject.Margin(0.02f);
                        textoName.AligmentMode = CCText.AlignmentMode.Center;
                        textoName.FontColor = Color.white;
                        plan.AddChildren(textoName);
                        var nameSpace = Instantiate<EmptySpace>();
                        nameSpace.ActualDimentions = new Vector3(0.01f, 0.1f);
                        plan.AddChildren(nameSpace);

                        var textoPremio = Instantiate<CybenoWhiteTextBox>();
                        textoPremio.create(widthPremio.ToUpperInvariant(), textScale);
                        textoPremio.create(listaReferidosPremio[i], textoPremio.ActualDimentions.x, 0, 0);
                        textoPremio.MarginProperty = new MyGameObject.Margin(0.02f);
                        textoPremio.AligmentMode = CCText.AlignmentMode.Center;
                        textoPremio.FontColor = Color.white;
                        plan.AddChildren(textoPremio);

                        if (tipoBusqueda == Tipo.NumerosPortados)
                        {
                            var oSpace = Instantiate<EmptySpace>();
                            oSpace.ActualDimentions = new Vector3(0.01f, 0.1f);
                            plan.AddChildren(oSpace);
                        }

                        if (tipoBusqueda == Tipo.NumerosPortados)
                        {
                            var oText = Instantiate<CybenoWhiteTextBox>();
                            oText.create(widthFecha.ToUpperInvariant(), textScale);
                            oText.create(listaReferidoFecha[i], oText.ActualDimentions.x, 0, 0);
                            oText.MarginProperty = new MyGameObject.Margin(0.02f);
                            oText.AligmentMode = CCText.AlignmentMode.Center;
                            oText.FontColor = Color.white;
                            plan.AddChildren(oText);
                        }

                        listFrame.AddChildren(plan);
                    }

                    // Wide tables scroll sideways inside a view 95% as wide as the page, keeping
                    // the height and depth the scroll view already has.
                    var scrollPlan = Instantiate<Scrollable>();
                    scrollPlan.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Horizontal;
                    scrollPlan.hideScrollBar = true;
                    scrollPlan.AddChildren(listFrame);

                    scrollPlan.ActualDimentions = new Vector3(ActualDimentions.x * 0.95f, scrollPlan.ActualDimentions.y, scrollPlan.ActualDimentions.z);

                    wrapper.AddChildren(scrollPlan);

                    // The background is set after the frame has been placed in the scroll view,
                    // using the colour from Helpers.RGBColor and the named shader.
                    listFrame.setBackground(Helpers.RGBColor(141f, 215f, 77f, 0), "Mobile/Particles/Alpha Blended");
                }

                // After the list is filled, the placeholder, then the menu and the page are laid
                // out again so the new content pushes the next option down.
                wrapper.MarginProperty.Bottom = 0.04f;
                wrapper.correctCenter(false);

                menu.refresh();
                menu.correctCenter(false);
                correctCenter(false);

                // A pivot is placed at the option's position and inserted between the wrapper and
                // its former parent. Starting it at zero Y scale and tweening to 1 over 0.5 s
                // makes the list unfold from the option. The teardown code relies on this pivot
                // being the wrapper's parent.
                GameObject objetoPivote = new GameObject("Pivot");

                objetoPivote.transform.parent = wrapper.transform.parent;
                objetoPivote.transform.position = new Vector3(sender.transform.position.x, sender.transform.position.y * 1.00f, sender.transform.position.z);
                wrapper.transform.parent = objetoPivote.transform;

                objetoPivote.transform.localScale = new Vector3(1, 0, 1);
                LeanTween.scaleY(objetoPivote, 1, 0.5f).setEase(LeanTweenType.easeOutQuad);
            }
            else
                actualExpandido = null;
        }
    }
}
