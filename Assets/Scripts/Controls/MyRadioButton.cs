/*
 * Builds a radio button out of colored spheres and a label, and groups buttons by having them
 * share one list. create gives each button a list that holds only itself. matchWithOption merges
 * two groups into one list that every member then points to, and createSibling makes a new button
 * in the same style and joins it to the group. Selecting through the setter or by a tap hides the
 * dot of every member before showing its own. As a form element it passes the required check only
 * when some member is selected, and it skips length and pattern checks.
 */
using System;
using UnityEngine;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Controls;
using Scripts;
using System.Collections.Generic;

namespace Scripts.Controls
{
    public class MyRadioButton:FormElement
    {
        private EmptySpace innerBoton;
        private HorizontalStack mainContainer;
        /// <summary>
        /// Shared by every member of a group once they are matched; it always includes this button.
        /// </summary>
        protected List<MyRadioButton> optList;
        /// <summary>
        /// Style kept from create so createSibling can build matching buttons.
        /// </summary>
        private Color innerColor;
        private Color outterColor;
        private float fontSize;
        private Color fontColor;

        public MyRadioButton():base()
        {
        }

        public String key
        {
            get;
            set;
        }
        /// <summary>
        /// Selection is simply whether innerBoton is visible; innerBoton holds the inner dot
        /// sphere.
        /// </summary>
        public bool Selected
        {
            get
            {
                return !this.innerBoton.Hidden;
            }
            set
            {
                // Setting the current value does nothing.
                if (this.Selected == value)
                {
                    return;
                }
                if (value)
                {
                    // The list includes this button, so every dot, its own included, is hidden
                    // first and then only this one is shown.
                    foreach (MyRadioButton opt in this.optList)
                    {
                        opt.innerBoton.Hidden = true;
                    }
                    this.innerBoton.Hidden = !value;
                    
                }
                else
                {
                    // Clearing only hides this button's dot; no other member is selected in its
                    // place.
                    this.innerBoton.Hidden = !value;
                }
            }
        }

        public override UnityEngine.Vector3 ActualDimentions
        {
            get
            {
                return this.mainContainer.ActualDimentions;
            }
            set
            {
                this.mainContainer.ActualDimentions = value;
            }
        }

        public void matchWithOption(MyRadioButton opt)
        {
            // Both buttons must have been created; a button already in the group is ignored, which
            // also makes A.matchWithOption(A) do nothing.
            if (this.optList == null || opt == null || opt.optList==null || this.optList.Contains(opt))
            {
                return;
            }

            this.optList.Add(opt);
            

            // Example: A with group {A} is matched with B, whose group is {B, C}; A's list becomes
            // {A, B, C}, and then B and C point to that same list.
            foreach (MyRadioButton mrb in opt.optList)
            {
                if (!this.optList.Contains(mrb))
                {
                    this.optList.Add(mrb);
                }
            }

            // After repointing, the merged list is the only one in use, so later merges or
            // selections on any member see the whole group.
            foreach (MyRadioButton mrb in this.optList)
            {
                if (mrb != this)
                {
                    mrb.optList = this.optList;
                }
            }


        }
        #region FormElement
        /// <summary>
        /// True when this button or any member of its group is selected.
        /// </summary>
        public override bool requiredValidation()
        {
            return this.getSelectedSibling()!=null;
        }

        public override bool lengthValidation(int minLength, int maxLength)
        {
            return true;
        }

        /// <summary>
        /// Radio buttons have no error look.
        /// </summary>
        public override void setErrorState(string errorMsg)
        {
        }

        public override bool regexpValidation(string regExp)
        {
            return true;
        }
        #endregion

        public MyRadioButton  getSelectedSibling()
        {
            if (this.Selected)
            {
                return this;
            }

            // Checks this button first, then the members in the order they joined.
            foreach (MyRadioButton mrb in this.optList)
            {
                if (mrb.Selected)
                {
                    return mrb;
                }
            }
            return null;
            
        }

        public MyRadioButton createSibling(String labelText, String key)
        {
            // The new button gets its own one-member list from create before it is merged into
            // this group.
            MyRadioButton mrb = MyRadioButton.Instantiate<MyRadioButton>().create(labelText, key, innerColor, outterColor, fontSize, fontColor);
            this.matchWithOption(mrb);
            return mrb;

        }

