/*
 * A form drop-down that shows the chosen option's text in a tappable label beside a small spacer,
 * both on one horizontal stack with a text-box background. Create it through the static
 * Instantiate, which sets the shared size flag first, then stores the options and applies the
 * default key; setOptions can replace them later. Tapping the label or the spacer opens
 * DropDownPopup, and its callback stores the chosen key, updates the label and fires
 * onChangeCallback. The error state swaps the background between the normal and red textures.
 */
using System.Collections.Generic;

using System;
using UnityEngine;
using Gui3D.Base;

namespace Gui3D.Controls {
	public class SimpleELREVANDropDown : FormElement {
		HorizontalStack stack;
		Gui3D.Base.TextBox label;
		/// <summary>
		/// Static, so it is shared by every instance and overwritten on each Instantiate call.
		/// AwakeContent reads it to choose between the 0.3 and 0.2 label sizes and the 0.07 and
		/// 0.05 spacer widths.
		/// </summary>
		private static bool larger;
		private Texture normalMat;
		Texture errorMat;
		private Dictionary<string,string> options;
		private string defaultKey;
		public Action<System.Type> onChangeCallback;
		/// <summary>
		/// An empty, whitespace or null value counts as nothing chosen, and requiredValidation then
		/// fails.
		/// </summary>
		public string chosenKey = "";
		
		public SimpleELREVANDropDown () {
			
		}
		
		public override bool requiredValidation() {
			return chosenKey != null && chosenKey.Trim().Length > 0;
		}
		public override void deactivateAll(){
			deactivateGO(this.gameObject);
		}
		public override void activateAll(){
			activateGO(this.gameObject);
		}
		public override void AwakeContent() {
			normalMat = Resources.Load("Textures/ElrevanTextures/TextInputs/TextBoxSmall") as Texture;
			errorMat = Resources.Load("Textures/ElrevanTextures/TextInputs/TextBoxSmallRed") as Texture;
			gameObject.name = "SimpleELREVANDropDown";
			stack = MyGameObject.Instantiate<HorizontalStack>();
			label = MyGameObject.Instantiate<Gui3D.Base.TextBox>();

			if(larger){
				label.create(" ", 0.3f, 0, 0);
			}else{
				label.create(" ", 0.2f, 0, 0);
			}
			label.Text = " ";
			label.FontColor = MyColors.TEXT_GREY;
			label.AligmentMode = CCText.AlignmentMode.Center;			
			label.gameObject.AddComponent<BoxCollider>();
			// Each tap target gets a box collider the size of its visible area and 0.5 deep, so a
			// tap on it raises TapEvent.
			label.gameObject.GetComponent<BoxCollider>().size = new Vector3(label.ActualDimentions.x, label.ActualDimentions.y, 0.5f);
			
			stack.AddChildren(label);
			EmptySpace marginBetween = MyGameObject.Instantiate<EmptySpace>();
			if(larger){
				marginBetween.ActualDimentions = new Vector3(0.07f, 0.13f, 0.1f);
			}else{
				marginBetween.ActualDimentions = new Vector3(0.05f, 0.13f, 0.1f);
			}
			marginBetween.gameObject.AddComponent<BoxCollider>();
			marginBetween.gameObject.GetComponent<BoxCollider>().size = new Vector3(marginBetween.ActualDimentions.x, marginBetween.ActualDimentions.y, 0.5f);
			stack.AddChildren(marginBetween);
			stack.setBackground("Textures/ElrevanTextures/TextInputs/TextBoxSmall", true);
			AddChildren(stack);
			
			label.TapEvent += HandleDropdownTapEvent;
			marginBetween.TapEvent += HandleDropdownTapEvent;
		}
		
		public override Vector3 ActualDimentions {
			get {
				return stack.ActualDimentions;
			}
		}
				
		public override void setErrorState(string msg) {
			// Looks up the stack child named BackgroundPlane and swaps only its texture; msg is
			// ignored.
			stack.transform.Find("BackgroundPlane").GetComponent<Renderer>().material.mainTexture = errorMat;
		}
		
		public override void clearErrorState() {
			stack.transform.Find("BackgroundPlane").GetComponent<Renderer>().material.mainTexture = normalMat;
		}
		
		public static SimpleELREVANDropDown Instantiate(Dictionary<string,string> options, string defaultKey, bool largerInput = false){
			larger = largerInput;
			SimpleELREVANDropDown ddd = MyGameObject.Instantiate<SimpleELREVANDropDown>();
			ddd.options = options;
			ddd.defaultKey = defaultKey;

			// The fallback applies only to the local copy. The instance field was already set to
			// the value as passed, so a null default stays null in the field.
			if(defaultKey == null){
				defaultKey = Helpers.getFirstKeyOf(options);
			}

			// If the key is not among the options, the label stays " " and chosenKey stays empty,
			// so required validation fails.
			if(options.ContainsKey(defaultKey)){
				ddd.label.Text = options[defaultKey];
				ddd.chosenKey = defaultKey;
			}
			

			return ddd;
		}

		public void setOptions(Dictionary<string,string> options, string defaultKey){
			this.options = options;
			this.defaultKey = defaultKey;

			if(defaultKey == null){
				defaultKey = Helpers.getFirstKeyOf(options);
			}

			if(options.ContainsKey(defaultKey)){
				label.Text = options[defaultKey];
				chosenKey = defaultKey;
			}

			this.correctCenter ();
		}

		void HandleDropdownTapEvent (MyGameObject sender, EventArgs e)
		{
			// The popup receives the stored defaultKey, not the current chosenKey.
			DropDownPopup.show(options, defaultKey, this.gameObject.layer, callback);
		}

		void callback(string chosenKey){
			this.chosenKey = chosenKey;
			// chosenKey must be a key of options, or the dictionary indexer throws
			// KeyNotFoundException.
			label.Text = options[chosenKey];
			if(onChangeCallback != null){
					// The listener is always called with null as its argument.
					onChangeCallback (null);
			}

		}
	}
}
