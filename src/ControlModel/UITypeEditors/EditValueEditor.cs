/*
 * Property-grid drop-down for a combo box's default value: it lists the codes of the items in the
 * combo's Source and returns the one clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace torbetra.Common.ControlModel.UITypeEditors
{
    /// <summary>
    /// Picks a combo box's default value among the codes of its dictionary.
    /// </summary>
    public class EditValueEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ComboBox combo = context.Instance as ComboBox;
            IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without a combo, a source or the editor service, the value comes back unchanged, so
            // the grid keeps what it had.
            if (combo == null || combo.Source == null || service == null)
                return value;
            ListBox list = new ListBox();
            list.Items.AddRange(combo.Source.Items.Select(i => (object)i.Code).ToArray());
            list.SelectedItem = value;
            // A click closes the drop-down, which lets DropDownControl return.
            list.Click += (s, e) => service.CloseDropDown();
            service.DropDownControl(list);
            // If nothing was selected, for example when the old value is not among the codes, the
            // old value is kept.
            return list.SelectedItem ?? value;
        }
    }
}
