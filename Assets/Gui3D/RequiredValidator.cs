using Gui3D.Base;
using Gui3D.Controls;

/// <summary>
///Required validator checks that the specified text property is not empty.
/// </summary>
/// 
public class RequiredValidator:Validator
{
	/// <summary>
	/// Holds only the error message; no check happens in this class.
	/// </summary>
	public RequiredValidator(System.String errorMsg):base(errorMsg)
	{
	}
}
