/*
 * A button of fixed size 0.09 high and 0.3888 wide, using one blue texture for both states with
 * the second copy flipped 180° about X. It has a white "_" caption at font size 0.08, and the
 * temporary images are destroyed after create.
 */
using UnityEngine;

namespace Scripts.Controls
{
    public class MyBlueButtonRegular : Gui3D.Base.Button
    {
        public MyBlueButtonRegular()
            : base()
        {
        
        }

        public override void AwakeContent()
        {
            float scaleFactor = 4.32f;
            float height = 0.09f;
            float width = height * scaleFactor;
            Vector3 actualDims = new Vector3(width, height, 0.1f);
            GameObject blueImage = LoadImage("Textures/ElrevanTextures/Button/ButtonBlue", actualDims.x, actualDims.y);
            GameObject redImage = LoadImage("Textures/ElrevanTextures/Button/ButtonBlue", actualDims.x, actualDims.y);
            redImage.transform.Rotate(180, 0, 0);
            create("_", Color.white, 0.08f, blueImage, redImage, 1f);
            GameObject.Destroy(redImage.gameObject);
            GameObject.Destroy(blueImage.gameObject);
        }
    }
}
