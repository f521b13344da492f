/*
 * Yes/no dialog. AwakeContent builds a dark background and a vertical stack of empty title,
 * message, OK and Cancel controls. show then fills them in, wires the buttons and centres the
 * dialog. show depends on these fields already being set when Instantiate returns.
 */
using Gui3D.Base;
using UnityEngine;
using System;

namespace Gui3D.Controls
{
    public  class QuestionDialog : MyGameObject
    {
        public Gui3D.Base.TextBox titleTextBox;
        public Gui3D.Base.TextBox messageTextBox;
        public Gui3D.Base.Button okButton;
        public Gui3D.Base.Button cancelButton;

        public QuestionDialog()
        {

        }

        public override void AwakeContent()
        {
            gameObject.name = "MessageDialog";

            //Create the background
            BlackTransparentBackground bg = MyGameObject.Instantiate<BlackTransparentBackground>();
            this.AddChildren(bg);

            //Create the overall stack
            VerticalStack overall = MyGameObject.Instantiate<VerticalStack>();

            //create the title
            this.titleTextBox = MyGameObject.Instantiate<Gui3D.Base.TextBox>();
            titleTextBox.Text = "";
            overall.AddChildren(titleTextBox);

            //create the message
            this.messageTextBox = MyGameObject.Instantiate<Gui3D.Base.TextBox>();
            messageTextBox.Text = "";
            overall.AddChildren(messageTextBox);

            //create the two buttons
            this.okButton = MyGameObject.Instantiate<Gui3D.Base.Button>();
            okButton.setText("");
            overall.AddChildren(okButton);

            this.cancelButton = MyGameObject.Instantiate<Gui3D.Base.Button>();
            cancelButton.setText("");
            overall.AddChildren(cancelButton);

            //Add the overall stack
            this.AddChildren(overall);

            // Places the dialog at depth 30 in world space before show centres it.
            this.gameObject.transform.position = new Vector3(0.00f, 0.00f, 30.00f);
        }


        /// <summary>
        /// Each call creates and shows a separate dialog, and the caller gets no reference to it,
        /// so the answer arrives only through callback.
        /// </summary>
        public static void show(string title, string message, string okButtonLabel, string cancelButtonLabel, Action<bool> callback = null)
        {
            QuestionDialog dialog = MyGameObject.Instantiate<QuestionDialog>();
            dialog.titleTextBox.Text = title;
            dialog.messageTextBox.Text = message;
            dialog.okButton.setText(okButtonLabel);
            dialog.cancelButton.setText(cancelButtonLabel);
            // Either button destroys the whole dialog before reporting the choice: true for OK,
            // false for Cancel. The callback is optional and is skipped when null.
            dialog.okButton.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                Destroy(dialog.gameObject);
                if (callback != null)
                {
                    callback(true);
                }
            };
            dialog.cancelButton.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                Destroy(dialog.gameObject);
                if (callback != null)
                {
                    callback(false);
                }
            };
            dialog.correctCenter();
        }
    }
}
