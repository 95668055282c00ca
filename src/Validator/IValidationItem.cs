namespace torbetra.Common.Validator
{
    /// <summary>
    /// A rule on a field's value: returns the error message, or null when the value passes.
    /// </summary>
    public interface IValidationItem
    {
        string Execute(object value);
    }

    /// <summary>
    /// A regular expression that a value must match, with the message shown when it does not.
    /// </summary>
    [System.Serializable]
    public class MaskItem
    {
        public string Mask { get; set; }
        public string ErrorMsg { get; set; }
    }
}
