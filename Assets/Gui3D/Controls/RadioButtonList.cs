/*
 * Groups RadioButtons into a single-choice form field. create stores the given list, points each
 * button's parent back here, and stacks the buttons vertically or in one screen-wide horizontal
 * row wrapped in a vertical stack. Tapping a button calls radioButtonTapped, which clears each
 * button and then selects the tapped one, so at most one is selected. The required check passes
 * only when one is.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Gui3D.Base;
namespace Gui3D.Controls
{
    public class RadioButtonList : FormElement
    {
        public enum Disposition
        {
            Vertical, Horizontal
        }

        private List<RadioButton> radioButtons;
        private VerticalStack stack;


        public RadioButtonList()
        {

        }

        public override void AwakeContent()
        {
            gameObject.name = "RadioButtonList";
        }

        /// <summary>
        /// Reads the stack made by create, which is null until create runs.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get
            {
                return stack.ActualDimentions;
            }
        }

        public RadioButton getSelected()
        {
            // Returns the first selected button, or null when none is; radioButtonTapped keeps the
            // count at one or zero.
            IEnumerable<RadioButton> selectedRadios = radioButtons.Where(x => x.isSelected);
            if (!selectedRadios.Any())
            {
                return null;
            }
            return selectedRadios.First();
        }

        public void create(List<RadioButton> options, Disposition disposition = Disposition.Vertical)
        {
            if (disposition == Disposition.Vertical)
            {
                // The list is kept by reference, so the caller's later changes to it affect this
                // control.
                this.radioButtons = options;
                stack = MyGameObject.Instantiate<VerticalStack>();
                foreach (RadioButton element in radioButtons)
                {
                    element.parent = this;
                    stack.AddChildren(element);
                }
                AddChildren(stack);
                correctCenter();
            }
            else
            {
                this.radioButtons = options;
                stack = MyGameObject.Instantiate<VerticalStack>();

                HorizontalStack overall = MyGameObject.Instantiate<HorizontalStack>();
                foreach (RadioButton element in radioButtons)
                {
                    element.parent = this;
                    overall.AddChildren(element);
                }
                // The row is stretched to the full screen width from Helpers, and the outer stack
                // takes the same size.
                overall.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x, overall.ActualDimentions.y, overall.ActualDimentions.z);
                stack.AddChildren(overall);
                stack.ActualDimentions = overall.ActualDimentions;
                AddChildren(stack);
                correctCenter();
            }
        }

        public void radioButtonTapped(RadioButton element)
        {
            // Each button is deselected first, including the tapped one, so only the tapped button
            // ends up selected.
            foreach (RadioButton radio in radioButtons)
            {
                radio.isSelected = false;
            }
            element.isSelected = true;
        }

        public override void setErrorState(string errorMsg)
        {

        }

        public override void clearErrorState()
        {
            base.clearErrorState();
        }

        public override bool requiredValidation()
        {
            bool isValid = getSelected() != null;
            return isValid;
        }
    }
}
