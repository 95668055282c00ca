// Stands in for DevExpress (no registry serves it): repository items and editor event types, on Windows Forms.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; set; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class OpenLinkEventArgs : EventArgs
    {
        public object EditValue { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

    // An observable collection (so shown combo boxes follow changes), still a Collection<object>.
    public class ComboBoxItemCollection : ObservableCollection<object>
    {
        public void AddRange(object[] items)
        {
            foreach (object item in items)
                Add(item);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;

        public void BeginInit()
        {
        }

        public void EndInit() => OnChanged();

        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;
        public event EventHandler Click;

        // Raised when a setting that shown editors follow changes.
        internal event EventHandler Changed;

        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                OnChanged();
            }
        }

        public bool RaiseEditValueChanging(object sender, ChangingEventArgs e)
        {
            EditValueChanging?.Invoke(sender, e);
            return !e.Cancel;
        }

        public void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);

        // The value that a cell's text stands for; a FormatException when the text is none.
        internal virtual object ParseText(string text) => text;
        public void RaiseClick(object sender) => Click?.Invoke(sender, EventArgs.Empty);
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;

        public int MaxLength
        {
            get { return maxLength; }
            set
            {
                maxLength = Math.Max(0, value);
                OnChanged();
            }
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemTextEdit
    {
        public bool IsFloatValue { get; set; } = true;
        /// <summary>
        /// Only stored: ParseText here does not hold a parsed number to MinValue or MaxValue, while
        /// the DevExpress spin editor keeps its value within this range.
        /// </summary>
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }

        internal override object ParseText(string text)
            => decimal.Parse(text, IsFloatValue ? NumberStyles.Number : NumberStyles.Integer, CultureInfo.CurrentCulture);
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
    }

    public class RepositoryItemDateEdit : RepositoryItemTextEdit
    {
        internal override object ParseText(string text) => DateTime.Parse(text, CultureInfo.CurrentCulture).Date;
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        public RepositoryItemComboBox() => Items.CollectionChanged += (s, e) => OnChanged();
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (RepositoryItem item in items)
                Add(item);
        }
    }
}
