/// <summary>
/// A validator whose check is a parameterless delegate; Form records errorMsg whenever the delegate
/// returns false.
/// </summary>
public class CustomValidator : Validator {

	public delegate bool CustomValidatorDelegate();
	
	public CustomValidatorDelegate customValidatorDelegate;

	public CustomValidator(CustomValidatorDelegate customValidatorDelegate, string errorMsg) : base(errorMsg)
	{
		this.customValidatorDelegate = customValidatorDelegate;
	}
}
