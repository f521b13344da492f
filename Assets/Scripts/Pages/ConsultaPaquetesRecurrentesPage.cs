/*
 * Builds a page with two expandable options over a subscription list: one for packages whose
 * estado is ALTA and one for BAJA, each followed by an initially empty VerticalStack.
 * createListadoPaquetes stores the response and lays out the menu. Tapping an option shows a
 * loading box, and that box's callback starts the expandirOpcion coroutine. The coroutine
 * collapses whichever option is open, fills the tapped option's stack with one row per matching
 * package, and grows the stack in with a tween. Row buttons open ConfigurarPaqueteRecurrentePage,
 * first fetching saved cards when the package is paid by card, or HistorialComprasPage from a
 * purchase history that is loaded once and then cached.
 */
namespace Scripts.Pages
{
    using UnityEngine;
    using Gui3D.Base;
    using Gui3D.Controls;
    using Scripts.Controls;
    using Scripts.MyLibs;
    using Scripts.MyLibs.MyStyle;
    using Scripts.DataModels;
    using System.Collections.Generic;
    using Scripts.JsonModels.Operacion;
    using System.Linq;
    using System.Collections;
    using Scripts.JsonModels.Actualizacion;
    using LitJson;

    public class ConsultaPaquetesRecurrentesPage : MyPage
    {
        /// <summary>
        /// Root stack holding the label, both options and their wrappers; refresh and correctCenter
        /// on it relay everything out after a wrapper gains or loses rows.
        /// </summary>
        Menu menu;
        /// <summary>
        /// Purchase history; null until the first history tap loads it, after which every package's
        /// history button reuses it without another request.
        /// </summary>
        RequestHistorialCompras.RootObject historialRootObject;
        /// <summary>
        /// Option currently open, or null when none is; expandirOpcion compares it with the tapped
        /// sender to choose between collapsing only and switching to another option.
        /// </summary>
        OpcionPaquete actualExpandido;
        /// <summary>
        /// Stack belonging to the open option; while expanded, its parent is the temporary pivot
        /// object created for the tween, which the collapse step destroys.
        /// </summary>
        VerticalStack wrapperExpandido;
        /// <summary>
        /// Subscription response given to createListadoPaquetes; it is filtered again on every
        /// expansion, so no rows are cached between taps.
        /// </summary>
        RequestSuscripcionPaquetes.RootObject rootObject;
        /// <summary>
        /// True while a tween runs, so taps in that window change nothing; cleared by the tween's
        /// completion callback or immediately when a tap only collapses.
        /// </summary>
        bool isAnimating;

        public ConsultaPaquetesRecurrentesPage()
        {

        }

