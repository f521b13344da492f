/*
 * Builds modal dialogs (loading, notification and question) through static factories on a
 * MyGameObject. Each factory instantiates the box and runs a builder that adds a full-screen
 * translucent backdrop and a blue-framed white stack holding a title and the message, plus a row
 * of buttons for questions and notifications. The factory then calls correctCenter, records the
 * type and fixes the box at z = 80. Callers subscribe to Callback after the factory returns. A
 * button tap raises Callback with true or false and destroys the box; the loading variant runs its
 * action in a coroutine, destroys itself, then raises both callbacks.
 */
using Gui3D.Base;
using Gui3D.Controls;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MessageBox : MyGameObject
{
    protected const string DEFAULT_TITLE = "Cybeno";
    protected const string TRUE_LABEL = "Si";
    protected const string FALSE_LABEL = "No";
    protected const string OK_LABEL = "Aceptar";



    /// <summary>
    /// messageBoxType reports this value, which each factory sets only after building the layout.
    /// </summary>
    public enum MessageBoxTypes { loading, question, notification }

    /// <summary>
    /// response is true for the first button or a finished loading run, and false for the second
    /// button.
    /// </summary>
    public delegate void CallbackEvent(bool response);

    /// <summary>
    /// Both builders create this backdrop, and correctCenter repositions it, so correctCenter only
    /// works after a builder has run.
    /// </summary>
    private BlackTransparentBackground background;
    public bool done = false;
    private MessageBoxTypes _type;
    /// <summary>
    /// Assigned by both builders; the Text property reads and writes through it, so the text can
    /// change while the box is showing.
    /// </summary>
    private TextBox message;



    /// <summary>
    /// Raised only from later frames (a tap or the coroutine), so a handler added right after a
    /// factory returns is still called.
    /// </summary>
    public event CallbackEvent Callback;

    public string Text
    {
        get { return message.Text; }
        set { message.Text = value; }
    }

    public MessageBoxTypes messageBoxType
    {
        get { return _type; }
    }

    /// <summary>
    /// The action runs inside a coroutine on the main thread, not on another thread, and both
    /// delegates receive null as their Type argument. Without excecuteOnParallel the box stays
    /// until destroy is called.
    /// </summary>
    public static MessageBox Loading(string message, System.Action<System.Type> excecuteOnParallel = null, System.Action<System.Type> callback = null, string titleLabel = DEFAULT_TITLE)
    {

        var mb = Instantiate<MessageBox>();
        mb.createLoading(message, titleLabel);
        mb.correctCenter();
        mb._type = MessageBoxTypes.loading;
        mb.transform.position = new Vector3(0, 0, 80);
        if (excecuteOnParallel != null)
        {
            // The coroutine is started on the new box itself, so destroying the box stops it.
            mb.StartCoroutine(mb.loadingCallback(excecuteOnParallel, callback));
        }
        return mb;
    }

    /// <summary>
    /// Each WaitForSeconds yields at least one frame, so the dialog is drawn before the action
    /// blocks. Unity defers Destroy to the end of the frame, so the callbacks after destroy() still
    /// run.
    /// </summary>
    IEnumerator loadingCallback(System.Action<System.Type> excecuteOnParallel, System.Action<System.Type> callback)
    {
        yield return new WaitForSeconds(.01f);
        excecuteOnParallel(null);
        yield return new WaitForSeconds(.01f);
        destroy();
        if (callback != null)
        {
            callback(null);
        }
        if (Callback != null)
            Callback(true);

    }


    /// <summary>
    /// Public so that callers can close a loading box that was given no action.
    /// </summary>
    public void destroy()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Reuses createQuestion with a null falseLabel, so the box has one button and its tap always
    /// reports true.
    /// </summary>
    public static MessageBox Notification(string message, string trueLabel = OK_LABEL, string titleLabel = DEFAULT_TITLE)
    {
        var mb = Instantiate<MessageBox>();
        mb.createQuestion(message, trueLabel, null, titleLabel);
        mb.correctCenter();
        mb._type = MessageBoxTypes.notification;
        mb.transform.position = new Vector3(0, 0, 80);
        return mb;
    }

    public static MessageBox Question(string question, string trueLabel = TRUE_LABEL, string falseLabel = FALSE_LABEL, string titleLabel = DEFAULT_TITLE)
    {
        var mb = Instantiate<MessageBox>();
        mb.createQuestion(question, trueLabel, falseLabel, titleLabel);
        mb.correctCenter();
        mb._type = MessageBoxTypes.question;
        mb.transform.position = new Vector3(0, 0, 80);
        return mb;
    }

    /// <summary>
    /// Resets the backdrop to local (0,0,3) and moves the whole tree, backdrop included, onto the
    /// TopOrthCamera layer.
    /// </summary>
    public override void correctCenter(bool animated = false)
    {
        base.correctCenter(animated);
        background.transform.localPosition = new Vector3(0, 0, 3);
        Helpers.setLayerRecursively(this.gameObject, LayerMask.NameToLayer("TopOrthCamera"));
    }

    private void createLoading(string message_str, string titleLabel)
    {
        var dimentions = Helpers.getScreenWorldDimentions();
        // Dialog content takes 75% of the screen's world width: a screen 10 units wide gives a
        // title and message 7.5 units wide.
        var width = dimentions.x * 0.75f;

        background = Instantiate<BlackTransparentBackground>();
        background.create(Helpers.getScreenWorldDimentions());
        background.BackgroundColor = MyColors.TransparentBlack;
        AddChildren(background);

        var emptySpace = Instantiate<EmptySpace>();
        var verticalStack = Instantiate<VerticalStack>();

        var title = Instantiate<Title>();
        title.create(titleLabel, width);
        verticalStack.AddChildren(title);

        message = Instantiate<CybenoWhiteTextBox>();
        message.create(message_str, width, 0.04f, 0.04f);
        verticalStack.AddChildren(message);


        emptySpace.AddChildren(verticalStack);
        AddChildren(emptySpace);



        message.AligmentMode = CCText.AlignmentMode.Center;
        message.MarginProperty.Top = Margins.MARGIN_TOP;
        message.MarginProperty.Bottom = Margins.MARGIN_TOP;

        // The frame gets the stack's margin size plus 0.02 on each axis, so the blue backdrop
        // shows as a border: a 7.5×2 stack gives 7.52×2.02.
        emptySpace.ActualDimentions = verticalStack.MarginDimentions + 0.02f * Vector3.one;


        emptySpace.setBackground(MyColors.Blue, "Mobile/Particles/Alpha Blended");

        message.FontColor = Color.black;

        verticalStack.setBackground(Color.white, "Mobile/Particles/Alpha Blended");

    }

    /// <summary>
    /// A null falseLabel leaves out the second button and its handler.
    /// </summary>
    private void createQuestion(string question, string trueLabel, string falseLabel, string titleLabel)
    {
        var dimentions = Helpers.getScreenWorldDimentions();
        var width = dimentions.x * 0.75f;

        background = Instantiate<BlackTransparentBackground>();
        background.create(Helpers.getScreenWorldDimentions());
        background.BackgroundColor = MyColors.TransparentBlack;
        AddChildren(background);

        var emptySpace = Instantiate<EmptySpace>();
        var verticalStack = Instantiate<VerticalStack>();

        var title = Instantiate<Title>();
        title.create(titleLabel, width);
        verticalStack.AddChildren(title);

        message = Instantiate<CybenoWhiteTextBox>();
        message.create(question, width, 0.04f, 0.04f);
        verticalStack.AddChildren(message);

        var bottomStack = Instantiate<HorizontalStack>();
        var buttonTrue = Instantiate<BlueButtonRegular>();
        buttonTrue.Text = trueLabel;
        bottomStack.AddChildren(buttonTrue);

        // This stays null when there is no falseLabel; every later use is guarded by the same
        // check.
        BlueButtonRegular buttonFalse = null;
        if (falseLabel != null)
        {
            buttonFalse = Instantiate<BlueButtonRegular>();
            buttonFalse.Text = falseLabel;
            bottomStack.AddChildren(buttonFalse);
        }

        verticalStack.AddChildren(bottomStack);


        emptySpace.AddChildren(verticalStack);
        AddChildren(emptySpace);



        message.AligmentMode = CCText.AlignmentMode.Center;
        message.MarginProperty.Top = Margins.MARGIN_TOP;

        // MARGIN_TOP also sets the horizontal gap: it is the right margin of the true button and
        // the left margin of the false button.
        buttonTrue.MarginProperty.Right = Margins.MARGIN_TOP;
        buttonTrue.MarginProperty.Top = Margins.MARGIN_TOP;
        buttonTrue.MarginProperty.Bottom = Margins.MARGIN_TOP;

        if (falseLabel != null)
        {
            buttonFalse.MarginProperty.Left = Margins.MARGIN_TOP;
            buttonFalse.MarginProperty.Top = Margins.MARGIN_TOP;
            buttonFalse.MarginProperty.Bottom = Margins.MARGIN_TOP;
        }

        emptySpace.ActualDimentions = verticalStack.MarginDimentions + 0.02f * Vector3.one;


        emptySpace.setBackground(MyColors.Blue, "Mobile/Particles/Alpha Blended");

        message.FontColor = Color.black;

        verticalStack.setBackground(Color.white, "Mobile/Particles/Alpha Blended");

        // Callback fires before Destroy, so handlers still see the box alive.
        buttonTrue.TapEvent += (sender, e) =>
        {
            if (Callback != null)
                Callback(true);
            Destroy(this.gameObject);
        };
        if (falseLabel != null)
            buttonFalse.TapEvent += (sender, e) =>
            {
                if (Callback != null)
                    Callback(false);
                Destroy(this.gameObject);
            };


    }


}
