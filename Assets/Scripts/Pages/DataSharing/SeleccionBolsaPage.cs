/*
 * Builds a data-sharing screen that lists the bonuses in rootObject as tappable rows, and each row
 * opens SeleccionDistribucionPage for the chosen bonus. create stores its inputs in fields and
 * then stacks the layout vertically: a dot navigation control, an info text, a header row, a menu
 * of bonus rows and, when any validated bag is flagged as affected, a notice. navigatedBackToPage
 * tears that layout down and calls create again from the stored fields, so returning to the page
 * redraws it from current data. A tap first checks the count of assigned numbers against
 * userAmount, then hands the same data forward, including bolsasAfectadas by reference.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion.DataSharing;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scripts.Pages.DataSharing {
    public class SeleccionBolsaPage : MyPage {
        /// <summary>
        /// Label source for the data-sharing screen, recreated on every create call.
        /// </summary>
        private PantallaModel p;
        private VerticalStack pageWrapper;
        private RequestDataSharingObtenerInfo.RootObject rootObject;
        private RequestDataSharingValidaBolsasAfectadas.RootObject bolsasAfectadas;

        /// <summary>
        /// Not read here; only kept so it can be passed to the next page and to a rebuild.
        /// </summary>
        private Dictionary<string, string> numbersToSubscriberIds;
        private List<string> numerosAsignados;

        public SeleccionBolsaPage() { }


        /// <summary>
        /// Destroys the previous wrapper before rebuilding, so layouts don't pile up on each
        /// return. It passes init false so the page title is not set up again.
        /// </summary>
        public override void navigatedBackToPage() {
            base.navigatedBackToPage();
            if (pageWrapper != null) {
                this.RemoveChildren(pageWrapper);
                deleteAllChildren();
                DestroyImmediate(pageWrapper.gameObject);
            }
            this.create(numerosAsignados, rootObject, ref bolsasAfectadas, numbersToSubscriberIds, false);
        }


        /// <summary>
        /// The ref parameter is only read here and copied into the field. The ref on the later
        /// hand-off is what lets the next page replace the stored value that a rebuild uses.
        /// </summary>
        public void create(List<string> numerosAsignados, RequestDataSharingObtenerInfo.RootObject rootObject, ref RequestDataSharingValidaBolsasAfectadas.RootObject bolsasAfectadas, Dictionary<string, string> numbersToSubscriberIds,  bool init = true) {
            this.rootObject = rootObject;
            this.bolsasAfectadas = bolsasAfectadas;
            this.numerosAsignados = numerosAsignados;
            this.numbersToSubscriberIds = numbersToSubscriberIds;
            p = new PantallaModel(CodPantalla.dataSharing);
            if (init) {
                this.init(new EtiquetasModel(CodPantalla.subMenuPage, "botonDataSharing").valor);
            }

            pageWrapper = Instantiate<VerticalStack>();
            pageWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            // The wrapper takes 95% of the page height, and the menu's height below is computed
            // from that budget.
            pageWrapper.ActualDimentions = new Vector3(ActualDimentions.x, ActualDimentions.y * 0.95f, ActualDimentions.z);

            CircleNavigationControl dotsNavig = Instantiate<CircleNavigationControl>();
            dotsNavig.create(4, 2);
            dotsNavig.MarginProperty.Bottom = 0.04f;
            pageWrapper.AddChildren(dotsNavig);

            CybenoBlackTextBox datosMsg = Instantiate<CybenoBlackTextBox>();
            datosMsg.create(p.getEtiqueta("informacionSeleccionBolsa").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES/2, Margins.MARGIN_RIGHT_PAGES / 2);
            datosMsg.FontSize = 0.06f;
            datosMsg.FontColor = MyColors.grayText;
            datosMsg.MarginProperty.Bottom = 0.04f;
            pageWrapper.AddChildren(datosMsg);

            HorizontalStack row = Instantiate<HorizontalStack>();
            row.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;

          
            CybenoBlackTextBox rowLbl = Instantiate<CybenoBlackTextBox>();
            rowLbl.create(p.getEtiqueta("tablaLabelNombreBolsa").valor, 0.35f, 0, 0);
            rowLbl.FontSize = 0.06f;
            rowLbl.FontColor = MyColors.grayText;
            row.AddChildren(rowLbl);


            rowLbl = Instantiate<CybenoBlackTextBox>();
            rowLbl.create(p.getEtiqueta("tablaLabelBolsaDatos").valor, 0.35f, 0.05f, 0);
            rowLbl.FontSize = 0.06f;
            rowLbl.FontColor = MyColors.grayText;
            row.AddChildren(rowLbl);

            row.ActualDimentions = new Vector3(pageWrapper.ActualDimentions.x*0.9f, row.ActualDimentions.y, row.ActualDimentions.z);
            pageWrapper.AddChildren(row);

            bool isBolsaModificar = false;
            CybenoBlackTextBox mensajeBolsa = null;
            // The nested null checks and the Count guard cover an absent response, an absent list
            // and an empty list. Any of these leaves the flag false.
            if (bolsasAfectadas != null && bolsasAfectadas.bolsasValidadas != null && bolsasAfectadas.bolsasValidadas.Count > 0) {
                try {
                    // FirstOrDefault returns null when no entry is affected. Reading .afectada
                    // then throws, the empty catch swallows it, and the flag stays false. The flag
                    // is therefore true only if some entry is affected.
                    isBolsaModificar = bolsasAfectadas.bolsasValidadas.FirstOrDefault(x => x.afectada).afectada ;
                } catch(Exception) { }
            }

            
            if(isBolsaModificar) {
                mensajeBolsa = Instantiate<CybenoBlackTextBox>();
                mensajeBolsa.create(p.getEtiqueta("mensajeBolsaModificada").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES / 2, Margins.MARGIN_RIGHT_PAGES / 2);
                mensajeBolsa.FontSize = 0.06f;
                mensajeBolsa.FontColor = MyColors.grayText;
            }

            Menu menu = Instantiate<Menu>();
            // The menu gets whatever height is left. For example, with a wrapper of 1.9, a header
            // row of 0.1, dots of 0.1 plus a 0.04 margin, an info text of 0.2 plus a 0.04 margin
            // and no notice, the menu is 1.9-0.1-0.14-0.24 = 1.42.
            menu.ActualDimentions = new Vector3(row.ActualDimentions.x, pageWrapper.ActualDimentions.y - row.ActualDimentions.y - (isBolsaModificar ? mensajeBolsa.ActualDimentions.y : 0) - dotsNavig.ActualDimentions.y - dotsNavig.MarginProperty.Bottom - datosMsg.ActualDimentions.y - datosMsg.MarginProperty.Bottom, 0.1f);

            foreach (RequestDataSharingObtenerInfo.BonusList bonus in rootObject.infoDataSharing.bonusList) {
                bool isSelected = false;

                row = Instantiate<HorizontalStack>();
                row.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
                row.MarginProperty.Top = 0.05f;

                rowLbl = Instantiate<CybenoBlackTextBox>();
                // The label's "@valor" placeholder is replaced with the bonus name.
                rowLbl.create(p.getEtiqueta("labelBolsa").valor.Replace("@valor", string.Format("{0}",bonus.name)), 0.35f, 0, 0);
                rowLbl.FontSize = 0.06f;
                if (!isSelected) {
                    rowLbl.FontColor = MyColors.grayText;
                } else {
                    rowLbl.FontColor = MyColors.pinkMenu;
                }
                row.AddChildren(rowLbl);

                rowLbl = Instantiate<CybenoBlackTextBox>();
                rowLbl.create(string.Format("{0} {1}", bonus.amount, bonus.amountType), 0.35f, 0  ,0) ;
                rowLbl.FontSize = 0.06f;
                if (!isSelected) {
                    rowLbl.FontColor = MyColors.grayText;
                } else {
                    rowLbl.FontColor = MyColors.pinkMenu;
                }
                rowLbl.AligmentMode = CCText.AlignmentMode.Right;
                row.AddChildren(rowLbl);

                EmptySpace iconBack = Instantiate<EmptySpace>();
                iconBack.ActualDimentions = Vector3.one * 0.1f;
                iconBack.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

                EmptySpace icon = Instantiate<EmptySpace>();
                icon.ActualDimentions = iconBack.ActualDimentions * 0.8f;
                icon.setBackground("Textures/ElrevanTextures/Icons/backIcon", true);
                icon.backgroundPlaneGo.transform.localRotation = Quaternion.Euler(0, 180, 270);
                iconBack.AddChildren(icon);

                iconBack.createColiderBackground();
                // The left margin pushes the icon to the right edge: menu width, minus icon width,
                // minus 0.7, which is the combined width of the two 0.35 labels.
                iconBack.MarginProperty.Left = menu.ActualDimentions.x - iconBack.ActualDimentions.x - 0.7f;
                row.AddChildren(iconBack);
                

                // The bonus is attached to the row so the tap handler reads it from sender rather
                // than from the loop variable.
                row.menuPlaceHolder = bonus;
                row.createColiderBackground();
                row.TapEvent += delegate (MyGameObject sender, System.EventArgs e) {
                    // assignmentsExpected stays 0 when userAmount is null, blank or not a number,
                    // because TryParse writes 0 on failure. In that case any non-empty list of
                    // assigned numbers is rejected.
                    int assignmentsExpected = 0;
                    if(rootObject.infoDataSharing.userAmount != null && rootObject.infoDataSharing.userAmount.Trim().Length > 0) {
                        int.TryParse(rootObject.infoDataSharing.userAmount, out assignmentsExpected);
                    }

                    // For example, userAmount "3" with four assigned numbers shows the excess
                    // message with 3 and stays on this page.
                    if (numerosAsignados.Count > assignmentsExpected) {
                        MyMessageBox.Notification(p.getEtiqueta("mensajeNumerosExcedentes").valor.Replace("@valor", assignmentsExpected.ToString()), "Aceptar", "Cybeno");
                        return;
                    }

                    var bonusSelected = (RequestDataSharingObtenerInfo.BonusList)sender.menuPlaceHolder ;
                    var page = Instantiate<SeleccionDistribucionPage>();
                    // this.bolsasAfectadas is passed by ref so the next page can replace it.
                    // navigatedBackToPage then rebuilds with that value.
                    page.create(numerosAsignados, this.rootObject, bonusSelected, ref this.bolsasAfectadas, this.numbersToSubscriberIds);
                    Navigation.navigateForwardTo(page);
                };

                menu.Add(row);

                EmptySpace line = Instantiate<EmptySpace>();
                line.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.9f, 0.005f);
                line.MarginProperty.Top = 0.05f;
                line.setBackground(Helpers.RGBColor(80, 83, 90), "Mobile/Particles/Alpha Blended");
                menu.Add(line);
            }

            pageWrapper.AddChildren(menu);
            if(isBolsaModificar) {
                // The notice is added after the menu, so it appears below the bonus list.
                pageWrapper.AddChildren(mensajeBolsa);
            }
            // The menu is widened by 0.06 only after its rows are laid out, just before its
            // background is applied.
            menu.ActualDimentions = new Vector3(menu.ActualDimentions.x + 0.06f, menu.ActualDimentions.y, menu.ActualDimentions.z);
            menu.setBackground(MyColors.tableBackground);
            
            this.AddChildren(pageWrapper);
            // Centering runs last, once the wrapper is attached and its size is final.
            this.correctCenter();
        }
    }
}
