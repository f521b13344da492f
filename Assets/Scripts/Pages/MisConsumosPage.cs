/*
 * Builds a consumption screen from a RequestMisConsumos response. It first decides whether any
 * item can yield a chart, then shows either a placeholder donut with a logo or one donut per
 * labelled item, laid out two per row. Each chart carries its ConsumoGeneral in menuPlaceHolder.
 * Tapping a chart plays a short shrink-and-restore scale animation and opens GraficasNivelDos with
 * that item's grouped details. The tap handlers are attached in create, so create must run before
 * any chart can respond.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gui3D;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestMisConsumos;
using Scripts.MyLibs.MyStyle;
using Scripts.Pages;
using UnityEngine;

namespace Scripts.Pages {
public class MisConsumosPage : MyPage {
	/// <summary>
	/// Full length of the tap pulse; each of the two scale steps uses half, 0.125 s.
	/// </summary>
	private readonly float animationTime = 0.25f;

	private enum ScaleType {
		ScaleUp,ScaleDown,Wait
	}

	public MisConsumosPage () {
	}

	/// <summary>
	/// A null rootObject or null consumoGeneral leaves group_exits false and leads to the
	/// placeholder branch.
	/// </summary>
	public void create (JsonModels.Operacion.RequestMisConsumos.RootObject rootObject) {
		// Used only by the placeholder donut in the empty branch.
		Material newMaterials = (Resources.Load("Materials/blue") as Material);

		PantallaModel pantalla = new PantallaModel(CodPantalla.misConsumos);

		// The title comes from the menuPrincipal screen's labels, while the other texts come from
		// the misConsumos pantalla.
		init(new EtiquetasModel(CodPantalla.menuPrincipal, "misConsumos").valor);

		Menu optionsView = MyGameObject.Instantiate<Menu>();
		optionsView.ActualDimentions = ActualDimentions;

		EmptySpace emptyBefore = MyGameObject.Instantiate<EmptySpace> ();
		// Header spacer, 7% of the menu's height.
		emptyBefore.ActualDimentions = new Vector3 (optionsView.ActualDimentions.x, optionsView.ActualDimentions.y * 0.07f);
		optionsView.AddBeforeScroll (emptyBefore);

		// Set once some item has a label that is not blank; whitespace-only labels do not count.
		Boolean group_exits = false;
		if (rootObject != null && rootObject.consumoGeneral != null) {
			foreach (ConsumoGeneral item in rootObject.consumoGeneral) {
				if (item.etiqueta != null && item.etiqueta.Trim ().Length > 0) {
					group_exits = true;	
				}
			}
		}

		// The first pass only proves that some item has a label. This pass requires an item that
		// would produce a chart.
		if (group_exits) {
			group_exits = false;
			foreach (ConsumoGeneral item in rootObject.consumoGeneral) {
				if (item.cantidadInicial != null || item.flagInfinito != null || item.flagGratuito != null) {
					float cantidadInicialdata = 0;
					float cantidadExcedentedata = 0;

					// A null or unparsable string leaves the value 0, and the invariant culture
					// reads "1,234.5" as 1234.5 whatever the device locale.
					Single.TryParse (item.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadInicialdata);
					Single.TryParse (item.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadExcedentedata);

					// The same amount tests that create uses to build a chart, so the screen is
					// not switched to charts when every item would be skipped.
					if (cantidadInicialdata > 0 || 
						(cantidadInicialdata == 0 && cantidadExcedentedata > 0) ||
						(item.flagInfinito != null && item.flagInfinito.Equals("1")) ||
						(item.flagGratuito != null && item.flagGratuito.Equals("1"))) {
						group_exits = true;
						break;
					}

				}
			}			
		}

		// Length of the longest trimmed amount text, used to shrink each donut's empty space so
		// long amounts fit.
		int maxTextLength = 0;
		if(group_exits){
			foreach (ConsumoGeneral item in rootObject.consumoGeneral) {
				if (item.formatoCantidadDisponible != null) {
					maxTextLength = Mathf.Max (maxTextLength, item.formatoCantidadDisponible.Trim ().Length);
				}
			}
		}

		// Example: a longest text of 9 characters gives 0.08; 7 or fewer keeps 0.10; 11 or more
		// gives 0.07.
		float emptySpacePercent = 0.10f;
		if(maxTextLength == 8){
			emptySpacePercent = 0.09f;
		} else if(maxTextLength == 9 || maxTextLength == 10){
			emptySpacePercent = 0.08f;
		} else if(maxTextLength >= 11){
			emptySpacePercent = 0.07f;
		}

		EmptySpace empty = null;
		
		if (!group_exits) {
			HorizontalStack noContentStacks = MyGameObject.Instantiate<HorizontalStack>();
			Gui3D.Controls.CybenoWhiteTextBox noContent = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox> ();
			noContent.create (pantalla.getEtiqueta ("noCoincidencias").valor, optionsView.ActualDimentions.x * 0.9f, 0.04f, 0.03f);
			noContent.FontColor = MyColors.grayInput;
			noContent.FontSize = 0.08f;
			noContent.MarginProperty.Top = 0.02f;
			noContent.MarginProperty.Bottom = 0.02f;
			noContentStacks.AddChildren (noContent);
			// Fixed row height of 0.4, independent of the text's own height.
			noContentStacks.ActualDimentions = new Vector3 (noContent.ActualDimentions.x, 400f / 1000f);
			optionsView.Add (noContentStacks);

			DonutChart graph = MyGameObject.Instantiate<DonutChart> ();
			// A full 100 percent ring with no label or amount, repainted blue with its animation
			// stopped.
			graph.create (100, null, null, "Textures/ElrevanTextures/Gradients/gradGreen");
			graph.changeMaterial (newMaterials);
			// Pushes the ring 0.4 below the message row.
			graph.MarginProperty.Top = 400f / 1000f;
			graph.anim.stop ();

			empty = MyGameObject.Instantiate<EmptySpace> ();
			empty.ActualDimentions = new Vector3 (250f/1000f, 250f/1000f, 10f);
			empty.setBackground ("Textures/logoCybenoVerde", true);

			graph.AddChildren (empty);
			optionsView.Add (graph);
		} else {
			List<DonutChart> lstGraphs = new List<DonutChart> ();

			HorizontalStack noContentStacks = MyGameObject.Instantiate<HorizontalStack>();
			Gui3D.Controls.CybenoWhiteTextBox noContent = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteTextBox> ();
			noContent.create (pantalla.getEtiqueta ("infoLabel").valor, optionsView.ActualDimentions.x * 0.9f, 0.04f, 0.03f);
			noContent.FontColor = MyColors.grayInput;
			noContent.FontSize = 0.08f;
			noContent.MarginProperty.Top = 0.02f;
			noContent.MarginProperty.Bottom = 0.02f;
			noContentStacks.AddChildren (noContent);
			noContentStacks.ActualDimentions = new Vector3 (noContent.ActualDimentions.x, 400f / 1000f);
			optionsView.Add (noContentStacks);

			// Starts at 0.05 on every side, then drops the top and widens the left to 0.08.
			MyGameObject.Margin marginGraph = new MyGameObject.Margin(50f / 1000f);
			marginGraph.Top = 0f;
			marginGraph.Left = 80 / 1000f;

			int itemCount = 0;

			int index = 0;
			int tamano = 0;
			foreach (ConsumoGeneral item in rootObject.consumoGeneral) {

				// Items without a label get no chart at all.
				if (item.etiqueta != null && item.etiqueta.Trim ().Length > 0) {
					// The infinity flag wins when both flags are "1".
					if (item.flagInfinito != null && item.flagInfinito.Equals ("1")) {
						DonutChart dounut = MyGameObject.Instantiate<DonutChart> ();
						dounut.create (Mathf.Infinity, item.etiqueta, item.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", emptySpacePercent);
						dounut.menuPlaceHolder = item;							
						dounut.MarginProperty = marginGraph;
						dounut.TapEvent += resizeGraphTapEvent;
						dounut.TapEvent += graphTapEvent;
						tamano++;
						lstGraphs.Add (dounut);
					} else if (item.flagGratuito != null && item.flagGratuito.Equals ("1")) {
						DonutChart dounut = MyGameObject.Instantiate<DonutChart> ();
						dounut.createFree (pantalla.getEtiqueta ("labelGratuito").valor, item.etiqueta, "Textures/ElrevanTextures/Gradients/gradGreen", emptySpacePercent);
						dounut.menuPlaceHolder = item;							
						dounut.MarginProperty = marginGraph;
						dounut.TapEvent += resizeGraphTapEvent;
						dounut.TapEvent += graphTapEvent;
						tamano++;
						lstGraphs.Add (dounut);
					} else {
						float cantidadDisponible = 0;
						float cantidadInicial = 0;
						float percent = 0;
						float cantidadExcedente = 0;

						Single.TryParse (item.cantidadDisponible, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadDisponible);
						Single.TryParse (item.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadInicial);
						Single.TryParse (item.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadExcedente);

						// Such items are skipped, and the continue also keeps them out of
						// itemCount.
						if (cantidadInicial == 0 && cantidadExcedente == 0) {
							continue;
						}

						// Example: 250 available of 1000 initial gives 25. With initial 0 but
						// excess above 0, the percent stays 0.
						if (cantidadInicial != 0) {
							percent = (cantidadDisponible / cantidadInicial) * 100;
						}
						
						DonutChart dounut = MyGameObject.Instantiate<DonutChart> ();
						dounut.create (percent, item.etiqueta, item.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", emptySpacePercent); 
						dounut.menuPlaceHolder = item;											
						dounut.MarginProperty = marginGraph;
						dounut.TapEvent += resizeGraphTapEvent;
						dounut.TapEvent += graphTapEvent;
						tamano++;
						lstGraphs.Add (dounut);
					}

					itemCount++;

					// After every second chart, marginGraph switches to top 0.1 and bottom 0 for
					// the charts that are assigned it later.
					if (itemCount >= 2) {
						marginGraph.Bottom = 0f;
						marginGraph.Top = 100f / 1000f;
						index++;
						itemCount = 0;
					}

				}
			}
			int totalContent = lstGraphs.Count;
			var graphs = lstGraphs.ToArray ();

			if (totalContent != 0) {
				HorizontalStack graphStacksJsonSorted;
				int counter = 0;

				// With an odd count, the first chart gets a row of its own with a 0.03 top margin,
				// so every remaining row holds exactly two.
				if (totalContent % 2 != 0) {
					graphStacksJsonSorted = MyGameObject.Instantiate<HorizontalStack> ();
					graphStacksJsonSorted.MarginProperty.Top = 30f / 1000f;
					graphStacksJsonSorted.AddChildren (graphs [counter++]);
					graphStacksJsonSorted.ActualDimentions = new Vector3 (ActualDimentions.x, graphStacksJsonSorted.ActualDimentions.y, graphStacksJsonSorted.ActualDimentions.z);
					optionsView.Add (graphStacksJsonSorted);
				}

				// Example: 5 charts give rows [0], [1,2] and [3,4]. The remainder is always even,
				// so the second counter++ never passes totalContent.
				while (counter < totalContent) {
					graphStacksJsonSorted = MyGameObject.Instantiate<HorizontalStack> ();
					graphStacksJsonSorted.AddChildren (graphs [counter++]);
					graphStacksJsonSorted.AddChildren (graphs [counter++]);
					graphStacksJsonSorted.ActualDimentions = new Vector3 (ActualDimentions.x, graphStacksJsonSorted.ActualDimentions.y, graphStacksJsonSorted.ActualDimentions.z);
					optionsView.Add (graphStacksJsonSorted);
				}

			}
		}

		AddChildren (optionsView);

		// Centering runs after optionsView is attached, so it measures the finished layout.
		correctCenter (false);

		if(empty != null){
			// Moves the logo to z -3 only after centering, so the centering pass cannot overwrite
			// this depth.
			empty.transform.localPosition = new Vector3 (empty.transform.localPosition.x, empty.transform.localPosition.y, -3f);
		}
	}

	/// <summary>
	/// First half of the tap pulse. Subscribed before graphTapEvent, so the animation starts before
	/// navigation is requested.
	/// </summary>
	private void resizeGraphTapEvent(MyGameObject sender, System.EventArgs e){
		GameObject go = sender.gameObject;

		Hashtable ht = new Hashtable ();
		ht.Add ("x", 0.95f);
		ht.Add ("y", 0.95f);            
		// iTween calls restoreScale by name on this page's object when the shrink ends, so
		// renaming that method silently breaks the restore.
		ht.Add ("oncomplete", "restoreScale");
		ht.Add ("time", animationTime / 2);
		ht.Add ("easetype", iTween.EaseType.linear);
		ht.Add ("oncompletetarget", this.gameObject);
		// Passes the tapped object along so restoreScale knows which chart to grow back.
		ht.Add ("oncompleteparams", sender.gameObject);
		
		iTween.ScaleTo(go, ht);
	}

	/// <summary>
	/// The parameter arrives as object from iTween's oncompleteparams and is always the tapped
	/// chart's GameObject.
	/// </summary>
	private void restoreScale(System.Object s){
		GameObject sender = (GameObject) s;
		GameObject go = sender.gameObject;

		Hashtable ht = new Hashtable ();
		ht.Add ("x", 1f);
		ht.Add ("y", 1f);    
		ht.Add ("easetype", iTween.EaseType.linear);
		ht.Add ("time", animationTime / 2);
		
		iTween.ScaleTo(go, ht);
	}
	
	/// <summary>
	/// The sender's menuPlaceHolder is the ConsumoGeneral that create attached to the chart.
	/// </summary>
	private void graphTapEvent(MyGameObject sender, System.EventArgs e){
		ConsumoGeneral cg = (ConsumoGeneral) sender.menuPlaceHolder;
		
		List<ConsumoDetalle> tipo3 = new List<ConsumoDetalle> ();
		List<ConsumoDetalle> tipo2 = new List<ConsumoDetalle> ();

		if (cg.consumoDetalle != null) {
			// Splits the item's direct details by grouping type; other types are ignored.
			tipo3 = cg.consumoDetalle.Where (x => x.tipoAgrupacion.Equals("3")).ToList ();
			tipo2 = cg.consumoDetalle.Where (x => x.tipoAgrupacion.Equals("2")).ToList ();
		}

		if (tipo2.Count > 0) {
			foreach(ConsumoDetalle item in tipo2){
				if(item.consumoDetalle != null){
					// Type "3" entries nested one level under type "2" entries are merged into the
					// direct type "3" list.
					List<ConsumoDetalle> tipo3InTipo2 = item.consumoDetalle.Where (x => x.tipoAgrupacion.Equals("3")).ToList ();
					foreach (ConsumoDetalle item2 in tipo3InTipo2) {
						tipo3.Add (item2);
					}
				}
			}
		}

		// Nothing happens when neither type is present.
		if (tipo3.Count > 0 || tipo2.Count > 0) {
			GraficasNivelDos graficas2 = MyGameObject.Instantiate<GraficasNivelDos> ();
			// Type "3" details are preferred; the type "2" list is shown only when no type "3"
			// entry exists at either level.
			graficas2.create (cg.etiqueta, tipo3.Count > 0 ?  tipo3 : tipo2, cg); 
			Navigation.navigateForwardTo (graficas2, Navigation.Effect.HorizontalSlide);
		}
	}
}
}
