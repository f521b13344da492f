using Gui3D.Base;
using Gui3D.Controls;


/// <summary>
/// Value must be numeric
/// </summary>
/// 


public class NumberValidator:RegExpValidator
{
	/// <summary>
	/// Anchored so only whole strings of digits pass, and the empty string passes as well.
	/// </summary>
	public NumberValidator(System.String errorMsg):base(@"^\d*$",errorMsg)
	{
	}
}
