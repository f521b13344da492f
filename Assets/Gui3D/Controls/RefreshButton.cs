/*
 * Image button with a refresh icon. AwakeContent loads two 0.128-unit images, passes them to
 * Button.create with empty text and destroys the temporary images. It then moves the child named
 * TextBox to the right of the icon and left-aligns the text.
 */
using UnityEngine;
using Gui3D.Base;

namespace Gui3D.Controls
{
    public class RefreshButton : Button
    {
        public RefreshButton()
        {
            
        }

        public override void AwakeContent()
        {

            Vector3 dimentions = 0.128f * Vector3.one;
            GameObject normalState = Button.LoadImage("Textures/refreshPushed", dimentions.x, dimentions.y);
            GameObject pressedState = Button.LoadImage("Textures/refresh", dimentions.x, dimentions.y);
            base.create("", Color.white, 0.06f, normalState, pressedState, 1f);
            Destroy(pressedState.gameObject);
            Destroy(normalState.gameObject);
            //Correct the texts position
            this.transform.Find("TextBox").transform.localPosition = new Vector3(0.066f, 0.00f, -0.1f);
            this.AlignmentMode = CCText.AlignmentMode.Left;
        }
    }
}
