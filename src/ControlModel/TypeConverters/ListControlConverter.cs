/*
 * Supplies the property grid with the controls that a MetaConrol or a Page may link to, and
 * converts between such a control and its name. For a combo type the candidates are ComboBox
 * controls; for a check type they are SimpleEdit controls with Bool data. A MetaConrol draws
 * candidates from its parent's children and from one level inside sibling MetaConrol controls,
 * while a Page walks the tree under RootPage without descending into itself. Typed names are
 * turned back into controls by a depth-first search from the root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms.Design;
using System.Windows.Forms;
using torbetra.Common.ControlModel;
using torbetra.Common.ControlModel.Attributes;
using torbetra.Common.Control;

namespace torbetra.Common.ControlModel.TypeConverters
{
    class ListControlConverter : TypeConverter
    {
        /// <summary>
        /// Together with the next override, this makes the property show a drop-down in which only
        /// the listed entries can be chosen.
        /// </summary>
        public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }



        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<BaseControl> list = new List<BaseControl>();
            // The branch is chosen by the exact runtime type name, so only MetaConrol and Page
            // instances get a list and any other instance gets null.
            switch (context.Instance.GetType().Name)
            {
                case "MetaConrol":
                    return GetMetaControlsParent((MetaConrol)context.Instance);
                case "Page":
                    list = new List<BaseControl>();
                    GetPageParent(((Page)context.Instance).RootPage, (Page)context.Instance, ref list);
                    return new TypeConverter.StandardValuesCollection(list);
            }
            return null;
        }


        /// <summary>
        /// Collects matching controls among the parent's children, plus matching children of each
        /// sibling MetaConrol whose name differs from this one; deeper levels are not searched. A
        /// parent that is neither a Page nor a MetaConrol yields null.
        /// </summary>
        private StandardValuesCollection GetMetaControlsParent(MetaConrol meta)
        {
            List<BaseControl> list = new List<BaseControl>();

            if ((meta.Parent) is Page)
            {
                Page page = (meta.Parent) as Page;
                foreach (BaseControl c in page.Children)
                {
                    // A combo link accepts a ComboBox and a check link accepts a SimpleEdit with
                    // Bool data; for any other type nothing is added.
                    if ((c is ComboBox && meta.type == TypeControl.combo) || ((c is SimpleEdit && (c as SimpleEdit).DataType == SimpleDataType.Bool) && meta.type == TypeControl.check))
                    {
                        list.Add(c);
                    }
                    // The name comparison keeps this control's own children out of the list.
                    if (c is MetaConrol && c.Name != meta.Name)
                    {
                        foreach (BaseControl s in c.Children)
                        {
                            if ((s is ComboBox && meta.type == TypeControl.combo) || ((s is SimpleEdit && (s as SimpleEdit).DataType == SimpleDataType.Bool) && meta.type == TypeControl.check))
                            {
                                list.Add(s);
                            }
                        }
                    }
                }
                return new TypeConverter.StandardValuesCollection(list);
            }
            else if (meta.Parent is MetaConrol)
            {
                MetaConrol _meta = (meta.Parent) as MetaConrol;
                foreach (BaseControl c in _meta.Children)
                {
                    if ((c is ComboBox && meta.type == TypeControl.combo) || ((c is SimpleEdit && (c as SimpleEdit).DataType == SimpleDataType.Bool) && meta.type == TypeControl.check))
                    {
                        list.Add(c);
                    }
                    if (c is MetaConrol && c.Name != meta.Name)
                    {
                        foreach (BaseControl s in c.Children)
                        {
                            if ((s is ComboBox && meta.type == TypeControl.combo) || ((s is SimpleEdit && (s as SimpleEdit).DataType == SimpleDataType.Bool) && meta.type == TypeControl.check))
                            {
                                list.Add(s);
                            }
                        }
                    }
                }
                return new TypeConverter.StandardValuesCollection(list);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Рекурсивно добираемся до самого конца страницы. и добавляем все контролы доступные для связки с метаконтролом
        /// </summary>
        /// <param name="parentPage"></param>
        /// <param name="page"></param>
        /// <param name="list"></param>
        private void GetPageParent(Page parentPage, Page page, ref List<BaseControl> list)
        {
            // A nested page is searched before the child itself is tested, so its controls appear
            // in the list where that page stands among its siblings; the page being edited is
            // never entered.
            foreach (BaseControl c in parentPage.Children)
            {
               
                if (c is Page && c != page)
                {
                    GetPageParent(c as Page, page, ref list);
                }
                if (((page.type == TypeControl.check) && (c is SimpleEdit && (c as SimpleEdit).DataType == SimpleDataType.Bool)) || ((page.type == TypeControl.combo) && (c is ComboBox)))
                {
                    list.Add(c);
                }
            }
        }

        public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType.Equals(typeof(String)))
            {
                return true;
            }
            return false;
        }

        public override Object ConvertTo(ITypeDescriptorContext context,
           System.Globalization.CultureInfo culture, Object value,
           Type destinationType)
        {
            // A control is shown by its Name, and any other value goes to the base converter.
            if ((destinationType == typeof(String)) && (value is BaseControl))
            {
                return ((BaseControl)value).Name;

            }
            return (base.ConvertTo(context, culture, value, destinationType));
        }
        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType.Equals(typeof(String)))
            {
                return true;
            }
            return false;
        }

        public override Object ConvertFrom(ITypeDescriptorContext context,
           System.Globalization.CultureInfo culture, Object value)
        {
            // A typed string is resolved from the Root of the edited control, so context.Instance
            // must be a BaseControl; a name found nowhere converts to null.
            if (value.GetType() == typeof(String))
            {
                return FindControl((context.Instance as BaseControl).Root.Children, value.ToString());

            }
            return (base.ConvertFrom(context, culture, value));
        }

        /// <summary>
        /// Depth-first search that returns the first control with the given name. It descends into
        /// the children of Page and MetaConrol, and into a GridAddedPage only through its first
        /// child when that child is a Page. With duplicate names, the control met first in this
        /// order wins.
        /// </summary>
        private BaseControl FindControl(List<BaseControl> ctrls, String name)
        {
            foreach (BaseControl c in ctrls)
            {
                if (c is Page)
                {
                    BaseControl result = FindControl((c as Page).Children, name);
                    if (result != null && result.Name == name)
                    {
                        return result;
                    }
                }
                if (c is MetaConrol)
                {
                    BaseControl result = FindControl((c as MetaConrol).Children, name);
                    if (result != null && result.Name == name)
                    {
                        return result;
                    }
 
                }
                if (c is GridAddedPage)
                { 
                    GridAddedPage grd=c as GridAddedPage;
                    if (grd.Children.Count > 0 && grd.Children[0] is Page)
                    {
                        BaseControl result = FindControl(grd.Children[0].Children, name);
                        if (result != null && result.Name == name)
                        {
                            return result;
                        }
                    }
 
                }
                // This check comes after the nested search, so a match inside a container is
                // returned before the container's own name is compared.
                if (c.Name == name)
                {
                    return c;
                }

            
            }
            return null;
        }
    }
}
