/*
 * Lists the notification inbox received from the service and opens a notification's detail when an
 * item is tapped. create stores the response and builds the list. navigatedBackToPage requests the
 * list again and callback rebuilds it, so read states refresh after viewing a detail. Each rebuild
 * replaces the results stack and the map from list items to notifications, which
 * detalleNotificacion uses to find the tapped notification's id. Dispose releases both the list
 * request and the detail request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gui3D;
using Scripts.JsonModels.Actualizacion;
using Gui3D.Controls;
using UnityEngine;
using Gui3D.Base;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts.DataModels;

namespace Scripts.Pages
{
    /// <summary>
    /// Página para manejo de buzón de notificaciones
    /// </summary>
    public class BuzonNotificaciones : MyPage, IDisposable
    {
        /// <summary>
        /// Pantalla
        /// </summary>
        private PantallaModel p;
        /// <summary>
        /// Menú
        /// </summary>
        private Menu menu;
        /// <summary>
        /// Resultado del servicio
        /// </summary>
        private RequestBuzonNotificaciones.RootObject rootObject;
        /// <summary>
        /// Lista de resultados
        /// </summary>
        private VerticalStack results;
        /// <summary>
        /// Correlación de lista de componentes y notificaciones
        /// </summary>
        private Dictionary<MyGameObject, RequestBuzonNotificaciones.Retorno> map;
        /// <summary>
        /// Request para actualización de la lista
        /// </summary>
        private RequestBuzonNotificaciones request;
        /// <summary>
        /// Request para ver detalle de notificación
        /// </summary>
        private RequestLeerNotificacion requestDetalleNotificacion;

        public BuzonNotificaciones()
            : base()
        {

        }

        /// <summary>
        /// This depends on create having set p first, because the loading label is read from it.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            // The new request replaces the field, so callback reads this response and not an older
            // one.
            this.request = new RequestBuzonNotificaciones(Urls.getUrlBuzonNotificaciones(), callback, p.getEtiqueta("buzonLoading").valor);
        }
        /// <summary>
        /// The title comes from the main-menu label "buzonNotificaciones"; the results stack is
        /// added at once so generateResults can remove and replace it.
        /// </summary>
        public void create(RequestBuzonNotificaciones.RootObject rootObject)
        {
            p = new PantallaModel(CodPantalla.buzonNotificaciones);
            this.init(new EtiquetasModel(CodPantalla.menuPrincipal, "buzonNotificaciones").valor);

            this.menu = MyGameObject.Instantiate<Menu>();
            this.menu.ActualDimentions = this.ActualDimentions;
            this.rootObject = rootObject;

            this.results = MyGameObject.Instantiate<VerticalStack>();
            this.menu.Add(this.results);

            this.generateResults();
            this.AddChildren(this.menu);
            this.correctCenter();
        }

        /// <summary>
        /// Determina si el request es válido
        /// </summary>
        /// <param name="r">Result del request</param>
        /// <returns>Es válido</returns>
        public static bool isValid(RequestBuzonNotificaciones.RootObject r)
        {
            // Valid means a non-null response whose estado is exactly "OK". Any other case shows
            // the default error with MyHelpers.codResultadoDefault before returning false, so
            // callers do not need to show their own message.
            if (r != null)
            {
                if (r.estado != null && r.estado.Equals("OK"))
                {
                    return true;
                }
            }
            MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
            return false;
        }

        /// <summary>
        /// Recibe la respuesta del request
        /// </summary>
        private void callback()
        {
            // An invalid list response shows the error from isValid and goes back one page with a
            // horizontal slide.
            if (this.request != null)
            {
                this.rootObject = this.request.rootObject as RequestBuzonNotificaciones.RootObject;
                if (BuzonNotificaciones.isValid(this.rootObject))
                {
                    this.generateResults();
                }
                else
                {
                    Navigation.navigateBackward(Navigation.Effect.HorizontalSlide);
                }
            }
        }

        /// <summary>
        /// Construye la lista dada la lista de resultados y una cadena de consulta
        /// </summary>
        private void generateResults(string query = "")
        {
            // Nothing is built before create has set menu. Each call removes and destroys the
            // previous results stack and starts a new map, so items of an older list cannot stay
            // mapped.
            if (this.menu == null)
            {
                return;
            }
            this.menu.remove(this.results);
            GameObject.Destroy(this.results.gameObject);
            this.results = MyGameObject.Instantiate<VerticalStack>();
            this.map = new Dictionary<MyGameObject, RequestBuzonNotificaciones.Retorno>();
            // The query and each subject are upper-cased with the invariant culture, making the
            // match case-insensitive; an empty query keeps every item.
            query = query.Trim().ToUpperInvariant();
            int count = 0;

            // A spacer is always the first child, so the stack is never empty even when no item
            // matches.
            EmptySpace sep = MyGameObject.Instantiate<EmptySpace>();
            sep.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            this.results.AddChildren(sep);

            if (this.rootObject != null)
            {

                if (this.rootObject.retorno != null)
                {
                    foreach (RequestBuzonNotificaciones.Retorno r in this.rootObject.retorno)
                    {
                        // Notifications without an id or with a blank subject are skipped and are
                        // not counted.
                        if (r.tcamtpushnotid != null && r.asunto != null && r.asunto.Trim().Length > 0)
                        {
                            if (query.Length == 0 || r.asunto.ToUpperInvariant().Contains(query))
                            {
                                SubMenuItem si = MyGameObject.Instantiate<SubMenuItem>();
                                // Unread items ("NO") are drawn blue and all others white, including
                                // a null leido.
                                if ("NO".Equals(r.leido))
                                {
                                    si.create(r.asunto, null, SubMenuItem.SubMenuItemColor.Blue, null);
                                }
                                else
                                {
                                    si.create(r.asunto, null, SubMenuItem.SubMenuItemColor.White, null);
                                }
                                // createColiderBackground runs before the tap handler is attached,
                                // and all items share detalleNotificacion, which tells them apart
                                // through the map.
                                si.createColiderBackground();
                                si.TapEvent += this.detalleNotificacion;
                                this.results.AddChildren(si);
                                this.map.Add(si, r);
                                count++;
                            }
                        }
                    }
                }
            }

            // With no counted item, for example an empty retorno list or no subject containing the
            // query, a "noCoincidencias" message is shown instead.
            if (count == 0)
            {
                CybenoBlackBoldTextBox noResults = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                noResults.create(p.getEtiqueta("noCoincidencias").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                noResults.FontColor = MyColors.grayText;

                this.results.AddChildren(noResults);
            }
            // The rebuilt stack is added again and the page recentered, because its height may
            // have changed.
            this.menu.Add(this.results);
            this.correctCenter();
        }

        /// <summary>
        /// Evento click para los elementos de la lista
        /// Consulta detalle de una notificación indicada
        /// </summary>
        /// <param name="sender">Objeto notificación recibido</param>
        /// <param name="e">Evento</param>
        private void detalleNotificacion(MyGameObject sender, EventArgs e)
        {
            // Taps from items not in the current map do nothing; a found item sends a read request
            // with its tcamtpushnotid.
            if (this.map != null)
            {
                if (this.map.ContainsKey(sender))
                {
                    this.requestDetalleNotificacion = new RequestLeerNotificacion(Urls.getUrlLeerNotificacion(map[sender].tcamtpushnotid), loadDetalleNotificacion, p.getEtiqueta("buzonLoading").valor);
                }
            }
        }

        /// <summary>
        /// Lee el request de detalle de la notificación
        /// Si es válido construye esta página
        /// Si no muestra el mensaje
        /// </summary>
        private void loadDetalleNotificacion()
        {
            // Inside this method the local p is the detail page, not the screen labels field.
            if (this.requestDetalleNotificacion != null)
            {
                if (this.requestDetalleNotificacion.rootObject != null)
                {
                    RequestLeerNotificacion.RootObject rootObject = this.requestDetalleNotificacion.rootObject as RequestLeerNotificacion.RootObject;
                    // A detail that DetalleNotificacion.isValid rejects leads to no navigation
                    // from this method.
                    if (DetalleNotificacion.isValid(rootObject))
                    {
                        DetalleNotificacion p = MyGameObject.Instantiate<DetalleNotificacion>();
                        p.create(rootObject);
                        Navigation.navigateForwardTo(p, Navigation.Effect.HorizontalSlide);
                    }

                }
                else
                {
                    // A null detail response shows "errorDef", and a missing request shows
                    // "errorResp", both with the default result code.
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
                }
            }
            else
            {
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
            }
        }

        /// <summary>
        /// Implementación de IDisposable
        /// </summary>
        public void Dispose()
        {
            // Either request may still be null if the list was never refreshed or no item was
            // tapped, so each is disposed only when present.
            if (this.request != null)
            {
                this.request.Dispose();
            }
            if (this.requestDetalleNotificacion != null)
            {
                this.requestDetalleNotificacion.Dispose();
            }
        }
    }
}
