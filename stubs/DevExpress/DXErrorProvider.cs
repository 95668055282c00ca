// Stands in for DevExpress (no registry serves it): the DXErrorProvider error marks, on Windows Forms.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType
    {
        None,
        Default,
        Information,
        Warning,
        Critical
    }

    public class ErrorInfo
    {
        public string ErrorText { get; set; }
        public ErrorType ErrorType { get; set; }
    }

    public interface IDXDataErrorInfo
    {
        void GetPropertyError(string propertyName, ErrorInfo info);
        void GetError(ErrorInfo info);
    }

    // Keeps the texts and shows each as a mark, the error icon with its text as a tooltip, inside its
    // control right of the control's parts, so that the mark takes no place in the layout around it.
    public class DXErrorProvider : Component
    {
        private readonly ToolTip tip = new ToolTip();
        private readonly Dictionary<Control, string> errors = new Dictionary<Control, string>();
        private readonly Dictionary<Control, PictureBox> marks = new Dictionary<Control, PictureBox>();

        public DXErrorProvider()
        {
        }

        public DXErrorProvider(ContainerControl parentControl) => ContainerControl = parentControl;

        public ContainerControl ContainerControl { get; set; }

        public bool HasErrors => errors.Count > 0;

        /// <summary>
        /// Always shows the error icon. The stub has no SetError overload that takes an ErrorType,
        /// which the DevExpress provider offers to show warning or information icons.
        /// </summary>
        public void SetError(Control control, string errorText)
        {
            if (control == null)
                return;
            PictureBox mark;
            if (marks.TryGetValue(control, out mark))
            {
                marks.Remove(control);
                mark.Dispose();
            }
            if (string.IsNullOrEmpty(errorText))
            {
                errors.Remove(control);
                return;
            }
            errors[control] = errorText;
            Control last = control.Controls.Cast<Control>().OrderBy(c => c.Right).LastOrDefault();
            mark = new PictureBox { Image = new Bitmap(SystemIcons.Error.ToBitmap(), 16, 16), Size = new Size(16, 16) };
            mark.Location = last == null ? new Point(control.Width - 16, 0) : new Point(last.Right + 4, last.Top + (last.Height - 16) / 2);
            tip.SetToolTip(mark, errorText);
            control.Controls.Add(mark);
            marks[control] = mark;
        }

        public string GetError(Control control)
        {
            string text;
            return control != null && errors.TryGetValue(control, out text) ? text : string.Empty;
        }

        public void ClearErrors()
        {
            foreach (Control control in errors.Keys.ToList())
                SetError(control, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                tip.Dispose();
            base.Dispose(disposing);
        }
    }
}
