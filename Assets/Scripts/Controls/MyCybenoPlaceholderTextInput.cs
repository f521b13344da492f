/*
 * Builds a text input with a placeholder and a thin underline instead of a boxed background.
 * create lays out a vertical stack that holds an optional icon, the base text and the underline.
 * It then removes the base background and collider and makes a new collider for the whole control.
 * Handlers put the placeholder back whenever the text is empty or blank, and a tap clears the
 * error look. setErrorState and clearErrorState recolor the underline and text, so create must
 * have run first, because bottomLine and the stored colors are set only there.
 */
using System;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts;
using Scripts.MyLibs.MyStyle;



namespace Scripts.Controls
{
	public class MyCybenoPlaceholderTextInput : TextInput
    {
        /// <summary>
        /// Colors kept from create so clearErrorState can restore them after setErrorState has
        /// turned both red.
        /// </summary>
        private Color fontColor;
        private Color bottomColor;
        EmptySpace bottomLine;

        public MyCybenoPlaceholderTextInput()
            : base()
        {
           
        }

        public override void AwakeContent()
        {
        }


        /// <summary>
        /// Reports backgroundDimentions as set by create; with an icon its width is 0.08 less than
        /// the width passed to create.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get
            {
                return new Vector3(this.backgroundDimentions.x, this.backgroundDimentions.y, this.backgroundDimentions.z);
            }
        }

        /// <summary>
        /// Uses width 0.8, which in turn gets height 0.125 from the four-argument overload.
        /// </summary>
        public void create(string placeHolder, Color fontColor, Color bottomColor)
        {
            create(placeHolder,  0.8f, fontColor, bottomColor);
        }

        public void create(string placeHolder, float width, float height, Color fontColor, Color bottomColor, String iconPath = null)
        {
            this.fontColor = fontColor;
            this.bottomColor = bottomColor;
            VerticalStack verticalStack = VerticalStack.Instantiate<VerticalStack>();
            verticalStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

            if (iconPath != null)
            {
                EmptySpace icon = EmptySpace.Instantiate<EmptySpace>();
                icon.ActualDimentions = Vector3.one * 0.08f;
                icon.setBackground(iconPath, true);
                verticalStack.AddChildren(icon);
            }
            // The icon's 0.08 is taken from the text width: width 0.8 with an icon gives a text
            // area 0.72 wide, while the underline below still uses the full width.
            this.backgroundDimentions = new Vector3(iconPath==null?width:width - 0.08f, height, 0.1f);


            // Base create with an empty background path; the background object it makes is
            // destroyed just below.
            this.create("Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular", "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular", fontColor, this.backgroundDimentions, String.Empty);

            // The text object is moved under the stack by reparenting its transform rather than by
            // AddChildren.
            ccTextGo.transform.parent = verticalStack.transform;
            
            GameObject.DestroyImmediate(backGroundGo);
            // The base collider is removed here, and createColiderBackground makes a new one once
            // the layout is final.
            GameObject.DestroyImmediate(this.gameObject.GetComponent<BoxCollider>());
            this.CCText.Text = placeHolder;


            bottomLine = EmptySpace.Instantiate<EmptySpace>();
            bottomLine.ActualDimentions = new Vector3(width, 0.0025f, 0.1f);
            bottomLine.setBackground(bottomColor, "Mobile/Particles/Alpha Blended");
            // Puts the line below the text at half the text height plus 0.04, so height 0.125
            // gives 0.0625 + 0.04 = 0.1025.
            bottomLine.MarginProperty.Top = (this.backgroundDimentions.y / 2) + 0.04f;
            verticalStack.AddChildren(bottomLine);


            // Only the stack width is forced to the full width; its height and depth stay as the
            // stack computed them.
            verticalStack.ActualDimentions = new Vector3(width, verticalStack.ActualDimentions.y, verticalStack.ActualDimentions.z);

            this.AddChildren(verticalStack);

            this.correctCenter(false);

            this.createColiderBackground();
            // Both handlers check Text after trimming, so a value made only of spaces also brings
            // the placeholder back into the rendered text.
            this.LostFocus += new Gui3D.Base.TextInput.LostFocusEventHandler(delegate(Gui3D.Base.TextInput sender)
            {
                if (this.Text.Trim().Length == 0)
                {
                    this.CCText.Text = placeHolder;
                }
            });

            this.TextChanged += new Gui3D.Base.TextInput.TextChangedEventHandler(delegate(Gui3D.Base.TextInput sender)
            {
                if (this.Text.Trim().Length == 0)
                {
                    this.CCText.Text = placeHolder;
                }
            });

            // Tapping the field drops any red error look.
            this.TapEvent += new MyGameObject.TapEventHandler(delegate(MyGameObject sender, EventArgs e)
                {
                    clearErrorState();
                });

        }

        public void create(string placeHolder, float width, Color fontColor, Color bottomColor, string iconPath = null)
        {
            create(placeHolder, width, 0.125f, fontColor, bottomColor, iconPath);
        }

        /// <summary>
        /// errorMsg is not shown; only the underline and the text turn red.
        /// </summary>
        public override void setErrorState(string errorMsg)
        {
            bottomLine.setBackground(Color.red, "Mobile/Particles/Alpha Blended");
            this.CCText.Color = Color.red;
        }

        public override void clearErrorState()
        {
            bottomLine.setBackground(bottomColor, "Mobile/Particles/Alpha Blended");
            this.CCText.Color = fontColor;
        }



    }
}
