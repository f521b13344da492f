/*
 * Builds a row of page dots under its own transform, one plain dot and one highlighted dot per
 * page, stacked at the same spot and spaced by the plain sprite's width. create must run first: it
 * clones two template sprites found by name in the scene, makes the per-page copies, and then
 * shows the highlight only at pageIndex. After that, refreshIcons can be called again whenever the
 * page changes. OnDestroy removes the two templates.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Gui3D.Controls
{
	public class ScrollPageIndicator : MyGameObject
	{
		private GameObject pageIndicator;
		private GameObject choosedPageIndicator;
		private int numPages;
		private List<GameObject> indicators;
		private List<GameObject> chosedIndicators;

		public ScrollPageIndicator ()
		{
		}
		public void OnDestroy() {
			// The per-page copies are parented to this transform, so Unity destroys them with it.
			// The two templates made in create are never parented here, so they have to be
			// destroyed explicitly.
			UnityEngine.GameObject.Destroy(choosedPageIndicator.gameObject);
			UnityEngine.GameObject.Destroy(pageIndicator.gameObject);
		} 
		public void create(int numPages, int pageIndex){
			GameObject sprites = UnityEngine.GameObject.Find("ObjetosPreinicializados").transform.Find("Sprites").gameObject;
			GameObject checkIndicador = sprites.transform.Find("checkBox").gameObject;
			choosedPageIndicator = UnityEngine.GameObject.Instantiate(checkIndicador.transform.Find("checkboxMod").gameObject) as GameObject;
			pageIndicator = UnityEngine.GameObject.Instantiate(checkIndicador.transform.Find("checkbox").gameObject) as GameObject;
			// Scale is set on the templates before they are measured and cloned, so every copy and
			// the measured width already include the 0.15 factor.
			choosedPageIndicator.transform.localScale = 0.15F * Vector3.one;
			pageIndicator.transform.localScale = 0.15F * Vector3.one;

			this.numPages = numPages;
			this.indicators = new List<GameObject> ();
			this.chosedIndicators = new List<GameObject> ();
			Vector2 imageMargins = getSpriteDimentions (pageIndicator.gameObject);
			// With 4 pages and a sprite 0.1 wide, startX is -0.2, and the dots land at x = -0.2,
			// -0.1, 0 and 0.1.
			float startX = -numPages * imageMargins.x / 2f;
			for (int i = 0; i < this.numPages; i++) {
				GameObject chosenIndicator = UnityEngine.GameObject.Instantiate (this.choosedPageIndicator) as GameObject;
				this.chosedIndicators.Add (chosenIndicator);
				GameObject indicator = UnityEngine.GameObject.Instantiate (this.pageIndicator) as GameObject;
				this.indicators.Add (indicator);
				// Only x is replaced. The clone's world y and z from Instantiate are kept and then
				// reused as local coordinates.
				Vector3 position = chosenIndicator.transform.position;
				position.x = startX;
				chosenIndicator.transform.parent = base.transform;
				chosenIndicator.transform.localPosition = position;
				position = indicator.transform.position;
				position.x = startX;
				indicator.transform.parent = base.transform;
				indicator.transform.localPosition = position;
				startX += imageMargins.x;
			}
			this.refreshIcons (pageIndex);
		}

		/// <summary>
		/// Exactly one page shows the highlighted dot and the rest show plain dots. A pageIndex
		/// outside 0 to numPages-1 leaves every page plain. The lists exist only after create.
		/// </summary>
		public void refreshIcons(int pageIndex)
		{
			for (int i = 0; i < this.numPages; i++) {
				if (pageIndex == i) {
					this.indicators [i].SetActive (false);
					this.chosedIndicators [i].SetActive (true);
				} else {
					this.indicators [i].SetActive (true);
					this.chosedIndicators [i].SetActive (false);
				}
			}
		}

		/// <summary>
		/// Takes width and height from the renderer's world-space bounds, so the result includes
		/// the current scale. The Vector3 is converted to a Vector2, which drops z.
		/// </summary>
		private Vector2 getSpriteDimentions(GameObject go){
			Bounds bounds = go.transform.GetComponent<Renderer> ().bounds;
			return new Vector3 ((bounds.max.x - bounds.min.x), (bounds.max.y - bounds.min.y));
		}
	}
}
