/*
 * Builds the recent-calls page from a parsed response: a vertical stack gets a description label
 * and an information label, and then one of two things. If no event in the response has a
 * non-blank destination, the page shows only a no-calls message. Otherwise a Menu sized to the
 * remaining height gets one row per event. Each row is a coloured side bar followed by the event
 * date, a two-column grid of label and value pairs, and a thin separator line. All label texts
 * come from the PantallaModel for this screen, except the page title.
 */
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestUltimasLlamadas;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using UnityEngine;

namespace Scripts.Pages
{
    public class UltimasLlamadas : MyPage 
    {
        public UltimasLlamadas()
        { 
        }
    
        /// <summary>
        /// Fills the page from rootObject. It must be called once after construction, because each
        /// call adds a new stack of children to the page.
        /// </summary>
        public void create(RootObject rootObject)
        {
                        // The screen model supplies the description, info, no-calls and
                        // column-header texts by key; the page title is read from a different
                        // screen code.
                        PantallaModel pantalla = new PantallaModel(CodPantalla.ultimasLlamadas);

            this.init(new EtiquetasModel(CodPantalla.menuPrincipal,"ultimasLlamadas").valor);
            
                        VerticalStack stack = MyGameObject.Instantiate<VerticalStack>();
            stack.ActualDimentions = this.ActualDimentions;
            stack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

            CybenoBlackTextBox descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
            descripcion.create(pantalla.getEtiqueta("descripcion").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            descripcion.AligmentMode = CCText.AlignmentMode.Left;
            descripcion.MarginProperty.Top = 0.05f;
            descripcion.FontColor = MyColors.grayInput;
            stack.AddChildren(descripcion);
            
            CybenoBlackTextBox fecha = MyGameObject.Instantiate<CybenoBlackTextBox>();
            fecha.create(pantalla.getEtiqueta("infoMasInformacion").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            fecha.AligmentMode = CCText.AlignmentMode.Left;
            fecha.FontSize = 0.05f;
            fecha.FontColor = MyColors.grayInput;
            stack.AddChildren(fecha);
            
            
            // The loop stops at the first event whose destino has any non-whitespace character. A
            // null or empty evento list leaves the flag false.
            bool callsWithRealNumb = false;
            if(rootObject.evento!=null && rootObject.evento.Count>0)
            foreach (Evento evento in rootObject.evento)
            {
                if (evento.destino != null && evento.destino.Trim().Length > 0)
                {
                    callsWithRealNumb = true;
                    break;
                }
            }
            
            
            // When the flag is false, fecha is reassigned to the no-calls message, and no Menu is
            // created.
            if (!callsWithRealNumb)
            {
                fecha = MyGameObject.Instantiate<CybenoBlackTextBox>();
                fecha.create(pantalla.getEtiqueta("noLlamadas").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                fecha.AligmentMode = CCText.AlignmentMode.Left;
                fecha.MarginProperty.Top = 0.1f;
                fecha.FontColor = MyColors.grayText;
                stack.AddChildren(fecha);
            }
            else
            {
                // This branch runs only when the flag is true, which guarantees that
                // rootObject.evento is non-null. The loop below can therefore iterate it without a
                // check. Every event is rendered here, including ones with a blank destination.
                Menu menu = MyGameObject.Instantiate<Menu>();
                // The menu height is what is left of the stack after both header labels and their
                // vertical margins. Here fecha still refers to the information label, because it
                // is reassigned only inside the loop. For example, with stack height 5,
                // descripcion 0.4 with margins 0.05 and 0, and fecha 0.3 with zero margins, the
                // menu gets 4.25.
                menu.ActualDimentions = new Vector3(
                    this.ActualDimentions.x * 0.9f,
                    stack.ActualDimentions.y - descripcion.ActualDimentions.y - descripcion.MarginProperty.Top - descripcion.MarginProperty.Bottom - fecha.ActualDimentions.y - fecha.MarginProperty.Top - fecha.MarginProperty.Bottom,
                    this.ActualDimentions.z
                    );

                CybenoBlackBoldTextBox num;

          
                // The usable row width is the page width minus 0.07. The date takes 80% of it, and
                // each grid cell takes 40%. For example, a page width of 1.07 gives 1.0, a 0.8
                // date label and 0.4 per cell.
                float innerDimentionX = this.ActualDimentions.x - 0.07f;


                foreach (Evento call in rootObject.evento)
                {
                    HorizontalStack hStack = MyGameObject.Instantiate<HorizontalStack>();

                    VerticalStack vStack = MyGameObject.Instantiate<VerticalStack>();
                    vStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                    vStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

                    num = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    num.create(call.fechaEvento, innerDimentionX*0.8f, 0, 0);
                    num.FontColor = MyColors.green;
                    vStack.AddChildren(num);

                    // In the 2 by 3 grid, the first index 0 holds the bold header and 1 holds the
                    // value. The second index steps 0 to 2 across the destination, time and
                    // duration pairs.
                    StaticGrid grid = MyGameObject.Instantiate<StaticGrid>();
                    grid.create(2, 3);

                    num = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    num.create(pantalla.getEtiqueta("destinoTabla").valor, innerDimentionX * 0.4f, 0, 0);
                    num.FontColor = MyColors.grayText;
                    grid.addChildren(0, 0, num);

                    fecha = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    fecha.create(call.destino, innerDimentionX * 0.4f, 0, 0);
                    fecha.FontColor = MyColors.grayText;
                    grid.addChildren(1, 0, fecha);
                    
                    num = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    num.create(pantalla.getEtiqueta("horaTabla").valor, innerDimentionX * 0.4f, 0, 0);
                    num.FontColor = MyColors.grayText;
                    grid.addChildren(0, 1, num);
                    
                    fecha = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    fecha.create(call.horaEvento, innerDimentionX * 0.4f, 0, 0);
                    fecha.FontColor = MyColors.grayText;
                    grid.addChildren(1, 1, fecha);
                    
                    num = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    num.create(pantalla.getEtiqueta("duracionTabla").valor, innerDimentionX * 0.4f, 0, 0);
                    num.FontColor = MyColors.grayText;
                    grid.addChildren(0, 2, num);
                    
                    fecha = MyGameObject.Instantiate<CybenoBlackTextBox>();                   
                    fecha.create(call.formatoCantidad, innerDimentionX * 0.4f, 0, 0);
                    fecha.FontColor = MyColors.grayText;
                    grid.addChildren(1, 2, fecha);

                                        vStack.AddChildren(grid);


                                        // The separator is a 0.003-high strip at 90% of the grid
                                        // width, with MARGIN_TOP spacing above and below it.
                                        EmptySpace space = MyGameObject.Instantiate<EmptySpace>();
                    space.ActualDimentions = new Vector3(grid.ActualDimentions.x*0.9f, 0.003f, 0.1f);
                    space.setBackground(Helpers.RGBColor(233, 233, 231), "Mobile/Particles/Alpha Blended");
                    space.MarginProperty.Top = Margins.MARGIN_TOP;
                    space.MarginProperty.Bottom = Margins.MARGIN_TOP;

                    vStack.AddChildren(space);
                    
                    hStack.AddChildren(vStack);

                    // The bar's height is read from hStack after vStack has been added to it. The
                    // bar is then inserted ahead of vStack with AddChildrenFirst.
                    LollipopBar loli = MyGameObject.Instantiate<LollipopBar>();
                    loli.create(hStack.ActualDimentions.y,-0.03f);
                    loli.MarginProperty.Right = 0.04f;
                    hStack.AddChildrenFirst(loli);

                    menu.Add(hStack);


                }
                stack.AddChildren(menu);

            }
            
           
            this.AddChildren(stack);
            // The stack is attached before correctCenter is called, so the centring covers the
            // finished content.
            this.correctCenter(false);
        
        }


        
        
    }
}
