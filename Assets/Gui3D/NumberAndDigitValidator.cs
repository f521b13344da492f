/// <summary>
/// Value must be a number: digits, optionally with a decimal part after a point.
/// </summary>
public class NumberAndDigitValidator:RegExpValidator
{
	public NumberAndDigitValidator(System.String errorMsg):base(@"^\d*(\.\d+)?$",errorMsg)
	{
	}
}
