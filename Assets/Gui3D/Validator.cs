/// <summary>
/// Validator.
/// This is the base class of all validators; it holds the error message.
/// </summary>
public class Validator
{
    public string errorMsg;
    
    /// <summary>
    /// The message is stored as given, with no null or empty check.
    /// </summary>
    public Validator(string errorMsg)
    {
        this.errorMsg = errorMsg;
    }
}