        /// <summary>
        /// Must run before any tap can arrive, because expandirOpcion reads rootObject and menu,
        /// which are set here; init receives the localized page title.
        /// </summary>
        public void createListadoPaquetes(RequestSuscripcionPaquetes.RootObject rootObject)
        {
            init(new EtiquetasModel(CodPantalla.paquetes, "botonComprasRecurrentes").valor);
            this.rootObject = rootObject;

            // The menu takes the page's dimensions, so rows later sized from this.ActualDimentions
            // and menu.ActualDimentions line up with it.
            this.menu = MyGameObject.Instantiate<Menu>();
            this.menu.ActualDimentions = this.ActualDimentions;

            EmptySpace emptyVspace = MyGameObject.Instantiate<EmptySpace>();
            emptyVspace.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(emptyVspace);

            CybenoBlackTextBox label = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // Wraps the description at 90% of the screen's world-space width.
            label.create(new EtiquetasModel(CodPantalla.historialCompras,"labelDescripcionHistorialCompra").valor, Helpers.getScreenWorldDimentions().x * 0.9f, 0f, 0f);
            label.AligmentMode = CCText.AlignmentMode.Left;
            label.FontColor = MyColors.grayText;
            label.MarginProperty.Top = 0.05f;
            label.MarginProperty.Bottom = 0.12f;
            this.menu.Add(label);


            OpcionPaquete altaButton = MyGameObject.Instantiate<OpcionPaquete>();
            altaButton.create(string.Format("{0}", new EtiquetasModel(CodPantalla.historialCompras, "labelPaquetesAlta").valor), MyColors.blue);
            // Removes tap handlers already attached to the option, so a tap only goes through the
            // loading box below.
            altaButton.clearTapEvents();
            // The coroutine starts only inside the loading box callback; sender is the option
            // itself, which expandirOpcion later casts back to OpcionPaquete.
            altaButton.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
            {
                MyMessageBox.Loading(new EtiquetasModel(CodPantalla.paquetes, "comprasRecurrentesLoading").valor, delegate (System.Type t) {
                    StartCoroutine(this.expandirOpcion(sender));    
                }, null, "Cybeno", false);
            };
            menu.Add(altaButton);

            // Two-way link: the wrapper's menuPlaceHolder holds the estado string used as a
            // filter, and the option's menuPlaceHolder points to the wrapper. expandirOpcion
            // follows option to wrapper to string. The wrapper's starting height is half the
            // option's height.
            VerticalStack altaWrapper = MyGameObject.Instantiate<VerticalStack>();
            altaWrapper.menuPlaceHolder = "ALTA";
            altaWrapper.ActualDimentions = new Vector3(altaButton.ActualDimentions.x, altaButton.ActualDimentions.y / 2, altaButton.ActualDimentions.z);
            altaButton.menuPlaceHolder = altaWrapper;
            menu.Add(altaWrapper);

            // Wired like the ALTA option, but its wrapper carries "BAJA" as the estado filter.
            OpcionPaquete bajaButton = MyGameObject.Instantiate<OpcionPaquete>();
            bajaButton.create(string.Format("{0}", new EtiquetasModel(CodPantalla.historialCompras, "labelPaquetesBaja").valor), MyColors.blue);
            bajaButton.clearTapEvents();
            bajaButton.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
            {
                MyMessageBox.Loading(new EtiquetasModel(CodPantalla.paquetes, "comprasRecurrentesLoading").valor, delegate (System.Type t)
                {
                    StartCoroutine(this.expandirOpcion(sender));
                }, null, "Cybeno", false);
            };
            menu.Add(bajaButton);

            VerticalStack bajaWrapper = MyGameObject.Instantiate<VerticalStack>();
            bajaWrapper.menuPlaceHolder = "BAJA";
            bajaWrapper.ActualDimentions = new Vector3(bajaButton.ActualDimentions.x, bajaButton.ActualDimentions.y / 2, bajaButton.ActualDimentions.z);
            bajaButton.menuPlaceHolder = bajaWrapper;
            menu.Add(bajaWrapper);

            // The menu is attached and centred only after all four entries exist, so the initial
            // layout includes both empty wrappers.
            this.AddChildren(this.menu);
            this.correctCenter();
        }

        /// <summary>
        /// Keeps the cached history entries whose tcamtsuscripcionpaqueteid equals the package's;
        /// historialRootObject must already be loaded, which the history button ensures. An empty
        /// match list still navigates, handing an empty list to HistorialComprasPage.
        /// </summary>
        void gotoVerHistorial(RequestSuscripcionPaquetes.Retorno paquete){
            List<RequestHistorialCompras.Retorno> Retorno = this.historialRootObject.retorno.Where(x => x.tcamtsuscripcionpaqueteid == paquete.tcamtsuscripcionpaqueteid).ToList<RequestHistorialCompras.Retorno>();
            HistorialComprasPage newPage = MyGameObject.Instantiate<HistorialComprasPage>();
            newPage.create(Retorno, paquete.nombre_paquete, paquete.nombre_tipo_paquete, paquete.nombre_subtipo_paquete, paquete.preciof);
            Navigation.navigateForwardTo(newPage);
        }

