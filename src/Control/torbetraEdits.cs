using System;
using System.Linq;
using DevExpress.XtraEditors;
using torbetra.Common.ControlModel;
using torbetra.Common.View;

namespace torbetra.Common.Control
{
    /// <summary>
    /// Base of the editors: shows the inner editor after the caption and passes its value on.
    /// </summary>
    public class torbetraEdit<T> : torbetraBaseEdit where T : BaseEdit, new()
    {
        protected T edit = new T();

        public torbetraEdit()
        {
            edit.Location = new System.Drawing.Point(lblCaption.Right + 6, lblCaption.Top);
            edit.EditValueChanged += (s, e) => RaiseEditValueChanged();
            Controls.Add(edit);
            Editor = edit;
        }

        public override object EditValue
        {
            get { return edit.EditValue; }
            set { edit.EditValue = value; }
        }
    }

    public class torbetraTextEdit : torbetraEdit<TextEdit>
    {
        public int MaxLength
        {
            get { return edit.Properties.MaxLength; }
            set { edit.Properties.MaxLength = value; }
        }
    }

    public class torbetraDateEdit : torbetraEdit<DateEdit>
    {
    }

    public class torbetraCheckEdit : torbetraEdit<CheckEdit>
    {
    }

    /// <summary>
    /// Integer or decimal field within its limits.
    /// </summary>
    public class torbetraNumericEdit : torbetraEdit<SpinEdit>
    {
        public bool IsFloatValue
        {
            get { return edit.Properties.IsFloatValue; }
            set { edit.Properties.IsFloatValue = value; }
        }

        public decimal MinValue
        {
            get { return edit.Properties.MinValue; }
            set { edit.Properties.MinValue = value; }
        }

        public decimal MaxValue
        {
            get { return edit.Properties.MaxValue; }
            set { edit.Properties.MaxValue = value; }
        }

        public int MaxLength
        {
            get { return edit.Properties.MaxLength; }
            set { edit.Properties.MaxLength = value; }
        }
    }

    /// <summary>
    /// An item of a dictionary as a saved document names it.
    /// </summary>
    public class torbetraComboBoxItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Lists the active items of a dictionary; its value is the chosen DictionaryListItem.
    /// </summary>
    public class torbetraComboBoxEdit : torbetraEdit<ComboBoxEdit>
    {
        private DictionaryList items;

        public DictionaryList Items
        {
            get { return items; }
            set
            {
                items = value;
                edit.Properties.Items.Clear();
                if (value != null)
                    edit.Properties.Items.AddRange(value.Items.Where(i => i.Active).ToArray());
            }
        }

        /// <summary>
        /// Also takes a torbetraComboBoxItem, which chooses the dictionary item of its code.
        /// </summary>
        public override object EditValue
        {
            get { return edit.EditValue; }
            set
            {
                torbetraComboBoxItem item = value as torbetraComboBoxItem;
                if (item != null)
                    value = items == null ? null : items.Items.FirstOrDefault(i => i.Code == item.ID);
                edit.EditValue = value;
            }
        }
    }

    /// <summary>
    /// An editor that leads from the current page to another.
    /// </summary>
    public class torbetraBaseNavigate : torbetraBaseEdit
    {
        public virtual Page Link { get; set; }
        public Page CurrentPage { get; set; }

        public event NavigateEventHandler Navigate;

        protected void RaiseNavigate()
        {
            if (Navigate != null)
                Navigate(this, new NavigateEventArgs() { newPage = Link });
        }
    }

    /// <summary>
    /// A hyperlink showing its page's caption; a click shows the page.
    /// </summary>
    public class torbetraLinkEdit : torbetraBaseNavigate
    {
        private HyperLinkEdit edit = new HyperLinkEdit();

        public torbetraLinkEdit()
        {
            edit.Location = new System.Drawing.Point(lblCaption.Right + 6, lblCaption.Top);
            edit.OpenLink += (s, e) => RaiseNavigate();
            Controls.Add(edit);
            Editor = edit;
        }

        public override Page Link
        {
            get { return base.Link; }
            set
            {
                base.Link = value;
                edit.Text = value == null ? "" : value.Caption;
            }
        }
    }
}

namespace torbetra.Common.View
{
    public delegate void NavigateEventHandler(object sender, NavigateEventArgs args);

    /// <summary>
    /// Carries the page that a link leads to.
    /// </summary>
    public class NavigateEventArgs : EventArgs
    {
        public Page newPage { get; set; }
    }
}
