/*
 * Shows instructions and a button that asks for confirmation and then sends a navigation-block
 * request. On completion it clears Session.aplicaBloqueoNavegacion and returns to the stored page
 * index.
 */
using Gui3D;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using Scripts.JsonModels.Actualizacion;
using UnityEngine;
using Scripts.Controls;
using static Bootstrap;
using Scripts.JsonModels.Operacion;

namespace Scripts.Pages
{
    public class BloqueoNavegacionPage : MyPage
    {
        public BloqueoNavegacionPage()
            : base()
        {

        }

        public void create()
        {
            // The title, instructions and button text come from the consultaServicios screen
            // labels.
            PantallaModel p = new PantallaModel(CodPantalla.consultaServicios);
            this.init(p.getEtiqueta("botonNavegacion").valor);

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            CybenoBlackTextBox labelTexto = MyGameObject.Instantiate<CybenoBlackTextBox>();
            labelTexto.create(p.getEtiqueta("labelInstrucciones").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            labelTexto.MarginProperty.Top = 0.12f;
            labelTexto.MarginProperty.Bottom = Margins.MARGIN_TOP;
            labelTexto.FontColor = MyColors.grayText;
            menu.Add(labelTexto);

            MyColorButton myColorButton = MyGameObject.Instantiate<MyColorButton>();
            myColorButton.create(p.getEtiqueta("botonBloquear").valor, MyColorButton.ButtonColor.Green, 0.74f);
            myColorButton.MarginProperty.Top = 0.05f;
            myColorButton.TapEvent += (MyGameObject sender, EventArgs e) =>
            {
                // The question reuses the activacionServicio "estadoConfirmacion" label, with
                // @valor replaced by that screen's "estadoDesactivarLabel" text.
                MyMessageBox.Question(new EtiquetasModel(CodPantalla.activacionServicio, "estadoConfirmacion").valor.Replace("@valor", new EtiquetasModel(CodPantalla.activacionServicio, "estadoDesactivarLabel").valor)).Callback +=
                (bool response) =>
                {
                    if (response)
                    {
                        new RequestBloqueoNavegacion(Urls.getUrlBloqueoNavegacion(),
                        () =>
                        {
                            // The session flag is cleared only in the completion callback, so
                            // dismissing the question or leaving before completion leaves it
                            // unchanged.
                            Session.aplicaBloqueoNavegacion = false;
                            Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex);
                        }, new EtiquetasModel(CodPantalla.activacionServicio, "estadoLoading").valor);
                    }
                };
                
            };
            menu.Add(myColorButton);


            this.AddChildren(menu);
            this.correctCenter();
        }
    }
}
