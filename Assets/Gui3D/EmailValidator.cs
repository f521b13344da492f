/// <summary>
/// A RegExpValidator with a fixed email pattern; callers supply only the error message.
/// </summary>
public class EmailValidator : RegExpValidator
{
    public EmailValidator(string errorMsg) : base("^(([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?))*$", errorMsg)
    {

    }


}
