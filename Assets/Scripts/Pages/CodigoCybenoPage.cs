/*
 * Builds a page around an optional RootObject, in one of two modes chosen by whether codigoCybeno
 * is empty. With no code, the page shows the request texts, and the button opens a terms popup
 * with codigo.terminos. With a code, the page shows the modify texts and the current code in a
 * two-column grid. The button then sends RequestCodigoCybenoAsigModif and navigates back when that
 * completes.
 */
using UnityEngine;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;

namespace Scripts.Pages
{
    /// <summary>
    /// margin and labelMargin are declared below create but initialized with the instance, so they
    /// hold their values before create runs.
    /// </summary>
    public class CodigoCybenoPage : MyPage
    {
        /// <summary>
        /// codigo is dereferenced without a null check, even though null is its default value. An
        /// empty or null codigoCybeno selects the create texts and the terms popup. Any other
        /// value selects the modify texts and displays the current code.
        /// </summary>
        public void create(RequestConsultarCodigoCybeno.RootObject codigo = null)
        {
            init(new EtiquetasModel(CodPantalla.subMenuPage, "codigoCybeno").valor);

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            CybenoBlackTextBox label = MyGameObject.Instantiate<CybenoBlackTextBox>();

            EmptySpace empty = MyGameObject.Instantiate<EmptySpace>();
            // A square spacer of MARGIN_TOP_FORMS on each axis, placed above the information
            // label.
            empty.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;

            menu.Add(empty);

            // The label spans 90% of the menu width. Its top margin is 0.025 (0.05 × 0.5) and its
            // bottom margin is 0.05.
            label.create(string.IsNullOrEmpty(codigo.codigoCybeno) ? new EtiquetasModel(CodPantalla.codigoCybenoPage, "labelInformacionSolicitar").valor : new EtiquetasModel(CodPantalla.codigoCybenoPage, "labelInformacionModificar").valor, (menu.ActualDimentions.x * 0.9f), labelMargin, labelMargin);
            label.AligmentMode = CCText.AlignmentMode.Center;
            label.FontColor = MyColors.grayText;
            label.MarginProperty.Top = margin * 0.5f;
            label.MarginProperty.Bottom = margin;
            
            menu.Add(label);

            MyColorButton dummyButtonRegistrar = MyGameObject.Instantiate<MyColorButton>();
            dummyButtonRegistrar.create(string.IsNullOrEmpty(codigo.codigoCybeno) ? new EtiquetasModel(CodPantalla.codigoCybenoPage, "botonCrearCodigo").valor : new EtiquetasModel(CodPantalla.codigoCybenoPage, "botonModificarCodigo").valor, MyColorButton.ButtonColor.Green, 0.54f);
            // The top margin works out to 0.15 (0.05 × 3), which separates the button from the
            // content above it.
            dummyButtonRegistrar.MarginProperty.Top = margin * 3;

            if (!string.IsNullOrEmpty(codigo.codigoCybeno))
            {
                StaticGrid sgCodigo = MyGameObject.Instantiate<StaticGrid>();
                // Only row 0 is filled: the caption in column 0 at 0.6 of the width and the code
                // in column 1 at 0.3, 0.9 in total.
                sgCodigo.create(2, 2);

                CybenoBlackBoldTextBox labelCodigoCybeno = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                labelCodigoCybeno.create(new EtiquetasModel(CodPantalla.codigoCybenoPage, "labelCodigoCybeno").valor, (menu.ActualDimentions.x * 0.6f), labelMargin, labelMargin);
                labelCodigoCybeno.AligmentMode = CCText.AlignmentMode.Center;
                labelCodigoCybeno.FontColor = MyColors.grayText;
                labelCodigoCybeno.MarginProperty.Top = margin * 0.5f;
                labelCodigoCybeno.MarginProperty.Bottom = margin;

                sgCodigo.addChildren(0, 0, labelCodigoCybeno);

                CybenoBlackTextBox labelCodigoCybenoDato = MyGameObject.Instantiate<CybenoBlackTextBox>();
                labelCodigoCybenoDato.create(codigo.codigoCybeno, (menu.ActualDimentions.x * 0.3f), labelMargin, labelMargin);
                labelCodigoCybenoDato.AligmentMode = CCText.AlignmentMode.Left;
                labelCodigoCybenoDato.FontColor = MyColors.grayText;
                labelCodigoCybenoDato.MarginProperty.Top = margin * 0.5f;
                labelCodigoCybenoDato.MarginProperty.Bottom = margin;

                sgCodigo.addChildren(1, 0, labelCodigoCybenoDato);

                menu.Add(sgCodigo);
            }

            // codigo is captured by the closure, so the mode is read again at tap time from the
            // same object.
            dummyButtonRegistrar.TapEvent += delegate (MyGameObject sender, System.EventArgs e)
            {
                if (string.IsNullOrEmpty(codigo.codigoCybeno))
                {
                    PopupTerminosCodigoCybeno popup = MyGameObject.Instantiate<PopupTerminosCodigoCybeno>();
                    popup.create(codigo.terminos);
                }
                else
                {
                    // The current codigoCybeno goes into the URL. On completion, navigation
                    // returns to Bootstrap's NavigateBackToPageIndex only when a back navigation
                    // is possible.
                    new RequestCodigoCybenoAsigModif(Urls.getUrlAsigModifCodigoCybeno(codigo.codigoCybeno), delegate ()
                    {
                        if (Navigation.CanNavigateBack)
                        {
                            Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
                        }
                    }, new EtiquetasModel(CodPantalla.codigoCybenoPage, "mensajeCargando").valor);
                }
            };
            
            menu.Add(dummyButtonRegistrar);

            // Called once every child is added, so the layout takes all of them into account.
            menu.refresh();
            
            this.AddChildren(menu);

            this.correctCenter(false);
        }

        private readonly float margin = 0.05f;
        private readonly float labelMargin = 0.01f;
    }
}
