// Stands in for DevExpress (no registry serves it): XtraEditors containers, labels, buttons and editors, on Windows Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl
    {
    }

    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl() => AutoScroll = true;
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private int initCount;

        public PanelControl() => BorderStyle = BorderStyle.FixedSingle;

        public void BeginInit()
        {
            initCount++;
            SuspendLayout();
        }

        public void EndInit()
        {
            if (initCount == 0)
                return;
            initCount--;
            ResumeLayout(true);
        }
    }

    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        private int pendingPosition = -1;

        // Kept until the control is large enough to take it.
        public int SplitterPosition
        {
            get { return pendingPosition >= 0 ? pendingPosition : SplitterDistance; }
            set
            {
                pendingPosition = value;
                ApplyPosition();
            }
        }

        public new void BeginInit() => SuspendLayout();

        public new void EndInit()
        {
            ResumeLayout(true);
            ApplyPosition();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplyPosition();
        }

        private void ApplyPosition()
        {
            int length = Orientation == Orientation.Vertical ? Width : Height;
            if (pendingPosition < 0 || length < pendingPosition + SplitterWidth + Panel2MinSize)
                return;
            try
            {
                SplitterDistance = Math.Max(Panel1MinSize, pendingPosition);
                pendingPosition = -1;
            }
            catch (Exception)
            {
                // Not sizable yet: tried again at the next size change.
            }
        }
    }

    // Grows to fit its caption.
    public class SimpleButton : Button
    {
        public SimpleButton() => AutoSize = true;
    }

    public enum LabelAutoSizeMode
    {
        Default,
        None,
        Horizontal,
        Vertical
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode;
        private bool sizing;

        public LabelControl()
        {
            Appearance.TextOptions.Changed += (s, e) => ApplyAutoSize();
            ApplyAutoSize();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set
            {
                autoSizeMode = value;
                ApplyAutoSize();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ApplyAutoSize();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ApplyAutoSize();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplyAutoSize();
        }

        // Default/Horizontal: one line, width follows. Vertical: width kept, height fits the wrapped text (one line with NoWrap).
        private void ApplyAutoSize()
        {
            if (sizing)
                return;
            sizing = true;
            AutoSize = autoSizeMode == LabelAutoSizeMode.Default || autoSizeMode == LabelAutoSizeMode.Horizontal;
            if (autoSizeMode == LabelAutoSizeMode.Vertical)
            {
                bool noWrap = Appearance.TextOptions.WordWrap == WordWrap.NoWrap;
                Size area = new Size(Math.Max(1, Width - Padding.Horizontal), int.MaxValue);
                string text = noWrap || string.IsNullOrEmpty(Text) ? "Wg" : Text;
                AutoEllipsis = noWrap;
                TextFormatFlags flags = noWrap ? TextFormatFlags.SingleLine : TextFormatFlags.WordBreak;
                Height = TextRenderer.MeasureText(text, Font, area, flags).Height + Padding.Vertical;
            }
            sizing = false;
        }
    }

    public enum ImageLocation
    {
        Default,
        TopCenter,
        MiddleLeft,
        MiddleCenter
    }

    public class DropDownButton : Button
    {
        private ImageLocation imageLocation;
        private Control dropDownControl;
        private ToolStripDropDown dropDown;

        public object MenuManager { get; set; }

        public ImageLocation ImageLocation
        {
            get { return imageLocation; }
            set
            {
                imageLocation = value;
                if (value == ImageLocation.Default)
                    return;
                ImageAlign = value == ImageLocation.TopCenter ? ContentAlignment.TopCenter
                    : value == ImageLocation.MiddleLeft ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter;
                TextImageRelation = value == ImageLocation.TopCenter ? TextImageRelation.ImageAboveText
                    : value == ImageLocation.MiddleLeft ? TextImageRelation.ImageBeforeText : TextImageRelation.Overlay;
            }
        }

        public Control DropDownControl
        {
            get { return dropDownControl; }
            set
            {
                if (dropDown != null)
                {
                    dropDown.Items.Clear();
                    dropDown.Dispose();
                    dropDown = null;
                }
                dropDownControl = value;
            }
        }

        // A click shows the drop-down control under the button.
        protected override void OnClick(EventArgs e)
        {
            // Any click on this stub's button opens the drop-down, unlike DevExpress, where by
            // default a click on the main part only raises Click and the separate arrow part opens
            // the drop-down.
            base.OnClick(e);
            if (dropDownControl == null)
                return;
            if (dropDown == null)
            {
                dropDown = new ToolStripDropDown { Padding = Padding.Empty };
                ToolStripControlHost host = new ToolStripControlHost(dropDownControl);
                host.Margin = Padding.Empty;
                host.AutoSize = false;
                host.Size = dropDownControl.Size;
                dropDown.Items.Add(host);
            }
            dropDown.Show(this, new Point(0, Height));
        }
    }

    // Hosts one inner control that shows EditValue and writes the user's input back to it.
    public class BaseEdit : Control
    {
        private readonly RepositoryItem item;
        private object editValue;
        private bool showing;

        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;

        protected BaseEdit(RepositoryItem item, Control inner)
        {
            this.item = item;
            Inner = inner;
            Size = new Size(100, 20);
            inner.Dock = DockStyle.Fill;
            Controls.Add(inner);
            item.Changed += (s, e) => OnPropertiesChanged();
        }

        public virtual object EditValue
        {
            get { return editValue; }
            set
            {
                object newValue = Normalize(value is DBNull ? null : value);
                ChangingEventArgs e = new ChangingEventArgs(editValue, newValue);
                if (!Equals(newValue, editValue))
                    EditValueChanging?.Invoke(this, e);
                newValue = Normalize(e.NewValue is DBNull ? null : e.NewValue);
                bool changed = !e.Cancel && !Equals(newValue, editValue);
                if (changed)
                    editValue = newValue;
                ShowValue();
                if (changed)
                    EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected Control Inner { get; }

        // Turns a value given to EditValue into the kind this editor holds (null stays null).
        protected virtual object Normalize(object value) => value;
        protected virtual void Display(object value) => Inner.Text = value == null ? string.Empty : value.ToString();

        // Applies the repository item's settings to the inner control.
        protected virtual void OnPropertiesChanged()
        {
            if (Inner is TextBox)
            {
                TextBox box = (TextBox)Inner;
                int maxLength = ((RepositoryItemTextEdit)item).MaxLength;
                box.ReadOnly = item.ReadOnly;
                box.MaxLength = maxLength == 0 ? 32767 : maxLength;
            }
            else
                Inner.Enabled = !item.ReadOnly;
        }

        protected void Commit(object value)
        {
            if (!showing)
                EditValue = value;
        }

        protected void ShowValue()
        {
            showing = true;
            try
            {
                Display(editValue);
            }
            finally
            {
                showing = false;
            }
        }
    }

    public class TextEdit : BaseEdit
    {
        public TextEdit() : this(new RepositoryItemTextEdit())
        {
        }

        private TextEdit(RepositoryItemTextEdit properties) : base(properties, new TextBox())
        {
            Properties = properties;
            Inner.TextChanged += (s, e) => Commit(Inner.Text);
        }

        public RepositoryItemTextEdit Properties { get; }

        protected override object Normalize(object value)
        {
            string text = value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
            return string.IsNullOrEmpty(text) ? null : text;
        }
    }

    public class DateEdit : BaseEdit
    {
        public DateEdit() : base(new RepositoryItemDateEdit(), new DateTimePicker { ShowCheckBox = true, Checked = false })
        {
            // The check box (empty or not) may change without ValueChanged on some platforms.
            Picker.ValueChanged += (s, e) => CommitPicker();
            Picker.MouseUp += (s, e) => CommitPicker();
            Picker.KeyUp += (s, e) => CommitPicker();
        }

        private DateTimePicker Picker => (DateTimePicker)Inner;

        protected override object Normalize(object value)
        {
            if (value == null || value as string == string.Empty)
                return null;
            return Convert.ToDateTime(value, CultureInfo.CurrentCulture);
        }

        protected override void Display(object value)
        {
            if (value != null)
            {
                DateTime date = (DateTime)value;
                Picker.Value = date < Picker.MinDate ? Picker.MinDate : date > Picker.MaxDate ? Picker.MaxDate : date;
            }
            Picker.Checked = value != null;
        }

        private void CommitPicker() => Commit(Picker.Checked ? (object)Picker.Value.Date : null);
    }

    public class SpinEdit : BaseEdit
    {
        public SpinEdit() : this(new RepositoryItemSpinEdit())
        {
        }

        /// <summary>
        /// The inner editor here is a plain TextBox with no spin buttons, unlike DevExpress
        /// SpinEdit, which shows up and down buttons that step the value.
        /// </summary>
        private SpinEdit(RepositoryItemSpinEdit properties) : base(properties, new TextBox())
        {
            Properties = properties;
            Inner.Leave += (s, e) => CommitText();
            Inner.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    CommitText();
            };
        }

        public RepositoryItemSpinEdit Properties { get; }

        // Decimal, clamped to [MinValue, MaxValue] unless both are 0, whole unless IsFloatValue.
        protected override object Normalize(object value)
        {
            if (value == null || value as string == string.Empty)
                return null;
            decimal number = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            if (Properties.MinValue != 0 || Properties.MaxValue != 0)
                number = Math.Max(Properties.MinValue, Math.Min(Properties.MaxValue, number));
            return Properties.IsFloatValue ? number : Math.Round(number, MidpointRounding.AwayFromZero);
        }

        private void CommitText()
        {
            decimal number;
            string text = Inner.Text.Trim();
            if (text.Length == 0)
                Commit(null);
            else if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
                Commit(number);
            else
                ShowValue();
        }
    }

    public class CheckEdit : BaseEdit
    {
        public CheckEdit() : base(new RepositoryItemCheckEdit(), new CheckBox())
        {
            Box.CheckedChanged += (s, e) => Commit(Box.Checked);
        }

        private CheckBox Box => (CheckBox)Inner;

        protected override object Normalize(object value) => value == null ? null : (object)Convert.ToBoolean(value, CultureInfo.CurrentCulture);
        protected override void Display(object value) => Box.Checked = value != null && (bool)value;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Inner != null)
                Box.Text = Text;
        }
    }

    public class ComboBoxEdit : BaseEdit
    {
        public ComboBoxEdit() : this(new RepositoryItemComboBox())
        {
        }

        /// <summary>
        /// The list is fixed to DropDownList, so typed text is never taken and a value not in Items
        /// shows no text, unlike DevExpress ComboBoxEdit, which by default lets the user type a
        /// value that is not in Items.
        /// </summary>
        private ComboBoxEdit(RepositoryItemComboBox properties) : base(properties, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList })
        {
            Properties = properties;
            List.SelectedIndexChanged += (s, e) =>
            {
                if (List.SelectedIndex >= 0)
                    Commit(List.SelectedItem);
            };
        }

        public RepositoryItemComboBox Properties { get; }

        private ComboBox List => (ComboBox)Inner;

        // Selects the item that Equals the value (none when absent); EditValue keeps the value as given.
        protected override void Display(object value)
        {
            int index = -1;
            for (int i = 0; i < List.Items.Count && value != null && index < 0; i++)
            {
                if (value.Equals(List.Items[i]))
                    index = i;
            }
            List.SelectedIndex = index;
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            List.Items.Clear();
            foreach (object item in Properties.Items)
                List.Items.Add(item);
            ShowValue();
        }
    }

    public class HyperLinkEdit : BaseEdit
    {
        public HyperLinkEdit() : base(new RepositoryItemHyperLinkEdit(), new LinkLabel())
        {
            ((LinkLabel)Inner).LinkClicked += (s, e) => PerformClick();
        }

        public event OpenLinkEventHandler OpenLink;

        /// <summary>
        /// This stub only raises OpenLink and Click, unlike DevExpress HyperLinkEdit, which opens
        /// the link itself unless an OpenLink handler sets Handled.
        /// </summary>
        public void PerformClick()
        {
            OpenLink?.Invoke(this, new OpenLinkEventArgs { EditValue = EditValue ?? Text });
            OnClick(EventArgs.Empty);
        }

        protected override void Display(object value) => Inner.Text = value == null ? Text : value.ToString();

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Inner != null)
                ShowValue();
        }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// All three overloads show the plain Windows Forms MessageBox in this stub, unlike
        /// DevExpress, whose XtraMessageBox draws its own skinned dialog.
        /// </summary>
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
    }
}
