/*
 * Builds a page listing the user's recurring top-up subscriptions, split into an active and an
 * inactive group, with a button to add a new one and an edit button on each subscription. create
 * lays out the menu from a listing response and keeps it in rootObject. Tapping a group header
 * shows a loading box and then runs the expandirOpcion coroutine, which collapses any open group
 * and then fills and animates the tapped one from that stored response. The add and edit buttons
 * fetch the user's registered cards through one of two requests, chosen by Session.codPais, and
 * navigate forward to OpcionesSuscripcion. Returning to the page throws away the menu and fetches
 * the listing again before rebuilding it.
 */
using Gui3D.Base;
using Gui3D.Controls;
using LitJson;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Scripts.Pages
{
    public class SuscripcionesRecargas : MyPage
    {
        /// <summary>
        /// Root container of the page's controls; navigatedBackToPage treats a non-null value as
        /// the sign that the page was already built and must be rebuilt.
        /// </summary>
        Menu menu;

        /// <summary>
        /// True from the moment expandirOpcion starts until the open animation finishes or a
        /// collapse-only tap ends, so taps that arrive in between are dropped.
        /// </summary>
        bool isAnimating;

        /// <summary>
        /// Group header that is currently expanded, or null; whenever it is set, wrapperExpandido
        /// holds that header's VerticalStack.
        /// </summary>
        OpcionPaquete actualExpandido;

        /// <summary>
        /// Group container under the expanded header; while it is open it is parented to a
        /// temporary Pivot GameObject that drives the scale animation.
        /// </summary>
        VerticalStack wrapperExpandido;

        /// <summary>
        /// Last listing response passed to create; expandirOpcion filters its suscripcion list on
        /// every expansion, so a new fetch only shows after create runs again.
        /// </summary>
        RequestObtenerListadoSuscripcionesRecargas.RootObject rootObject;
        /// <summary>
        /// Screen labels for this page; expandirOpcion reads this field, so create must run before
        /// any group is expanded.
        /// </summary>
        PantallaModel p;
        public SuscripcionesRecargas()
            : base()
        { }

        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            // Only acts when the page was already built: the old menu is removed and destroyed
            // immediately so the rebuilt menu does not stack on top of it.
            if (menu != null)
            {
                RemoveChildren(menu);
                GameObject.DestroyImmediate(menu.gameObject);
                menu = null;
                // Request body filled from the session; the same fields are sent here for the
                // listing and below for the card lookups.
                RequestConsultarTarjetasAfiliadas.PostRootObject rootObj = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                rootObj.canal = "ELREVAN";
                rootObj.codArea = Session.codPais.ToString();
                rootObj.correoElectronico = Session.email;
                rootObj.numTelefono = Session.telefono;
                rootObj.token = Session.token;
                rootObj.version = Session.versionApps;

                RequestObtenerListadoSuscripcionesRecargas suscripcioneRecRequest = null;
                // The callback reads the response from the request object itself, which is why the
                // variable is declared before construction and captured by the lambda; after
                // create rebuilds the menu, the page is moved back to the configured vertical
                // offset.
                suscripcioneRecRequest = new RequestObtenerListadoSuscripcionesRecargas(Urls.getUrlConsultarRecargasRecurrentes(),
                () =>
                {
                    create((RequestObtenerListadoSuscripcionesRecargas.RootObject)suscripcioneRecRequest.rootObject);
                    this.transform.localPosition = new Vector3(this.transform.localPosition.x, BaseConfiguration.Script.PageOffset, this.transform.localPosition.z);
                },
                JsonMapper.ToJson(rootObj),
                new EtiquetasModel(CodPantalla.suscripcionRecargas, "mensajeCargando").valor
                );
            }
        }

        /// <summary>
        /// Builds the whole menu from a listing response: instructions, the add button, then two
        /// header/container pairs for ACTIVO and INACTIVO. The groups start empty; their rows are
        /// created only when a header is tapped.
        /// </summary>
        public void create(RequestObtenerListadoSuscripcionesRecargas.RootObject rootObj)
        {
            this.rootObject = rootObj;
            // The local p shadows the field, but both point at the same model, which keeps the
            // field current for expandirOpcion.
            var p = this.p = new PantallaModel(CodPantalla.suscripcionRecargas);
            base.init(new EtiquetasModel(CodPantalla.subMenuPage, "recurrenciasSuscritas").valor);
            this.menu = MyGameObject.Instantiate<Menu>();
            this.menu.ActualDimentions = this.ActualDimentions;
            var labelInstrucciones = MyGameObject.Instantiate<CybenoBlackTextBox>();
            labelInstrucciones.create(p.getEtiqueta("labelInstrucciones").valor, Helpers.getScreenWorldDimentions().x * 0.9f, 0f, 0f);
            labelInstrucciones.FontColor = MyColors.grayText;
            labelInstrucciones.MarginProperty.Top = 0.12f;
            menu.Add(labelInstrucciones);
            
            var agregarBtn = MyGameObject.Instantiate<MyColorButton>();
            agregarBtn.create(p.getEtiqueta("botonAgregar").valor, MyColorButton.ButtonColor.Blue, 0.74f);
            // Add flow: fetches registered cards and opens OpcionesSuscripcion with false and no
            // subscription.
            agregarBtn.TapEvent += ((sender, e) => {
                RequestConsultarTarjetasAfiliadas.PostRootObject rootObj2 = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                rootObj2.canal = "ELREVAN";
                rootObj2.codArea = Session.codPais.ToString();
                rootObj2.correoElectronico = Session.email;
                rootObj2.numTelefono = Session.telefono;
                rootObj2.token = Session.token;
                rootObj2.version = Session.versionApps;
                // A value of 507 selects the card request whose response OpcionesSuscripcion takes
                // directly; any other code uses the PGP request, whose cards must be converted
                // first.
                if (Session.codPais == 507)
                {
                    RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(),
                        () =>
                        {
                            var page = MyGameObject.Instantiate<OpcionesSuscripcion>();
                            page.create(false, null, (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
                            Navigation.navigateForwardTo(page);
                        },
                        JsonMapper.ToJson(rootObj2),
                        new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
                        );
                }
                else
                {
                    RequestConsultarTarjetasAfiliadasPGP tarjetasAfiliadasRequest = null;
                    tarjetasAfiliadasRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(),
                        () =>
                        {
                            var rootObjeto = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasAfiliadasRequest.rootObject;
                            var tarjetasAfiliadas = new List<TarjetaTokenizadaModel>();
                            // A null response, a null list or an empty list gives an empty card
                            // list, and navigation still happens.
                            if (rootObjeto != null && rootObjeto.tarjetaRegistrada != null && rootObjeto.tarjetaRegistrada.Count > 0) {
                                foreach (var tarjetaRegitrada in rootObjeto.tarjetaRegistrada) {
                                    // Field mapping: destoken becomes mascara and emisor becomes
                                    // tipoTarjeta; the other fields keep their meaning under new
                                    // names.
                                    var tarjetaTokenizada = new TarjetaTokenizadaModel
                                    {
                                        estado = tarjetaRegitrada.estado,
                                        mascara = tarjetaRegitrada.destoken,
                                        numeroTarjeta = tarjetaRegitrada.num_tarjeta,
                                        tcppusuariotokenid = tarjetaRegitrada.tcppusuariotokenid,
                                        tipoTarjeta = tarjetaRegitrada.emisor,
                                        token = tarjetaRegitrada.token
                                    };
                                    tarjetasAfiliadas.Add(tarjetaTokenizada);
                                }
                            }
                            var page = MyGameObject.Instantiate<OpcionesSuscripcion>();
                            // This create overload takes the converted list first, then the same
                            // false/null pair as the other branch.
                            page.create(tarjetasAfiliadas, false, null);
                            Navigation.navigateForwardTo(page);
                        },
                        JsonMapper.ToJson(rootObj2),
                        new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
                        );
                }
            });
            agregarBtn.MarginProperty.Top = 0.1f;
            agregarBtn.MarginProperty.Bottom = 0.05f;
            menu.Add(agregarBtn);
            // Recargas suscritas activas
            var item = MyGameObject.Instantiate<OpcionPaquete>();
            item.create(string.Format("{0}", p.getEtiqueta("labelRecargasActivas").valor), MyColors.blue);
            // Clears any existing tap handlers, so the expand handler attached next is the only
            // one left.
            item.clearTapEvents();
            item.TapEvent += (sender, e) =>
            {
                // expandirOpcion runs from the loading box's callback and receives the tapped
                // header as sender.
                MyMessageBox.Loading(p.getEtiqueta("mensajeCargando").valor, (t) =>
                {
                    this.StartCoroutine(this.expandirOpcion(sender));
                }, null);
            };
            item.MarginProperty.Top = 0.1f;
            menu.Add(item);
            VerticalStack groups = MyGameObject.Instantiate<VerticalStack>();
            // This string is the exact descripcionEstado value that expandirOpcion filters on for
            // this group; the header's own placeholder points back to this container.
            groups.menuPlaceHolder = "ACTIVO";
            // Starting size is the header's width with half its height, before any rows are added.
            groups.ActualDimentions = new Vector3(item.ActualDimentions.x, item.ActualDimentions.y / 2, item.ActualDimentions.z);
            item.menuPlaceHolder = groups;
            menu.Add(groups);

            // Recargas suscritas inactivas
            item = MyGameObject.Instantiate<OpcionPaquete>();
            item.create(string.Format("{0}", p.getEtiqueta("labelRecargasInactivas").valor), MyColors.blue);
            item.clearTapEvents();
            item.TapEvent += (sender, e) =>
            {
                MyMessageBox.Loading(p.getEtiqueta("mensajeCargando").valor, (t) =>
                {
                    StartCoroutine(this.expandirOpcion(sender));
                }, null);
            };
            menu.Add(item);
            groups = MyGameObject.Instantiate<VerticalStack>();
            groups.menuPlaceHolder = "INACTIVO";
            groups.ActualDimentions = new Vector3(item.ActualDimentions.x, item.ActualDimentions.y / 2, item.ActualDimentions.z);
            item.menuPlaceHolder = groups;
            menu.Add(groups);
            // The menu is attached to the page only after all of its children are added, and is
            // then recentered.
            this.AddChildren(menu);
            this.correctCenter(false);
        }

        /// <summary>
        /// Toggles a group: collapses whatever is open, then, unless the tapped header was the open
        /// one, fills its container with one block per matching subscription and scales it open.
        /// Tapping an open header therefore only closes it. Relies on create having set rootObject,
        /// p and menu.
        /// </summary>
        IEnumerator expandirOpcion(MyGameObject sender)
        {
            if (this.isAnimating)
            {
                // A tap during an animation is dropped, not queued.
                yield return null; yield break;
            }
            this.isAnimating = true;
            // Returns the open header to its collapsed state before its contents are torn down.
            if (this.actualExpandido != null && this.actualExpandido.state == OpcionPaquete.State.Expanded)
            {
                this.actualExpandido.changeState();
            }
            if (this.actualExpandido != null)
            {
                // At this point the wrapper's parent is the Pivot made by the previous expansion.
                var pivot = this.wrapperExpandido.transform.parent.gameObject;
                this.wrapperExpandido.deleteAllChildren();
                // The wrapper is moved out of the pivot first, because destroying the pivot below
                // would otherwise destroy the wrapper along with it.
                this.wrapperExpandido.transform.parent = sender.transform.parent;
                // Removes a BackgroundPlane child if there is one, so the emptied wrapper keeps no
                // leftover background.
                if (this.wrapperExpandido.transform.FindChild("BackgroundPlane"))
                    GameObject.DestroyImmediate(this.wrapperExpandido.transform.FindChild("BackgroundPlane").gameObject);
                this.wrapperExpandido.correctCenter(false);
                // Layout is recalculated after the wrapper is emptied, so the other controls close
                // up the freed space.
                this.menu.refresh();
                this.menu.correctCenter(false);
                this.correctCenter(false);
                GameObject.DestroyImmediate(pivot);
                this.wrapperExpandido = null;
            }
            // If the tapped header is the one just collapsed, this tap only closes it; see the
            // else branch.
            if (this.actualExpandido != sender)
            {
                this.actualExpandido = (OpcionPaquete)sender;
                // The header's placeholder leads to its VerticalStack, whose own placeholder is
                // the state string set in create.
                var vs = (VerticalStack)sender.menuPlaceHolder;
                var estado = (string)vs.menuPlaceHolder;
                this.wrapperExpandido = vs;
                var tieneSuscripciones = false;
                if (this.rootObject.suscripcion != null && this.rootObject.suscripcion.Count > 0)
                {
                    var size = vs.ActualDimentions;
                    // Each column is 45% of the container width; the two columns fill 90%,
                    // matching the separator below.
                    var width = size.x * 0.45f;
                    StaticGrid.ChildrenSetting labelsSetting = new StaticGrid.ChildrenSetting();
                    labelsSetting.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;
                    var separation = 0.01f;
                    // Keeps subscriptions with a non-zero id whose descripcionEstado equals the
                    // group's state; entries with id 0 or a null state appear in neither group.
                    foreach (var suscripcion in this.rootObject.suscripcion.Where(x => x.id != 0 && x.descripcionEstado != null && x.descripcionEstado.Equals(estado)))
                    {
                        tieneSuscripciones = true;
                        var sg = MyGameObject.Instantiate<StaticGrid>();
                        // Column 0 holds the bold captions and column 1 the values; rows 0 to 3
                        // are number, recurrence, next run and amount.
                        sg.create(numcols: 4, numrows: 5);

                        // propiedades en negro
                        var boldLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                        boldLabel.create(p.getEtiqueta("labelNumero").valor, width, 0);
                        boldLabel.FontColor = MyColors.darkGrayText;
                        boldLabel.MarginProperty.Top = separation;
                        boldLabel.MarginProperty.Bottom = separation;
                        sg.addChildren(0, 0, boldLabel);
                        sg.addChildrenSetting(0, 0, labelsSetting);

                        // valor de la propiedad
                        var label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                        label.create(string.Format("{0}", suscripcion.numTelefonoDestino), width, 0);
                        label.FontColor = MyColors.grayText;
                        sg.addChildren(1, 0, label);
                        sg.addChildrenSetting(1, 0, labelsSetting);

                        boldLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();

                        boldLabel.create(p.getEtiqueta("labelTipoRecurrencia").valor, width, 0);
                        boldLabel.FontColor = MyColors.darkGrayText;
                        boldLabel.MarginProperty.Top = separation;
                        boldLabel.MarginProperty.Bottom = separation;
                        sg.addChildren(0, 1, boldLabel);
                        sg.addChildrenSetting(0, 1, labelsSetting);

                        label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                        // Stays an empty text when tipoRecurrencia matches none of the four values
                        // checked.
                        String frecuencia = string.Empty;
                        if (suscripcion.tipoRecurrencia.Equals("DIARIA"))
                        {
                            // Inside this loop descripcionEstado already equals estado because of
                            // the filter; an inactive daily subscription shows a fixed text
                            // without the day value.
                            if(suscripcion.descripcionEstado.Equals("ACTIVO"))
                            {
                                frecuencia = p.getEtiqueta("labelFrecuenciaDiaria").valor.Replace("@valor", suscripcion.dia_recurrencia.ToString());
                            }
                            else
                            {
                                frecuencia = p.getEtiqueta("labelDiario").valor;
                            }
                          
                        }
                        else if (suscripcion.tipoRecurrencia.Equals("SEMANAL")
                            || suscripcion.tipoRecurrencia.Equals("QUINCENAL"))
                        {
                            String dia = string.Empty;
                            // Maps 1 to Sunday through 7 to Saturday; any other value leaves dia
                            // empty, so @valor is replaced with nothing.
                            switch (suscripcion.dia_recurrencia)
                            {
                                case 1:
                                    dia = p.getEtiqueta("labelDomingo").valor;
                                    break;
                                case 2:
                                    dia = p.getEtiqueta("labelLunes").valor;
                                    break;
                                case 3:
                                    dia = p.getEtiqueta("labelMartes").valor;
                                    break;
                                case 4:
                                    dia = p.getEtiqueta("labelMiercoles").valor;
                                    break;
                                case 5:
                                    dia = p.getEtiqueta("labelJueves").valor;
                                    break;
                                case 6:
                                    dia = p.getEtiqueta("labelViernes").valor;
                                    break;
                                case 7:
                                    dia = p.getEtiqueta("labelSabado").valor;
                                    break;
                            }

                            // Example: SEMANAL with dia_recurrencia 3 gives the weekly label with
                            // @valor replaced by the labelMartes text.
                            if(suscripcion.tipoRecurrencia.Equals("SEMANAL"))
                            {
                                frecuencia = p.getEtiqueta("labelFrecuenciaSemanal").valor.Replace("@valor", dia);
                            }
                            else
                            {
                                frecuencia = p.getEtiqueta("labelFrecuenciaQuincenal").valor.Replace("@valor", dia);
                            }
                        }
                        else if(suscripcion.tipoRecurrencia.Equals("MENSUAL"))
                        {
                            // The monthly case inserts the raw number, for example 15, not a
                            // weekday name.
                            frecuencia = p.getEtiqueta("labelFrecuenciaMensual").valor.Replace("@valor", suscripcion.dia_recurrencia.ToString());
                        }
                        label.create(frecuencia, width, 0);
                        label.FontColor = MyColors.grayText;
                        sg.addChildren(1, 1, label);
                        sg.addChildrenSetting(1, 1, labelsSetting);
                        // The next-execution row exists only in the active group, so inactive
                        // blocks leave row 2 empty.
                        if (estado.Equals("ACTIVO"))
                        {
                            boldLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                            boldLabel.create(p.getEtiqueta("labelProximaEjecucion").valor, width, 0);
                            boldLabel.FontColor = MyColors.darkGrayText;
                            boldLabel.MarginProperty.Top = separation;
                            boldLabel.MarginProperty.Bottom = separation;
                            sg.addChildren(0, 2, boldLabel);
                            sg.addChildrenSetting(0, 2, labelsSetting);

                            label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                            label.create(string.Format("{0}", suscripcion.proximaFechaEjecucion), width, 0);
                            label.FontColor = MyColors.grayText;
                            sg.addChildren(1, 2, label);
                            sg.addChildrenSetting(1, 2, labelsSetting);
                        }
                        boldLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                        boldLabel.create(p.getEtiqueta("labelImporte").valor, width, 0);
                        boldLabel.FontColor = MyColors.darkGrayText;
                        boldLabel.MarginProperty.Top = separation;
                        boldLabel.MarginProperty.Bottom = separation;
                        sg.addChildren(0, 3, boldLabel);
                        sg.addChildrenSetting(0, 3, labelsSetting);

                        label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                        label.create(suscripcion.importe, width, 0);
                        label.FontColor = MyColors.grayText;
                        sg.addChildren(1, 3, label);
                        sg.addChildrenSetting(1, 3, labelsSetting);
                        vs.AddChildren(sg);
                        sg.MarginProperty.Top = 0.1f;
                        sg.MarginProperty.Bottom = separation;
                        var hs = MyGameObject.Instantiate<HorizontalStack>();

                        var editButton = MyGameObject.Instantiate<MyColorButton>();
                        editButton.create(p.getEtiqueta("botonEditar").valor, MyColorButton.ButtonColor.Blue, 0.74f);
                        // The subscription is stored on the button so the handler can read it back
                        // from the sender.
                        editButton.menuPlaceHolder = suscripcion;
                        editButton.MarginProperty.Top = 0.05f;
                        // Edit flow: the same card lookup as the add button, but
                        // OpcionesSuscripcion is opened with true and this subscription.
                        editButton.TapEvent += ((s, ee) =>
                        {
                            RequestConsultarTarjetasAfiliadas.PostRootObject rootObj2 = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                            rootObj2.canal = "ELREVAN";
                            rootObj2.codArea = Session.codPais.ToString();
                            rootObj2.correoElectronico = Session.email;
                            rootObj2.numTelefono = Session.telefono;
                            rootObj2.token = Session.token;
                            rootObj2.version = Session.versionApps;
                            if (Session.codPais == 507)
                            {
                                RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(),
                                    () =>
                                    {
                                        var page = MyGameObject.Instantiate<OpcionesSuscripcion>();
                                        // s is the tapped edit button; its placeholder is cast
                                        // back to the subscription stored on it above.
                                        page.create(true, (RequestObtenerListadoSuscripcionesRecargas.Suscripcion)s.menuPlaceHolder, (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject);
                                        Navigation.navigateForwardTo(page);
                                    },
                                    JsonMapper.ToJson(rootObj2),
                                    new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
                                    );
                            }
                            else
                            {
                                RequestConsultarTarjetasAfiliadasPGP tarjetasAfiliadasRequest = null;
                                tarjetasAfiliadasRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(),
                                    () =>
                                    {
                                        var rootObjeto = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasAfiliadasRequest.rootObject;
                                        var tarjetasAfiliadas = new List<TarjetaTokenizadaModel>();
                                        if (rootObjeto != null && rootObjeto.tarjetaRegistrada != null && rootObjeto.tarjetaRegistrada.Count > 0)
                                        {
                                            foreach (var tarjetaRegitrada in rootObjeto.tarjetaRegistrada)
                                            {
                                                var tarjetaTokenizada = new TarjetaTokenizadaModel
                                                {
                                                    estado = tarjetaRegitrada.estado,
                                                    mascara = tarjetaRegitrada.destoken,
                                                    numeroTarjeta = tarjetaRegitrada.num_tarjeta,
                                                    tcppusuariotokenid = tarjetaRegitrada.tcppusuariotokenid,
                                                    tipoTarjeta = tarjetaRegitrada.emisor,
                                                    token = tarjetaRegitrada.token
                                                };
                                                tarjetasAfiliadas.Add(tarjetaTokenizada);
                                            }
                                        }
                                        
                                        var page = MyGameObject.Instantiate<OpcionesSuscripcion>();
                                        page.create(tarjetasAfiliadas, true, (RequestObtenerListadoSuscripcionesRecargas.Suscripcion)s.menuPlaceHolder);
                                        Navigation.navigateForwardTo(page);
                                    },
                                    JsonMapper.ToJson(rootObj2),
                                    new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor
                                    );
                            }
                        });
                        hs.AddChildren(editButton);
                        // The button row gets the container's width so it spans the whole block.
                        hs.ActualDimentions = new Vector3(vs.ActualDimentions.x, hs.ActualDimentions.y, hs.ActualDimentions.z);
                        vs.AddChildren(hs);
                        hs.MarginProperty.Bottom = separation;
                        var separador = MyGameObject.Instantiate<EmptySpace>();
                        // width * 2 equals 90% of the container width; this is a thin spacer, 0.01
                        // tall, between blocks.
                        separador.ActualDimentions = new Vector3(width * 2, 0.01f);
                        separador.MarginProperty.Top = separation;
                        separador.MarginProperty.Bottom = separation;
                        vs.AddChildren(separador);
                        vs.MarginProperty.Bottom = 0.1f;
                    }
                }
                // When there is no matching subscription, or no list at all, the group shows a
                // single no-matches message instead.
                if(!tieneSuscripciones)
                {
                    CybenoBlackTextBox label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    label.create(p.getEtiqueta("noCoincidencias").valor, Helpers.getScreenWorldDimentions().x * 0.9f, 0f, 0f);
                    label.AligmentMode = CCText.AlignmentMode.Left;
                    label.MarginProperty.Top = 0.07f;
                    label.FontColor = MyColors.grayText;
                    vs.AddChildren(label);
                }
                // Layout is refreshed with the new content before the pivot is placed, so the
                // positions reflect the filled container.
                this.menu.refresh();
                this.menu.correctCenter(false);
                this.correctCenter(false);
                // The pivot sits at the header's position and becomes the container's parent;
                // scaling its Y from 0 to 1 over half a second grows the content out from that
                // point.
                var pivot = new GameObject("Pivot");
                pivot.transform.parent = vs.transform.parent;
                pivot.transform.position = new Vector3(sender.transform.position.x, sender.transform.position.y * 1, sender.transform.position.z);
                vs.transform.parent = pivot.transform;
                pivot.transform.localScale = new Vector3(1f, 0f, 1f);
                // Marks the header as expanded, which the next call checks before collapsing it.
                this.actualExpandido.changeState();
                LeanTween.scaleY(pivot, 1f, .5f).setOnComplete(() =>
                {
                    // Taps are accepted again only once the animation completes.
                    this.isAnimating = false;
                });
            }
            else
            {
                // Collapse-only tap: nothing stays open and no animation runs, so the guard is
                // released here.
                this.actualExpandido = null;
                this.isAnimating = false;
            }
            yield return null;
        }

    }
}
