using System.Text.RegularExpressions;
using Gui3D.Base;
using Gui3D.Controls;


/// <summary>
/// Regular expression validator. You must set Regex setting to use it (you can use .NET regular expression syntax)
/// </summary>
/// 
public class RegExpValidator:Validator
{
	/// <summary>
	/// Holds the pattern only; this class does not run the match itself.
	/// </summary>
	public System.String regexp;
	public RegExpValidator(System.String regexp, System.String errorMsg):base(errorMsg)
	{
		this.regexp = regexp;
	}
}
