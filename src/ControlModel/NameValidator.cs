using System;
using System.Collections.Generic;

namespace torbetra.Common.ControlModel
{
    /// <summary>
    /// Refuses a name that another control of the same tree or list already has.
    /// </summary>
    public class NameValidator
    {
        public void Validate(BaseControl root, string name, BaseControl control)
        {
            if (Validator.Utils.Find(root, name, true, control) != null)
                throw new ArgumentException(string.Format("Элемент с именем {0} уже существует", name));
        }

        public void Validate(List<BaseControl> controls, string name, BaseControl control)
        {
            if (controls.Exists(c => c != control && c.Name == name))
                throw new ArgumentException(string.Format("Элемент с именем {0} уже существует", name));
        }
    }
}
