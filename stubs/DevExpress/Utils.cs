// Stands in for DevExpress (no registry serves it): DevExpress.Utils appearance options, on Windows Forms.
using System;

namespace DevExpress.Utils
{
    public enum WordWrap
    {
        Default,
        Wrap,
        NoWrap
    }

    public class TextOptions
    {
        private WordWrap wordWrap;

        internal event EventHandler Changed;

        public WordWrap WordWrap
        {
            get { return wordWrap; }
            set
            {
                wordWrap = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class AppearanceObject
    {
        public TextOptions TextOptions { get; } = new TextOptions();
    }
}
