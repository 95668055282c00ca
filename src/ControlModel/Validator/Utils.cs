/*
 * Looks up a control by name in a control tree. Find hands each of the parent's Children, then
 * each of a MetaGrid's Tables, to Eq. Eq matches the name and, when IsChildrenFind is set, calls
 * Find again on that control. The result is the first match found depth-first.
 */
namespace torbetra.Common.ControlModel.Validator
{
    public static class Utils
    {
        public static BaseControl Find(BaseControl parentControl, string name, bool IsChildrenFind, BaseControl currentControl = null)
        {
            if (parentControl == null)
                return null;
            foreach (BaseControl child in parentControl.Children)
            {
                BaseControl found = Eq(child, name, IsChildrenFind, currentControl);
                if (found != null)
                    return found;
            }
            // Tables are searched only after every child, so a same-named child is found first.
            if (parentControl is MetaGrid)
            {
                foreach (BaseGrid table in (parentControl as MetaGrid).Tables)
                {
                    BaseControl found = Eq(table, name, IsChildrenFind, currentControl);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private static BaseControl Eq(BaseControl control, string name, bool IsChildrenFind, BaseControl currentControl = null)
        {
            // Returning here also skips everything under currentControl, so neither it nor its
            // descendants can be returned.
            if (control == currentControl)
                return null;
            if (control.Name == name)
                return control;
            if (control.Children.Count > 0 || control is MetaGrid)
            {
                if (IsChildrenFind)
                    return Find(control, name, IsChildrenFind, currentControl);
            }
            return null;
        }
    }
}
