using System;
using System.Collections;
using System.Text;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Unity3DGUIScripts.MyLibs;

public class MyKeyboard : MonoBehaviour
{
    BlackTransparentBackground background = null;

	TouchScreenKeyboard keyboard;

    public Transform OskAlphaNumeric;
    public Transform OskNumeric;
	public Transform TextInputBorder;
	public Transform TextInputFocusedBorder;
    private TextInput _currentTextInput;

    private string keyboardString = "";
    private string prevText = "";

    private InputType InputTypeProperty;

    private bool multiline;

    public MyOnScreenKeyboard CurrentOsk { get; private set; }

    public enum InputType
    {
        AlphaNumeric = 0,
        Numeric = 1,
        NumbersAndPunctuation = 2
    }

    /// <summary>
    /// Resolved on every access through the orthographic camera, so the camera must carry a
    /// MyKeyboard component or this returns null.
    /// </summary>
    public static MyKeyboard ThisKeyboard{ get { return BaseConfiguration.Script.orthographicCamera.GetComponent<MyKeyboard>() ; } }

    public event OnRaiseKeyboardHandler OnRaiseKeyboardEvent;

    /// <summary>
    /// Numeric input keeps only digits; with punctuation it keeps digits and dots, e.g. "1a2.5"
    /// becomes "12.5".
    /// </summary>
    public void raiseNumericKeyboard(TextInput textInput, string text= "", string presetedText = "", bool withPunctuations = false)
    {
        _currentTextInput = textInput;

		if (withPunctuations)
        {
            InputTypeProperty = InputType.NumbersAndPunctuation;
        }
        else
        {
            InputTypeProperty = InputType.Numeric;
        }
		
		if ( withPunctuations )
		{
			raiseKeyboardFocus(text,TouchScreenKeyboardType.NumbersAndPunctuation,false,false,false,false,presetedText);
		}
		else
		{
			raiseKeyboardFocus(text,TouchScreenKeyboardType.NumberPad,false,false,false,false,presetedText);
		}
    }

    public void raiseAlphaNumericKeyboard(TextInput textInput, string text= "", string presetedText = "", bool isPassword = false, bool multiLine = false)
    {
        this.multiline = multiLine;
        
        _currentTextInput = textInput;
        
        InputTypeProperty = InputType.AlphaNumeric;

        raiseKeyboardFocus(text, TouchScreenKeyboardType.Default, false, multiline, isPassword,false,presetedText);
    }