        public MyRadioButton create(String labelText,String key,Color innerColor,Color outterColor, float fontSize, Color fontColor)
        {
            this.optList = new List<MyRadioButton>();
            this.optList.Add(this);
            this.innerColor = innerColor;
            this.outterColor = outterColor;
            this.fontSize = fontSize;
            this.fontColor = fontColor;
            this.key = key;
            this.mainContainer = MyRadioButton.Instantiate<HorizontalStack>();
            this.mainContainer.ActualDimentions = this.ActualDimentions;
            this.mainContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

            this.AddChildren(mainContainer);

            EmptySpace baseBoton = EmptySpace.Instantiate<EmptySpace>();
            // The button is a cube whose side is fontSize × 1.1, for example 0.066 for fontSize
            // 0.06.
            baseBoton.ActualDimentions = Vector3.one * fontSize*1.1f;
            mainContainer.AddChildren(baseBoton);

            this.innerBoton = EmptySpace.Instantiate<EmptySpace>();
            this.innerBoton.ActualDimentions = Vector3.one * fontSize*1.1f;
            
            baseBoton.AddChildren(innerBoton);


            
            CybenoWhiteFormLabel fLabel = CybenoWhiteFormLabel.Instantiate<CybenoWhiteFormLabel>();
            
            fLabel.create(labelText, 0.1f);
            fLabel.FontColor = fontColor;
            fLabel.FontSize = fontSize;
            fLabel.MarginProperty = new MyGameObject.Margin(0.017f);
            mainContainer.AddChildren(fLabel);





            // Three spheres at local z 2, 1 and 0 make the look: an outer sphere in outterColor, a
            // white sphere at 0.76 of its size, and a dot in innerColor at 0.47 under innerBoton,
            // so hiding innerBoton hides only the dot. With fontSize 0.06 they are 0.066, about
            // 0.050 and about 0.031 across.
            GameObject b = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            b.transform.parent = baseBoton.gameObject.transform;
            b.renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");

            // A 1 by 1 texture filled with one color gives the sphere a flat color.
            Texture2D fillTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            fillTexture.SetPixel(0, 0, outterColor);
            fillTexture.Apply();

            b.renderer.material.mainTexture = fillTexture;

            b.transform.localScale = baseBoton.ActualDimentions;
            b.transform.localPosition = new Vector3(0f, 0f, 2.00f);

            GameObject fill = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            fill.transform.parent = baseBoton.gameObject.transform;
            fill.renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");

            Texture2D fillTexture2 = new Texture2D(1, 1, TextureFormat.RGB24, false);
            fillTexture2.SetPixel(0, 0, Color.white);
            fillTexture2.Apply();

            fill.renderer.material.mainTexture = fillTexture2;

            fill.transform.localScale = baseBoton.ActualDimentions*0.76f;

            fill.transform.localPosition = new Vector3(0f, 0f, 1.00f);

            GameObject bola = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            bola.transform.parent = this.innerBoton.gameObject.transform;
            bola.renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");

            Texture2D fillTexture3 = new Texture2D(1, 1, TextureFormat.RGB24, false);
            fillTexture3.SetPixel(0, 0, innerColor);
            fillTexture3.Apply();

            bola.renderer.material.mainTexture = fillTexture3;
            bola.transform.localScale = baseBoton.ActualDimentions * 0.47f;
            bola.transform.localPosition = Vector3.zero;

            // The sphere colliders are removed so that taps reach the collider baseBoton creates
            // below.
            Destroy(fill.GetComponent<SphereCollider>());
            Destroy(b.GetComponent<SphereCollider>());
            Destroy(bola.GetComponent<SphereCollider>());

            // Every button starts unselected.
            this.innerBoton.Hidden = true;

            baseBoton.createColiderBackground();
            // A tap selects this button through the setter, which clears the rest of the group.
            baseBoton.TapEvent += new MyGameObject.TapEventHandler(delegate(MyGameObject sender, System.EventArgs e)
            {
                this.Selected = true;
            });

            return this;
        }
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
        }
    }
}
