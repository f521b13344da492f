/*
 * Shows a message on a dark translucent backdrop, above a stack holding a title, the message and a
 * single button. AwakeContent creates these parts empty, and show fills them in. Each call to show
 * creates a new dialog. Tapping its button destroys that dialog and then calls the callback, if
 * one was given.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class MessageDialog : MyGameObject
	{
		public TextBox titleTextBox;
		public TextBox messageTextBox;
		
		public Button okButton;
		
		public System.Action <System.Type>callback;
		
		public MessageDialog ()
		{
		}

		public override void AwakeContent ()
		{
			name = "MessageDialog";
			
			
			BlackTransparentBackground blackTransparentBackGround = Instantiate<BlackTransparentBackground>();
			AddChildren(blackTransparentBackGround);
			
			VerticalStack verticalStack = Instantiate <VerticalStack>();
			
			titleTextBox = Instantiate<TextBox>();
			titleTextBox.Text = "";
			verticalStack.AddChildren(titleTextBox);
			
			messageTextBox = Instantiate<TextBox>();
			messageTextBox.Text = "";
			verticalStack.AddChildren(messageTextBox);

			okButton = Instantiate<Button>();
			okButton.setText("");
			verticalStack.AddChildren(okButton);
			
			AddChildren(verticalStack);
			
			gameObject.transform.position = new Vector3(0,0,30);
		}
		
		public static void show(string title, string message, string okButtonLabel, System.Action<System.Type>callback = null)
		{
			MessageDialog messageDialog = Instantiate<MessageDialog>();
			
			messageDialog.callback = callback;
			
			messageDialog.titleTextBox.Text = title;
			messageDialog.messageTextBox.Text = message;
			messageDialog.okButton.setText(okButtonLabel);
			
			
			// The handler captures this dialog and this callback, so each dialog destroys only
			// itself.
			messageDialog.okButton.TapEvent += (MyGameObject sender, System.EventArgs e) => {
				
				Destroy(messageDialog.gameObject);
				
				if (callback!=null)
				{
					// The callback's Type argument is always null.
					callback(null);
				}
			};
			
			messageDialog.correctCenter();
		}
	}
}
