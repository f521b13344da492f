/*
 * Builds one row of a consumption list: a donut chart beside a column of buttons, with a thin grey
 * separator line below. The chart's `menuPlaceHolder` holds the consumption record, either a DTH
 * subscription or a general consumption, selected by `dthItem`. A detail button appears for DTH
 * rows, or when `checkForTap` finds grouped detail entries. That button and taps on the chart
 * itself both lead to `graphTapEventDTH` or `graphTapEvent`, which open the family-plan page or a
 * second-level chart page. A purchase button leads to the packages page.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Gui3D;
using Gui3D.Controls;
using System.Text.RegularExpressions;

using Scripts.DataModels;
using Scripts.Pages;

namespace Scripts.Controls
{
	/// <summary>
	/// Call `create` before `correctCenter`, because `correctCenter` moves the `chart` that
	/// `create` stores.
	/// </summary>
	public class ConsumosItem : MyGameObject
	{
		public ConsumosItem ()
		{
		}
		public DonutChart chart {
			get;
			set;
		}
		/// <summary>
		/// Only the record type matching `dthItem` is non-null after the two `as` casts. For DTH
		/// rows, `consumo` stays null, and the `||` below never passes it to `checkForTap`.
		/// </summary>
		public void create(
			DonutChart donutChart,
			bool dthItem=false
		){
			var pantallaModel = new PantallaModel (CodPantalla.menuPrincipal);
			string content;
			VerticalStack  container = MyGameObject.Instantiate<VerticalStack>();
			var consumoMthDTH = donutChart.menuPlaceHolder as JsonModels.Operacion.RequestMisConsumosDTHBackground.SuscripcionesActivasMTH;
			var consumo = donutChart.menuPlaceHolder as JsonModels.Operacion.RequestMisConsumos.ConsumoGeneral;
			// Text placed into the detail label's @valor: the DTH promotion, or the consumption
			// type.
			string vigenciaConsumoContainer =null;
			if(dthItem){
				vigenciaConsumoContainer = consumoMthDTH.promotion;
			}else{
				vigenciaConsumoContainer = consumo.tipoConsumo;
			}
			container.ActualDimentions = ActualDimentions ;
			HorizontalStack  containerInner = MyGameObject.Instantiate<HorizontalStack >();
			// The inner row is kept to 93% of the item's size, so it sits inside the item with
			// some spacing.
			containerInner.ActualDimentions = this.ActualDimentions*0.93f;
			containerInner.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;

			VerticalStack  containerInner2 = MyGameObject.Instantiate<VerticalStack >();
			containerInner2.ActualDimentions = new Vector3(ActualDimentions.x*0.5f,0.48f);

			containerInner2.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			containerInner2.MarginProperty.Left = 0.085f;

			EmptySpace  line = MyGameObject.Instantiate<EmptySpace>();
			line.ActualDimentions = new Vector3 (Helpers.getScreenWorldDimentions ().x * 0.93f, 0.005f);
			line.setBackground (MyColors.LIGHTER_GREY);

			this.AddChildren (container);

			container.AddChildren (containerInner);
			container.AddChildren (line);

			containerInner.AddChildren (donutChart);

			containerInner.AddChildren (containerInner2);
			// For non-DTH rows, the detail button and chart tap are only wired when the record has
			// group "2" or "3" detail entries. Otherwise the chart stays inert.
			if(dthItem || checkForTap(consumo)){
				content = pantallaModel.getEtiqueta("detalleConsumo").valor.Trim();
				// Shared bags (DATOS/VOZ/DINERO/SMS COMPARTIDOS) that have a secondary line typed
				// PRINCIPAL get the "btnVerDist" label instead. The same upper-case pattern
				// decides the family-plan route in `graphTapEvent`.
				if(!Session.esUsuarioEmpresas && consumo!=null && !string.IsNullOrEmpty(consumo.tipoConsumo) && 
				 Regex.IsMatch(consumo.tipoConsumo.ToUpperInvariant(),"^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$")
				 && consumo.lineasSecundarias != null && consumo.lineasSecundarias.Count > 0
				){
					var linea = consumo.lineasSecundarias.FirstOrDefault(x=>x.tipoLinea!= null && x.tipoLinea.ToUpperInvariant().Equals("PRINCIPAL"));
					if(linea != null)
						content = new EtiquetasModel(CodPantalla.planesFamilia,"btnVerDist").valor;
				}
				MyColorButton pagoBtn = MyGameObject.Instantiate<MyColorButton>();
				// A null vigenciaConsumoContainer fills @valor with an empty string.
				pagoBtn.create(content.Replace("@valor",(vigenciaConsumoContainer ?? string.Empty).ToLowerInvariant()), MyColorButton.ButtonColor.EmptyGreen , 0.48f);
				pagoBtn.createColiderBackground ();
				pagoBtn.TapEvent += (MyGameObject sender, EventArgs e) => {
					if(dthItem){
						graphTapEventDTH(donutChart);
					}else{
						graphTapEvent(donutChart, null);
					}

				};
				pagoBtn.ActualDimentions = new Vector3(pagoBtn.ActualDimentions.x , pagoBtn.ActualDimentions.y * 1.8f );
				containerInner2.AddChildren (pagoBtn);
				donutChart.TapEvent += (MyGameObject sender, EventArgs e) => {
					if(dthItem){
						graphTapEventDTH(donutChart);
					}else{
						graphTapEvent(donutChart, null);
					}

				};


			}

			// The purchase button is shown for every non-DTH row, and for DTH rows unless the DTH
			// client type is "PREPAGADO". It also needs a non-empty label and the "paquetes"
			// permission.
			if(!dthItem || !"PREPAGADO".Equals(Session.tipoClienteDTH)){
				content = pantallaModel.getEtiqueta("botonesCompra").valor.Trim();
				if(!string.IsNullOrEmpty(content) && PermisosEmpresas.tienePermisoEtiqueta("paquetes"))
				{
					MyColorButton pagoBtn = MyGameObject.Instantiate<MyColorButton>();
					pagoBtn.create(content, MyColorButton.ButtonColor.Green , 0.48f);
					pagoBtn.createColiderBackground ();
					pagoBtn.TapEvent += (MyGameObject sender, EventArgs e) => {
						var btnNavigateModel = new EtiquetasModel (CodPantalla.paquetes,"botonCompra");
						btnNavigateModel.GoToPage();
					};
					pagoBtn.ActualDimentions = new Vector3(pagoBtn.ActualDimentions.x , pagoBtn.ActualDimentions.y * 1.8f );
					containerInner2.AddChildren (pagoBtn);
				}
			}
			// The button column is scaled down as a whole after its buttons are added, so both
			// buttons shrink together.
			containerInner2.transform.localScale = Vector3.one * 0.84f;
			this.chart = donutChart;
		}

		/// <summary>
		/// Returns true when the record has any top-level detail with grouping "2" or "3". The
		/// group-3 children of group-2 entries are also gathered, but any group-2 entry already
		/// makes the result true. Example: one group "2" entry and no group "3" entries gives true.
		/// An empty or null `consumoDetalle` gives false.
		/// </summary>
		bool checkForTap(JsonModels.Operacion.RequestMisConsumos.ConsumoGeneral consumo){

			var consumoDetalleAgrupacion3 = new List<JsonModels.Operacion.RequestMisConsumos.ConsumoDetalle>();
			var consumoDetalleAgrupacion2 = new List<JsonModels.Operacion.RequestMisConsumos.ConsumoDetalle>();
			if(consumo.consumoDetalle != null){
				consumoDetalleAgrupacion3 = consumo.consumoDetalle.Where(x =>  x.tipoAgrupacion.Equals ("3")).ToList ();
				consumoDetalleAgrupacion2 = consumo.consumoDetalle.Where (x =>  x.tipoAgrupacion.Equals ("2")).ToList ();
			}

			if(consumoDetalleAgrupacion2.Count > 0){
				foreach(var itemAgrupacion2 in consumoDetalleAgrupacion2){
					if(itemAgrupacion2.consumoDetalle != null){
						var itemAgrupacion3 = itemAgrupacion2.consumoDetalle.Where (x =>  x.tipoAgrupacion.Equals ("3")).ToList ();
						foreach(var detalleAgrupacion3 in itemAgrupacion3){
							consumoDetalleAgrupacion3.Add (detalleAgrupacion3);
						}
					}
				}
			}
			return consumoDetalleAgrupacion3.Count >0 || consumoDetalleAgrupacion2.Count>0;
		}

		/// <summary>
		/// Shared bags with either a single PRINCIPAL secondary line or more than one secondary
		/// line go to `PlanesFamiliaPage`. Every other record goes to the grouped detail chart, but
		/// only if such groups exist.
		/// </summary>
		void graphTapEvent(MyGameObject sender, EventArgs e){
			var consumo = (JsonModels.Operacion.RequestMisConsumos.ConsumoGeneral) sender.menuPlaceHolder;
			if(consumo != null && consumo.tipoConsumo != null && 
			   Regex.IsMatch(consumo.tipoConsumo.ToUpperInvariant(),"^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$") 
			   && consumo.lineasSecundarias != null	
			   && ( (consumo.lineasSecundarias.Count == 1 && consumo.lineasSecundarias [0].tipoLinea.Equals("PRINCIPAL")) ||consumo.lineasSecundarias.Count > 1)
			){
				
				// Data is the default, and it covers the "DATOS COMPARTIDOS" case.
				PlanesFamiliaPage.TipoBolsa tipoBolsa = PlanesFamiliaPage.TipoBolsa.Datos;
				bool valid = false;
				// The regex matched an upper-cased value, so this switch compares the upper-cased
				// value too.
				switch(consumo.tipoConsumo.ToUpperInvariant())
				{
				case "DATOS COMPARTIDOS":
					valid = true;
					break;
				case "SMS COMPARTIDOS":
					valid = true;
					tipoBolsa = PlanesFamiliaPage.TipoBolsa.SMS;
					break;
				case "DINERO COMPARTIDOS":
					valid = true;
					tipoBolsa = PlanesFamiliaPage.TipoBolsa.Dinero;
					break;
				case "VOZ COMPARTIDOS":
					valid = true;
					tipoBolsa = PlanesFamiliaPage.TipoBolsa.Minutos;
					break;
				}
				if(valid)
				{
					PlanesFamiliaPage nextPage = MyGameObject.Instantiate<PlanesFamiliaPage>();
					nextPage.create (consumo,tipoBolsa);
					Navigation.navigateForwardTo (nextPage);
				}
				// Returns even when `valid` is false, so a shared bag never falls through to the
				// detail chart.
				return;
			}
			// Same grouping as `checkForTap`: group-3 entries from the top level and from inside
			// group-2 entries.
			var consumoDetalleAgrupacion3 = new List<JsonModels.Operacion.RequestMisConsumos.ConsumoDetalle>();
			var consumoDetalleAgrupacion2 = new List<JsonModels.Operacion.RequestMisConsumos.ConsumoDetalle>();
			if(consumo.consumoDetalle != null){
				consumoDetalleAgrupacion3 = consumo.consumoDetalle.Where(x => x.tipoAgrupacion.Equals("3")).ToList();
				consumoDetalleAgrupacion2 = consumo.consumoDetalle.Where(x => x.tipoAgrupacion.Equals("2")).ToList();
			}
			if(consumoDetalleAgrupacion2.Count > 0){
				foreach(var ItemAgrupacion2 in consumoDetalleAgrupacion2){
					if(ItemAgrupacion2.consumoDetalle != null){
						var consumoDetalleAgrupacion3_Inside = ItemAgrupacion2.consumoDetalle.Where(x => x.tipoAgrupacion.Equals("3")).ToList();
						foreach(var detalleAgrupacion3 in consumoDetalleAgrupacion3_Inside){
							consumoDetalleAgrupacion3.Add (detalleAgrupacion3);
						}
					}
				}
			}
			if(consumoDetalleAgrupacion3.Count > 0 || consumoDetalleAgrupacion2.Count>0){
				GraficasNivelDos graficaNivelDos = MyGameObject.Instantiate<GraficasNivelDos>();
				List<JsonModels.Operacion.RequestMisConsumos.ConsumoDetalle> listaConsumoDetalle;
				List<JsonModels.Operacion.RequestMisConsumos.ConsumoDetalle> listaConsumoDetalleDos;
				var tituloContainer = new EtiquetasModel (CodPantalla.misConsumos, "tituloConsumosDetalle").valor.Trim();
				tituloContainer = tituloContainer.Replace ("@valor", consumo.etiqueta);
				listaConsumoDetalle = consumoDetalleAgrupacion3;
				listaConsumoDetalleDos = consumoDetalleAgrupacion2;
				// For labels ending in " COMPARTIDOS", the title is cut at its last space. For
				// example, "Detalle Datos Compartidos" becomes "Detalle Datos".
				if(Regex.IsMatch(consumo.etiqueta.ToUpperInvariant(),"^.* COMPARTIDOS$")){
					tituloContainer = tituloContainer.Substring(0,tituloContainer.LastIndexOf(" ",StringComparison.InvariantCulture) );
				}
				// Group-3 entries are shown when there are any. Otherwise the group-2 entries are
				// shown.
				graficaNivelDos.create (tituloContainer, listaConsumoDetalle.Count > 0 ? listaConsumoDetalle : listaConsumoDetalleDos, consumo);
				Navigation.navigateForwardTo (graficaNivelDos, Navigation.Effect.HorizontalSlide);
			}
		}

		void graphTapEventDTH(DonutChart chart){
			GraficasNivelDos graficaNivelDos = MyGameObject.Instantiate<GraficasNivelDos>();
			graficaNivelDos.createDTH (chart);
			Navigation.navigateForwardTo (graficaNivelDos, Navigation.Effect.HorizontalSlide);

		}
		/// <summary>
		/// After base centering, the chart is pushed down by 22% of its width. For example, a chart
		/// 0.6 wide moves down by 0.132.
		/// </summary>
		public override void correctCenter (bool animated = false)
		{
			base.correctCenter (animated);
			chart.transform.localPosition = new Vector3(chart.transform.localPosition.x, chart.transform.localPosition.y - chart.ActualDimentions.x * 0.22f, chart.transform.localPosition.z );
		}
	}
}
