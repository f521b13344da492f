/*
 * Shows the recharges submenu. It lists the recharge screen's labels sorted by their order field,
 * keeping only "compraSaldo" and "ultimasRecargas" when the label text is non-empty and the
 * permission check allows them. Tapping "compraSaldo" navigates through the label itself. Tapping
 * "ultimasRecargas" starts a request held in a field, and its completion callback reads that field
 * to open the last-recharges page. Dispose releases the most recent request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gui3D;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;

namespace Scripts.Pages
{
    public class RecargasMenu : MyPage, IDisposable
    {
        /// <summary>
        /// Labels of the recharge screen, kept so the tap handler can read the loading message.
        /// </summary>
        PantallaModel p;
        /// <summary>
        /// Latest last-recharges request; each tap replaces it, and both the callback and Dispose
        /// read it.
        /// </summary>
        RequestUltimasRecargas request;

        public RecargasMenu(): base()
        {

        }

		public void create()
        {
            p = new PantallaModel(CodPantalla.recargas);

            EtiquetasModel titulomenus = new EtiquetasModel(CodPantalla.menuPrincipal,"recargas");

            this.init(titulomenus.valor);

            Gui3D.Controls.Menu menu = MyGameObject.Instantiate<Gui3D.Controls.Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            Gui3D.Controls.EmptySpace topS = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
            topS.ActualDimentions = UnityEngine.Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(topS);

            SubMenuItem smi;

            // The orderby is stable, so labels with equal orden keep their source order.
            List<EtiquetasModel> ordenados = (from e in p.etiquetas orderby e.orden select e).ToList<EtiquetasModel>();
            foreach (EtiquetasModel item in ordenados)
            {
                if (item.valor.Trim().Length > 0)
                {
                    // The && operators bind tighter than ||, so each of the two names is tested
                    // together with its own permission check.
                    if (item.nombre.Equals("compraSaldo") && PermisosEmpresas.tienePermisoEtiqueta(item.nombre) || item.nombre.Equals("ultimasRecargas") && PermisosEmpresas.tienePermisoEtiqueta(item.nombre)) {
                        smi = MyGameObject.Instantiate<SubMenuItem>();
                        smi.create(item.valor, null);
                        // The label is attached to the item so the shared handler can tell which
                        // entry was tapped.
                        smi.menuPlaceHolder = item;
                        smi.TapEvent += HandleTapEvent;  
                        menu.Add(smi);  
                    }
                }
            }

            this.AddChildren(menu);

            this.correctCenter(false);
        }

        void HandleTapEvent(MyGameObject sender, EventArgs e)
        {
            EtiquetasModel eti = (EtiquetasModel)sender.menuPlaceHolder;
            if (eti.nombre.Equals("ultimasRecargas")) {

                request = new RequestUltimasRecargas(Urls.getUrlUltimasRecargas(), gotoUltimasRecargas, p.getEtiqueta("ultimasRecargasLoading").valor);
            }
            else if (eti.nombre.Equals("compraSaldo")) {
                eti.GoToPage();
            }
        }

        /// <summary>
        /// Callback for the request. A valid result opens UltimasRecargas, and an invalid one does
        /// nothing. A failed cast or any exception from building the page shows the "errorResp"
        /// notification. A null request shows "errorDef" instead.
        /// </summary>
        void gotoUltimasRecargas()
        {
            if (request != null)
            {
                try
                {
                    JsonModels.Operacion.RequestUltimasRecargas.RootObject r = (JsonModels.Operacion.RequestUltimasRecargas.RootObject)request.rootObject;
                    if (UltimasRecargas.isValid(r))
                    {
                        UltimasRecargas ur = MyGameObject.Instantiate<UltimasRecargas>();
                        ur.create(r);
                        Navigation.navigateForwardTo(ur);
                    }
                }
                catch(Exception)
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
                }
            }
            else
            {
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
            }
        }

        public void Dispose()
        {
            if (request != null)
            {
                request.Dispose();
            }
        }



    }
}
