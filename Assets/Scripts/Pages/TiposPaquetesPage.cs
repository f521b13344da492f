/*
 * Builds the package-type menu for the session's country, with one item for each type that has
 * packages, or a no-matches message when none has any; tapping an item opens OpcionesPaquetesPage
 * for that type behind a loading box.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using System;
using UnityEngine;
namespace Scripts.Pages
{
    public class TiposPaquetesPage : MyPage
    {
        public TiposPaquetesPage()
            : base()
        { }
        public void create()
        {
            base.init(new EtiquetasModel(CodPantalla.compraPaquetes, "titulo").valor);
            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            // Spacer the size of the standard form top margin, placed before the first item.
            var dummyMargin = MyGameObject.Instantiate<EmptySpace>();
            dummyMargin.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(dummyMargin);
            var hasPackages = false;
            foreach(var tipoPaquete in TiposPaqueteModel.getTipos(Session.codPais))
            {
                if (tipoPaquete.tienePaquetes())
                {
                    hasPackages = true;
                    var item = MyGameObject.Instantiate<SubMenuItem>();
                    item.create(tipoPaquete.nombre, tipoPaquete.image, SubMenuItem.SubMenuItemColor.White);
                    // The type is stored on the item so the tap handler can read it back from the
                    // sender.
                    item.menuPlaceHolder = tipoPaquete;
                    item.TapEvent += this.gotoOpcionesPaquetesPage;
                    menu.Add(item);
                }
            }
            if(!hasPackages)
            {
                var label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                label.create(new EtiquetasModel(CodPantalla.paquetesDisponibles, "noCoincidencias").valor, menu.ActualDimentions.x, 0.02f, 0.02f);
                label.FontColor = Scripts.MyLibs.MyStyle.MyColors.grayText;
                menu.Add(label);
            }
            
            this.AddChildren(menu);
            this.correctCenter(false);
        }

        /// <summary>
        /// Shared handler for every item; sender is the tapped item, whose placeholder is cast back
        /// to its package type before the next page is created.
        /// </summary>
        void gotoOpcionesPaquetesPage(MyGameObject sender, EventArgs e)
        {
            MyMessageBox.Loading(new EtiquetasModel(CodPantalla.menuPrincipal, "paquetesLoading").valor, (t) => 
            {
                var page = MyGameObject.Instantiate<OpcionesPaquetesPage>();
                page.create((TiposPaqueteModel)sender.menuPlaceHolder);
                Navigation.navigateForwardTo(page);
            }, null);
        }
    }
}
