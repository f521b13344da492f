/*
 * Base class for input widgets that a Form validates. Subclasses override requiredValidation and
 * regexpValidation, and lengthValidation if needed, because the base versions throw. An error
 * appears as a red TextBox child placed under the element and flipped in with an iTween rotation.
 * A changed message first rotates the old box away; iTweenFinishHideError then destroys it and
 * calls setErrorState again to build the new one.
 */
using System;
using System.Text.RegularExpressions;
using Gui3D.Base;

public class FormElement : MyGameObject
{

    protected TextBox errorMyGo;
    protected float errorMyGoMargin = 0.07f;

    public Form Form { get; set; }

    public FormElement()
    {
    }

    /// <summary>
    /// Does nothing until a Form has registered this element, and revalidates only this element,
    /// leaving other elements' messages unchanged.
    /// </summary>
    public void validate()
    {
        if (Form != null)
        {
            Form.validateFormElement(this);
            Form.refreshFormElementErrorState(this);
        }
    }

    public virtual bool customValidation(CustomValidator.CustomValidatorDelegate customValidatorDelegate)
    {
        return customValidatorDelegate();
    }

    public virtual bool requiredValidation()
    {
        throw new UnityEngine.UnityException("Not Implemented");
    }

    public virtual bool lengthValidation(int minLength, int maxLength)
    {
        throw new UnityEngine.UnityException("Not Implemented");
    }

    public bool valueMatchesRegExp(string regExp, string value)
    {
        // A new Regex is built on every call, and IsMatch finds a match anywhere in value unless
        // the pattern is anchored.
        Regex rx = new Regex(regExp);
        return rx.IsMatch(value);
    }

    public virtual bool regexpValidation(string regExp)
    {
        throw new UnityEngine.UnityException("Not Implemented");
    }

    /// <summary>
    /// Runs as iTween's completion callback. Setting errorMyGo to null makes setErrorState take its
    /// create branch.
    /// </summary>
    public void iTweenFinishHideError(string errorMsg)
    {
        UnityEngine.Object.Destroy(errorMyGo.gameObject);
        errorMyGo = null;
        setErrorState(errorMsg);
    }

    public virtual void setErrorState(string errorMsg)
    {
        if (errorMyGo != null)
        {
            // The same message is already shown, so no animation is restarted.
            if (errorMyGo.Text.Equals(errorMsg)) {return;}

            iTween.RotateTo(errorMyGo.gameObject, iTween.Hash(
                "x", 90f,
                "time", 1f,
                "easetype", iTween.EaseType.easeOutExpo,
                "oncompletetarget", this.gameObject,
                "oncomplete", "iTweenFinishHideError",
                "oncompleteparams", errorMsg
                ));
        }
        else
        {
            errorMyGo = Instantiate<TextBox>();
            errorMyGo.Text = errorMsg;
            errorMyGo.FontColor = UnityEngine.Color.red;
            errorMyGo.FontSize = 0.07f;

            UnityEngine.Vector3 auxPos = this.transform.position;
            // Treats positions as centers. For an element 1 by 0.4 and an error box 0.6 by 0.1,
            // the offset is y = -0.2 - 0.05 = -0.25 and x = 0.5 - 0.3 = 0.2. The box then sits
            // just below the element, and their right edges line up.
            auxPos.y += -ActualDimentions.y / 2f - errorMyGo.ActualDimentions.y / 2f;
            auxPos.x += ActualDimentions.x / 2f - errorMyGo.ActualDimentions.x / 2f;

            errorMyGo.transform.parent = transform;
            errorMyGo.correctCenter(false);
            errorMyGo.transform.position = auxPos;

            // RotateFrom starts the box at 90 degrees about x and turns it back to its current
            // rotation, so the box flips into view.
            iTween.RotateFrom(errorMyGo.gameObject, iTween.Hash(
                "x", 90f,
                "time", 1f,
                "easetype", iTween.EaseType.easeOutExpo));
        }
    }

    public virtual void clearErrorState()
    {
        // With no error box, there is nothing to hide.
        if (errorMyGo != null)
        {
            iTween.RotateTo(errorMyGo.gameObject, iTween.Hash(
                "x", 90f,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeInCirc,
                "oncomplete", "destroyITweenCallback"
                ));
        }
    }
}
