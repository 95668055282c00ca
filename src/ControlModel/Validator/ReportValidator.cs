/*
 * Checks that every control under a report has a name, but only when the report runs in SHELL
 * mode. It throws a plain Exception at the first unnamed control found.
 */
using System;

namespace torbetra.Common.ControlModel.Validator
{
    public class ReportValidator
    {
        Report Report;
        public ReportValidator(Report report)
        {
            this.Report = report;
        }

        public void Validate()
        {
            if (Report.RunMode == RunModes.SHELL)
            {
                ValidateOnRequiredProperty(Report);
            }
        }

        private void ValidateOnRequiredProperty(BaseControl parentControl)
        {
            // Descends depth-first through Children. The report's own name is not checked.
            foreach (BaseControl control in parentControl.Children)
            {
                if (string.IsNullOrEmpty(control.Name))
                    throw new Exception("Не всем элементам присвоены имена");
                if (control.Children.Count > 0)
                {
                    ValidateOnRequiredProperty(control);
                }
            }
        }
    }
}
