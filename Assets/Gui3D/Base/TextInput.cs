/*
 * A text field for the 3D form UI. AwakeContent fixes a font, black color and a 0.9 by 0.085 size,
 * then create builds a textured background plane and a CCText child, sizes a box collider and
 * hooks taps. A tap opens the shared on-screen keyboard, whose callbacks write back through the
 * Text setter. That setter stores the raw value, masks it for passwords, cuts long text and long
 * words with "..." to fit the width and line count, and raises TextChanged. Validation reads the
 * stored value, not the displayed one.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Gui3D.Base;

namespace Gui3D.Base
{
	public class TextInput : FormElement
	{
		public delegate void LostFocusEventHandler (TextInput sender);
		public delegate void TextChangedEventHandler (TextInput sender);
		/// <summary>
		/// Child objects built by create: the text renderer and the textured background plane. Both
		/// stay null until create runs.
		/// </summary>
		protected GameObject ccTextGo;
		protected GameObject backGroundGo;
		/// <summary>
		/// Size of the control in world units. ActualDimentions returns it, and create uses it for
		/// the wrap width and the collider, so it must be set before create is called.
		/// </summary>
		protected Vector3 backgroundDimentions;
		public bool MultiLine;
		public enum InputType {
			AlphaNumeric,
			Numeric,
			Password,
			NumbersAndPunctuation
		}
		protected string _text = "";
		/// <summary>
		/// Text as it stood at the last accepted change or when the keyboard was opened. The Text
		/// setter drops any value equal to it.
		/// </summary>
		protected string _prevText = "";
		public int Order = -1;
		/// <summary>
		/// When false, the Text setter ignores every assignment, including those coming back from
		/// the keyboard.
		/// </summary>
		public bool isEditable = true;
		public InputType InputTypeProperty = InputType.AlphaNumeric;
		public event LostFocusEventHandler LostFocus;
		public event TextChangedEventHandler TextChanged;
		protected CCText _cctext;
		/// <summary>
		/// Reads the cached _cctext field directly, so it only works once the CCText property has
		/// filled that cache, which create does when it sets the wrap width.
		/// </summary>
		public float FontSize {
			get { return _cctext.transform.localScale.x; }
			set { _cctext.transform.localScale = value * Vector3.one; }
		}

		public override void AwakeContent ()
		{
			gameObject.name = "CybenoTextInput";
			string fontMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string ccFontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			Color fontColor = Color.black;
			string backgroundPath = "Textures/Formularios/regularTextbox";
			this.backgroundDimentions = new Vector3 (
				0.9f,
				0.085f,
				0.5f
			);
			this.create (fontMaterialPath, ccFontPath, fontColor, backgroundDimentions, backgroundPath);
		}

		public override bool requiredValidation ()
		{
			// Text made only of whitespace counts as empty and fails.
			return this.Text.Trim ().Length > 0;
		}

		public override bool regexpValidation (string regExp)
		{
			return valueMatchesRegExp (regExp, this.Text);
		}

		/// <summary>
		/// Lazily caches the CCText component from ccTextGo. That object must exist, so this is
		/// usable only after create.
		/// </summary>
		protected CCText CCText {
			get {
				if (_cctext == null) {
					_cctext = ccTextGo.gameObject.GetComponent<CCText> ();
				}
				return _cctext;
			}
		}

		public CCText.VerticalAnchorMode VerticalAnchor {
			get { return CCText.VerticalAnchor; }
			set {
				CCText.VerticalAnchor = value;
			}
		}

		public CCText.AlignmentMode AligmentMode {
			get { return CCText.Alignment; }
			set {
				CCText.Alignment = value;
			}
		}

		/// <summary>
		/// Copies of the loaded material and font are instantiated so that changing this control's
		/// color does not alter the shared asset. The text is centered both ways, scaled to 0.08
		/// and placed half a unit along -z from the background.
		/// </summary>
		protected static GameObject CCTextGameObject (string fontMaterialPath, string ccFontPath, Color fontColor)
		{
			GameObject ccTextGo = new GameObject ();
			ccTextGo.name = "CCText";
			ccTextGo.AddComponent<MeshRenderer> ();
			MeshRenderer ccMesh = ccTextGo.GetComponent<MeshRenderer> ();
			Material goOriginalMaterial = Instantiate (Resources.Load (fontMaterialPath)) as Material;
			ccMesh.material = goOriginalMaterial;
			ccTextGo.AddComponent<CCText> ();
			CCText ccText = ccTextGo.GetComponent<CCText> ();
			CCFont font = Instantiate (Resources.Load (ccFontPath)) as CCFont;
			ccText.Font = font;
			ccText.Color = fontColor;
			ccText.Alignment = CCText.AlignmentMode.Center;
			ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			ccTextGo.transform.localScale = 0.08f * Vector3.one;
			ccTextGo.transform.localPosition = new Vector3 (0, 0, -0.5f);
			return ccTextGo;
		}

		/// <summary>
		/// The plane sits at the origin with unit scale, so dividing by that scale leaves the mesh
		/// at the raw dimensions, passed height first and then width.
		/// </summary>
		protected static GameObject BackgroundGameObject (string backgroundPath, Vector3 backgroundDimentions)
		{
			GameObject go = new GameObject ("background");
			go.transform.localPosition = new Vector3 (0, 0, 0); //background
			go.transform.Rotate (0, 180, 90);
			go.transform.localScale = Vector3.one;

			MeshFilter meshFilter = (MeshFilter)go.AddComponent (typeof (MeshFilter));
			Vector3 scale = go.transform.localScale;
			meshFilter.mesh = Helpers.CreateMesh (
				backgroundDimentions.y / scale.y,
				backgroundDimentions.x / scale.x
			);
			MeshRenderer render = (MeshRenderer)go.AddComponent (typeof (MeshRenderer));
			render.material.shader = Shader.Find ("Mobile/Particles/Alpha Blended");
			render.material.color = new Color (1.0f, 1.0f, 1.0f, 1.0f); //seting color doesnt matter for textures
			Texture2D texture = Resources.Load (backgroundPath) as Texture2D;
			render.material.mainTexture = texture;
			return go;
		}

		public override Vector3 ActualDimentions {
			get {
				return this.backgroundDimentions;
			}
		}

		public Color FontColor {
			get { return CCText.Color; }
			set {
				CCText.Color = value;
			}
		}

		public string Text {
			get { return _text;}
			set
			{
				
				if(!isEditable)
				{return;}

				// The value is compared with _prevText, not _text. A value equal to the text
				// captured when the keyboard opened is therefore dropped without raising
				// TextChanged.
				if(_prevText.Equals(value))
				{
					return; //new text same as old text
				}
				
				_text = value; //Can be shared with text, so it should be set before
				
				CCText.Text = _text;
				
				// Password input shows one asterisk per character, while _text keeps the real
				// value.
				if (this.InputTypeProperty == InputType.Password) {
					StringBuilder auxiliarText = new StringBuilder ();
					foreach(char c in _text)
						auxiliarText.Append ("*");

					CCText.Text = auxiliarText.ToString ();
				}

				const float widthFactor = 2; //Character is half of width

				// The number of lines that fit the control's height at the current text scale.
				// Single-line inputs are forced to one.
				int maxLines = Mathf.FloorToInt (
					this.ActualDimentions.y / (CCText.LineHeight * ccTextGo.transform.localScale.y)
				);

				if (!MultiLine) {
					maxLines = 1;
				}

				// With the AwakeContent defaults, Width is 0.9 / 0.08 = 11.25, so a single-line
				// input allows floor(11.25 * 2 * 1 + 1) = 23 characters, and maxWordsChars is also
				// 23.
				int maxCharactersInLine = Mathf.FloorToInt (
					CCText.Width * widthFactor * maxLines + 1
				); //Valores un poco mayores que maxCharacters o maxWords para que siempre pueda ajustarse
			
				int maxWordsChars = maxCharactersInLine / maxLines;

				StringBuilder cctextWithThreeDots = new StringBuilder ();
				// With the limit of 23, a 30-character value shows its first 20 characters
				// followed by "...".
				if (_text.Length >maxCharactersInLine) {
					CCText.Text =  CCText.Text.Substring (0,maxCharactersInLine - 3) + "...";
				}
				
				string cctext = CCText.Text;

				
				// Each word of at least maxWordsChars - 3 characters is cut to that many
				// characters plus "...". Every word gets a trailing space, so the displayed text
				// ends in a space.
				foreach (string word in cctext.Split(' ')) {
					string auxiliarWord = word;
					if (word.Length >= maxWordsChars - 3) {
						auxiliarWord = auxiliarWord.Substring (0, maxWordsChars - 3) +"...";
					}
					cctextWithThreeDots.Append (auxiliarWord + " ");
				}
				CCText.Text = cctextWithThreeDots.ToString ();
				
				// TextChanged fires after the display is updated but before _prevText takes the
				// new value.
				if (TextChanged != null) {
					TextChanged (this);
				}
				
				_prevText = _text;
			}
		}

		/// <summary>
		/// The background is built first. The wrap width is set only after ccTextGo is parented.
		/// The collider covers the full dimensions, so a tap anywhere on the control reaches
		/// textInputTapped.
		/// </summary>
		public void create (string fontMaterialPath, string ccFontPath, Color fontColor, Vector3 backgroundDimentions, string backgroundPath)
		{
			backGroundGo = BackgroundGameObject (backgroundPath, backgroundDimentions);
			backGroundGo.transform.SetParent (transform, false);
			
			ccTextGo = CCTextGameObject (fontMaterialPath, ccFontPath, fontColor);
			ccTextGo.transform.SetParent (transform, false);

			//For this to work, both scales must be one (cctextGo and parent where this script is attached) 
			this.CCText.Width = this.ActualDimentions.x / ccTextGo.transform.localScale.x; 
			
			gameObject.AddComponent<BoxCollider> ();
			BoxCollider collider = gameObject.GetComponent<BoxCollider> ();
			collider.size = this.ActualDimentions;
			
			TapEvent += new MyGameObject.TapEventHandler (textInputTapped);
		}
		
		void textInputTapped (MyGameObject sender, EventArgs e)
		{
			// Snapshot taken so that if the keyboard returns unchanged text, the setter does
			// nothing and raises no event.
			_prevText = Text; 			
			
			// Numeric and NumbersAndPunctuation get the numeric keyboard. The other types get the
			// alphanumeric one, with password and multiline flags.
			if (this.InputTypeProperty == InputType.Numeric || this.InputTypeProperty == InputType.NumbersAndPunctuation) {
				MyKeyboard.ThisKeyboard.raiseNumericKeyboard (this, Text, "", InputTypeProperty == InputType.NumbersAndPunctuation);
			} else {
				MyKeyboard.ThisKeyboard.raiseAlphaNumericKeyboard (this, Text, "", InputTypeProperty == InputType.Password, MultiLine);
			}
		}

		/// <summary>
		/// Applies the final text, runs validation, then raises LostFocus.
		/// </summary>
		public void keyboardDoneCallback (string textInput)
		{
			this.Text = textInput;
			validate ();
			if (LostFocus != null)
				LostFocus (this);
		}

		/// <summary>
		/// Called on each keyboard edit so the display follows typing. It neither validates nor
		/// raises LostFocus.
		/// </summary>
		public void keyboardStringChangedCallback (string textInput)
		{
			this.Text = textInput;
		}

	}
}
