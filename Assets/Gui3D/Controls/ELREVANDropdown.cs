/*
 * A dropdown field: a grey label and a dropdown icon in a right-aligned stack on a text-box
 * background. Tapping either opens DropDownPopup with the options. The popup's callback stores the
 * chosen key, shows its value and fires onChangeCallback. Error state swaps the stack's background
 * texture.
 */
using UnityEngine;
using Gui3D.Base;
using System;
using System.Collections.Generic;

namespace Gui3D.Controls
{
	public class ELREVANDropDown : FormElement
	{
		private HorizontalStack stack;
		private TextBox label;
		/// <summary>
		/// Static, so it is shared by every dropdown. Instantiate sets it before building so that
		/// AwakeContent sizes the label 0.61 wide instead of 0.5.
		/// </summary>
		private static bool larger = false;
		private Texture normalMat;
		private Texture errorMat;
		public String chosenKey = "";
		private Dictionary<string, string> options;
		private string defaultKey;

		public override void setErrorState (string msg)
		{
			// Replaces the texture on the stack's child named BackgroundPlane. The message is not
			// displayed.
			stack.transform.Find ("BackgroundPlane").GetComponent<Renderer> ().material.mainTexture = errorMat;
		}

		public override void clearErrorState ()
		{
			stack.transform.Find ("BackgroundPlane").GetComponent<Renderer> ().material.mainTexture = normalMat;
		}

		public override bool requiredValidation ()
		{
			return this.chosenKey != null && this.chosenKey.Trim ().Length > 0;
		}

		public override void deactivateAll ()
		{
			MyGameObject.deactivateGO (this.gameObject);
		}

		public override void activateAll ()
		{
			MyGameObject.activateGO (this.gameObject);
		}

		public override void AwakeContent ()
		{
			normalMat = Resources.Load ("Textures/ElrevanTextures/TextInputs/TextBoxLarge") as Texture;
			errorMat = Resources.Load ("Textures/ElrevanTextures/TextInputs/TextBoxLargeRed") as Texture;

			gameObject.name = "ELREVANDropdown";
			this.stack = Instantiate<HorizontalStack> ();
			stack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
			this.label = Instantiate<TextBox> ();
			if (larger) {
				label.create (" ", 0.61f, 0f, 0f);
			} else {
				label.create (" ", 0.5f, 0f, 0f);
			}
			label.Text = " ";
			label.FontColor = MyColors.TEXT_GREY;
			label.AligmentMode = global::CCText.AlignmentMode.Center;
			label.gameObject.AddComponent<BoxCollider> ();
			// The label and the icon each get their own collider, so both can receive taps.
			label.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (label.ActualDimentions.x, label.ActualDimentions.y, 0.5f);
			
			stack.AddChildren (label);



			EmptySpace es = Instantiate<EmptySpace> ();
			es.ActualDimentions = new Vector3 (0.13f, 0.13f, 0.1f);
			es.setBackground ("Unity3DGUIResources/Textures/iconDropdown", true);
			es.gameObject.AddComponent<BoxCollider> ();
			es.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (es.ActualDimentions.x, es.ActualDimentions.y, 0.5f);
			stack.AddChildren (es);
			stack.ActualDimentions = new Vector3 (0.76f, 0.125f, 0.1f);
			stack.setBackground ("Textures/ElrevanTextures/TextInputs/TextBoxLarge", true);
			AddChildren (stack);
			label.TapEvent += new TapEventHandler (HandleDropdownTapEvent);
			es.TapEvent += new TapEventHandler (HandleDropdownTapEvent);
		}

		public override Vector3 ActualDimentions {
			get {
				return this.stack.ActualDimentions;
			}
		}

		public static ELREVANDropDown Instantiate (Dictionary<string, string> options, string defaultKey, bool largerInput = false)
		{
			larger = largerInput;
			ELREVANDropDown dropdown = Instantiate<ELREVANDropDown> ();
			dropdown.options = options;
			dropdown.defaultKey = defaultKey;
			// A null default falls back to the first key for the label and chosenKey. The stored
			// defaultKey keeps the value as passed, so the popup then receives null.
			if (defaultKey == null) {
				defaultKey = Helpers.getFirstKeyOf (options);
			}
			// A key not in options leaves the label at " " and chosenKey at "", which fails
			// requiredValidation.
			if (options.ContainsKey (defaultKey)) {
				dropdown.label.Text = options[defaultKey];
				dropdown.chosenKey = defaultKey;
			}
			return dropdown;
		}

		public void setOptions (Dictionary<string, string> options, string defaultKey)
		{
			this.options = options;
			this.defaultKey = defaultKey;
			if (defaultKey == null) {
				defaultKey = Helpers.getFirstKeyOf (options);
			}
			if (options.ContainsKey (defaultKey)) {
				label.Text = options [defaultKey];
				chosenKey = defaultKey;
			}
			correctCenter(false);
		}

		private void HandleDropdownTapEvent (MyGameObject sender, EventArgs e)
		{
			DropDownPopup.show (options, defaultKey, LayerMask.NameToLayer ("TopOrthCamera"), callback);
		}

		/// <summary>
		/// Gives "" when chosenKey is not among the options.
		/// </summary>
		public string chosenValue {
			get {
				if (options.ContainsKey (chosenKey)) {
					return options [chosenKey];
				} else {
					return "";
				}
			}
		}

		public Action<Type> onChangeCallback;

		/// <summary>
		/// Assumes the popup returns a key present in options. onChangeCallback is always invoked
		/// with null.
		/// </summary>
		void callback (string choosenKey)
		{
			chosenKey = choosenKey;
			label.Text = options [choosenKey];
			if(onChangeCallback != null)
				onChangeCallback(null);
		}
	}
}
