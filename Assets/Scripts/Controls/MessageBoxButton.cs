/*
 * Two message-box buttons, each built from a normal image and a copy flipped 180° about X for the
 * pressed state. The images are passed to the base create and then destroyed. The grey one is a
 * fixed 0.5 by 0.125 with a black "_" caption. The other reuses one texture for both states, takes
 * 45% of the screen's world width, and has an empty white caption.
 */
using UnityEngine;
using Gui3D.Base;

namespace Scripts.Controls
{
    public class MessageBoxButton : Gui3D.Base.Button
    {
        public MessageBoxButton()
            : base()
        {

        }

        public override void AwakeContent()
        {
            // Width is height times the scale factor: 0.125 × 4 = 0.5 world units.
            float scaleFactor = 4.0f;
            float height = 0.125f;
            float width = height * scaleFactor;
            Vector3 actualDims = new Vector3(width, height, 0.1f);
            GameObject blueImage = LoadImage("Textures/ElrevanTextures/Button/greyButtoniPhone", actualDims.x, actualDims.y);
            GameObject redImage = LoadImage("Textures/ElrevanTextures/Button/whiteMessageButton", actualDims.x, actualDims.y);
            redImage.transform.Rotate(180, 0, 0);
            create("_", Color.black, 0.08f, blueImage, redImage, 1f);
            // The temporary images are destroyed once create has returned.
            GameObject.Destroy(redImage.gameObject);
            GameObject.Destroy(blueImage.gameObject);
        }
    }

    public class MessageBoxButtonBlack : Gui3D.Base.Button
    {
        public MessageBoxButtonBlack()
            : base()
        {

        }

        public override void AwakeContent()
        {
            float heightNoName = 0.125f;
            // For example, a screen 2.0 world units wide gives a 0.9-wide button.
            Vector3 actualDimsNoName = new Vector3(Helpers.getScreenWorldDimentions().x * 0.45f, heightNoName, 0.1f);
            GameObject blueImage = LoadImage("Textures/ElrevanTextures/Button/messageBoxW8Button", actualDimsNoName.x, actualDimsNoName.y);
            GameObject redImage = LoadImage("Textures/ElrevanTextures/Button/messageBoxW8Button", actualDimsNoName.x, actualDimsNoName.y);
            redImage.transform.Rotate(180, 0, 0);
            create(string.Empty, Color.white, 0.08f, blueImage, redImage, 1f);
            GameObject.Destroy(redImage.gameObject);
            GameObject.Destroy(blueImage.gameObject);
        }
    }
}
