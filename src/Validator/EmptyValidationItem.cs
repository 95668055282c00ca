/*
 * Checks that a value is present: null, DBNull or a value whose text is empty returns the error
 * message, and anything else returns null.
 */
using System;

namespace torbetra.Common.Validator
{
    public class EmptyValidationItem:IValidationItem
    {
        private string ErrMsg = "Значение должно быть установлено";
        public string Execute(object value)
        {
            if ((value == null) || (value == DBNull.Value) || string.IsNullOrEmpty(value.ToString()))
            {
                return ErrMsg;
            }
            return null;
        }
    }
}
