/*
 * Builds a paged view inside a vertical stack: a strip of small sphere indicators, one per page,
 * plus a page area inserted ahead of that strip, where only the selected page is visible and
 * active. `create` must run first. It fills `tabsData` in page order, makes page 0 the initial
 * selection and wires each indicator's tap to `setTabAsSelected`. `setTabAsSelected`, `goNextTab`
 * and `goBackTab` share `selectedTab` and the per-tab 1x1 textures, and they repaint those
 * textures to mark the current indicator.
 */
namespace Scripts.Controls
{

	using Gui3D.Controls;

	using UnityEngine;

	using System;

	public class CirclePager : MyGameObject
	{

		private EmptySpace pageContainer;
		private TabElement selectedTab;
		private TabElement[] tabsData;

		private VerticalStack mainContainer;
		private Color selectedColor;
		private Color notSelectedColor;

		/// <summary>
		/// Reads as zero and ignores writes until `create` has built the page area.
		/// </summary>
		public Vector3 ContainerSize
		{
			get {
				if (pageContainer == null) {
					return Vector3.zero;
				}
				return pageContainer.ActualDimentions;
			}
			set {
				if (pageContainer != null) {
					pageContainer.ActualDimentions = value;
				}
			}
		}

		/// <summary>
		/// Once `create` has assigned `mainContainer`, the reported size is the stack's size rather
		/// than the base value.
		/// </summary>
		public override Vector3 ActualDimentions
		{
			get {
				if (mainContainer != null) {
					return mainContainer.ActualDimentions;
				}
				return base.ActualDimentions;
			}
			set {
				base.ActualDimentions = value;
			}
		}

		public CirclePager create(MyGameObject[] pages)
		{
			selectedColor = Helpers.RGBColor(0, 169, 224);
			notSelectedColor = Helpers.RGBColor(127, 212, 240);

			Vector3 tabSize = new Vector3(0.07f, 0.07f,0);
			tabsData = new TabElement[pages.Length];

			mainContainer = MyGameObject.Instantiate<VerticalStack>();
			mainContainer.ActualDimentions = new Vector3(ActualDimentions.x + 0.5f, ActualDimentions.y);
			AddChildren(mainContainer);

			HorizontalStack controlContainer = MyGameObject.Instantiate<HorizontalStack>();
			controlContainer.ActualDimentions = new Vector3(mainContainer.ActualDimentions.x, 0.35f);
			mainContainer.AddChildren(controlContainer);

			pageContainer = MyGameObject.Instantiate<EmptySpace>();
			// The page area takes the stack height minus the 0.35 control strip, so a stack 2 high
			// leaves 1.65 for pages.
			pageContainer.ActualDimentions = new Vector3(mainContainer.ActualDimentions.x, mainContainer.ActualDimentions.y - controlContainer.ActualDimentions.y);
			mainContainer.AddChildrenFirst(pageContainer);

			for (int i = 0; i < pages.Length; i++) {
				TabElement currentLogic = new TabElement();
				tabsData[i] = currentLogic;
				currentLogic.index = i;
				currentLogic.pageData = pages[i];

				EmptySpace tabContainer = MyGameObject.Instantiate<EmptySpace>();
				// Each container is 1.3 times the sphere, 0.091 square around a 0.07 sphere.
				tabContainer.ActualDimentions = tabSize * 1.3f;
				controlContainer.AddChildren(tabContainer);

				GameObject tabSelector = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				tabSelector.transform.parent = tabContainer.transform;
				tabSelector.renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");

				// A single-pixel texture acts as the indicator's colour; it is kept in the
				// `TabElement` so selection changes can repaint it.
				Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);

				if (i == 0) {
					texture.SetPixel(0, 0, selectedColor);
				} else {
					texture.SetPixel(0, 0, notSelectedColor);
				}
					
				// `Apply` uploads the `SetPixel` change to the GPU; without it the sphere would
				// not show the colour.
				texture.Apply();
					
				tabSelector.renderer.material.mainTexture = texture;

				tabSelector.transform.localScale = tabSize;
				tabSelector.transform.localPosition = Vector3.zero;
				// The sphere keeps no collider of its own; the tap target is the background
				// collider created on `tabContainer` further down.
				Destroy(tabSelector.GetComponent<SphereCollider>());

				currentLogic.tabSelector = tabSelector;
				currentLogic.texture = texture;
				// `menuPlaceHolder` stores the tab record so the tap handler can recover it from
				// the container.
				tabContainer.menuPlaceHolder = currentLogic;
				
				// A null page still gets an indicator but adds nothing to the page area, and a
				// null first page leaves `selectedTab` unset.
				if (pages[i] != null) {
					pageContainer.AddChildren(pages[i]);
					if (i == 0) {
						selectedTab = currentLogic;
					} else {
						pages[i].Hidden = true;
						pages[i].gameObject.SetActive(false);
					}
				}
				
				tabContainer.createColiderBackground();
				tabContainer.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					// `tabContainer` is declared inside the loop, so each handler captures its own
					// container and resolves its own tab.
					TabElement temp = tabContainer.menuPlaceHolder as TabElement;
					setTabAsSelected(temp);
				};
			}

			return this;
		}

		/// <summary>
		/// Shows the chosen page, then hides the previous one and repaints it in the unselected
		/// colour. It then paints the chosen tab in the selected colour, records it and asks
		/// `Navigation.CurrentPage` to recenter without animation.
		/// </summary>
		private void setTabAsSelected(TabElement currTab)
		{
			if (currTab != null) {
				currTab.pageData.Hidden = false;
				currTab.pageData.gameObject.SetActive(true);

				// Tapping the already selected tab skips the hiding, so its page stays visible and
				// is only repainted.
				if (selectedTab != null && !selectedTab.Equals(currTab)) {
					selectedTab.pageData.Hidden = true;
					selectedTab.pageData.gameObject.SetActive(false);

					selectedTab.texture.SetPixel(0, 0, notSelectedColor);
					selectedTab.texture.Apply();
					
					selectedTab.tabSelector.renderer.material.mainTexture = selectedTab.texture;
				}

				currTab.texture.SetPixel(0, 0, selectedColor);
				currTab.texture.Apply();
				
				currTab.tabSelector.renderer.material.mainTexture = currTab.texture;

				selectedTab = currTab;

				Navigation.CurrentPage.correctCenter(false);
			}
		}

		public void goNextTab()
		{
			// Does not wrap: with 3 tabs and index 2, the check 2 < 2 fails and nothing happens.
			if (selectedTab != null && selectedTab.index < tabsData.Length - 1) {
				setTabAsSelected(tabsData[selectedTab.index + 1]);
			}
		}

		public void goBackTab()
		{
			if (selectedTab != null && selectedTab.index > 0) {
				setTabAsSelected(tabsData[selectedTab.index - 1]);
			}
		}

		/// <summary>
		/// Per-tab record; `index` equals the tab's position in `tabsData`, which the next and back
		/// methods rely on.
		/// </summary>
		private class TabElement
		{
			public GameObject tabSelector;
			public int index;
			public MyGameObject pageData;
			public Texture2D texture;
		}
	}
}
