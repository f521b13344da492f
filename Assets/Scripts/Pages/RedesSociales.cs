/*
 * Shows the social network links configured for the session's country as tappable menu items under
 * a spacer. Each item keeps its model in menuPlaceHolder, and the tap handler reads it back from
 * the sender. Links containing "/app" open a section inside the app; all others are opened in the
 * external browser after the user confirms a charge notice.
 */
using System;
using System.Collections.Generic;
using MyMessageBox = Scripts.Controls.MyMessageBox;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Bootstrap;
using Scripts.MyLibs;
using UnityEngine;

namespace Scripts.Pages
{
    public class RedesSociales : MyPage
    {
        /// <summary>
        /// Kept as a field because the tap handlers read the avisoCobro label after create has
        /// returned.
        /// </summary>
        PantallaModel p;

        public RedesSociales()
        {
        }

        public void create()
        {
            p = new PantallaModel(CodPantalla.redesSociales);
            // The title text comes from the main menu screen's labels, not from this page's own
            // screen model.
            init(new EtiquetasModel(CodPantalla.menuPrincipal, "redesSociales").valor);

            Menu menu = Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            EmptySpace emptySpace = Instantiate<EmptySpace>();
            emptySpace.ActualDimentions = new Vector3(ActualDimentions.x, 0.1f, 0f);
            menu.Add(emptySpace);

            List<RedesModel> ls = RedesModel.getRedes(Session.codPais);
            foreach(RedesModel i in ls)
            {
                SubMenuItem itemRed = Instantiate<SubMenuItem>();
                // The model is stored on the item so the handler takes it from sender instead of
                // closing over the loop variable.
                itemRed.menuPlaceHolder = i;

                string icon = string.Empty;

                // Images given as web addresses are not downloaded; a bundled texture is used
                // instead, while other values are read as files under the persistent data path.
                if (i.imagen.StartsWith("http"))
                {
                    icon = "Textures/ElrevanTextures/Navigation/iconFotoLatWhite";
                }
                else
                {
                    icon = "file:///" + Application.persistentDataPath + i.imagen;
                }
                itemRed.create(i.nombre, null, SubMenuItem.SubMenuItemColor.White, icon);
                itemRed.createColiderBackground();
                itemRed.TapEvent += delegate (MyGameObject sender, EventArgs e) {
                    RedesModel i2 = (RedesModel)sender.menuPlaceHolder;

                    // Links containing "/app" go to loadSection without the charge question.
                    if (i2.link.Contains("/app"))
                    {
                        //ir a la otra app nativa
                        Script.loadSection(i2.link);
                    }
                    else
                    {
                        MyMessageBox.Question(p.getEtiqueta("avisoCobro").valor).Callback += delegate (bool response)
                        {
                            if (response)
                            {
                                if (!i2.link.StartsWith("http"))
                                {
                                    i2.link = "http://" + i2.link;
                                }
                                Application.OpenURL(i2.link);
                            }
                        };
                    }
                };
                menu.Add(itemRed);
            }

            this.AddChildren(menu);
            this.correctCenter (false);
        }
    }
}
