// Stands in for DevExpress (no registry serves it): the DXErrorProvider error marks, on Windows Forms.
using System.Collections.Generic;
using System.ComponentModel;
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

    // Keeps the texts and shows the marks with a WinForms ErrorProvider.
    public class DXErrorProvider : Component
    {
        private readonly ErrorProvider provider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
        private readonly Dictionary<Control, string> errors = new Dictionary<Control, string>();

        public DXErrorProvider()
        {
        }

        public DXErrorProvider(ContainerControl parentControl) => ContainerControl = parentControl;

        public ContainerControl ContainerControl
        {
            get { return provider.ContainerControl; }
            set { provider.ContainerControl = value; }
        }

        public bool HasErrors => errors.Count > 0;

        public void SetError(Control control, string errorText)
        {
            if (control == null)
                return;
            if (string.IsNullOrEmpty(errorText))
                errors.Remove(control);
            else
                errors[control] = errorText;
            provider.SetError(control, errorText ?? string.Empty);
        }

        public string GetError(Control control)
        {
            string text;
            return control != null && errors.TryGetValue(control, out text) ? text : string.Empty;
        }

        public void ClearErrors()
        {
            foreach (Control control in errors.Keys)
                provider.SetError(control, string.Empty);
            errors.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                provider.Dispose();
            base.Dispose(disposing);
        }
    }
}
