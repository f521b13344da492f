/*
 * Builds a full-screen choice list. show turns each key/label pair into a tappable centred label
 * in its own VerticalStack and stacks these inside a vertically scrolling Scrollable one screen
 * high. On tap, the entry's key goes to callback and the whole popup is destroyed. show relies on
 * the translucent backdrop and the empty stack that AwakeContent creates.
 */
using System;
using System.Collections.Generic;
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class DropDownPopup : MyGameObject
	{
		public TextBox titleTextBox;
		public TextBox messageTextBox;
		public Action<string> callback;
		public Dictionary<MyGameObject, string> buttonKeyMap = new Dictionary<MyGameObject, string>();

		public DropDownPopup () : base()
		{
		}

		public VerticalStack stack;

		private Scrollable scrollable;

		private GameObject backGroundGo;

		public override void AwakeContent () {
			this.name = "DropDownPopup";
			// Sized to the full screen so the translucent backdrop spans everything behind the
			// list.
			ActualDimentions = Helpers.getScreenWorldDimentions();

			// Background
			createColiderBackground();
			backGroundGo = setBackground(new Color(0, 0, 0, 0.8f));
			
			stack= Instantiate<VerticalStack>();
			this.gameObject.transform.position = new Vector3(0, 0, 30);
			
			correctCenter();
		}

		public static void show(Dictionary<string, string> values, string defaultKey, int layer, Action<string> callback = null) {
			
			DropDownPopup dialog = Instantiate<DropDownPopup>();
			dialog.callback = callback;

			int elementos = values.Count;
			// i is 1-based: entry 1 gets the top texture, entry Count the bottom one, and the rest
			// the middle one. With a single entry only the top texture is used. Entries follow the
			// dictionary's key enumeration order.
			int i = 1;
			foreach (string key in values.Keys) {

				VerticalStack vStack = Instantiate<VerticalStack>();
				TextBox button = Instantiate<TextBox>();
				
				button.create(values[key], 0.5f);
				button.gameObject.AddComponent<BoxCollider>();
				button.AligmentMode = CCText.AlignmentMode.Center;
				button.FontColor = MyColors.TEXT_GREY;
				button.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS*2;
				button.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS*2;
				
				vStack.AddChildren(button);

				if (i == 1) {
					vStack.setBackground ("Textures/ElrevanTextures/DropDown/DropDownTop", true);
				} else {
					if (i == elementos) {
						vStack.setBackground ("Textures/ElrevanTextures/DropDown/DropDownBottom", true);
					} else {
						vStack.setBackground ("Textures/ElrevanTextures/DropDown/DropDownMiddle", true);
					}
				}
				if(vStack.transform.Find("BackgroundPlane")){
					vStack.transform.Find("BackgroundPlane").transform.localPosition = new Vector3(0f, 0f, 0.2f);
				}

				dialog.stack.AddChildren(vStack);

				// The map lets the shared tap handler find which key belongs to the tapped label.
				dialog.buttonKeyMap.Add(button, key);

				button.TapEvent += delegate(MyGameObject sender, EventArgs e){
					if (callback != null) {
						callback (dialog.buttonKeyMap [sender]);
					}
					UnityEngine.Object.Destroy(dialog.gameObject);
				};

				i++;
			}
			
			dialog.scrollable = Instantiate<Scrollable>();
			dialog.scrollable.ActualDimentions = new Vector3(dialog.stack.ActualDimentions.x, Helpers.getScreenWorldDimentions().y,dialog.stack.ActualDimentions.z);
			dialog.scrollable.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Vertical;
			dialog.scrollable.hideScrollBar = true;
			
			dialog.scrollable.AddChildren(dialog.stack);
			dialog.AddChildren(dialog.scrollable);
			
			dialog.correctCenter();
			
			// Every object gets the requested layer first, then the backdrop alone moves to
			// "AllOrthCameras".
			Helpers.setLayerRecursively(dialog.gameObject, layer);
			if (dialog.backGroundGo != null) {
				Helpers.setLayerRecursively(dialog.backGroundGo, LayerMask.NameToLayer("AllOrthCameras"));
			}
		}
	}
}
