/*
 * Validates a value against a mask's regular expression and returns the mask's error message when
 * it does not match, or null otherwise. Only the mask is serialized. The Regex is rebuilt after
 * deserialization because data-contract deserialization does not run the constructor.
 */
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace torbetra.Common.Validator
{
    [DataContract]
    public class RegexValidationItem: IValidationItem
    {
        [DataMember]
        private MaskItem mask;
        private Regex regex;
        
        public RegexValidationItem(MaskItem mask)
        {
            this.mask = mask;
            regex = new Regex(mask.Mask);
        }        

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            regex = new Regex(mask.Mask);
        }

        public string Execute(object value)
        {
            // A null value, an empty string, or a value whose ToString is empty passes. IsMatch
            // succeeds on a match anywhere in the text unless the pattern is anchored.
            if (value != null
                && value != (object)string.Empty && value.ToString() != ""
                && !regex.IsMatch(value.ToString()))
                return mask.ErrorMsg;
            else
                return null;
        }
        
    }
}