        /// <summary>
        /// Example: with nothing open, tapping ALTA skips the collapse and expands ALTA. Tapping
        /// BAJA next collapses ALTA and expands BAJA. Tapping BAJA again collapses it and leaves
        /// actualExpandido null.
        /// </summary>
        private IEnumerator expandirOpcion(MyGameObject sender)
        {
            // Taps that arrive while the half-second tween runs yield once and end, leaving state
            // and layout untouched.
            if(isAnimating){
                yield return null;
                yield break;
            }
            isAnimating = true;
            // changeState puts the previously open option back out of its Expanded state before
            // its rows are removed.
            if (actualExpandido != null && actualExpandido.state == OpcionPaquete.State.Expanded)
            {
                actualExpandido.changeState();
            }

            if (actualExpandido != null)
            {
                // The wrapper's current parent is the pivot made during expansion; it is saved so
                // it can be destroyed after the wrapper has been moved out from under it.
                GameObject pivot = wrapperExpandido.transform.parent.gameObject;
                this.wrapperExpandido.deleteAllChildren();
                // Reparents the emptied wrapper to the tapped option's parent, taking it out of
                // the pivot.
                this.wrapperExpandido.transform.parent = ((OpcionPaquete)sender).transform.parent;
                // A child named BackgroundPlane, if present, is destroyed immediately so the
                // collapsed wrapper keeps no leftover background.
                if(this.wrapperExpandido.transform.FindChild("BackgroundPlane")){
                    GameObject.DestroyImmediate(this.wrapperExpandido.transform.FindChild("BackgroundPlane").gameObject);
                }
                this.wrapperExpandido.correctCenter();
                
                // The layout is recomputed with the wrapper emptied before the pivot is destroyed,
                // so the other option and its wrapper move back into place.
                this.menu.refresh();
                this.menu.correctCenter();
                this.correctCenter();
                GameObject.DestroyImmediate(pivot);
                this.wrapperExpandido = null;
            }

            // Tapping the option that is already open falls to the else branch, which leaves
            // everything collapsed.
            if (actualExpandido != sender)
            {
                actualExpandido = (OpcionPaquete)sender;
                // Follows the link set in createListadoPaquetes: option to wrapper, then wrapper
                // to its "ALTA" or "BAJA" filter string.
                VerticalStack vs = (VerticalStack)sender.menuPlaceHolder;
                string estado = (string)vs.menuPlaceHolder;

                wrapperExpandido = vs;

                bool tienePaquetes = false;


                if (rootObject != null && rootObject.retorno != null)
                {
                    // Rows need both estado and estado_paquete non-null, estado_paquete equal to
                    // "ALTA", and estado equal to the wrapper's filter. For example, a package
                    // with estado "BAJA" and estado_paquete "ALTA" appears only under the BAJA
                    // option.
                    foreach (RequestSuscripcionPaquetes.Retorno paq in this.rootObject.retorno.Where<RequestSuscripcionPaquetes.Retorno>(x => x.estado != null && x.estado_paquete != null && x.estado_paquete.Equals("ALTA") && x.estado.Equals(estado)).ToList<RequestSuscripcionPaquetes.Retorno>())
                    {
                        tienePaquetes = true;

                        VerticalStack paqueteWrapper = MyGameObject.Instantiate<VerticalStack>();


                        CybenoBlackBoldTextBox nombrePaquete = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                        // Row texts wrap at 80% of the page width, inside a row that is later set
                        // to 90%.
                        nombrePaquete.create(paq.nombre_paquete, this.ActualDimentions.x * 0.8f, 0f, 0f);
                        nombrePaquete.FontColor = MyColors.grayText;
                        nombrePaquete.MarginProperty.Top = 0.04f;
                        paqueteWrapper.AddChildren(nombrePaquete);

                        CybenoBlackTextBox descPaquete = MyGameObject.Instantiate<CybenoBlackTextBox>();
                        descPaquete.create(string.Format("{0}", paq.descripcion_paquete), this.ActualDimentions.x * 0.8f, 0f, 0f);
                        descPaquete.MarginProperty.Top = 0.02f;
                        descPaquete.FontColor = MyColors.grayText;
                        paqueteWrapper.AddChildren(descPaquete);

                        CybenoBlackBoldTextBox precioLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                        // The price line is the localized precioPaquete label followed by preciof,
                        // separated by a space.
                        precioLabel.create(string.Format("{0} {1}", new EtiquetasModel(CodPantalla.paquetesDisponibles, "precioPaquete").valor , paq.preciof), this.ActualDimentions.x * 0.8f, 0f, 0f);
                        precioLabel.MarginProperty.Top = 0.02f;
                        precioLabel.MarginProperty.Bottom = 0.04f;
                        precioLabel.FontColor = MyColors.grayText;
                        paqueteWrapper.AddChildren(precioLabel);

                        HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
                        hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                        hs.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
                        // ALTA rows get an edit button. Other rows get an activate button only
                        // when sn_compra_recurrente is 1 or tipo_compra_paquete is 5; otherwise
                        // the row has just the history button.
                        if (estado.Equals("ALTA"))
                        {
                            MyColorButton botonEditar = MyGameObject.Instantiate<MyColorButton>();
                            botonEditar.create(new EtiquetasModel(CodPantalla.compraPaquetes, "botonEditar").valor, MyColorButton.ButtonColor.Blue, (menu.ActualDimentions.x * 0.27f));
                            botonEditar.MarginProperty.Right = 0.20f;
                            // The row's record is stored on the button, and the handler reads it
                            // back from sender2 to get this row's package.
                            botonEditar.menuPlaceHolder = paq;
                            botonEditar.TapEvent += delegate(MyGameObject sender2, System.EventArgs e2)
                            {
                                RequestSuscripcionPaquetes.Retorno refPaq = (RequestSuscripcionPaquetes.Retorno)sender2.menuPlaceHolder;

                                PaquetesModel paquete = new PaquetesModel();
                                paquete.nombre = refPaq.nombre_paquete;
                                paquete.descripcion = refPaq.descripcion_paquete;
                                // For a numeric preciof, the 00 format pads to at least two
                                // integer digits, so 5 becomes "05".
                                paquete.preciof = string.Format("{0:00}", refPaq.preciof);

                                // tipo_compra_paquete 5 marks a card-paid package, and only such
                                // packages fetch saved cards before the configuration page opens.
                                if (refPaq.tipo_compra_paquete == 5)
                                {
                                    paquete.aplicaTarjetaCredito = 1;
                                }

                                if (paquete.aplicaTarjetaCredito == 1)
                                {
                                    RequestConsultarTarjetasAfiliadas.PostRootObject postRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                                    // The card-query body is filled from Session values and
                                    // serialized with JsonMapper.
                                    postRootObject.canal = "ELREVAN";
                                    postRootObject.codArea = Session.codPais.ToString();
                                    postRootObject.correoElectronico = Session.email;
                                    postRootObject.numTelefono = Session.telefono;
                                    postRootObject.token = Session.token;
                                    postRootObject.version = Session.versionApps;

                                    // When Session.codPais is 507, cards come from the
                                    // RequestConsultarTarjetasAfiliadas endpoint and its root
                                    // object is passed straight to the page; otherwise the PGP
                                    // endpoint is used and its results are converted first.
                                    if (Session.codPais == 507)
                                    {
                                        // The variable is declared before it is assigned so the
                                        // completion callback can read the same request's
                                        // rootObject once the response arrives.
                                        RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                                        tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate () {
                                            ConfigurarPaqueteRecurrentePage newPage = MyGameObject.Instantiate<ConfigurarPaqueteRecurrentePage>();
                                            newPage.create(paquete, true, refPaq, false, (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
                                            Navigation.navigateForwardTo(newPage);
                                        }, JsonMapper.ToJson(postRootObject), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                                    }
                                    else
                                    {
                                        RequestConsultarTarjetasAfiliadasPGP tarjetasPGPRequest = null;
                                        tarjetasPGPRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate () {
                                            ConfigurarPaqueteRecurrentePage newPage = MyGameObject.Instantiate<ConfigurarPaqueteRecurrentePage>();
                                            // Each PGP card is copied into a
                                            // TarjetaTokenizadaModel: destoken becomes mascara,
                                            // emisor becomes tipoTarjeta, and num_tarjeta becomes
                                            // numeroTarjeta.
                                            List<TarjetaTokenizadaModel> tarjetasLoco = new List<TarjetaTokenizadaModel>();
                                            RequestConsultarTarjetasAfiliadasPGP.RootObject defRoot = tarjetasPGPRequest.rootObject as RequestConsultarTarjetasAfiliadasPGP.RootObject;
                                            // If tarjetaRegistrada is null, the page still opens,
                                            // with an empty card list.
                                            if (defRoot.tarjetaRegistrada != null)
                                            {
                                                foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tr in defRoot.tarjetaRegistrada)
                                                {
                                                    tarjetasLoco.Add(new TarjetaTokenizadaModel()
                                                    {
                                                        tcppusuariotokenid = tr.tcppusuariotokenid,
                                                        estado = tr.estado,
                                                        mascara = tr.destoken,
                                                        numeroTarjeta = tr.num_tarjeta,
                                                        tipoTarjeta = tr.emisor,
                                                        token = tr.token
                                                    });
                                                }
                                            }
                                            newPage.create(paquete, tarjetasLoco, true, refPaq, false);
                                            Navigation.navigateForwardTo(newPage);;
                                        }, JsonMapper.ToJson(postRootObject), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);

                                    }
                                }
                                else
                                {
                                    // Packages not paid by card open the configuration page at
                                    // once, with no card request and a null card list.
                                    ConfigurarPaqueteRecurrentePage newPage = MyGameObject.Instantiate<ConfigurarPaqueteRecurrentePage>();
                                    newPage.create(paquete,null, true, refPaq, false);
                                    Navigation.navigateForwardTo(newPage);
                                }
                            };
                            hs.AddChildren(botonEditar);

                        }else if(paq.sn_compra_recurrente == 1 || paq.tipo_compra_paquete == 5){
                            MyColorButton botonEditar = MyGameObject.Instantiate<MyColorButton>();
                            botonEditar.create(new EtiquetasModel(CodPantalla.historialCompras, "botonActivar").valor, MyColorButton.ButtonColor.Blue, (menu.ActualDimentions.x * 0.27f));
                            botonEditar.MarginProperty.Right = 0.20f;
                            botonEditar.menuPlaceHolder = paq;
                            botonEditar.TapEvent += delegate(MyGameObject sender2, System.EventArgs e2)
                            {
                                RequestSuscripcionPaquetes.Retorno refPaq = (RequestSuscripcionPaquetes.Retorno)sender2.menuPlaceHolder;

                                PaquetesModel paquete = new PaquetesModel();
                                paquete.codPaquete = refPaq.tcamtpaqueteid;
                                paquete.nombre = refPaq.nombre_paquete;
                                paquete.descripcion = refPaq.descripcion_paquete;
                                paquete.preciof = string.Format("{0:00}", refPaq.preciof);
                                paquete.aplicaCompraRecurrente = refPaq.sn_compra_recurrente;
                                paquete.aplicaTarjetaCredito = (refPaq.tipo_compra_paquete == 5) ? 1 : 0;

                                // Saved cards are fetched only when codPais is 507 and the package
                                // is card-paid; every other case opens the page at once with null
                                // for the cards.
                                if (Session.codPais == 507 && paquete.aplicaTarjetaCredito == 1)
                                {
                                    RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                                    RequestConsultarTarjetasAfiliadas.PostRootObject postRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                                    postRootObject.canal = "ELREVAN";
                                    postRootObject.codArea = Session.codPais.ToString();
                                    postRootObject.correoElectronico = Session.email;
                                    postRootObject.numTelefono = Session.telefono;
                                    postRootObject.token = Session.token;
                                    postRootObject.version = Session.versionApps;
                                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate () {
                                        ConfigurarPaqueteRecurrentePage newPage = MyGameObject.Instantiate<ConfigurarPaqueteRecurrentePage>();
                                        newPage.create(paquete,false,null,false, (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
                                        Navigation.navigateForwardTo(newPage);
                                    }, JsonMapper.ToJson(postRootObject), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                                }
                                else 
                                {
                                    ConfigurarPaqueteRecurrentePage newPage = MyGameObject.Instantiate<ConfigurarPaqueteRecurrentePage>();
                                    newPage.create(paquete, false, null, false, null);
                                    Navigation.navigateForwardTo(newPage);
                                }
                            };
                            hs.AddChildren(botonEditar);
                        }

                        MyColorButton botonVerHistorial = MyGameObject.Instantiate<MyColorButton>();
                        botonVerHistorial.create(new EtiquetasModel(CodPantalla.compraPaquetes, "botonVerHistorial").valor, MyColorButton.ButtonColor.Blue, (menu.ActualDimentions.x * 0.27f));
                        botonVerHistorial.menuPlaceHolder = paq;
                        botonVerHistorial.TapEvent += delegate(MyGameObject sender2, System.EventArgs e2)
                        {
                            // The first history tap in the page's lifetime loads the history.
                            // Later taps on any row use the cached copy.
                            if (this.historialRootObject == null)
                            {
                                RequestHistorialCompras request = null;
                                request = new RequestHistorialCompras(Urls.getUrlHistorialCompras(), delegate ()
                                {
                                    // If the request or its rootObject is null, nothing happens
                                    // and historialRootObject stays null, so the next tap requests
                                    // the history again.
                                    if (request != null && request.rootObject != null)
                                    {
                                        this.historialRootObject = (RequestHistorialCompras.RootObject)request.rootObject;
                                        gotoVerHistorial((RequestSuscripcionPaquetes.Retorno)sender2.menuPlaceHolder);
                                    }

                                }, new EtiquetasModel(CodPantalla.historialCompras, "labelCargando").valor);
                            }
                            else
                            {
                                gotoVerHistorial((RequestSuscripcionPaquetes.Retorno)sender2.menuPlaceHolder);
                            }
                        };
                        hs.AddChildren(botonVerHistorial);


                        paqueteWrapper.AddChildren(hs);

                        EmptySpace separador = MyGameObject.Instantiate<EmptySpace>();
                        // The separator is as wide as the menu and 0.01 units tall; its margins
                        // set the spacing between package rows.
                        separador.ActualDimentions = new Vector3(this.menu.ActualDimentions.x, 0.01f);
                        separador.MarginProperty.Top = 0.04f;
                        separador.MarginProperty.Bottom = 0.05f;
                        paqueteWrapper.AddChildren(separador);

                        // Only the x size is overridden, to 90% of the page width; the height
                        // computed from the stacked children is kept.
                        paqueteWrapper.ActualDimentions = new Vector3(this.ActualDimentions.x * 0.9f, paqueteWrapper.ActualDimentions.y, paqueteWrapper.ActualDimentions.z);


                        vs.AddChildren(paqueteWrapper);

                        // The bottom margin and centring are reapplied after each row, so the
                        // wrapper's size follows its growing contents.
                        vs.MarginProperty.Bottom = 0.04f;
                        vs.correctCenter();
                    }
                }

                // When no package matches the filter, a localized "no matches" label fills the
                // wrapper, so an expanded option is never empty.
                if (!tienePaquetes)
                {
                    CybenoBlackBoldTextBox label = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    label.create(new EtiquetasModel(CodPantalla.paquetesDisponibles, "noCoincidencias").valor, this.ActualDimentions.x * 0.8f, 0f, 0f);
                    label.MarginProperty.Top = 0.01f;
                    label.MarginProperty.Bottom = 0.05f;
                    label.FontColor = MyColors.grayText;
                    vs.AddChildren(label);
                    vs.correctCenter();
                }



                // The layout must settle before the pivot is placed, because the pivot copies the
                // tapped option's position after relayout.
                this.menu.refresh();
                this.menu.correctCenter();
                this.correctCenter();
                // The pivot takes the wrapper's place in the hierarchy, sits at the tapped
                // option's position, and becomes the wrapper's parent, so scaling it grows the
                // rows out from the option.
                GameObject pivot = new GameObject("Pivot");
                pivot.transform.parent = vs.transform.parent;
                pivot.transform.position = new Vector3(((OpcionPaquete)sender).transform.position.x, ((OpcionPaquete)sender).transform.position.y*1, ((OpcionPaquete)sender).transform.position.z);
                vs.transform.parent = pivot.transform;
                // A y scale of 0 hides the filled wrapper before the tween starts.
                pivot.transform.localScale = new Vector3(1,0,1);
                // Marks the newly tapped option as expanded, in step with its rows appearing.
                actualExpandido.changeState();
                // Scales the pivot's y from 0 to 1 over 0.5 seconds; taps are accepted again only
                // when the tween completes.
                LeanTween.scaleY(pivot, 1, 0.5f).setOnComplete(delegate() {
                    isAnimating = false;
                });

            }
            else
            {
                // Collapse only: nothing is open afterwards, and no tween runs, so isAnimating is
                // cleared here.
                actualExpandido = null;
                isAnimating = false;
            }

            // Yields one frame so the method stays a valid coroutine on both the expand and
            // collapse paths.
            yield return null;
        }      
    }
}
