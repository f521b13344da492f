/*
 * Keeps, for each form element, its validators and the error messages from the last validation.
 * isValid discards all errors, runs validateFormElement on every registered element, and then
 * refreshErrorState shows each element's first message or clears its display. validateFormElement
 * picks a check by the validator's type and records the message of each check that fails.
 * Registering an element also gives it a back reference, so FormElement.validate can revalidate
 * that one element through validateFormElement and refreshFormElementErrorState.
 */
using System;
using System.Collections.Generic;


public class Form
{
    /// <summary>
    /// Validator lists keep their insertion order, which decides which message becomes an element's
    /// first error.
    /// </summary>
    private readonly Dictionary<FormElement, List<Validator>> formElementValidatorListMap = new Dictionary<FormElement, List<Validator>>();
    private Dictionary<FormElement, List<string>> formElementErrorListMap = new Dictionary<FormElement, List<string>>();

    public Form()
    {
    }

    /// <summary>
    /// Registering an element again keeps its existing validators and only sets the back reference
    /// again.
    /// </summary>
    public void addFormElement(FormElement fe)
    {
        if (!formElementValidatorListMap.ContainsKey(fe))
        {
            formElementValidatorListMap.Add(fe, new List<Validator>());
        }
        fe.Form = this;
    }

    public void addValidator(FormElement fe, Validator va)
    {
        // Adding the same validator to one element throws; an unregistered element is registered
        // first.
        if (formElementValidatorListMap.ContainsKey(fe) && formElementValidatorListMap[fe].Contains(va))
        {
            throw new UnityEngine.UnityException("Duplicated validator for the same form element");
        }
        addFormElement(fe);
        formElementValidatorListMap[fe].Add(va);

    }

    /// <summary>
    /// Returns the condition so that callers can fold it with `noErrors &amp;= !setError(...)`.
    /// </summary>
    private bool setError(bool errorCond, FormElement fe, string errorMsg)
    {
        if (errorCond)
        {
            if (!formElementErrorListMap.ContainsKey(fe)) {formElementErrorListMap[fe] = new List<string>();}

            formElementErrorListMap[fe].Add(errorMsg);
        }
        return errorCond;
    }

    /// <summary>
    /// The first loop clears elements that have no recorded errors; the second shows the first
    /// message of each element that has errors.
    /// </summary>
    public void refreshErrorState()
    {
        foreach (FormElement fe in formElementValidatorListMap.Keys)
        {
            if (!formElementErrorListMap.ContainsKey(fe) || formElementErrorListMap[fe].Count == 0)
            {
                fe.clearErrorState();
            }
        }

        foreach (FormElement fe in formElementErrorListMap.Keys)
        {
            if (formElementErrorListMap[fe].Count > 0)
            {
                fe.setErrorState(formElementErrorListMap[fe][0]);
            }
            else
            {
                fe.clearErrorState();
            }
        }
    }

    public void refreshFormElementErrorState(FormElement fe)
    {
        if (formElementErrorListMap.ContainsKey(fe) && formElementErrorListMap[fe].Count > 0)
        {
            fe.setErrorState(formElementErrorListMap[fe][0]);
        }
        else
        {
            fe.clearErrorState();
        }
    }

    public bool validateFormElement(FormElement fe)
    {
        // Resets this element's messages so that repeated validation does not pile them up.
        formElementErrorListMap[fe] = new List<string>();

        Type requiredValidatorType = typeof(RequiredValidator);
        Type emailValidatorType = typeof(EmailValidator);
        Type numberAndDigitValidatorType = typeof(NumberAndDigitValidator);
        Type numberValidatorType = typeof(NumberValidator);
        Type regExpValidatorType = typeof(RegExpValidator);
        Type lengthValidatorType = typeof(LengthValidator);
        Type customValidatorType = typeof(CustomValidator);

        // Throws if fe was never registered.
        List<Validator> validatorsList = formElementValidatorListMap[fe];

        bool noErrors = true;

        // Every validator runs even after a failure, so all failing messages are kept in validator
        // order.
        foreach (Validator va in validatorsList)
        {
            Type vaType = va.GetType();

            // Matching is by exact type here and for the regex group, so subclasses of these
            // validators match no branch. The custom branch uses IsAssignableFrom, so it also
            // accepts subclasses of CustomValidator.
            if (requiredValidatorType.Equals(vaType))
            {
                noErrors &= !setError(!fe.requiredValidation(), fe, va.errorMsg);
            }
            else if (emailValidatorType.Equals(vaType) ||
                    numberAndDigitValidatorType.Equals(vaType) ||
                    numberValidatorType.Equals(vaType) ||
                    regExpValidatorType.Equals(vaType) ||
                    lengthValidatorType.Equals(vaType))
            {
                // All five listed types are checked through the regexp field of RegExpValidator.
                RegExpValidator rva = (RegExpValidator)va;
                noErrors &= !setError(!fe.regexpValidation(rva.regexp), fe, va.errorMsg);
            }
            else if (customValidatorType.IsAssignableFrom(vaType))
            {
                CustomValidator cva = (CustomValidator)va;
                noErrors &= !setError(!fe.customValidation(cva.customValidatorDelegate), fe, va.errorMsg);
            }
        }
        return noErrors;
    }

    /// <summary>
    /// Dictionary enumeration order is not specified, so "first" means whichever element with
    /// errors the map yields first; returns "" when none has errors.
    /// </summary>
    public string getFirstErrorMessage()
    {
        foreach (FormElement fe in formElementErrorListMap.Keys)
        {
            if (formElementErrorListMap[fe].Count > 0)
            {
                return formElementErrorListMap[fe][0];
            }
        }

        return "";
    }

    public string getFirstErrorMessage(FormElement key)
    {
        // Throws if key has not been validated since the last isValid.
        if (formElementErrorListMap[key].Count > 0)
        {
            return formElementErrorListMap[key][0];
        }
        return "";
    }

    public bool isValid()
    {
        bool isValid = true;

        // The fresh map drops every old message before the revalidation.
        formElementErrorListMap = new Dictionary<FormElement, List<string>>();

        foreach (FormElement fe in formElementValidatorListMap.Keys)
        {
            bool feValid = validateFormElement(fe);
            isValid &= feValid;
        }
        refreshErrorState();

        return isValid;
    }

}
