/*
 * Builds a page that lists plan groups under a title. A spacer and a blue header strip come first,
 * with the group heading taken from the planesAlaMedida labels. Then comes one white item for each
 * group whose description is not blank. Tapping an item creates a GrupoPage for that group and
 * navigates forward to it. Everything goes into a Menu sized to the page, which is attached and
 * recentered at the end.
 */
namespace Scripts.Pages
{
    using Gui3D.Controls;
    using Scripts.Controls;
    using Scripts.DataModels;
    using static Scripts.JsonModels.Operacion.RequestPlanesAlaMedidaObtenerGrupos;
    using Scripts.MyLibs.MyStyle;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Pantalla de distribución de saldo
    /// </summary>
    public class DistribucionSaldoPage : MyPage
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DistribucionSaldoPage()
        {
        }

        /// <summary>
        /// Creates the pantalla de distribución de saldo
        /// </summary>
        /// <param name="tituloPagina">titulo pagina</param>
        /// <param name="grupos">Lista de grupos</param>
        public void create(string tituloPagina, List<GrupoPlanMedida> grupos)
        {
            Menu back = MyGameObject.Instantiate<Menu>();
            back.ActualDimentions = this.ActualDimentions;
            EmptySpace spacer00 = MyGameObject.Instantiate<EmptySpace>();
            spacer00.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            back.Add(spacer00);

            PantallaModel gruposEtiquetas = new PantallaModel(CodPantalla.planesAlaMedida);
            this.init(tituloPagina);

            HorizontalStack h = MyGameObject.Instantiate<HorizontalStack>();
            CybenoWhiteTextBox tituloGruops = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // The header text takes 95% of the page width. The strip itself spans the full width,
            // is 0.16 high and keeps its existing depth.
            tituloGruops.create(gruposEtiquetas.getEtiqueta("tituloGrupos").valor, this.ActualDimentions.x * 0.95f);
            tituloGruops.AligmentMode = CCText.AlignmentMode.Left;
            tituloGruops.FontSize = 0.1f;
            h.AddChildren(tituloGruops);
            h.ActualDimentions = new Vector3(this.ActualDimentions.x, 0.16f, h.ActualDimentions.z);
            h.setBackground(MyColors.blue);
            h.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            back.Add(h);

            // A null list throws here. An empty list leaves only the spacer and the header.
            foreach (var grupo in grupos)
            {
                // Blank descriptions are skipped so no empty rows appear. For example, "  " trims
                // to length 0.
                if (grupo.descripcion == null || grupo.descripcion.Trim().Length == 0)
                {
                    continue;
                }

                // The handler captures this per-item copy, so each tap opens the group of its own
                // row.
                GrupoPlanMedida grupoActual = grupo;
                SubMenuItem item = MyGameObject.Instantiate<SubMenuItem>();
                item.create(grupo.descripcion, null, SubMenuItem.SubMenuItemColor.White);
                item.TapEvent += (sender, e) =>
                {
                    GrupoPage page = MyGameObject.Instantiate<GrupoPage>();
                    page.create(grupoActual);
                    Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                };

                back.Add(item);
            }

            this.AddChildren(back);
            this.correctCenter();
        }
    }
}
