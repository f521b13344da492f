/*
 * Builds a prepaid balance screen from a RootObject: the total balance with its label, a list of
 * balance bags, and a row of up to three navigation buttons. create does all the work after the
 * page is instantiated. It sets the title, stacks every element into one Menu, attaches that menu
 * to the page and then recenters it. The currency prefix split from the total balance is captured
 * by the pass-balance button's tap handler, along with rootObject and tieneBolsas. That handler
 * reads the saldoTotal field and the bag code stored in Session only when the button is tapped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Scripts.Controls;
using Scripts.DataModels;
using Gui3D.Base;
using static Scripts.JsonModels.Operacion.RequestSaldoPrepago;
using Gui3D.Controls;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using Scripts.MyLibs.MyStyle;
using System.Linq;

namespace Scripts.Pages
{
    public class SaldoPrepago : MyPage
    {
        /// <summary>
        /// Total balance text as formatted in create. The pass-balance tap handler reads this field
        /// when no bag is selected in Session.
        /// </summary>
        private string saldoTotal;

        public SaldoPrepago()
            : base()
        {

        }

        /// <summary>
        /// Builds the entire layout from rootObject in one pass. rootObject.bolsas may be null;
        /// that case shows the no-bags message.
        /// </summary>
        public void create(RootObject rootObject) 
        {

            // The screen's own labels come from the saldoPrepago screen, while the page title
            // comes from the "saldoPrepago" label of the main menu screen.
            PantallaModel pantalla = new PantallaModel(CodPantalla.saldoPrepago);
            this.init(new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPrepago").valor);
            Menu menu= Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            //saldoTotal
            saldoTotal = string.Format("{0}", rootObject.saldoTotal);
            // The numeric part of the total is used only to split off whatever text precedes it as
            // the currency prefix.
            var solonumero = MyHelpers.obtenerNumeroRegExp(saldoTotal);
            string moneda = string.Empty;
            // Any exception thrown while slicing is swallowed, leaving moneda empty. Example:
            // Substring(0, 1) on an empty total throws.
            try
            {
                // When the numeric part is not found inside the text, the first character is taken
                // as the currency. Otherwise everything before the number is taken. Example:
                // "$12.50" with number "12.50" gives index 1, so moneda is "$".
                if (saldoTotal.IndexOf(solonumero, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    moneda = saldoTotal.Substring(0, 1);
                }
                else
                {
                    moneda = saldoTotal.Substring(0, saldoTotal.IndexOf(solonumero, StringComparison.OrdinalIgnoreCase));
                }

            }
            catch (Exception) { }

            // Top row: the "available balance" label and the total value, each given 45% of the
            // page width.
            HorizontalStack horizontalStack = Instantiate<HorizontalStack>();
            horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;


            CybenoWhiteTextBox saldoDisponible = Instantiate<CybenoWhiteTextBox>();
            saldoDisponible.create(pantalla.getEtiqueta("saldoDisponible").valor, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
            saldoDisponible.FontSize = 0.08f;
            saldoDisponible.AligmentMode = CCText.AlignmentMode.Left;
            saldoDisponible.FontColor = MyStyle.MyColors.blue;
            horizontalStack.AddChildren(saldoDisponible);

            CybenoWhiteTextBox saldoAir = Instantiate<CybenoWhiteTextBox>();

            saldoAir.create(saldoTotal, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
            saldoAir.AligmentMode = CCText.AlignmentMode.Left;
            saldoAir.FontColor = MyStyle.MyColors.barGray;
            saldoAir.FontSize = 0.08f;
            horizontalStack.AddChildren(saldoAir);

            horizontalStack.MarginProperty.Bottom = 0.1f;
            horizontalStack.MarginProperty.Top = 0.2f;
            menu.Add(horizontalStack);

            // A thin horizontal rule, 0.005 high and full page width, separates the total from the
            // bag details.
            EmptySpace separador = Instantiate<EmptySpace>();
            separador.ActualDimentions = new Vector3(this.ActualDimentions.x,0.005f,0.08f);
            separador.setBackground(Helpers.RGBColor(233,233,231), "Mobile/Particles/Alpha Blended");
            separador.MarginProperty.Bottom = 0.1f;
            menu.Add(separador);

            CybenoBlackTextBox labelDetalleSaldo = Instantiate<CybenoBlackTextBox>();
            labelDetalleSaldo.create(pantalla.getEtiqueta("labelDetalleSaldo").valor, this.ActualDimentions.x * 0.9f, 0.1f, 0.1f);
            labelDetalleSaldo.MarginProperty.Bottom = 0.06f;
            labelDetalleSaldo.FontSize = 0.1f;
            labelDetalleSaldo.FontColor = MyStyle.MyColors.blue;
            menu.Add(labelDetalleSaldo);


            // True as soon as one bag has a non-blank codBolsa. It chooses between the no-bags
            // message and the bag list, and the pass-balance handler also checks it before looking
            // a bag up.
            bool tieneBolsas = false;
            //TIENE BOLSAS?
            if (rootObject.bolsas != null)
            {
                foreach (Bolsa bolsa in rootObject.bolsas)
                {
                    if (bolsa.codBolsa != null && bolsa.codBolsa.Trim().Length > 0)
                    {
                        tieneBolsas = true;
                        break;
                    }
                }
            }

            VerticalStack contenedorBolsas = Instantiate<VerticalStack>();
            if (!tieneBolsas)
            {
                // Shown only when no bag has a code, even if some bags have descriptions.
                CybenoBlackBoldTextBox labelNoBolsas = Instantiate<CybenoBlackBoldTextBox>();
                labelNoBolsas.create(pantalla.getEtiqueta("noBolsas").valor, this.ActualDimentions.x * 0.9f, 0.1f, 0.1f);

                labelNoBolsas.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
                labelNoBolsas.FontColor = MyStyle.MyColors.grayText;

                contenedorBolsas.AddChildren(labelNoBolsas);
            }
            else
            {
                
                // A bag is drawn only when its description, balance and expiry are all non-blank;
                // codBolsa is not checked here. If every bag fails this test, the container stays
                // empty and no no-bags message is shown.
                foreach (Bolsa bolsa in rootObject.bolsas)
                {
                    if (bolsa.descBolsa != null && bolsa.descBolsa.Trim().Length > 0 &&
                        bolsa.saldo != null && bolsa.saldo.Trim().Length > 0 &&
                        bolsa.fecVencimiento != null && bolsa.fecVencimiento.Trim().Length > 0)
                    {
                        // Each bag is a grid whose first index 0 holds the blue labels and 1 holds
                        // the gray values. The second index picks the row: 0 description, 1
                        // balance, 2 expiry.
                        StaticGrid contenedorBolsa = Instantiate<StaticGrid>();
                        contenedorBolsa.create(2, 3);
                        //DESCRIPCION DE BOLSA
                        CybenoBlackTextBox descripLabel = Instantiate<CybenoBlackTextBox>();
                        descripLabel.create(pantalla.getEtiqueta("descripcionBolsa").valor, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
                        descripLabel.AligmentMode = CCText.AlignmentMode.Left;
                        descripLabel.FontColor = MyStyle.MyColors.blue;
                        descripLabel.FontSize = 0.065f;
                        // Grows the box to at least the size reported by ccTextYellowDimentions on
                        // x and y, never below the created size, with depth fixed at 0.1. The same
                        // resize is repeated for every cell below.
                        descripLabel.ActualDimentions = new Vector3(Mathf.Max(descripLabel.ActualDimentions.x, descripLabel.ccTextYellowDimentions.x), Mathf.Max(descripLabel.ActualDimentions.y, descripLabel.ccTextYellowDimentions.y), 0.1f);
                        contenedorBolsa.addChildren(0, 0, descripLabel);

                        CybenoBlackTextBox descripcionBolsa=Instantiate<CybenoBlackTextBox>();
                        descripcionBolsa.create(bolsa.descBolsa, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
                        descripcionBolsa.AligmentMode = CCText.AlignmentMode.Left;
                        descripcionBolsa.FontColor = MyStyle.MyColors.barGray;
                        descripcionBolsa.FontSize = 0.065f;
                        descripcionBolsa.ActualDimentions = new Vector3(Mathf.Max(descripcionBolsa.ActualDimentions.x, descripcionBolsa.ccTextYellowDimentions.x), Mathf.Max(descripcionBolsa.ActualDimentions.y, descripcionBolsa.ccTextYellowDimentions.y), 0.1f);
                        contenedorBolsa.addChildren(1, 0, descripcionBolsa);

                        //LABEL SALDO DE BOLSA
                        CybenoBlackTextBox saldoLabel = Instantiate<CybenoBlackTextBox>();
                        saldoLabel.create(pantalla.getEtiqueta("saldoBolsa").valor, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
                        saldoLabel.AligmentMode = CCText.AlignmentMode.Left;
                        saldoLabel.FontColor = MyStyle.MyColors.blue;
                        saldoLabel.FontSize = 0.065f;
                        saldoLabel.ActualDimentions = new Vector3(Mathf.Max(saldoLabel.ActualDimentions.x, saldoLabel.ccTextYellowDimentions.x), Mathf.Max(saldoLabel.ActualDimentions.y, saldoLabel.ccTextYellowDimentions.y), 0.1f);
                        contenedorBolsa.addChildren(0, 1, saldoLabel);

                        // Componente del saldo
                        CybenoBlackTextBox saldoBolsa = Instantiate<CybenoBlackTextBox>();
                        saldoBolsa.create(bolsa.saldo, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
                        saldoBolsa.AligmentMode = CCText.AlignmentMode.Left;
                        saldoBolsa.FontColor = MyStyle.MyColors.barGray;
                        saldoBolsa.FontSize = 0.065f;
                        saldoBolsa.ActualDimentions = new Vector3(Mathf.Max(saldoBolsa.ActualDimentions.x, saldoBolsa.ccTextYellowDimentions.x), Mathf.Max(saldoBolsa.ActualDimentions.y, saldoBolsa.ccTextYellowDimentions.y), 0.1f);
                        contenedorBolsa.addChildren(1, 1, saldoBolsa);

                        // Label de vencimiento de bolsa
                        CybenoBlackTextBox labelVencimientoBolsa = Instantiate<CybenoBlackTextBox>();
                        labelVencimientoBolsa.create(pantalla.getEtiqueta("vencimientoBolsa").valor, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
                        labelVencimientoBolsa.AligmentMode = CCText.AlignmentMode.Left;
                        labelVencimientoBolsa.FontColor = MyStyle.MyColors.blue;
                        labelVencimientoBolsa.FontSize = 0.065f;
                        labelVencimientoBolsa.ActualDimentions = new Vector3(Mathf.Max(labelVencimientoBolsa.ActualDimentions.x, labelVencimientoBolsa.ccTextYellowDimentions.x), Mathf.Max(labelVencimientoBolsa.ActualDimentions.y, labelVencimientoBolsa.ccTextYellowDimentions.y), 0.1f);
                        contenedorBolsa.addChildren(0, 2, labelVencimientoBolsa);

                        // vencimiento de Bolsa
                        CybenoBlackTextBox vencimientoBolsa = Instantiate<CybenoBlackTextBox>();
                        vencimientoBolsa.create(bolsa.fecVencimiento, this.ActualDimentions.x * 0.45f, 0.1f, 0.1f);
                        vencimientoBolsa.AligmentMode = CCText.AlignmentMode.Left;
                        vencimientoBolsa.FontColor = MyStyle.MyColors.barGray;
                        vencimientoBolsa.FontSize = 0.065f;
                        vencimientoBolsa.ActualDimentions = new Vector3(Mathf.Max(vencimientoBolsa.ActualDimentions.x, vencimientoBolsa.ccTextYellowDimentions.x), Mathf.Max(vencimientoBolsa.ActualDimentions.y, vencimientoBolsa.ccTextYellowDimentions.y), 0.1f);
                        contenedorBolsa.addChildren(1, 2, vencimientoBolsa);

                        // After each bag grid a lighter-margined rule is appended, so the list
                        // ends with a separator.
                        contenedorBolsas.AddChildren(contenedorBolsa);
                        // Reassigning the variable creates a new separator. The one created
                        // earlier is already in the menu and is unaffected.
                        separador = Instantiate<EmptySpace>();
                        separador.ActualDimentions = new Vector3(this.ActualDimentions.x, 0.005f, 0.08f);
                        separador.setBackground(Helpers.RGBColor(233, 233, 231), "Mobile/Particles/Alpha Blended");
                        separador.MarginProperty.Bottom = 0.03f;
                        separador.MarginProperty.Top = 0.03f;
                        contenedorBolsas.AddChildren(separador);

                    }

                }
            }
            
            // The bag container is forced to full page width and a height of 0.3 however many bags
            // were added, and keeps its own depth.
            contenedorBolsas.ActualDimentions=new Vector3(this.ActualDimentions.x,0.3f,contenedorBolsas.ActualDimentions.z);
            menu.Add(contenedorBolsas);

            HorizontalStack linksLayouts = Instantiate<HorizontalStack>();

            MyColorButton btnComprarSaldo = null;
            MyColorButton btnSaldoAir = null;
            MyColorButton btnComprarAir = null;


            // This list exists only to compute maxWord. Its three entries are the same labels the
            // three buttons use below.
            List<EtiquetasModel> listaEtiquetas = new List<EtiquetasModel>() { new EtiquetasModel(CodPantalla.recargas, "compraSaldo"),
            new EtiquetasModel(CodPantalla.saldoPrepago, "botonPasaSaldo"), new EtiquetasModel(CodPantalla.compraPaquetes, "titulo")};

            string maxWord = string.Empty;

            // Max over strings uses the default string comparison, so maxWord is the greatest
            // label in sort order, not necessarily the longest. Every button is created with
            // maxWord and then gets its own text and a width of 30% of the page.
            maxWord = listaEtiquetas.Max(x => x.valor);

            EtiquetasModel recargas = new EtiquetasModel(CodPantalla.recargas, "compraSaldo");
            // The recharge button appears only when its label is non-blank and the company
            // permission for "compraSaldo" is granted.
            if (recargas.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo"))
            {
                btnComprarSaldo = Instantiate<MyColorButton>();
                btnComprarSaldo.create(maxWord, MyColorButton.ButtonColor.Green, 0.3f);
                btnComprarSaldo.setText(recargas.valor);
                // The label model is stored on the button so the tap handler can recover it from
                // sender and navigate to its page.
                btnComprarSaldo.menuPlaceHolder = recargas;
                btnComprarSaldo.TapEvent += delegate(MyGameObject sender, EventArgs e)
                {
                    ((EtiquetasModel)sender.menuPlaceHolder).GoToPage();
                };
                linksLayouts.AddChildren(btnComprarSaldo);
                btnComprarSaldo.ActualDimentions=new Vector3(ActualDimentions.x*0.3f,btnComprarSaldo.ActualDimentions.y,btnComprarSaldo.ActualDimentions.z);
            }
            
            // Records whether the pass-balance button exists; the margin adjustment at the end
            // depends on it.
            bool permisoSaldoAir=false;
            EtiquetasModel saldoTte = new EtiquetasModel(CodPantalla.saldoPrepago, "botonPasaSaldo");
            if (saldoTte.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonPasaSaldo"))
            {
                btnSaldoAir = Instantiate<MyColorButton>();
                permisoSaldoAir = true;
                btnSaldoAir.create(maxWord, MyColorButton.ButtonColor.Green, 0.3f);
                btnSaldoAir.setText(saldoTte.valor);
                btnSaldoAir.TapEvent += delegate(MyGameObject sender, EventArgs e)
                {
                    // Starts from the currency followed by a zero amount, for example "$ 0.00".
                    // With no bag code in Session (blank or "-1"), the total is passed instead.
                    // With a code and bags present, the matching bag's saldo is used when found
                    // and non-null; otherwise the zero amount stays.
                    string saldoSeleccionado = string.Format("{0} 0.00", moneda);
                    if (Session.codBolsaPasoSaldo.Trim().Length == 0 ||
                        Session.codBolsaPasoSaldo.Equals("-1"))
                    {
                        saldoSeleccionado = saldoTotal;
                    }
                    else if (tieneBolsas)
                    {
                        // Matches by exact string equality on codBolsa and takes the first bag
                        // that matches.
                        Bolsa myBolsa = rootObject.bolsas.FirstOrDefault(delegate(Bolsa bolsa)
                        {
                            return bolsa.codBolsa == Session.codBolsaPasoSaldo;
                        });
                        if (myBolsa != null && myBolsa.saldo != null)
                        {
                            saldoSeleccionado= myBolsa.saldo;
                        }
                    }

                    // The chosen balance text is handed to the pass-balance page before navigating
                    // forward to it.
                    PasaSaldoPage pasaSaldoPage = Instantiate<PasaSaldoPage>();
                    pasaSaldoPage.create(saldoSeleccionado);
                    Navigation.navigateForwardTo(pasaSaldoPage);
                };
                linksLayouts.AddChildren(btnSaldoAir);
                btnSaldoAir.ActualDimentions = new Vector3(ActualDimentions.x * 0.3f, btnSaldoAir.ActualDimentions.y, btnSaldoAir.ActualDimentions.z);
            }

            EtiquetasModel comprarAIR = new EtiquetasModel(CodPantalla.compraPaquetes, "titulo");
            // Unlike the other two, the package purchase button has no permission check; a
            // non-blank label is enough.
            if (comprarAIR.valor.Trim().Length > 0)
            {
                btnComprarAir = Instantiate<MyColorButton>();
                btnComprarAir.create(maxWord, MyColorButton.ButtonColor.Green, 0.3f);
                btnComprarAir.setText(comprarAIR.valor);
                btnComprarAir.TapEvent += delegate(MyGameObject sender, EventArgs e)
                {
                    // A fresh packages menu is built on every tap before navigating to it.
                    PaquetesMenu paquetesMenu = Instantiate<PaquetesMenu>();
                    paquetesMenu.create();
                    Navigation.navigateForwardTo(paquetesMenu);
                };
                linksLayouts.AddChildren(btnComprarAir);
                btnComprarAir.ActualDimentions = new Vector3(ActualDimentions.x * 0.3f, btnComprarAir.ActualDimentions.y, btnComprarAir.ActualDimentions.z);
            }
            linksLayouts.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            linksLayouts.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;



            // When only the recharge and package buttons exist, they are nudged apart by 0.05
            // each. Other combinations keep default margins.
            if (!permisoSaldoAir && btnComprarSaldo != null && btnComprarAir != null)
            {
               
                btnComprarSaldo.MarginProperty.Left = -0.05f;
                btnComprarAir.MarginProperty.Left = 0.05f;

            }
            menu.Add(linksLayouts);
            this.AddChildren(menu);
            // Called last, after the menu is attached, so the recentering sees the finished
            // layout.
            this.correctCenter();
        }


    }
}
