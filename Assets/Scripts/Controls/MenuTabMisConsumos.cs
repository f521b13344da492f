/*
 * Builds the contents of a consumption menu from one of two response shapes: a general consumption
 * list or a list of active subscriptions. Each overload scans its list twice. The first pass looks
 * for any entry with a non-blank label. The second looks for any entry with something to draw. If
 * both fail, it adds a "no matches" text, a static blue donut with a logo, and possibly a buy
 * button that opens the packages page. Otherwise it wraps one DonutChart per qualifying entry in a
 * ConsumosItem and wires each donut's tap to the parent's resizeGraphTapEvent. Both overloads
 * finish with correctCenter and then refresh on the menu.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.Pages;
using static Scripts.JsonModels.Operacion.RequestMisConsumos;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Controls
{
    public class MenuTabMisConsumos 
    {
		/// <summary>
		/// Private, so the class is reached only through its static createToMenu overloads.
		/// </summary>
		private MenuTabMisConsumos() {}

        /// <summary>
        /// A null rootObject or a null consumoGeneral list leaves both flags false, so the empty
        /// state is shown and the list is never touched.
        /// </summary>
        public static void createToMenu(Gui3D.Controls.Menu menu, RootObject rootObject, MenuPrincipalMain objParent)
        {
			// True for any TV state other than noCybenoTv; passed to each ConsumosItem.
			bool esMTV = Session.esCybenoTv != esCybenoTvState.noCybenoTv;
            
            // The scan does not break; it walks the whole list, and any one non-whitespace label
            // is enough to continue.
            bool tieneTextoEnEtiqueta = false;
            if (rootObject != null && rootObject.consumoGeneral != null)
            {
	            foreach (var i in rootObject.consumoGeneral)	           
	            {
	                if(i.etiqueta!=null && i.etiqueta.Trim().Length>0){
	                    tieneTextoEnEtiqueta = true;
	                }
	            }
            }
            
            
            // True as soon as any one labelled list has a plan worth drawing: balance above zero,
            // excess above zero, or flagged infinite or free.
            bool hayConsumoParaMostrar = false;
            // This is reached only when the list is non-null. The loop tests every entry, whether
            // or not that entry has its own label.
            if (tieneTextoEnEtiqueta) {
                hayConsumoParaMostrar = false;
                foreach (ConsumoGeneral item in rootObject.consumoGeneral) {
                    
                    // An entry with a null cantidadInicial is skipped here even if its infinite or
                    // free flag is "1".
                    if (item.cantidadInicial != null) {
                        float cantidadInicial = 0;
                        float cantidadExcedente = 0;
						// A failed parse leaves zero.
						float.TryParse(item.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadInicial);
						float.TryParse(item.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadExcedente);
                        
                        // For example, initial "0" with excess "5" passes on the second clause. A
                        // negative initial with a positive excess passes no clause. The flags must
                        // be exactly "1".
                        if (cantidadInicial > 0
                            || (cantidadInicial == 0 && cantidadExcedente > 0)
                            || (item.flagInfinito != null && (item.flagInfinito.Equals("1")))
                            || (item.flagGratuito != null && (item.flagGratuito.Equals("1"))))
                        {
                            hayConsumoParaMostrar = true;
                            break;
                        }
                    }
                }
            }
            

            // This holds the longest trimmed formatoCantidadDisponible over all entries, labelled
            // or not. It stays 0 in the empty state or when every format is null.
            int maxCounterPerPackage = 0;
            if (hayConsumoParaMostrar) {
                foreach (var i in rootObject.consumoGeneral)	           
	            {
                    if (i.formatoCantidadDisponible != null) {
                        maxCounterPerPackage = Mathf.Max(maxCounterPerPackage,i.formatoCantidadDisponible.Trim().Length);
                    }
	            }
            }

            // The font shrinks as the longest text grows. Up to 7 characters gives 0.1, 8 gives
            // 0.09, 9 or 10 gives 0.08, and 11 or more gives 0.07. For example, "1,234 MB" is 8
            // characters, so the size is 0.09.
            float fontSizeChart = 0.1f;
            if (maxCounterPerPackage == 8) {
                fontSizeChart = 0.009f * 10;
            }else if (maxCounterPerPackage == 9 || maxCounterPerPackage == 10) {
                fontSizeChart = 0.008f * 10;
            } else if (maxCounterPerPackage >= 11)
            {
                fontSizeChart = 0.007f * 10;
            }

            // Used only for the "noCoincidencias" label text in the empty branch.
            PantallaModel pantalla = new PantallaModel(CodPantalla.misConsumos);
            if (hayConsumoParaMostrar==false)
            {
                // The empty state is a centred gray message in a 0.4-high stack, followed by a
                // donut placeholder.
                var hstack = MyGameObject.Instantiate<HorizontalStack>();
                var etiqueta = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                etiqueta.create(pantalla.getEtiqueta("noCoincidencias").valor, menu.ActualDimentions.x, 0.04f, 0.03f);
                etiqueta.AligmentMode = CCText.AlignmentMode.Center;
                etiqueta.FontColor = MyColors.grayInput;
                etiqueta.FontSize = 0.065f;
                etiqueta.MarginProperty.Top = 0.02f;
                etiqueta.MarginProperty.Bottom = 0.02f;
                hstack.AddChildren(etiqueta);
                hstack.ActualDimentions = new Vector3(etiqueta.ActualDimentions.x, 0.4f);
                menu.Add(hstack);


                // The donut is drawn at value 0 with no label or format, switched to the blue
                // material with its animation stopped, and carries the logo image as a child.
                var donut = MyGameObject.Instantiate<DonutChart>();
                donut.create(0,null,null,"Textures/ElrevanTextures/Gradients/gradGreen");
                donut.changeMaterial(Resources.Load("Materials/blue") as Material);
                donut.MarginProperty.Top = 0.12f;
                donut.anim.stop();
                var image = MyGameObject.Instantiate<EmptySpace>();
                image.ActualDimentions = new Vector3(0.185f, 0.185f, 10);
                image.MarginProperty.Bottom = 0.073f;
                image.setBackground("Textures/logoCybenoAzul");
                donut.AddChildren(image);

                menu.Add(donut);

                // The buy button appears only when the "botonCompra" text is non-blank after
                // trimming and the "paquetes" permission is granted. Its tap builds a fresh
                // EtiquetasModel before navigating.
                EtiquetasModel etiquetaNoHayPaquetes = new EtiquetasModel(CodPantalla.paquetes, "botonCompra");
                if (!string.IsNullOrEmpty(etiquetaNoHayPaquetes.valor.Trim()) && PermisosEmpresas.tienePermisoEtiqueta("paquetes"))
                { 
                    var b = MyGameObject.Instantiate<MyColorButton>();
                    b.create(etiquetaNoHayPaquetes.valor.Trim(), MyColorButton.ButtonColor.Green, 0.5f);
                    b.transform.localScale = Vector3.one * 0.8f;
                    b.createColiderBackground();
                    b.TapEvent += delegate(MyGameObject sender, EventArgs e)
                    {
                        new EtiquetasModel(CodPantalla.paquetes, "botonCompra").GoToPage();
                    };
                    menu.Add(b);
                }                
            }
            else
            {

                // Every donut below is assigned this one margin: 0.05 on all sides, except top 0
                // and left 0.08.
                MyGameObject.Margin internalMargin = new MyGameObject.Margin(0.05f);
                internalMargin.Top = 0;
                internalMargin.Left = 0.08f;

                // Entries with blank or null labels are skipped, so they produce no chart even if
                // they made hayConsumoParaMostrar true.
                foreach (ConsumoGeneral i in rootObject.consumoGeneral)
                {
                    if(i.etiqueta!=null && i.etiqueta.Trim().Length>0){   
                    
	                    // The infinite flag is checked before the free flag, and both before the
	                    // numeric values. An entry flagged both ways is drawn as infinite.
	                    if (i.flagInfinito !=null && i.flagInfinito.Equals("1")) {
                            DonutChart donutMTVInfinite = MyGameObject.Instantiate<DonutChart>();
                            // The chart value is positive infinity, and the entry is passed both
                            // to create and as menuPlaceHolder.
                            donutMTVInfinite.create(Single.PositiveInfinity, i.etiqueta, i.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", fontSizeChart, null, i);
                            donutMTVInfinite.menuPlaceHolder = i;
                            donutMTVInfinite.MarginProperty = internalMargin;
                            donutMTVInfinite.TapEvent += objParent.resizeGraphTapEvent;
                            var containerDonutMTVInfinite = MyGameObject.Instantiate<ConsumosItem>();
                            containerDonutMTVInfinite.ActualDimentions = new Vector3(containerDonutMTVInfinite.ActualDimentions.x, 0.56f, menu.ActualDimentions.z);
                            containerDonutMTVInfinite.create(donutMTVInfinite, esMTV);
                            menu.Add(containerDonutMTVInfinite);
                        } else if (i.flagGratuito != null && i.flagGratuito.Equals("1")) {
                            DonutChart donutMTVInfinite = MyGameObject.Instantiate<DonutChart>();
                            // The free chart gets the label as both of its first two arguments,
                            // and this branch sets no menuPlaceHolder.
                            donutMTVInfinite.createFree(i.etiqueta, i.etiqueta, "Textures/ElrevanTextures/Gradients/gradGreen", fontSizeChart, i);
                            donutMTVInfinite.MarginProperty = internalMargin;
                            donutMTVInfinite.TapEvent += objParent.resizeGraphTapEvent;
                            var containerDonutMTVInfinite = MyGameObject.Instantiate<ConsumosItem>();
                            containerDonutMTVInfinite.ActualDimentions = new Vector3(containerDonutMTVInfinite.ActualDimentions.x, 0.56f, menu.ActualDimentions.z);
                            containerDonutMTVInfinite.create(donutMTVInfinite, esMTV);
                            menu.Add(containerDonutMTVInfinite);
                        } else {

	                        float cantidadDisponible = 0;
	                        float cantidadInicial = 0;
	                        float cantidadExedente = 0;
	                        float.TryParse(i.cantidadDisponible, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadDisponible);
	                        float.TryParse(i.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadInicial);
	                        float.TryParse(i.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadExedente);

	                        // If both initial and excess are zero, or fail to parse, the entry is
	                        // dropped. In that case no container is added for it.
	                        if(cantidadInicial==0 && cantidadExedente==0){
	                            continue;
	                        }

	                        // The percentage is the amount left over the initial amount. For
	                        // example, 250 available of 1000 gives 25. An excess-only entry with
	                        // initial 0 stays at 0%. Nothing clamps it, so available above initial
	                        // gives more than 100.
	                        float valorSinSignoPorce = 0f;
	                        if (cantidadInicial != 0)
	                        {
	                            valorSinSignoPorce = cantidadDisponible / cantidadInicial * 100;
	                        }
                            
	                        DonutChart donut = MyGameObject.Instantiate<DonutChart>();
	                        donut.create(valorSinSignoPorce, i.etiqueta, i.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", fontSizeChart, null, i);
	                        donut.menuPlaceHolder = i;
	                        donut.MarginProperty = internalMargin;
	                        donut.TapEvent += objParent.resizeGraphTapEvent;
	                        var container = MyGameObject.Instantiate<ConsumosItem>();
	                        container.ActualDimentions = new Vector3(container.ActualDimentions.x, 0.56f, menu.ActualDimentions.z);
	                        container.create(donut, esMTV);
	                        menu.Add(container);
                        } 
                    }
                }
            }
            // Runs after all children are added, so centring and the refresh see the final layout.
            menu.correctCenter();
            menu.refresh();
        }

		/// <summary>
		/// This overload builds the subscription variant. Entries are labelled by promotion and
		/// charted from their own data through createDTH. A null rootObject or a null list falls to
		/// the empty state.
		/// </summary>
		public static void createToMenu(Gui3D.Controls.Menu menu, Scripts.JsonModels.Operacion.RequestMisConsumosDTHBackground.RootObject rootObject, MenuPrincipalMain objParent)
        {

            bool tieneTextoEnEtiqueta = false;
            if (rootObject != null && rootObject.suscripcionesActivasMTH != null)
            {
				foreach (var i in rootObject.suscripcionesActivasMTH)	           
	            {
	                if(i.promotion!=null && i.promotion.Trim().Length>0){
	                    tieneTextoEnEtiqueta = true;
	                }
	            }
            }

         
            // True when any entry, labelled or not, has totalDias above 0.
            bool tieneValores = false;
            if (tieneTextoEnEtiqueta ) {
                tieneValores = false;
                foreach (var item in rootObject.suscripcionesActivasMTH) {
                    if (item.totalDias>0) {
                        tieneValores = true;
                        break;
                    }
                }
            }

            PantallaModel pantalla = new PantallaModel(CodPantalla.misConsumos);
            if (tieneTextoEnEtiqueta == false || tieneValores == false)
            {
                var hstack = MyGameObject.Instantiate<HorizontalStack>();
                var etiqueta = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                etiqueta.create(pantalla.getEtiqueta("noCoincidencias").valor, menu.ActualDimentions.x, 0.04f, 0.03f);
                etiqueta.AligmentMode = CCText.AlignmentMode.Center;
                etiqueta.FontColor = MyColors.grayInput;
                etiqueta.FontSize = 0.065f;
                etiqueta.MarginProperty.Top = 0.02f;
                etiqueta.MarginProperty.Bottom = 0.02f;
                hstack.AddChildren(etiqueta);
                hstack.ActualDimentions = new Vector3(etiqueta.ActualDimentions.x, 0.4f);
                menu.Add(hstack);


                var donut = MyGameObject.Instantiate<DonutChart>();
                donut.create(0,null,null,"Textures/ElrevanTextures/Gradients/gradGreen");
                donut.changeMaterial(Resources.Load("Materials/blue") as Material);
                donut.MarginProperty.Top = 0.12f;
                donut.anim.stop();
                var image = MyGameObject.Instantiate<EmptySpace>();
                image.ActualDimentions = new Vector3(0.185f, 0.185f, 10);
                image.MarginProperty.Bottom = 0.073f;
                image.setBackground("Textures/logoCybenoAzul");
                donut.AddChildren(image);

                menu.Add(donut);

                EtiquetasModel etiquetaNoHayPaquetes = new EtiquetasModel(CodPantalla.paquetes, "botonCompra");
				// The buy button is hidden only when the session is in a TV state other than
				// noCybenoTv and the client type is exactly "PREPAGADO". In every other case, the
				// label and permission checks below decide.
				if (Session.esCybenoTv == esCybenoTvState.noCybenoTv || ! "PREPAGADO".Equals(Session.tipoClienteDTH) ) { 
		            if (!string.IsNullOrEmpty(etiquetaNoHayPaquetes.valor.Trim()) && PermisosEmpresas.tienePermisoEtiqueta("paquetes"))
		            { 
		                var b = MyGameObject.Instantiate<MyColorButton>();
		                b.create(etiquetaNoHayPaquetes.valor.Trim(), MyColorButton.ButtonColor.Green, 0.5f);
		                b.transform.localScale = Vector3.one * 0.8f;
		                b.createColiderBackground();
		                b.TapEvent += delegate(MyGameObject sender, EventArgs e)
		                {
		                    new EtiquetasModel(CodPantalla.paquetes, "botonCompra").GoToPage();
		                };
		                menu.Add(b);
		            }
		        }                
            }
            else
            {

                MyGameObject.Margin internalMargin = new MyGameObject.Margin(0.05f);
                internalMargin.Top = 0;
                internalMargin.Left = 0.08f;

                foreach (Scripts.JsonModels.Operacion.RequestMisConsumosDTHBackground.SuscripcionesActivasMTH i in rootObject.suscripcionesActivasMTH)
                {
                    if(i.promotion!=null && i.promotion.Trim().Length>0){   

                        // Only an exact zero is skipped. A negative totalDias is still charted
                        // here, although it never makes tieneValores true.
                        if (i.totalDias == 0) {
                            continue;
                        }

                        DonutChart donutMTVInfinite = MyGameObject.Instantiate<DonutChart>();
                        donutMTVInfinite.createDTH("Textures/ElrevanTextures/Gradients/gradGreen", i);
                        donutMTVInfinite.menuPlaceHolder = i;
                        donutMTVInfinite.MarginProperty = internalMargin;
                        donutMTVInfinite.TapEvent += objParent.resizeGraphTapEvent;
                        var containerDonutMTVInfinite = MyGameObject.Instantiate<ConsumosItem>();
                        containerDonutMTVInfinite.ActualDimentions = new Vector3(containerDonutMTVInfinite.ActualDimentions.x, 0.56f, menu.ActualDimentions.z);
                        // Unlike the other overload, this always passes true instead of the
                        // session-derived flag.
                        containerDonutMTVInfinite.create(donutMTVInfinite, true);
                        menu.Add(containerDonutMTVInfinite);
                    }
                }
            }
            menu.correctCenter();
            menu.refresh();
        }


    }
}
