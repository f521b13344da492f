/*
 * Builds modal dialog boxes out of the Gui3D layout controls: a loading box that can run one piece
 * of work and then close itself, a notification with one button, a two-button question and a
 * three-button alert. Each static factory instantiates the component and calls one private create
 * method. That method lays out a screen-sized dim backdrop and a framed panel, with a separate
 * layout for each running platform. The factory then calls correctCenter, records the box type and
 * places the box at z 80. Button taps raise Callback with true or false, or ThreeButtonCallback
 * with 1, 2 or 3, and then destroy the whole box. Colors, spacing and textures come from the
 * private platform properties, and Update animates the loading frames that createLoading stores in
 * the shared frame fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gui3D;
using Gui3D.Base;
using Gui3D.Controls;

namespace Scripts.Controls
{
	/// <summary>
	/// The message control behind Text and SetmessageBoxFontAlignment is assigned only inside the
	/// create methods, so those members need an instance that one of the static factories below has
	/// already built.
	/// </summary>
	public class MyMessageBox : MyGameObject
	{
		/// <summary>
		/// Default answer labels for the question factories; on Android the upper-cased TRUE_LABEL
		/// is also one of the two labels that give the affirmative button blue text.
		/// </summary>
		protected const string TRUE_LABEL = "Sí";
		protected const string FALSE_LABEL = "No";
		/// <summary>
		/// Default single-button label for Notification; the Android question layout compares the
		/// trimmed, upper-cased affirmative label against the literal uppercase form of this text
		/// to decide on blue text.
		/// </summary>
		protected const string OK_LABEL = "Aceptar";
		/// <summary>
		/// Title used by every factory overload that takes no titleLabel.
		/// </summary>
		protected const string DEFAULT_TITLE = "Cybeno";
		/// <summary>
		/// Shader name passed together with the solid-color frame, panel and Android separator
		/// backgrounds; the other separator calls pass only a color.
		/// </summary>
		private const string DEFAULT_MATERIAL = "Mobile/Particles/Alpha Blended";

		/// <summary>
		/// Raised with true by the affirmative button, with false by the negative one, and with
		/// true by a loading box after its work and callback have run; the close X raises nothing.
		/// </summary>
		public delegate void CallbackEvent (bool response);

		/// <summary>
		/// Raised only by ThreeButtonAlert boxes, with 1, 2 or 3 for the first, second or third
		/// button in the order they are added to the row.
		/// </summary>
		public delegate void ThreeButtonCallbackEvent (int selectedButton);

		/// <summary>
		/// Handlers are read at tap time, so subscribing right after a factory returns is enough;
		/// with no subscriber a tap still closes the box.
		/// </summary>
		public event CallbackEvent Callback;

		/// <summary>
		/// Boxes made by ThreeButtonAlert never raise Callback, so their result arrives only
		/// through this event.
		/// </summary>
		public event ThreeButtonCallbackEvent ThreeButtonCallback;

		/// <summary>
		/// Color of the outer container drawn around the panel, also used for the hairline
		/// separators of the fallback layouts: white on Android, iPhone and the editor, RGB
		/// 62,70,89 on WP8, black elsewhere.
		/// </summary>
		private Color borderColor {
			get {
				if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					return Helpers.RGBColor (255, 255, 255);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return Helpers.RGBColor (62, 70, 89);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return Helpers.RGBColor (90, 90, 91);
				} else {
					return Color.black;
				}
			}
		}

		/// <summary>
		/// Centered on iPhone and in the editor, left-aligned everywhere else; the Android
		/// three-button title and the WP8 loading title without an icon ignore this and are forced
		/// to center.
		/// </summary>
		private CCText.AlignmentMode titleFontAlignment {
			get {
				if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					return CCText.AlignmentMode.Center;
				} else {
					return CCText.AlignmentMode.Left;
				}

			}
		}

		/// <summary>
		/// Sets the body text alignment. It takes effect only if called after a factory has
		/// returned, because message is null before that and the create methods assign alignment
		/// themselves as their last styling step.
		/// </summary>
		public void SetmessageBoxFontAlignment (CCText.AlignmentMode alignmentMode)
		{
			message.AligmentMode = alignmentMode;
		}

		/// <summary>
		/// Title text color: RGB 55,56,58 on Android, white on WP8, black on iPhone and in the
		/// editor, black elsewhere.
		/// </summary>
		private Color titleFontColor {
			get {
				if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {
					return Helpers.RGBColor (55, 56, 58);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8 || Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return Helpers.RGBColor (255, 255, 255);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					return Helpers.RGBColor (00, 00, 00);
				} else {
					return Color.black;
				}
			}
		}

		/// <summary>
		/// Body text color: RGB 80,83,90 on Android, white on WP8, RGB 68,68,68 on iPhone and in
		/// the editor, black elsewhere; the close X and the WP8 button text use it too.
		/// </summary>
		private Color messageFontColor {
			get {
				if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {
					return Helpers.RGBColor (80, 83, 90);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8 || Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return Helpers.RGBColor (255, 255, 255);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					return Helpers.RGBColor (68, 68, 68);
				} else {
					return Color.black;
				}
			}
		}

		/// <summary>
		/// Inner panel fill. On each platform it returns the same color as borderColor, so the 0.02
		/// the frame adds around the panel shows in the same color as the panel.
		/// </summary>
		private Color backgroundColor {
			get {
				if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					return Helpers.RGBColor (255, 255, 255);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return Helpers.RGBColor (62, 70, 89);
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return Helpers.RGBColor (0, 00, 00);
				} else {
					return Color.black;
				}
			}
		}

		/// <summary>
		/// Returns a fixed non-empty path, so every loadingIcon.Trim().Length &gt; 0 test in
		/// createLoading passes; the path itself is loaded as an image only by the fallback loading
		/// layout, where it sits left of the title.
		/// </summary>
		private string loadingIcon {
			get {
				return "Textures/icon-loading";
			}
		}

		/// <summary>
		/// Base spacing unit for margins: 0.02 on iPhone and the editor and 0.04 elsewhere. Layouts
		/// use multiples of it, for example a title top margin of 2 × 0.04 = 0.08 on Android.
		/// </summary>
		private float fieldSeparation {
			get {
				if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8 || Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return 0.04f;
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					return 0.02f;
				} else {
					return 0.04f;
				}
			}
		}

		/// <summary>
		/// Texture laid behind the button row, used only by the fallback question layout; iPhone
		/// and the editor get their own variant.
		/// </summary>
		private string messageBoxGradientOverlay {
			get {
				if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
					return "Textures/ElrevanTextures/Other/messageBoxGradientOverlay";
				} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					return "Textures/ElrevanTextures/Other/messageBoxGradientOverlayiPhone";
				} else {
					return "Textures/ElrevanTextures/Other/messageBoxGradientOverlay";
				}
			}
		}

		/// <summary>
		/// Box kind set by each factory. Its default is loading, the zero enum member. That matters
		/// because Question sets it only after createQuestion has run, while Notification sets it
		/// before.
		/// </summary>
		private MessageBoxTypes _type;

		/// <summary>
		/// Reads or replaces the body text of a built box by going straight to the message control,
		/// so it fails on an instance that no factory has built.
		/// </summary>
		public string Text {
			get { 
				return message.Text;
			} 
			set {
				message.Text = value; 
			}
		}

		#region CONTROLES
		/// <summary>
		/// Body text control; every layout branch creates a new one and then styles it again after
		/// it is inside the stack.
		/// </summary>
		private TextBox message;
		/// <summary>
		/// Frame-swapped loading image, assigned only by the iPhone/editor and fallback loading
		/// layouts; Update animates it only while it is set.
		/// </summary>
		private Images gif;
		/// <summary>
		/// Screen-sized dim layer created first by every layout branch; correctCenter repositions
		/// it, so it must exist before correctCenter runs.
		/// </summary>
		private BlackTransparentBackground background;

		/// <summary>
		/// Kind recorded by the factories and exposed through messageBoxType; loading, as the zero
		/// value, is what an instance reports before a factory assigns a kind.
		/// </summary>
		public enum MessageBoxTypes{
			loading,
			question,
			notification,
			actions
		}

		/// <summary>
		/// Payment choices of the three-button purchase alert, by the button index it reports.
		/// </summary>
		public enum RespuestaCompra{
			saldo = 1,
			factura = 2
		}

		public MessageBoxTypes messageBoxType{
			get{
				return _type;
			}
		}
		#endregion

		/// <summary>
		/// Builds a loading box. With excecuteOnParallel the box runs that work through
		/// loadingCallback and then closes itself; without it the box stays until destroy is called
		/// and no callback fires. Both actions receive null as their Type argument, and
		/// forceWithoutIcon changes only the WP8 layout.
		/// </summary>
		public static MyMessageBox Loading (string message, Action<Type> excecuteOnParallel = null, Action<Type> callback = null, string titleLabel = DEFAULT_TITLE, bool forceWithoutIcon = false)
		{
			// Every factory follows the same order: build the layout, center and re-layer it, set
			// the kind, then move the box to z 80.
			MyMessageBox instance = MyMessageBox.Instantiate<MyMessageBox> ();
			instance.createLoading (message, titleLabel, forceWithoutIcon);
			instance.correctCenter ();
			instance._type = MessageBoxTypes.loading;
			instance.transform.position = new Vector3 (0, 0, 80f);

			if (excecuteOnParallel != null) {
				// The coroutine runs on the box itself, so it stops early if the box is destroyed
				// before it finishes.
				instance.StartCoroutine (instance.loadingCallback (excecuteOnParallel, callback));
			}
			return instance;
		}

		/// <summary>
		/// Runs as a Unity coroutine on the main thread, not on another thread. The first wait
		/// yields at least one frame, so the box can be drawn before excecuteOnParallel blocks the
		/// frame. If excecuteOnParallel throws, the coroutine ends there: the box stays open and
		/// neither callback runs.
		/// </summary>
		private IEnumerator loadingCallback (Action<Type> excecuteOnParallel, Action<Type> callback)
		{
			yield return new WaitForSeconds (0.01f);
			excecuteOnParallel (null);
			yield return new WaitForSeconds (0.01f);
			// Unity defers Destroy to the end of the frame, so the code below still runs after
			// this call, first the optional callback and then Callback(true).
			destroy ();
			if (callback != null) {
				callback (null);
			}
			if (Callback != null)
				Callback (true);
		}

		/// <summary>
		/// Closes the box without raising any event; it is how a Loading box with no attached work
		/// is dismissed.
		/// </summary>
		public void destroy ()
		{
			Destroy (gameObject);
		}

		/// <summary>
		/// One-button box: passing a null falseLabel makes createQuestion build only the
		/// affirmative button, which raises Callback(true). The kind is set before createQuestion,
		/// so the layouts choose the narrower 0.75 screen width. For example, a screen 10 world
		/// units wide gives a 7.5-wide panel instead of 8.5.
		/// </summary>
		public static MyMessageBox Notification (string message, string trueLabel = OK_LABEL, string titleLabel = DEFAULT_TITLE, string urlOnTap = null)
		{
			MyMessageBox instance = MyMessageBox.Instantiate<MyMessageBox> ();
			instance._type = MessageBoxTypes.notification;
			instance.createQuestion (message, trueLabel, null, titleLabel, false, 0.07f);
			instance.correctCenter ();
			// With a URL, the message gets a collider background and a tap handler that opens the
			// address; without one the message does not react to taps.
			if (urlOnTap != null) {
				instance.message.createColiderBackground ();
				instance.message.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (!urlOnTap.StartsWith ("http")) {
						urlOnTap = "http://" + urlOnTap;
					}
					// Any exception from OpenURL is swallowed, leaving the box open with no
					// feedback.
					try {
						Application.OpenURL (urlOnTap);
					} catch (Exception) {
					}
				};
			}
			instance.transform.position = new Vector3 (0, 0, 80f);
			return instance;
		}

		/// <summary>
		/// The shorter overloads fill in TRUE_LABEL, FALSE_LABEL, the default title, no close
		/// button and a 0.07 button font size before reaching the full overload.
		/// </summary>
		public static MyMessageBox Question (string question)
		{
			return Question (question, TRUE_LABEL, FALSE_LABEL, DEFAULT_TITLE, false, 0.07f);
		}

		public static MyMessageBox Question (string question, string titleLabel)
		{
			return Question (question, TRUE_LABEL, FALSE_LABEL, titleLabel, false, 0.07f);
		}

		public static MyMessageBox Question (string question, string trueLabel, string falseLabel)
		{
			return Question (question, trueLabel, falseLabel, DEFAULT_TITLE, false, 0.07f);
		}

		public static MyMessageBox Question (string question, string trueLabel, string falseLabel, string titleLabel, bool close)
		{
			return Question (question, trueLabel, falseLabel, titleLabel, close, 0.07f);
		}

		/// <summary>
		/// The kind is still loading while createQuestion runs, so question panels take 0.85 of the
		/// screen width. close adds an X that dismisses the box without raising Callback, but only
		/// the Android and iPhone/editor layouts draw it.
		/// </summary>
		public static MyMessageBox Question (string question, string trueLabel, string falseLabel, string titleLabel, bool close, float buttonFontSize)
		{
			MyMessageBox instance = MyMessageBox.Instantiate<MyMessageBox> ();
			instance.createQuestion (question, trueLabel, falseLabel, titleLabel, close, buttonFontSize);
			instance.correctCenter ();
			instance._type = MessageBoxTypes.question;
			instance.transform.position = new Vector3 (0, 0, 80f);
			return instance;
		}

		/// <summary>
		/// Defaults to close true and the default title; close is read only by the Android and
		/// fallback three-button layouts.
		/// </summary>
		public static MyMessageBox ThreeButtonAlert (string question, string firstButtonLabel, string secondButtonLabel, string thirdButtonLabel)
		{
			return ThreeButtonAlert (question, firstButtonLabel, secondButtonLabel, thirdButtonLabel, true, DEFAULT_TITLE);
		}

		/// <summary>
		/// Builds a three-button alert. The result arrives through ThreeButtonCallback as the
		/// 1-based position of the tapped button, and the RespuestaCompra values match positions 1
		/// and 2.
		/// </summary>
		public static MyMessageBox ThreeButtonAlert (string question, string firstButtonLabel, string secondButtonLabel, string thirdButtonLabel, bool close, string titleLabel)
		{
			MyMessageBox instance = MyMessageBox.Instantiate<MyMessageBox> ();
			instance.createThreeButtonAlert (question, firstButtonLabel, secondButtonLabel, thirdButtonLabel, titleLabel, close);
			instance.correctCenter ();
			instance._type = MessageBoxTypes.actions;
			instance.transform.position = new Vector3 (0, 0, 80f);
			return instance;
		}

		/// <summary>
		/// Adds to the base centering: it sets the backdrop's local position to (0,0,3), keeping it
		/// centered on the box and offset in depth from the panel. It then moves the box and every
		/// child built so far onto the TopOrthCamera layer. Controls added after this call keep
		/// their own layer, and the call needs background to be set already.
		/// </summary>
		public override void correctCenter(bool animated = false)
		{
			base.correctCenter (animated);
			background.transform.localPosition = new Vector3 (0, 0, 3f);
			Helpers.setLayerRecursively (gameObject, LayerMask.NameToLayer ("TopOrthCamera"));
		}

		/// <summary>
		/// Builds the three-button layout for the running platform. Every branch adds a
		/// screen-sized dim backdrop, then an outer container holding a vertical stack of title,
		/// message and a row of three buttons. Each button raises ThreeButtonCallback with its
		/// position and then destroys the box. Branches differ in colors, sizes, separators, title
		/// case and whether close adds an X.
		/// </summary>
		private void createThreeButtonAlert (string question, string firstButtonLabel, string secondButtonLabel, string thirdButtonLabel, string titleLabel, bool close)
		{
			// Share of the panel width given to text and the button row; with a 10-unit-wide
			// screen the panel is 8.5 wide and text wraps at 7.65.
			float PROPWIDTH = 0.9f;
			if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {

				float width = Helpers.getScreenWorldDimentions ().x * 0.85f;

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				vs.ActualDimentions = new Vector3 (width, vs.ActualDimentions.y, vs.ActualDimentions.z);

				CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				// WP8 and Android upper-case the title, so titleLabel must not be null on those
				// branches.
				title.create (titleLabel.ToUpperInvariant (), width * PROPWIDTH, 0, 0);
				title.FontSize = 0.1f;
				title.MarginProperty.Top = fieldSeparation * 2f;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (question, width * PROPWIDTH, 0, 0);
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation;
				message.FontColor = messageFontColor;
				vs.AddChildren (message);


				HorizontalStack hs2 = MyGameObject.Instantiate<HorizontalStack> ();

				MyColorButton btn1 = MyGameObject.Instantiate<MyColorButton> ();
				// Each WP8 button is 0.31 of the panel width and a quarter of that tall. At width
				// 8.5 that is 2.635 by about 0.66, all with RGB 87,95,114 backgrounds.
				btn1.create (firstButtonLabel, Helpers.RGBColor (87, 95, 114), messageFontColor, width * 0.31f, width * 0.31f * 0.25f, 0.06f);
				hs2.AddChildren (btn1);
				// The handler checks for subscribers at tap time, raises the button index, then
				// destroys the box; because Destroy is deferred, a subscriber can still read Text.
				btn1.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (1);
					Destroy (gameObject);
				};

				MyColorButton btn2 = MyGameObject.Instantiate<MyColorButton> ();
				btn2.create (secondButtonLabel, Helpers.RGBColor (87, 95, 114), messageFontColor, width * 0.31f, width * 0.31f * 0.25f, 0.06f);
				hs2.AddChildren (btn2);
				btn2.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (2);
					Destroy (gameObject);
				};


				MyColorButton btn3 = MyGameObject.Instantiate<MyColorButton> ();
				btn3.create (thirdButtonLabel, Helpers.RGBColor (87, 95, 114), messageFontColor, width * 0.31f, width * 0.31f * 0.25f, 0.06f);
				hs2.AddChildren (btn3);
				btn3.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (3);
					Destroy (gameObject);
				};

				// The row is given the text width and its buttons are aligned to its right edge.
				hs2.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
				hs2.ActualDimentions = new Vector3 (width * PROPWIDTH, hs2.ActualDimentions.y, 1f);
				vs.AddChildren (hs2);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				// The message is styled again after the stack is filled; these later values are
				// the ones left on the control.
				message.AligmentMode = CCText.AlignmentMode.Left;
				message.MarginProperty.Top = fieldSeparation;
				message.FontColor = messageFontColor;

				// The frame takes the panel's margin size plus 0.02 on each axis. It is read only
				// after every child has been added, so the finished content is included.
				qwe.ActualDimentions = vs.MarginDimentions + 0.02f * Vector3.one;
				qwe.setBackground (borderColor, DEFAULT_MATERIAL);
				vs.setBackground (backgroundColor, DEFAULT_MATERIAL);


			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {
				float width = Helpers.getScreenWorldDimentions ().x * 0.85f;

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				vs.ActualDimentions = new Vector3 (width, vs.ActualDimentions.y, vs.ActualDimentions.z);

				// Optional X in the top row. Its left margin is the width minus its own width
				// minus 2 × fieldSeparation, which places it at the right edge. Tapping it
				// destroys the box without raising any event.
				CybenoBoldWhiteTextBox close_btn = null;
				if (close) {
					close_btn = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
					close_btn.create ("X", 0.055f, 0, 0);
					close_btn.createColiderBackground ();
					close_btn.FontColor = messageFontColor;
					close_btn.MarginProperty.Left = width - close_btn.ActualDimentions.x - fieldSeparation * 2f;
					close_btn.MarginProperty.Top = fieldSeparation;
					close_btn.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						Destroy (gameObject);
					};
					vs.AddChildren (close_btn);
				}

				CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				title.create (titleLabel.ToUpperInvariant (), width * PROPWIDTH, 0, 0);
				title.FontSize = 0.1f;
				// With the X present, the title's top margin is minus the X's height plus 0.01,
				// which pulls the title up into the X's row. close_btn is dereferenced only when
				// close is true, so it is never null here.
				title.MarginProperty.Top = close ? -close_btn.ActualDimentions.y + 0.01f : fieldSeparation * 2f;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = CCText.AlignmentMode.Center;
				vs.AddChildren (title);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (question, width * PROPWIDTH, 0, 0);
				message.FontColor = messageFontColor;
				vs.AddChildren (message);



				HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack> ();

				// This horizontal separator goes into the vertical stack above the button row. Its
				// size and color are set only at the end, from the finished frame width.
				EmptySpace separator = MyGameObject.Instantiate<EmptySpace> ();
				vs.AddChildren (separator);


				MyColorButton btn1 = MyGameObject.Instantiate<MyColorButton> ();
				// Each Android button is 0.33 of the width across and 0.31 × 0.3 of it tall, so at
				// width 8.5 it is 2.805 by about 0.79. Buttons are white with title-colored text,
				// and a vertical separator sits between neighbors.
				btn1.create (firstButtonLabel, Helpers.RGBColor (255, 255, 255), titleFontColor, width * 0.33f, width * 0.31f * 0.3f, 0.06f);
				hs.AddChildren (btn1);
				btn1.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (1);
					Destroy (gameObject);
				};

				EmptySpace separator_2 = MyGameObject.Instantiate<EmptySpace> ();
				hs.AddChildren (separator_2);


				MyColorButton btn2 = MyGameObject.Instantiate<MyColorButton> ();
				btn2.create (secondButtonLabel, Helpers.RGBColor (255, 255, 255), titleFontColor, width * 0.33f, width * 0.31f * 0.3f, 0.06f);
				hs.AddChildren (btn2);
				btn2.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (2);
					Destroy (gameObject);
				};

				EmptySpace separator_3 = MyGameObject.Instantiate<EmptySpace> ();
				hs.AddChildren (separator_3);


				MyColorButton btn3 = MyGameObject.Instantiate<MyColorButton> ();
				btn3.create (thirdButtonLabel, Helpers.RGBColor (255, 255, 255), titleFontColor, width * 0.33f, width * 0.31f * 0.3f, 0.06f);
				hs.AddChildren (btn3);
				btn3.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (3);
					Destroy (gameObject);
				};

				// The Android row is centered within the text width instead of right-aligned.
				hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
				hs.ActualDimentions = new Vector3 (width * PROPWIDTH, hs.ActualDimentions.y, 1f);
				vs.AddChildren (hs);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				// Android restyles the message last: centered, title-colored, font 0.065, and a
				// bottom margin of 3 × 0.04 = 0.12 before the buttons.
				message.AligmentMode = CCText.AlignmentMode.Center;
				message.MarginProperty.Bottom = fieldSeparation * 3f;
				message.FontColor = titleFontColor;
				message.FontSize = 0.065f;

				qwe.ActualDimentions = vs.MarginDimentions + 0.02f * Vector3.one;
				qwe.setBackground (borderColor, DEFAULT_MATERIAL);
				vs.setBackground (backgroundColor, DEFAULT_MATERIAL);

				// Separators are sized after the frame. The horizontal one spans the frame width
				// at 0.0015 thick. The first vertical one is 0.019 taller than the button row, and
				// the second is exactly the row height.
				separator.ActualDimentions = new Vector3 (qwe.ActualDimentions.x, 0.0015f, 1);
				separator.setBackground (Helpers.RGBColor (152, 152, 152), DEFAULT_MATERIAL);
				separator_2.ActualDimentions = new Vector3 (0.0015f, hs.ActualDimentions.y + 0.019f, 1);
				separator_2.setBackground (Helpers.RGBColor (152, 152, 152), DEFAULT_MATERIAL);
				separator_3.ActualDimentions = new Vector3 (0.0015f, hs.ActualDimentions.y, 1);
				separator_3.setBackground (Helpers.RGBColor (152, 152, 152), DEFAULT_MATERIAL);
			} else {
				// Fallback three-button layout, reached on every platform other than WP8 and
				// Android, including iPhone and the editor.
				float width = Helpers.getScreenWorldDimentions ().x * 0.85f;

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);


				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				vs.ActualDimentions = new Vector3 (width, vs.ActualDimentions.y, vs.ActualDimentions.z);

				// Same optional X as in the Android branch: tapping it destroys the box and raises
				// nothing.
				CybenoBoldWhiteTextBox close_btn = null;
				if (close) {
					close_btn = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
					close_btn.create ("X", 0.055f, 0, 0);
					close_btn.createColiderBackground ();
					close_btn.FontColor = messageFontColor;
					close_btn.MarginProperty.Left = width - close_btn.ActualDimentions.x - fieldSeparation * 2f;
					close_btn.MarginProperty.Top = fieldSeparation;
					close_btn.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						Destroy (gameObject);
					};
					vs.AddChildren (close_btn);
				}

				CybenoBoldWhiteTextBox title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
				// Here the title keeps the case it was given and uses a bold 0.075 font.
				title.create (titleLabel, width * PROPWIDTH, 0, 0);
				title.FontSize = 0.075f;
				// With the X the title is pulled up by the X's height minus 0.005, slightly less
				// than the 0.01 used on Android.
				title.MarginProperty.Top = close ? -close_btn.ActualDimentions.y + 0.005f : fieldSeparation * 2f;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (question, width * PROPWIDTH, 0, 0);
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation;
				message.FontColor = messageFontColor;
				vs.AddChildren (message);




				// Full-width hairline between the message and the buttons, pushed down by one
				// fieldSeparation.
				EmptySpace separator = MyGameObject.Instantiate<EmptySpace> ();
				separator.ActualDimentions = new Vector3 (vs.ActualDimentions.x, 0.0015f, 1f);
				separator.setBackground (Helpers.RGBColor (152, 152, 152));
				separator.MarginProperty.Top = fieldSeparation;
				vs.AddChildren (separator);



				HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack> ();

				MyColorButton btn1 = MyGameObject.Instantiate<MyColorButton> ();
				// Buttons have transparent backgrounds and RGB 0,90,221 text and are 0.33, 0.34
				// and 0.33 of the width. Together they make the full panel width, plus two 0.0015
				// separators that take btn1's height.
				btn1.create (firstButtonLabel, MyColors.TRANSPARENT, Helpers.RGBColor (0, 90, 221), width * 0.33f, width * 0.33f * 0.3f, 0.06f);
				hs.AddChildren (btn1);
				btn1.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (1);
					Destroy (gameObject);
				};

				separator = MyGameObject.Instantiate<EmptySpace> ();
				separator.ActualDimentions = new Vector3 (0.0015f, btn1.ActualDimentions.y, 1f);
				separator.setBackground (Helpers.RGBColor (152, 152, 152));
				hs.AddChildren (separator);


				MyColorButton btn2 = MyGameObject.Instantiate<MyColorButton> ();
				btn2.create (secondButtonLabel, MyColors.TRANSPARENT, Helpers.RGBColor (0, 90, 221), width * 0.34f, width * 0.33f * 0.3f, 0.06f);
				hs.AddChildren (btn2);
				btn2.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (2);
					Destroy (gameObject);
				};

				separator = MyGameObject.Instantiate<EmptySpace> ();
				separator.ActualDimentions = new Vector3 (0.0015f, btn1.ActualDimentions.y, 1f);
				separator.setBackground (Helpers.RGBColor (152, 152, 152));
				hs.AddChildren (separator);


				MyColorButton btn3 = MyGameObject.Instantiate<MyColorButton> ();
				btn3.create (thirdButtonLabel, MyColors.TRANSPARENT, Helpers.RGBColor (0, 90, 221), width * 0.33f, width * 0.33f * 0.3f, 0.06f);
				hs.AddChildren (btn3);
				btn3.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (ThreeButtonCallback != null)
						ThreeButtonCallback (3);
					Destroy (gameObject);
				};

				hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
				// The row takes the larger of the panel width and its own width, so it is at least
				// as wide as the panel.
				hs.ActualDimentions = new Vector3 (Mathf.Max(vs.ActualDimentions.x, hs.ActualDimentions.x), hs.ActualDimentions.y, 1f);
				vs.AddChildren (hs);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Center;
				message.MarginProperty.Top = fieldSeparation;
				message.FontColor = messageFontColor;


				// This layout draws the frame with a texture and leaves the frame size as it is,
				// without using borderColor, backgroundColor or the 0.02 margin.
				qwe.setBackground ("Textures/ElrevanTextures/Backgrounds/backgroundMessageiOS", true);
			}
		}

		/// <summary>
		/// Builds the loading layout for the running platform. WP8 and Android put a spinning icon
		/// left of a title and message stack. iPhone and the editor stack title, message and a
		/// frame-swapped image. The fallback puts a static icon and the title above a frame-swapped
		/// image beside the message. Only the WP8 branch reads forceHideIcon, and the image fields
		/// set here feed Update.
		/// </summary>
		private void createLoading (string message_str, string titleLabel, bool forceHideIcon)
		{
			float PROPWIDTH = 0.9f;
			if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {

				float width = Helpers.getScreenWorldDimentions ().x * 0.85f;

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack> ();

				EmptySpace gif_ = null;
				// Without forceHideIcon the WP8 icon is added; it starts 0.15 square and grows by
				// 0.11 on each axis to 0.26 after it joins the row.
				if (!forceHideIcon && loadingIcon.Trim ().Length > 0) {
					gif_ = MyGameObject.Instantiate<EmptySpace> ();
					gif_.ActualDimentions = new Vector3 (0.15f, 0.15f, 0);
					gif_.setBackground ("Textures/LoadingTextures/WPLoading", true);
					hs.AddChildren (gif_);
					gif_.ActualDimentions = new Vector3 (gif_.ActualDimentions.x + 0.11f, gif_.ActualDimentions.y + 0.11f, gif_.ActualDimentions.z);


					// iTween adds −360 degrees about z every second, linearly and in a loop, so
					// this icon spins by itself and is not animated by Update.
					GameObject go = gif_.gameObject;
					Hashtable hs_ = new Hashtable ();
					hs_.Add ("z", -360f);
					hs_.Add ("time", 1f);
					hs_.Add ("easetype", iTween.EaseType.linear);
					hs_.Add ("looptype", iTween.LoopType.loop);
					iTween.RotateAdd (go, hs_);

				}
				// With forceHideIcon the row holds only the text stack, so text wraps at 0.85 ×
				// (width − current row width), and the title and message are centered.
				if (forceHideIcon) {
					CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
					title.create (titleLabel, (width - hs.ActualDimentions.x) * 0.85f, 0, 0);
					title.FontSize = 0.075f;
					title.MarginProperty.Top = fieldSeparation * 2f;
					title.FontColor = titleFontColor;
					title.AligmentMode = CCText.AlignmentMode.Center;

					vs.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
					vs.AddChildren (title);

					message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
					message.AligmentMode = CCText.AlignmentMode.Center;
					message.create (message_str, (width - hs.ActualDimentions.x) * 0.85f, 0, 0);
					message.FontColor = messageFontColor;
					vs.AddChildren (message);

					hs.AddChildren (vs);
					qwe.AddChildren (hs);
					AddChildren (qwe);

					message.AligmentMode = CCText.AlignmentMode.Center;
					message.MarginProperty.Top = fieldSeparation;
					message.MarginProperty.Bottom = fieldSeparation * 2f;


					qwe.ActualDimentions = hs.MarginDimentions + 0.02f * Vector3.one;
					qwe.setBackground (borderColor, DEFAULT_MATERIAL);
					hs.setBackground (backgroundColor, DEFAULT_MATERIAL);
				} else {

					CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
					// Text width leaves room for the icon: 0.9 × (width − row width). If the row
					// measures just the 0.26 icon at width 8.5, that is (8.5 − 0.26) × 0.9 ≈ 7.42.
					title.create (titleLabel, (width - hs.ActualDimentions.x) * 0.9f, 0, 0);
					title.FontSize = 0.075f;
					title.MarginProperty.Top = fieldSeparation * 2f;
					title.FontColor = titleFontColor;
					title.AligmentMode = titleFontAlignment;
					vs.AddChildren (title);

					message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
					message.create (message_str, (width - hs.ActualDimentions.x) * 0.9f, 0, 0);
					message.FontColor = messageFontColor;
					vs.AddChildren (message);

					hs.AddChildren (vs);
					qwe.AddChildren (hs);
					AddChildren (qwe);

					message.AligmentMode = CCText.AlignmentMode.Left;
					message.MarginProperty.Top = fieldSeparation;
					message.MarginProperty.Bottom = fieldSeparation * 2f;


					// As in the other framed layouts, the frame is the row's margin size plus 0.02
					// per axis, here taken from the horizontal row instead of the vertical stack.
					qwe.ActualDimentions = hs.MarginDimentions + 0.02f * Vector3.one;
					qwe.setBackground (borderColor, DEFAULT_MATERIAL);
					hs.setBackground (backgroundColor, DEFAULT_MATERIAL);
				}
			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {

				// Same structure as WP8 with the Android spinner; the icon is always added because
				// forceHideIcon is not consulted here.
				float width = Helpers.getScreenWorldDimentions ().x * 0.85f;

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack> ();
				EmptySpace gif_ = null;
				if (loadingIcon.Trim ().Length > 0) {
					gif_ = MyGameObject.Instantiate<EmptySpace> ();
					gif_.ActualDimentions = new Vector3 (0.15f, 0.15f, 0);
					gif_.setBackground ("Textures/LoadingTextures/AndroidLoading", true);
					hs.AddChildren (gif_);
					gif_.ActualDimentions = new Vector3 (gif_.ActualDimentions.x + 0.11f, gif_.ActualDimentions.y + 0.11f, gif_.ActualDimentions.z);
					GameObject go = gif_.gameObject;
					Hashtable hs_ = new Hashtable ();
					hs_.Add ("z", -360f);
					hs_.Add ("time", 1f);
					hs_.Add ("easetype", iTween.EaseType.linear);
					hs_.Add ("looptype", iTween.LoopType.loop);
					iTween.RotateAdd (go, hs_);
				}

				CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				title.create (titleLabel, (width - hs.ActualDimentions.x) * 0.9f, 0, 0);
				title.FontSize = 0.075f;
				title.MarginProperty.Top = fieldSeparation * 2f;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (message_str, (width - hs.ActualDimentions.x) * 0.9f, 0, 0);
				message.FontColor = messageFontColor;
				vs.AddChildren (message);

				hs.AddChildren (vs);
				qwe.AddChildren (hs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Left;
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation * 2f;


				qwe.ActualDimentions = hs.MarginDimentions + 0.02f * Vector3.one;
				qwe.setBackground (borderColor, DEFAULT_MATERIAL);
				hs.setBackground (backgroundColor, DEFAULT_MATERIAL);


			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {

				// iPhone and the editor put the animated image under the message and texture the
				// frame instead of filling it with solid colors.
				float width = Helpers.getScreenWorldDimentions ().x * 0.85f;

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				vs.ActualDimentions = new Vector3 (width, vs.ActualDimentions.y, vs.ActualDimentions.z);

				CybenoBoldWhiteTextBox title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
				title.create (titleLabel, width * PROPWIDTH, 0, 0);
				title.FontSize = 0.075f;
				title.MarginProperty.Top = fieldSeparation * 2f;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);


				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (message_str, width * PROPWIDTH, 0, 0);
				message.FontColor = messageFontColor;
				vs.AddChildren (message);


				if (loadingIcon.Trim ().Length > 0) {

					// Eight frames, ios0 to ios7, are loaded for Update to cycle through; the
					// image starts showing ios0.
					frameCount = 8;
					for (int i = 0; i < frameCount; i++) {
						gifFrames.Add (Resources.Load ("Textures/LoadingTextures/ios" + i) as Texture2D);
					}

					gif = MyGameObject.Instantiate<Images> ();
					// The image is 32 × 32 pixels, then enlarged by 0.11 per axis after it joins
					// the stack, with 2 × fieldSeparation of space below.
					gif.PixelDimentions = new Vector3 (32, 32, 1f);
					gif.setBackground ("Textures/LoadingTextures/ios0");
					// gifgo holds the image's child named BackgroundPlane; Update swaps the main
					// texture of that child's renderer material.
					gifgo = gif.transform.FindChild ("BackgroundPlane").gameObject;
					vs.AddChildren (gif);

					gif.ActualDimentions = new Vector3 (gif.ActualDimentions.x + 0.11f, gif.ActualDimentions.y + 0.11f, gif.ActualDimentions.z);
					gif.MarginProperty.Bottom = fieldSeparation * 2f;
				}

				qwe.AddChildren (vs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Center;
				message.MarginProperty.Top = fieldSeparation;


				qwe.setBackground ("Textures/ElrevanTextures/Backgrounds/backgroundMessageiOS", true);
			} else {
				// Fallback loading layout at 0.75 of the screen width: a static icon and the title
				// share the top row, a hairline at 0.95 of the stack width follows, and the
				// animated image sits left of the message.
				float width = Helpers.getScreenWorldDimentions ().x * 0.75f;

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);


				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack> ();
				if (loadingIcon.Trim ().Length > 0) {
					Images icon = MyGameObject.Instantiate<Images> ();
					icon.PixelDimentions = new Vector3 (32, 32, 1f);
					icon.MarginProperty.Left = fieldSeparation;
					icon.setBackground (loadingIcon, false);
					hs.AddChildren (icon);
				}


				CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				title.create (titleLabel, width, fieldSeparation, fieldSeparation);
				title.FontSize = 0.1f;
				title.MarginProperty.Top = fieldSeparation;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				hs.AddChildren (title);


				vs.AddChildren (hs);
				EmptySpace separator = MyGameObject.Instantiate<EmptySpace> ();
				separator.ActualDimentions = new Vector3 (vs.ActualDimentions.x * 0.95f, 0.0015f, 1f);
				separator.setBackground (borderColor);
				vs.AddChildren (separator);


				HorizontalStack hs2 = MyGameObject.Instantiate<HorizontalStack> ();
				if (loadingIcon.Trim ().Length > 0) {

					// Eighteen frames named 0 to 17 are loaded; at one change per 0.11 s or more,
					// a full cycle takes at least 1.98 s.
					frameCount = 18;
					for (int i = 0; i < frameCount; i++) {
						gifFrames.Add (Resources.Load ("Textures/LoadingTextures/" + i) as Texture2D);
					}

					gif = MyGameObject.Instantiate<Images> ();
					gif.PixelDimentions = new Vector3 (32, 32, 1f);
					gif.setBackground ("Textures/LoadingTextures/0");
					gifgo = gif.transform.FindChild ("BackgroundPlane").gameObject;
					hs2.AddChildren (gif);
				}

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (message_str, width, fieldSeparation, fieldSeparation);
				message.FontColor = messageFontColor;
				hs2.AddChildren (message);

				vs.AddChildren (hs2);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Center;
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation;


				// The frame is the stack's margin size plus 0.02 per axis, read after the last
				// child is added.
				qwe.ActualDimentions = vs.MarginDimentions + 0.02f * Vector3.one;
				qwe.setBackground (borderColor, DEFAULT_MATERIAL);
				vs.setBackground (backgroundColor, DEFAULT_MATERIAL);
			}
		}

		/// <summary>
		/// Builds the question and notification layouts. A null falseLabel gives a single
		/// affirmative button, and each tap subscription below uses the same null check as the
		/// button's creation, so btn1 or btn2 is never dereferenced when absent. Panels take 0.75
		/// of the screen width for notifications and 0.85 otherwise.
		/// </summary>
		private void createQuestion (string question, string trueLabel, string falseLabel, string titleLabel, bool close, float buttonFontSize = 0.07f)
		{
			float PROPWIDTH = 0.9f;
			if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8) {
				float width_ = 0f;
				if (_type == MessageBoxTypes.notification) {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.75f;
				} else {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.85f;
				}
				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				vs.ActualDimentions = new Vector3 (width_, vs.ActualDimentions.y, vs.ActualDimentions.z);

				CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				title.create (titleLabel.ToUpperInvariant (), width_ * PROPWIDTH, 0, 0);
				title.FontSize = 0.1f;
				title.MarginProperty.Top = fieldSeparation * 2f;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (question, width_ * PROPWIDTH, 0, 0);
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation;
				message.FontColor = messageFontColor;
				vs.AddChildren (message);


				HorizontalStack hs2 = MyGameObject.Instantiate<HorizontalStack> ();

				MyColorButton btn1 = MyGameObject.Instantiate<MyColorButton> ();
				// WP8 lower-cases both labels and puts the affirmative button first. The negative
				// button, and the fieldSeparation gap between the two, exist only when falseLabel
				// is given.
				btn1.create (trueLabel.ToLowerInvariant (), Helpers.RGBColor (87, 95, 114), messageFontColor, width_ * 0.31f, width_ * 0.31f * 0.25f, buttonFontSize);
				btn1.MarginProperty.Top = fieldSeparation;
				btn1.MarginProperty.Bottom = fieldSeparation;
				hs2.AddChildren (btn1);

				MyColorButton btn2;
				if (falseLabel != null) {
					btn2 = MyGameObject.Instantiate<MyColorButton> ();
					btn2.create (falseLabel.ToLowerInvariant (), Helpers.RGBColor (87, 95, 114), messageFontColor, width_ * 0.31f, width_ * 0.31f * 0.25f, buttonFontSize);
					btn2.MarginProperty.Top = fieldSeparation;
					btn2.MarginProperty.Bottom = fieldSeparation;
					btn2.MarginProperty.Left = fieldSeparation;
					btn1.MarginProperty.Right = fieldSeparation;
					hs2.AddChildren (btn2);
				} else {
					btn2 = null;
				}


				// The WP8 row is fixed to the text width with its buttons pushed to the right
				// edge.
				hs2.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
				hs2.ActualDimentions = new Vector3 (width_ * PROPWIDTH, hs2.ActualDimentions.y, 1f);
				vs.AddChildren (hs2);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Left;
				message.MarginProperty.Top = fieldSeparation;
				message.FontColor = messageFontColor;

				qwe.ActualDimentions = vs.MarginDimentions + 0.02f * Vector3.one;
				qwe.setBackground (borderColor, DEFAULT_MATERIAL);
				vs.setBackground (backgroundColor, DEFAULT_MATERIAL);

				// Taps are wired only after the layout is done. Each handler raises Callback with
				// its answer and then destroys the box.
				btn1.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (Callback != null)
						Callback (true);
					Destroy (gameObject);
				};
				if (falseLabel != null) {
					btn2.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						if (Callback != null)
							Callback (false);
						Destroy (gameObject);
					};
				}
			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {
				float width_ = 0f;
				if (_type == MessageBoxTypes.notification) {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.75f;
				} else {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.85f;
				}
				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				vs.ActualDimentions = new Vector3 (width_, vs.ActualDimentions.y, vs.ActualDimentions.z);

				CybenoBoldWhiteTextBox close_btn = null;
				if (close) {
					close_btn = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
					close_btn.create ("X", 0.055f, 0, 0);
					close_btn.createColiderBackground ();
					close_btn.FontColor = messageFontColor;
					close_btn.MarginProperty.Left = width_ - close_btn.ActualDimentions.x - fieldSeparation * 2f;
					close_btn.MarginProperty.Top = fieldSeparation;
					close_btn.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						Destroy (gameObject);
					};
					vs.AddChildren (close_btn);
				}

				CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				title.create (titleLabel.ToUpperInvariant (), width_ * PROPWIDTH, 0, 0);
				title.FontSize = 0.1f;
				title.MarginProperty.Top = close ? -close_btn.ActualDimentions.y + 0.01f : fieldSeparation * 2f;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (question, width_ * PROPWIDTH, 0, 0);
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation;
				message.FontColor = messageFontColor;
				vs.AddChildren (message);


				HorizontalStack hs2 = MyGameObject.Instantiate<HorizontalStack> ();

				// Android reverses the order, putting the negative button left and the affirmative
				// right, and upper-cases both labels; each button is 0.31 of the width and 0.3 of
				// that tall.
				MyColorButton btn1;
				if (falseLabel != null) {
					btn1 = MyGameObject.Instantiate<MyColorButton> ();
					btn1.create (falseLabel.ToUpperInvariant (), Helpers.RGBColor (255, 255, 255), Helpers.RGBColor (80, 83, 90), width_ * 0.31f, width_ * 0.31f * 0.3f, buttonFontSize);
					btn1.MarginProperty.Top = fieldSeparation;
					btn1.MarginProperty.Bottom = fieldSeparation;
					hs2.AddChildren (btn1);
				} else {
					btn1 = null;
				}

				MyColorButton btn2 = MyGameObject.Instantiate<MyColorButton> ();
				// The affirmative text is blue (RGB 31,107,229) when the upper-cased label is the
				// uppercase OK_LABEL text or the uppercase TRUE_LABEL, and grey (RGB 80,83,90)
				// otherwise. For example, both "Aceptar" and "Sí" give blue text, and "No" gives
				// grey.
				btn2.create (trueLabel.ToUpperInvariant (), Helpers.RGBColor (255, 255, 255), trueLabel.Trim ().ToUpperInvariant ().Equals ("ACEPTAR") || trueLabel.ToUpperInvariant ().Equals (TRUE_LABEL.ToUpperInvariant ()) ? Helpers.RGBColor (31, 107, 229) : Helpers.RGBColor (80, 83, 90), width_ * 0.31f, width_ * 0.31f * 0.3f, buttonFontSize);
				btn2.MarginProperty.Top = fieldSeparation;
				btn2.MarginProperty.Bottom = fieldSeparation;
				hs2.AddChildren (btn2);

				// The Android button row is centered within the text width.
				hs2.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
				hs2.ActualDimentions = new Vector3 (width_ * PROPWIDTH, hs2.ActualDimentions.y, 1f);
				vs.AddChildren (hs2);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Left;
				message.MarginProperty.Top = fieldSeparation;
				message.FontColor = messageFontColor;

				qwe.ActualDimentions = vs.MarginDimentions + 0.02f * Vector3.one;
				qwe.setBackground (borderColor, DEFAULT_MATERIAL);
				vs.setBackground (backgroundColor, DEFAULT_MATERIAL);

				btn2.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (Callback != null)
						Callback (true);
					Destroy (gameObject);
				};
				if (falseLabel != null) {
					btn1.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						if (Callback != null)
							Callback (false);
						Destroy (gameObject);
					};
				}
			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
				// iPhone and the editor use a white panel texture with a hairline above the
				// buttons. The negative button is on the left, then a vertical separator, then the
				// affirmative button.
				float width_ = 0f;
				if (_type == MessageBoxTypes.notification) {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.75f;
				} else {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.85f;
				}
				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();
				vs.ActualDimentions = new Vector3 (width_, vs.ActualDimentions.y, vs.ActualDimentions.z);

				CybenoBoldWhiteTextBox close_btn = null;
				if (close) {
					close_btn = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
					close_btn.create ("X", 0.055f, 0, 0);
					close_btn.createColiderBackground ();
					close_btn.FontColor = messageFontColor;
					close_btn.MarginProperty.Left = width_ - close_btn.ActualDimentions.x - fieldSeparation * 2f;
					close_btn.MarginProperty.Top = fieldSeparation;
					close_btn.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						Destroy (gameObject);
					};
					vs.AddChildren (close_btn);
				}

				CybenoBoldWhiteTextBox title = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
				title.create (titleLabel, width_ * PROPWIDTH, 0, 0);
				title.FontSize = 0.075f;
				title.MarginProperty.Top = close ? -close_btn.ActualDimentions.y + 0.01f : fieldSeparation * 2f;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (question, width_ * PROPWIDTH, 0, 0);
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation;
				message.FontColor = messageFontColor;
				vs.AddChildren (message);




				EmptySpace separator = MyGameObject.Instantiate<EmptySpace> ();
				separator.ActualDimentions = new Vector3 (vs.ActualDimentions.x, 0.0015f, 1f);
				separator.setBackground (Helpers.RGBColor (152, 152, 152));
				separator.MarginProperty.Top = fieldSeparation;
				vs.AddChildren (separator);





				HorizontalStack hs2 = MyGameObject.Instantiate<HorizontalStack> ();
					MyColorButton btn1;
					if (falseLabel != null) {
					btn1 = MyGameObject.Instantiate<MyColorButton> ();
					// With two buttons each is 0.9 × 0.48 of the width: at width 8.5 that is about
					// 3.67 wide, and both are 8.5 × 0.35 × 0.3 ≈ 0.89 tall.
					btn1.create (falseLabel, Helpers.RGBColor (255, 255, 255), Helpers.RGBColor (0, 90, 221), width_ * PROPWIDTH * 0.48f, width_ * 0.35f * 0.3f, buttonFontSize);
						hs2.AddChildren (btn1);
					} else {
						btn1 = null;
					}

				MyColorButton btn2 = MyGameObject.Instantiate<MyColorButton> ();
				// The separator and the split width are used only when a negative button exists. A
				// lone affirmative button takes the full 0.9 text width and uses the darker blue
				// RGB 0,90,221 text.
				if (btn1 != null) {
					separator = MyGameObject.Instantiate<EmptySpace> ();
					separator.ActualDimentions = new Vector3 (0.0015f, btn1.ActualDimentions.y, 1f);
					separator.setBackground (Helpers.RGBColor (152, 152, 152));
					hs2.AddChildren (separator);

					btn2.create (trueLabel, Helpers.RGBColor (255, 255, 255), Helpers.RGBColor (31, 107, 229), width_ * PROPWIDTH*0.48f, width_ * 0.35f * 0.3f, buttonFontSize);
				}else {
					btn2.create (trueLabel, Helpers.RGBColor (255, 255, 255), Helpers.RGBColor (0, 90, 221), width_ * PROPWIDTH, width_ * 0.35f * 0.3f, buttonFontSize);
				}
					hs2.AddChildren (btn2);


				hs2.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
				// The row is at least as wide as the panel, and its buttons sit at its right edge.
				hs2.ActualDimentions = new Vector3 (Mathf.Max(vs.ActualDimentions.x, hs2.ActualDimentions.x), hs2.ActualDimentions.y, 1f);
				vs.AddChildren (hs2);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Center;
				message.MarginProperty.Top = fieldSeparation;
				message.FontColor = messageFontColor;



				// As in the fallback three-button layout, the frame is textured and keeps its own
				// size instead of being fitted to the panel.
				qwe.setBackground ("Textures/ElrevanTextures/Backgrounds/backgroundMessageiOS", true);

				btn2.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (Callback != null)
						Callback (true);
					Destroy (gameObject);
				};
				if (falseLabel != null) {
					btn1.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						if (Callback != null)
							Callback (false);
						Destroy (gameObject);
					};
				}
			} else {
				// Fallback question layout for platforms other than WP8, Android, iPhone and the
				// editor. The affirmative button comes first, both buttons get taller colliders,
				// and a gradient texture lies behind the row.
				float width_ = 0f;
				if (_type == MessageBoxTypes.notification) {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.75f;
				} else {
					width_ = Helpers.getScreenWorldDimentions ().x * 0.85f;
				}

				background = MyGameObject.Instantiate<BlackTransparentBackground> ();
				background.create (Helpers.getScreenWorldDimentions ());
				background.BackgroundColor = MyColors.TransparentBlack;
				AddChildren (background);

				EmptySpace qwe = MyGameObject.Instantiate<EmptySpace> ();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack> ();

				CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				title.create (titleLabel, width_, fieldSeparation, fieldSeparation);
				title.FontSize = 0.1f;
				title.MarginProperty.Top = fieldSeparation;
				title.MarginProperty.Bottom = fieldSeparation;
				title.FontColor = titleFontColor;
				title.AligmentMode = titleFontAlignment;
				vs.AddChildren (title);

				// The hairline under the title is 0.95 of the stack width and painted with
				// borderColor.
				EmptySpace separator = MyGameObject.Instantiate<EmptySpace> ();
				separator.ActualDimentions = new Vector3 (vs.ActualDimentions.x * 0.95f, 0.0015f, 1f);
				separator.setBackground (borderColor);
				vs.AddChildren (separator);

				message = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				message.create (question, width_, fieldSeparation, fieldSeparation);
				message.MarginProperty.Top = fieldSeparation;
				message.MarginProperty.Bottom = fieldSeparation;
				vs.AddChildren (message);


				HorizontalStack hs2 = MyGameObject.Instantiate<HorizontalStack> ();

				MyColorButton btn1 = MyGameObject.Instantiate<MyColorButton> ();
					btn1.create (trueLabel.ToUpperInvariant (), Helpers.RGBColor (255, 255, 255), Helpers.RGBColor (31, 107, 229), width_ * 0.31f, width_ * 0.31f * 0.3f, buttonFontSize);
					btn1.MarginProperty.Top = fieldSeparation;
					btn1.MarginProperty.Bottom = fieldSeparation;

					// The first BoxCollider among the button's children keeps its width and depth
					// but gets a height of 0.2, making the tap area taller.
					BoxCollider bcold = btn1.GetComponentInChildren<BoxCollider> ();
					bcold.size = new Vector3 (bcold.size.x, 0.2f, bcold.size.z);

				hs2.AddChildren (btn1);

				MyColorButton btn2;
				if (falseLabel != null) {
					btn2 = MyGameObject.Instantiate<MyColorButton> ();
					btn2.create (falseLabel, Helpers.RGBColor (255, 255, 255), Helpers.RGBColor (0, 90, 221), width_ * PROPWIDTH * 0.48f, width_ * 0.35f * 0.3f, buttonFontSize);
					btn2.MarginProperty.Top = fieldSeparation;
					btn2.MarginProperty.Bottom = fieldSeparation;

					bcold = btn2.GetComponentInChildren<BoxCollider> ();
					bcold.size = new Vector3 (bcold.size.x, 0.2f, bcold.size.z);

					// The light vertical separator before the negative button is added only when
					// Platform.isIPhone is true or the editor is running.
					if (Platform.isIPhone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
						separator = MyGameObject.Instantiate<EmptySpace> ();
						separator.ActualDimentions = new Vector3 (0.0015f, btn2.ActualDimentions.y, 1f);
						separator.setBackground (Helpers.RGBColor (210, 214, 214));
						hs2.AddChildren (separator);
					}
						
					hs2.AddChildren (btn2);
				} else {
					btn2 = null;
				}


				// The row is widened to at least the panel width before the gradient texture is
				// applied, so the texture covers that width.
				hs2.ActualDimentions = new Vector3 (Mathf.Max(vs.ActualDimentions.x, hs2.ActualDimentions.x), hs2.ActualDimentions.y, 1f);
				hs2.setBackground (messageBoxGradientOverlay, false);
				// The same condition adds a full-width light hairline above the button row.
				if (Platform.isIPhone || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
					separator = MyGameObject.Instantiate<EmptySpace> ();
					separator.ActualDimentions = new Vector3 (vs.ActualDimentions.x, 0.0015f, 1f);
					separator.setBackground (Helpers.RGBColor (210, 214, 214));
					vs.AddChildren (separator);
				}



				vs.AddChildren (hs2);

				qwe.AddChildren (vs);
				AddChildren (qwe);

				message.AligmentMode = CCText.AlignmentMode.Center;
				message.MarginProperty.Top = fieldSeparation;
				message.FontColor = messageFontColor;

				qwe.ActualDimentions = vs.MarginDimentions + 0.02f * Vector3.one;
				qwe.setBackground (borderColor, DEFAULT_MATERIAL);
				vs.setBackground (backgroundColor, DEFAULT_MATERIAL);

				// Here btn1 is the affirmative button and raises true; btn2 exists and raises
				// false only when falseLabel is given.
				btn1.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					if (Callback != null)
						Callback (true);
					Destroy (gameObject);
				};
				if (falseLabel != null) {
					btn2.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
						if (Callback != null)
							Callback (false);
						Destroy (gameObject);
					};
				}
			}
		}

		/// <summary>
		/// Seconds gathered since the loading image last changed frame; reset to 0 rather than
		/// reduced when it reaches 0.11, so any extra time is dropped.
		/// </summary>
		private float c;

		/// <summary>
		/// Advances the loading image at most once per frame, after at least 0.11 s have gathered.
		/// At 30 frames per second, with about 0.033 s each, four frames pass before each change,
		/// so a change comes about every 0.133 s. Boxes without an image skip all of this.
		/// </summary>
		void Update ()
		{
			if (_type == MessageBoxTypes.loading && gif != null && gifFrames != null) {


				c += Time.deltaTime;
				if (c >= 0.11f) {
					c = 0f;
					currentFrame++;
					// Wraps after the last loaded frame: with eight frames the index runs 0 to 7
					// and then returns to 0.
					if (currentFrame > (frameCount - 1)) {
						currentFrame = 0;
					}
					// Changes the texture on the material of the plane stored in gifgo, replacing
					// the frame that setBackground first showed.
					gifgo.GetComponent<Renderer> ().material.mainTexture = gifFrames [currentFrame];
				}
			}
		}

		/// <summary>
		/// Child plane of the loading image whose renderer Update retextures; set together with
		/// gif.
		/// </summary>
		private GameObject gifgo;

		/// <summary>
		/// Index into gifFrames of the frame now shown; it starts at 0 to match the first frame set
		/// in createLoading.
		/// </summary>
		private int currentFrame=0;
		/// <summary>
		/// Frames loaded in order by createLoading; the list is never replaced, so Update needs
		/// only the gif check to skip boxes with no frames.
		/// </summary>
		private readonly List<Texture2D> gifFrames=new List<Texture2D>();
		/// <summary>
		/// Number of frames Update cycles through: 8 on iPhone and the editor, 18 in the fallback
		/// layout, 0 when no frames are loaded.
		/// </summary>
		private int frameCount=0;
	}
}
