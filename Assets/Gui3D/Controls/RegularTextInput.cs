/*
 * Text input styled with the Cybeno Regular font in black on a text-box texture, all loaded from
 * Resources paths. The background is sized for four letters of 0.11 each (0.44 wide, 0.11 high,
 * 0.5 deep) and is stored in backgroundDimentions before create.
 */
using UnityEngine;
using Gui3D.Base;

namespace Gui3D.Controls
{
    public class RegularTextInput:TextInput
    {
        public RegularTextInput()
        {

        }

        public override void AwakeContent()
        {
            gameObject.name = "CybenoTextInput";

            string material = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
            string font = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
            Color color = Color.black;
            string background = "Textures/ElrevanTextures/TextInputs/TextBox";

            float letterWidth = 0.11f;
            float numberOfLetters = 4f;
            float width = letterWidth * numberOfLetters;
            this.backgroundDimentions = new Vector3(width, 0.11f, 0.5f);

            create(material, font, color, this.backgroundDimentions, background);
        }
    }
}
