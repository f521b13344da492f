/*
 * A counter widget: a minus button, a text showing the current value and label, and a plus button
 * in one centered row. Each tap on plus adds incrementBy and each tap on minus subtracts it.
 * OnChanged is raised after each change. The minus button is hidden while the value is 0 or less.
 * create must run before ActualDimentions is read, because that property returns the inner stack.
 */
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;
using System;
using UnityEngine;

namespace Scripts.Controls
{
    public class IncrementalController : MyGameObject
    {
        /// <summary>
        /// Starts at 0. It only changes by incrementBy, and minus refuses to act at 0 or below.
        /// </summary>
        private int currentValue = 0;
        private HorizontalStack hs;
        private EmptySpace substractButton;

        public override Vector3 ActualDimentions
        {
            get
            {
                return hs.ActualDimentions;
            }
        }

        public int CurrentValue
        {
            get
            {
                return currentValue;
            }
        }

        public IncrementalController() { }

        public delegate void OnChangeHandler(IncrementalController sender, EventArgs e);

        public event OnChangeHandler OnChanged;

        /// <summary>
        /// Triggers the minus button's tap, so it follows the same guard, hiding and event logic as
        /// a user tap.
        /// </summary>
        public void substract()
        {
            substractButton.OnTap();
        }

        public void create(int incrementBy, string buttonColor, string label)
        {
            hs = MyGameObject.Instantiate<HorizontalStack>();
            hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;

            substractButton = MyGameObject.Instantiate<EmptySpace>();
            substractButton.ActualDimentions = Vector3.one * 0.1f;
            substractButton.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

            EmptySpace icon1 = MyGameObject.Instantiate<EmptySpace>();
            icon1.ActualDimentions = substractButton.ActualDimentions * 0.8f;
            icon1.setBackground("Textures/ElrevanTextures/Icons/iconMenos");

            substractButton.AddChildren(icon1);
            substractButton.createColiderBackground();

            substractButton.MarginProperty.Right = 0.1f;

            // Hidden from the start because the initial value is 0.
            SetActiveRecurively(substractButton.gameObject, false);

            hs.AddChildren(substractButton);

            CybenoBlackTextBox text = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // The text width is whatever remains of 0.45 after the minus button and its margin:
            // 0.45 − 0.1 − 0.1 = 0.25.
            text.create(String.Format("{0} {1}", currentValue, label), 0.45f - substractButton.ActualDimentions.x - substractButton.MarginProperty.Right, 0f, 0f);
            text.FontSize = 0.06f;
            text.FontColor = MyColors.grayText;

            hs.AddChildren(text);

            EmptySpace addButton = MyGameObject.Instantiate<EmptySpace>();
            addButton.ActualDimentions = Vector3.one * 0.1f;
            addButton.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

            icon1 = MyGameObject.Instantiate<EmptySpace>();
            icon1.ActualDimentions = substractButton.ActualDimentions * 0.8f;
            icon1.setBackground("Textures/ElrevanTextures/Icons/iconMas");

            addButton.AddChildren(icon1);
            addButton.createColiderBackground();
            addButton.MarginProperty.Left = 0.1f;
            hs.AddChildren(addButton);

            substractButton.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                if (currentValue <= 0)
                {
                    return;
                }
                // With incrementBy 5: two plus taps give 10, one minus tap gives 5, and another
                // gives 0, which hides the minus button.
                currentValue -= incrementBy;

                if (currentValue <= 0)
                {
                    sender.gameObject.SetActive(false);
                }

                // Here OnChanged fires before the text is updated; in the plus handler it fires
                // after.
                if (OnChanged != null)
                {
                    OnChanged(this, EventArgs.Empty);
                }
                text.Text = String.Format("{0} {1}", currentValue, label);
            };

            addButton.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                currentValue += incrementBy;
                text.Text = String.Format("{0} {1}", currentValue, label);

                // Reactivates the minus button and every descendant, including its icon.
                SetActiveRecurively(substractButton.gameObject, true);

                if (OnChanged != null)
                {
                    OnChanged(this, EventArgs.Empty);
                }
            };

            AddChildren(hs);
            correctCenter();
        }

        /// <summary>
        /// Sets the active flag on the object and explicitly on each descendant, so children
        /// deactivated individually are also restored.
        /// </summary>
        private void SetActiveRecurively(GameObject go, bool active)
        {
            go.SetActive(active);

            foreach (Transform child in go.transform)
                SetActiveRecurively(child.gameObject, active);
        }

    }
}
