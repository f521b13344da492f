/*
 * Builds the recent-top-ups page and checks top-up responses before they are shown. isValid reads
 * the response's message block and shows a notification where needed. It returns true only for
 * result code "0". create puts everything into a single Menu. That content is the description and
 * an optional information label, then either a no-top-ups message or one row per top-up, and last
 * an optional button that opens the purchase page. activateAll runs after create has filled the
 * fields. It copies the layer of the menu's Scrollable child onto the stored description label and
 * button.
 */
using System;
using UnityEngine; 
using static Scripts.JsonModels.Operacion.RequestUltimasRecargas;
using Scripts.JsonModels;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using Gui3D.Base;
using Scripts.Controls;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
    public class UltimasRecargas : MyPage
    {
        /// <summary>
        /// This holds the page's only content container. activateAll looks inside it for the
        /// Scrollable child.
        /// </summary>
        private Menu menu;
        
        private readonly Title title;
        private MyColorButton button;
        /// <summary>
        /// This keeps the first description label even though the local descripcion variable is
        /// reused later.
        /// </summary>
        private CybenoBlackTextBox descripcionLabel;
            
        public UltimasRecargas()
        {
        }
        
        /// <summary>
        /// This does nothing unless create has run and the menu has a child named Scrollable. Each
        /// stored control that is non-null is then set recursively to that child's layer.
        /// </summary>
        public override void activateAll(){
            base.activateAll();
            
            if(this.menu!=null&&this.menu.transform.Find("Scrollable")){
                GameObject child = this.menu.transform.Find("Scrollable").gameObject;
                
                if(this.title!=null){
                    Helpers.setLayerRecursively(this.title.gameObject,child.layer);
                }
                if(this.button!=null){
                    Helpers.setLayerRecursively(this.button.gameObject,child.layer);
                }
                if(this.descripcionLabel!=null){
                    Helpers.setLayerRecursively(this.descripcionLabel.gameObject,child.layer);
                }
            }
        }

        /// <summary>
        /// A null response, message or result code shows a generic error with
        /// MyHelpers.codResultadoDefault and returns false. Code "0" returns true and shows
        /// descripcion only when mostrar is "1". Any other code returns false and always shows a
        /// notification. That is descripcion if mostrar is "1" and descripcion is non-null,
        /// otherwise the errorResp label. For example, code "5" with mostrar "0" shows the
        /// errorResp text followed by " MSJ: 5".
        /// </summary>
        public static bool isValid(RootObject r)
        {
            if (r != null && r.mensaje != null && r.mensaje.codResultado != null)
            {

                if (r.mensaje.codResultado.Equals("0"))
                {
                    if (r.mensaje.mostrar != null && r.mensaje.mostrar.Equals("1") && r.mensaje.descripcion != null)
                    {
                        MyMessageBox.Notification(r.mensaje.descripcion + " MSJ: " + r.mensaje.codResultado, "Aceptar", "Cybeno");
                    }

                    return true;
                }
                else
                {
                    if (r.mensaje != null && r.mensaje.mostrar != null && r.mensaje.mostrar.Equals("1") && r.mensaje.descripcion != null)
                    {
                        MyMessageBox.Notification(r.mensaje.descripcion + " MSJ: " + r.mensaje.codResultado, "Aceptar", "Cybeno");
                    }
                    else
                    {

                        if (r.mensaje.codResultado == null)
                        {
                            r.mensaje.codResultado = MyHelpers.codResultadoDefault;
                        }
                        MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + r.mensaje.codResultado, "Aceptar", "Cybeno");
                    }

                }
            }
            else
            {
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
            }

            return false;
        }


        #region CREATES

        /// <summary>
        /// Fills the page from rootObject. Each call creates a new Menu and adds it to the page.
        /// </summary>
        public void create(RootObject rootObject)
        {
                        PantallaModel pantalla = new PantallaModel(CodPantalla.ultimasRecargas);

            this.init(new EtiquetasModel(CodPantalla.recargas,"ultimasRecargas").valor);

            menu = MyGameObject.Instantiate<Menu>();
            // The two-argument Vector3 constructor leaves z at 0. The height is 95% of the page.
            menu.ActualDimentions = new Vector3(
                this.ActualDimentions.x,
                this.ActualDimentions.y * 0.95f);
            
            //titulos

            CybenoBlackTextBox descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
            descripcion.create(pantalla.getEtiqueta("descripcion").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            descripcion.MarginProperty.Top = 0.07f;
            descripcion.MarginProperty.Bottom = 0.07f;
            descripcion.FontColor = MyColors.grayText;
            menu.Add(descripcion);
            // The label is stored here, before descripcion is reused for the info label and the
            // grid values, so activateAll reaches this first label.
            descripcionLabel = descripcion;

            // The info label is added only when its text has non-whitespace characters.
            if (pantalla.getEtiqueta("infoMasInformacion").valor.Trim().Length > 0)
            {

                descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
                descripcion.create(pantalla.getEtiqueta("infoMasInformacion").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                descripcion.FontSize = 0.05f;
                descripcion.AligmentMode = CCText.AlignmentMode.Left;
                descripcion.FontColor = MyColors.grayText;
                descripcion.MarginProperty.Bottom = 0.05f;

                menu.Add(descripcion);
            }

            // hasValidResponse becomes true at the first top-up with a non-blank codRecarga. A
            // null or empty recargas list leaves it false.
            bool hasValidResponse = false;
            if (rootObject.recargas != null && rootObject.recargas.Count > 0)
                foreach (Recarga c in rootObject.recargas)
                {
                    if (c.codRecarga != null && c.codRecarga.Trim().Length > 0)
                    {
                        hasValidResponse = true;
                        break;
                    }
                }

            if (!hasValidResponse)
            {
                CybenoBlackTextBox num = MyGameObject.Instantiate<CybenoBlackTextBox>();
                num.create(pantalla.getEtiqueta("noRecargas").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                num.AligmentMode = CCText.AlignmentMode.Left;
                num.FontColor = MyColors.grayText;
                num.MarginProperty.Top = 0.07f;
                num.MarginProperty.Bottom = 0.07f;
                menu.Add(num);
            }
            else
            {
                CybenoBlackBoldTextBox num;

                // The row width is the page width minus 0.07. For example, a width of 1.07 gives a
                // 0.8 date label and 0.4 per grid cell.
                float innerDimentionX = this.ActualDimentions.x-0.07f;


                foreach (Recarga c in rootObject.recargas)
                {
                    HorizontalStack hStack = MyGameObject.Instantiate<HorizontalStack>();

                    VerticalStack vStack = MyGameObject.Instantiate<VerticalStack>();
                    vStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                    vStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

                    num = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    num.create(c.fechaRecarga, innerDimentionX*0.8f, 0, 0);
                    num.FontColor = MyColors.green;
                    vStack.AddChildren(num);

                    // Only the first two of the three pairs are filled: type and amount. The
                    // header is at first index 0 and the value at 1.
                    StaticGrid grid = MyGameObject.Instantiate<StaticGrid>();
                    grid.create(2, 3);

                    num = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    num.create(pantalla.getEtiqueta("tipoTabla").valor, innerDimentionX * 0.4f, 0, 0);
                    num.FontColor = MyColors.grayText;
                    grid.addChildren(0, 0, num);

                    descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    descripcion.create(c.descRecarga, innerDimentionX * 0.4f, 0, 0);
                    descripcion.FontColor = MyColors.grayText;
                    grid.addChildren(1, 0, descripcion);
            


                    num = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    num.create(pantalla.getEtiqueta("montoTabla").valor, innerDimentionX * 0.4f, 0, 0);
                    num.FontColor = MyColors.grayText;
                    grid.addChildren(0, 1, num);

                    descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    descripcion.create(c.montoRecarga, innerDimentionX * 0.4f, 0, 0);
                    descripcion.FontColor = MyColors.grayText;
                    grid.addChildren(1, 1, descripcion);


                    vStack.AddChildren(grid);


                    // The separator is a 0.003-high strip at 90% of the grid width, with
                    // MARGIN_TOP spacing on both sides.
                    EmptySpace space = MyGameObject.Instantiate<EmptySpace>();
                    space.ActualDimentions = new Vector3(grid.ActualDimentions.x*0.9f, 0.003f, 0.1f);
                    space.setBackground(Helpers.RGBColor(233, 233, 231), "Mobile/Particles/Alpha Blended");
                    space.MarginProperty.Top = Margins.MARGIN_TOP;
                    space.MarginProperty.Bottom = Margins.MARGIN_TOP;

                    vStack.AddChildren(space);

                    hStack.AddChildren(vStack);

                    // The bar height is read after vStack is in hStack, and the bar is then placed
                    // ahead of it.
                    LollipopBar loli = MyGameObject.Instantiate<LollipopBar>();
                    loli.create(hStack.ActualDimentions.y, -0.03f);
                    loli.MarginProperty.Right = 0.04f;
                    hStack.AddChildrenFirst(loli);

                    menu.Add(hStack);


                }

            }

            // The button is shown only when the compraSaldo label text is non-blank and the
            // permission check for that label passes. A tap calls GoToPage on the same label
            // model.
            EtiquetasModel tituloBoton = new Scripts.DataModels.EtiquetasModel(CodPantalla.recargas, "compraSaldo");
                        if (tituloBoton.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo"))
                        {
                            this.button = MyGameObject.Instantiate<MyColorButton>();
                            this.button.create(tituloBoton.valor, MyColorButton.ButtonColor.Green, 0.74f);
                            
                            this.button.TapEvent += delegate{
                                tituloBoton.GoToPage();
                            };
                            
                            menu.Add(this.button);
                        }
                        // The menu is attached before correctCenter runs, so the centring covers
                        // all content, including the button.
                        this.AddChildren(menu);


            this.correctCenter(false);

        }
        #endregion

    
    }
}
