/*
 * Builds one screen of a tree of help options, titled by the section it was opened from. An option
 * with a blank description is shown as a list of its children. Tapping a child builds another
 * PantallaTipoFAQ for that child and pushes it, so the user moves down the tree one level per
 * screen. An option with text is shown as a highlighted heading followed by that text.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using UnityEngine;

namespace Scripts.Pages
{
    public class PantallaTipoFAQ : MyPage
    {
        /// <summary>
        /// Selects only the title label, and is passed unchanged to every deeper screen.
        /// </summary>
        public enum tiposFaqs
        {
            Roaming, PreguntasFrecuentes, DataSharing
        }

        public PantallaTipoFAQ()
        {
        }

        /// <summary>
        /// descripcion must not be null, since Trim is called on it before anything else checks it.
        /// </summary>
        public void create(OpcionesModel opcion, tiposFaqs origen)
        {
            Menu menú = MyGameObject.Instantiate<Menu>();
            string title = string.Empty;
            if (origen == tiposFaqs.Roaming)
            {
                title = new EtiquetasModel(CodPantalla.barraNavegacion, "roaming").valor;
            }
            else if (origen == tiposFaqs.PreguntasFrecuentes)
            {
                title = new EtiquetasModel(CodPantalla.barraNavegacion, "ayuda").valor;
            }
            else if (origen == tiposFaqs.DataSharing)
            {
                title = new EtiquetasModel(CodPantalla.subMenuPage, "botonDataSharing").valor;
            }

            // yMax stays 0, so the menu gets no top margin, and the spacer below supplies the gap
            // under the title.
            float yMax = 0;
            this.init(title);

            menú.ActualDimentions = ActualDimentions;
            menú.MarginProperty.Top = yMax;

            EmptySpace space = MyGameObject.Instantiate<EmptySpace>();
            space.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menú.Add(space);

            // A description that is empty or only whitespace marks an inner node, so its children
            // are listed.
            if (opcion.descripcion.Trim().Length == 0)
            {
                foreach (OpcionesModel item in opcion.hijos())
                {
                    Scripts.Controls.SubMenuItem sub = MyGameObject.Instantiate<Scripts.Controls.SubMenuItem>();
                    sub.create(item.etiqueta, null, Scripts.Controls.SubMenuItem.SubMenuItemColor.White, null);
                    sub.MarginProperty.Bottom = 0.05f;
                    // The tap handler reads the child back from sender.menuPlaceHolder, so each
                    // item carries its own option.
                    sub.menuPlaceHolder = item;
                    sub.createColiderBackground();
                    sub.TapEvent += delegate(MyGameObject sender, EventArgs e)
                    {
                        PantallaTipoFAQ pregunta = MyGameObject.Instantiate<PantallaTipoFAQ>();
                        // Passing origen on keeps the same title at every level.
                        pregunta.create((OpcionesModel)sender.menuPlaceHolder, origen);
                        Navigation.navigateForwardTo(pregunta);
                    };
                    menú.Add(sub);
                }
            }
            else
            {
                CybenoBlackTextBox txt = MyGameObject.Instantiate<CybenoBlackTextBox>();
                Vector3 dimen = new Vector3(ActualDimentions.x, 0.2f, 0);
                HorizontalStack h = MyGameObject.Instantiate<HorizontalStack>();
                txt.create(opcion.etiqueta, dimen.x, 0, 0);
                txt.MarginProperty.Bottom = 0.05f;
                txt.MarginProperty.Top = 0.05f;
                txt.AligmentMode = CCText.AlignmentMode.Center;
                txt.FontColor = Color.white;
                txt.FontSize = 0.09f;
                h.AddChildren(txt);
                h.MarginProperty.Top = 0.03f;
                h.MarginProperty.Bottom = 0.08f;
                menú.Add(h);
                // Runs after the stack is sized from its text. Width is forced to the page width
                // and height is raised by half, e.g. 0.2 becomes 0.3.
                h.ActualDimentions = new Vector3(dimen.x, h.ActualDimentions.y * 1.5f, h.ActualDimentions.z);
                h.setBackground(MyColors.blueFAQ, "Mobile/Particles/Alpha Blended");

                NodoTextoURL node = MyGameObject.Instantiate<NodoTextoURL>();
                node.create(opcion.descripcion, false, ActualDimentions.x * 0.97f);
                menú.Add(node);

            }
            this.AddChildren(menú);
            // Centering runs last, once the whole menu is attached.
            correctCenter();
        }
    }
}