    /// <summary>
    /// Any earlier background, native keyboard and on-screen keyboard are dropped first, so only
    /// one overlay exists at a time.
    /// </summary>
    private void raiseKeyboardFocus( string text , TouchScreenKeyboardType keyboardType , bool autocorrection , bool multiline , bool secure , bool alert , string textPlaceholder)
    {
        this.keyboardString = text;

        dropKeyboardFocus();
        // Create a Background
        background = MyGameObject.Instantiate<BlackTransparentBackground>();
        
		background.create();
		background.BackgroundColor = MyColors.TransparentBlack;
        background.transform.position = new Vector3(0.0f, 0.0f, 1);
        // Tapping outside the field goes through this background, which ends editing and replays
        // the tap.
        background.TapEvent += backgroundTapEvent;

        //HACK TO FORCE BACKGROUND BEFORE TEXTINPUT
        Helpers.setLayerRecursively(background.gameObject, LayerMask.NameToLayer("TopOrthCamera"));

        if (keyboard != null)
        {
            keyboard.active = true;
        }

        // On any other platform, the editor included, no native keyboard is opened and Update
        // reads Input.inputString instead.
        if (Platform.isAndroid)
        {
            keyboard = TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);
        }
        else if (Platform.isBB10)
        {
            keyboard = TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);
        }
        else if (Platform.isIPhone)
        {
            keyboard = TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);
        }
        else if (Platform.isWP8)
        {
            keyboard = TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);
        }

        // Forces the keyboard active when the system reports it is not visible after opening.
        if (!TouchScreenKeyboard.visible)
        {
            if (keyboard != null)
            {
                keyboard.active = true;
            }
        }

        // Raising the event for the screen keyboard
        if (OnRaiseKeyboardEvent != null)
            OnRaiseKeyboardEvent(this, EventArgs.Empty);

    }

    /// <summary>
    /// Only tears down visuals and the native keyboard; the text input reference is kept, so a
    /// later done callback still reaches it.
    /// </summary>
    private void dropKeyboardFocus()
    {
        // Drop the background
        if (background != null)
        {
            // The collider is removed before the object itself is destroyed, because Destroy only
            // takes effect at the end of the frame and the background could otherwise still catch
            // taps in between.
            if (background.transform.Find("BackgroundPlane") != null && background.transform.Find("BackgroundPlane").GetComponent<BoxCollider>() != null)
                GameObject.Destroy(background.transform.Find("BackgroundPlane").GetComponent<BoxCollider>());

            background.gameObject.SetActive(false);
            GameObject.Destroy(background.gameObject);
        }

        if (keyboard != null)
        {
            keyboard.active = false;
        }


        if (CurrentOsk != null)
        {
            CurrentOsk.Dispose();
            CurrentOsk = null;
        }
    }
    
    /// <summary>
    /// Drop keyboard focus string, dispatch callback, and deactivate its reference
    /// so that a new reference can be created when user taps again on the textinput.
    /// </summary>
    public void dropKeyboardFocusAndCallback()
    {
        // The focus is dropped before the callback, so a callback that reopens the keyboard is not
        // torn down straight after.
        dropKeyboardFocus();
        
		if ( _currentTextInput != null )
		{
			TextInput doneInput = _currentTextInput;

			// Nullify references
			_currentTextInput = null;

			// finally finally, make the callback
			doneInput.keyboardDoneCallback(keyboardString);
		}
    }

    void dropkeyboardfocusAndCallbackAndRetap(){
        dropKeyboardFocusAndCallback();
        // Started on the shared instance so the replayed tap still runs once this background is
        // destroyed.
        ThisKeyboard.StartCoroutine( retap() );
    }
    public IEnumerator retap(){
        // The short wait lets the destroyed background leave the scene, so the replayed press and
        // release reach whatever lies beneath it.
        yield return new WaitForSeconds(0.01f);
        InputHandler.Script.handleMouseDown(InputHandler.MainInputPosition);
        InputHandler.Script.handleMouseUp(InputHandler.MainInputPosition);
        yield break;
    }

    void backgroundTapEvent(MyGameObject sender, EventArgs e)
    {

        dropkeyboardfocusAndCallbackAndRetap();
    }

    void Update()
    {	
        if (keyboard != null)
        {
            // The native text is refiltered every frame, so pasted or unsupported characters never
            // reach the text input.
            string validInputPattern = GetValidInputPattern(InputTypeProperty, multiline);

            // Instead of reassigning keyboardstring, lets extract the valid inputs so that any unsupported
            // code is removed.
            keyboardString = ExtractValidInput(validInputPattern, keyboard.text);

            // prevText is only updated at the end of Update, so the change callback fires once for
            // each distinct value and not every frame.
            if (_currentTextInput != null && keyboardString != prevText)
            {
                _currentTextInput.keyboardStringChangedCallback(keyboardString);
            }

            // FINALLY dropping the keyboard focus string and perform callback,
            // after making a copy of the string.
            if (keyboard.done )
			{
                dropKeyboardFocusAndCallback();
			}
        }

        // Editor path: typed characters and on-screen keys are applied to the current string by
        // hand, while the background shows that editing is active.
        if (Platform.isUnityEditor && background != null)
        {
            string validInputPattern = GetValidInputPattern(InputTypeProperty, multiline);

            keyboardString = ExtractValidInput(validInputPattern, UpdateKeyboardString(keyboardString, GetNewInput(),multiline));

            if (_currentTextInput != null && keyboardString != prevText)
            {
                _currentTextInput.keyboardStringChangedCallback(keyboardString);
            }
        }

        // Stored after both paths so each can compare against the value of the last frame.
        prevText = keyboardString;
    }

    private string GetNewInput()
    {
        // Physical keys come first, then any on-screen keyboard input, all handled in one pass.
        return Input.inputString + ((CurrentOsk != null) ? CurrentOsk.ReadInput() : string.Empty);
    }

    private static string UpdateKeyboardString(string keyboardString, string newInput, bool multiline = false)
    {
        // This switch replaces Input.inputString, spaces causes problems but not other extra characters
        foreach (char txt in newInput)
        {
            // This violates Single Responsibility Principle..., but works.
            // Always suggest using, single Validator.checkValue method.
            string newText = txt.ToString();

			// When the input already holds "\r\n", lone CR or LF characters are kept as they are,
			// so the pair is not doubled.
			if (!newInput.Contains("\r\n"))
			{
				// Single-line input drops newlines; multiline input normalises each one to "\r\n".
				if (txt == 10 /* Character for '\n' as in byte */ || txt == 13 /* Character for '\r' as in byte */)
				{
					newText = multiline ? "\r\n" : "";
				}
			}


            // Backspace on an empty string is appended as a character and is then removed by the
            // pattern filter.
            if (txt == 8 /* Backspace */ && keyboardString.Length != 0)
            {
                keyboardString = keyboardString.Substring(0, keyboardString.Length - 1);
            }
            else
            {
                keyboardString += newText;
            }
        }

        return keyboardString;
    }

    private static string ExtractValidInput(string validInputPattern, string input)
    {
        StringBuilder sb = new StringBuilder();
        // Joins every match, so invalid characters are cut out instead of rejecting the whole
        // string; "12a3" with the Numeric pattern gives "123".
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(input, validInputPattern))
        {
            sb.Append(m.Value);
        }

        return sb.ToString();
    }

    private static string GetValidInputPattern(InputType inputType, bool multiline = false)
    {
        string pattern = "";
        switch (inputType)
        {
            case InputType.AlphaNumeric:

                // The code generated by keyboard is longer then ASCII (CS for 'é' was 201, but
                // ASCII stops at 127), to handle the longer values everything above 127 is
                // considered valid as well. Not sure it that could be a security risk
                // in the long term?
                pattern = @"([\x20-\x7F]*)([\x80-\xFF])*";

                // Additionally add whitespace if multiline input is expected.
                // NOTE: This violates S.R.P.
                if (multiline) pattern += @"(\s)*";

                break;

            case InputType.NumbersAndPunctuation:
                // Any number of dots is allowed, so "1.2.3" passes through unchanged.
                pattern = @"[0-9\.]*";
                break;

            case InputType.Numeric:
                pattern = @"[0-9]*";
                break;
        }

        return pattern;
    }

    public delegate void OnRaiseKeyboardHandler(MyKeyboard sender, EventArgs e);

}
