using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;

namespace torbetra.Common.Validator
{
    /// <summary>
    /// The fields whose editors are built, each with the window that shows its error.
    /// </summary>
    public static class ValidationCollection
    {
        public class Item
        {
            public BaseControl Control;
            public torbetraBaseEdit Editor;
            public DXErrorProvider ErrorProvider;
            public string ReportGuid;
            public System.ComponentModel.PropertyChangedEventHandler ModelChanged;
        }

        private static List<Item> items = new List<Item>();
        private static Dictionary<ContainerControl, DXErrorProvider> providers = new Dictionary<ContainerControl, DXErrorProvider>();

        /// <summary>
        /// Registers the field, binds its editor to the model control both ways, and clears the
        /// field's mark when a new value passes.
        /// </summary>
        public static void Add(BaseControl control, XtraUserControl editor, ContainerControl window)
        {
            torbetraBaseEdit edit = editor as torbetraBaseEdit;
            if (!providers.ContainsKey(window))
                providers[window] = new DXErrorProvider(window);
            Report report = control.Root as Report;
            Item item = new Item() { Control = control, Editor = edit, ErrorProvider = providers[window], ReportGuid = report == null ? null : report.guid };
            items.Add(item);

            edit.EditValue = control.EditValue;
            edit.EditValueChanged += (s, e) =>
            {
                control.EditValue = edit.EditValue;
                if (!string.IsNullOrEmpty(item.ErrorProvider.GetError(edit)))
                    Validate(item);
            };
            item.ModelChanged = (s, e) =>
            {
                if (!object.Equals(edit.EditValue, control.EditValue))
                    edit.EditValue = control.EditValue;
            };
            control.PropertyChanged += item.ModelChanged;
        }

        /// <summary>
        /// Checks the field's value with its validators and marks the editor with the first
        /// message, or clears the mark; returns the message or null.
        /// </summary>
        public static string Validate(Item item)
        {
            ErrorInfo info = new ErrorInfo();
            item.Control.GetPropertyError("EditValue", info, item.Editor.EditValue);
            item.ErrorProvider.SetError(item.Editor, info.ErrorText);
            return string.IsNullOrEmpty(info.ErrorText) ? null : info.ErrorText;
        }

        /// <summary>
        /// Checks the fields of the page, and with recursive of the pages below it too; the whole
        /// report when the page is a Report. Returns "caption: message" for each failing field that
        /// the user can reach.
        /// </summary>
        public static List<string> Validate(Page page, bool recursive)
        {
            List<string> errors = new List<string>();
            foreach (Item item in items.Where(i => !i.Editor.IsDisposed).ToList())
            {
                Page owner = item.Control.ParentPage;
                if (owner != page && !(recursive && IsBelow(owner, page)) || !IsReachable(item.Control))
                    continue;
                string error = Validate(item);
                if (error != null)
                    errors.Add(string.Format("{0}: {1}", item.Control.Caption, error));
            }
            return errors;
        }

        /// <summary>
        /// A field on a page that the tree hides, or in a hidden section, cannot be reached to be filled.
        /// </summary>
        private static bool IsReachable(BaseControl control)
        {
            for (BaseControl c = control; c != null; c = c.Parent)
                if (c is MetaConrol && !(c as MetaConrol).Visible || c is Page && c.tlItem != null && !c.tlItem.Visible)
                    return false;
            return true;
        }

        private static bool IsBelow(BaseControl control, Page page)
        {
            for (BaseControl c = control; c != null; c = c.Parent)
                if (c == page)
                    return true;
            return false;
        }

        /// <summary>
        /// Forgets the fields of a page whose panel goes.
        /// </summary>
        public static void RemovePage(Page page)
        {
            Remove(i => IsBelow(i.Control, page));
        }

        /// <summary>
        /// Forgets the fields of the report with this guid.
        /// </summary>
        public static void ReInit(string guid)
        {
            Remove(i => i.ReportGuid == guid);
        }

        private static void Remove(Predicate<Item> match)
        {
            foreach (Item item in items.FindAll(match))
                item.Control.PropertyChanged -= item.ModelChanged;
            items.RemoveAll(match);
        }
    }

    /// <summary>
    /// Validation of a field's editor.
    /// </summary>
    public static class SimpleEditorValidation
    {
        public static void AddValidation(SimpleEdit control, XtraUserControl editor, ContainerControl window)
        {
            ValidationCollection.Add(control, editor, window);
        }
    }

    /// <summary>
    /// Validation of a combo box's editor.
    /// </summary>
    public static class ComboEditorValidation
    {
        public static void AddValidation(torbetra.Common.ControlModel.ComboBox control, XtraUserControl editor, ContainerControl window)
        {
            ValidationCollection.Add(control, editor, window);
        }
    }
}
