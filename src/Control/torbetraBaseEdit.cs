/*
 * Base user control that pairs a caption label with an editor supplied by derived classes. Caption
 * and WidthCaption read and write the label directly, and Interval positions the editor relative
 * to the label's right edge.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils;

namespace torbetra.Common.Control
{
    public partial class torbetraBaseEdit : XtraUserControl
    {
        public torbetraBaseEdit()
        {
            InitializeComponent();
        }

        public virtual BaseEdit Editor { get; set; }
     

        public virtual object EditValue { get; set; }

        public virtual event EventHandler EditValueChanged;

        /// <summary>
        /// Raises the event with null event arguments.
        /// </summary>
        protected void RaiseEditValueChanged()
        {
            if (EditValueChanged != null)
                EditValueChanged(this, null);
        }

        public String Caption { get { return lblCaption.Text; } set { lblCaption.Text = value; } }

        public int WidthCaption { get { return lblCaption.Width; } set { lblCaption.Width = value; } }

        /// <summary>
        /// Gap between the label's right edge and the editor's left edge; a label at 19 with width
        /// 230 and an editor at 260 give 11. Editor must be set before this property is used.
        /// </summary>
        public int Interval
        {
            get { return this.Editor.Left - (this.lblCaption.Left + this.lblCaption.Width); }
            set { this.Editor.Left = (this.lblCaption.Left + this.lblCaption.Width) + value; }
        }
    }
}
