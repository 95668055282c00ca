using System;
using System.Drawing;
using System.Windows.Forms;
using torbetra.Common.ControlModel;

namespace torbetra.Common.View.Splash
{
    /// <summary>
    /// Start screen: shows the program's name, then the main form, and closes when it is closed.
    /// </summary>
    public class Splash : Form
    {
        private Form mainForm;

        public Splash(Form mainForm, ViewType viewType)
        {
            this.mainForm = mainForm;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(400, 150);
            BackColor = Color.White;
            Controls.Add(new Label()
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(Font.FontFamily, 16),
                Text = viewType == ViewType.Editor ? "Анкета. Редактор" : "Анкета. Конструктор"
            });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.DoEvents();
            // A form shown modeless over a modal one takes no input under Mono: the editor runs modal.
            Hide();
            mainForm.ShowDialog();
            Close();
        }
    }
}
