/// <summary>
/// Value length must lie between min and max characters, both included.
/// </summary>
public class LengthValidator:RegExpValidator
{
	public LengthValidator(int min, int max, System.String errorMsg):base(@"^[\s\S]{" + min + "," + max + @"}\z", errorMsg)
	{
	}
}
