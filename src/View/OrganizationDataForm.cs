/*
 * Dialog that edits the organization's requisites kept in the application's organization settings.
 * The constructor builds a label and a text box per row of Requisites and fills each box with the
 * stored value of that name. OK runs Apply, which writes every box back under its name and saves
 * the settings; Cancel closes the form without writing anything.
 */
using System.Linq;
using System.Windows.Forms;

namespace torbetra.Common.View
{
    /// <summary>
    /// The organization's nine requisites; OK keeps what was entered.
    /// </summary>
    public class OrganizationDataForm : Form
    {
        /// <summary>
        /// Each row holds the stored name and then the caption shown. The constructor and Apply
        /// pair row i with Boxes[i], so the order here is the order of the boxes.
        /// </summary>
        public static readonly string[][] Requisites = new string[][]
        {
            new string[] { "ИНН", "ИНН" },
            new string[] { "ОГРН", "ОГРН" },
            new string[] { "ПолноеНаименование", "Полное наименование" },
            new string[] { "КраткоеНаименование", "Краткое наименование" },
            new string[] { "ПризнакОрганизации", "Признак организации" },
            new string[] { "АдресМестаНахождения", "Адрес места нахождения" },
            new string[] { "КонтактныйТелефон", "Контактный телефон" },
            new string[] { "АдресЭП", "Адрес электронной почты" },
            new string[] { "ФИОРуководителя", "ФИО руководителя" }
        };

        public TextBox[] Boxes { get; private set; }

        public OrganizationDataForm()
        {
            Text = "Реквизиты организации";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // 28 pixels per row plus 50 for the buttons: nine rows give a height of 9 * 28 + 50 =
            // 302.
            ClientSize = new System.Drawing.Size(520, Requisites.Length * 28 + 50);
            OrganizationDataConfig config = AppGlobal.Instance.OrganizationConfig;
            Boxes = new TextBox[Requisites.Length];
            for (int i = 0; i < Requisites.Length; i++)
            {
                Controls.Add(new Label() { Text = Requisites[i][1], Left = 10, Top = 12 + i * 28, Width = 180 });
                Boxes[i] = new TextBox() { Left = 200, Top = 10 + i * 28, Width = 305 };
                // If several stored entries share the name, the last one wins; with none,
                // LastOrDefault gives null and the box shows empty text. The query runs at once,
                // so it reads i while i still holds this row's index.
                Boxes[i].Text = config.ListOrganizationDataInfo.Where(d => d.Name == Requisites[i][0]).Select(d => d.Data).LastOrDefault();
                Controls.Add(Boxes[i]);
            }
            // Both buttons sit 35 pixels above the bottom: Top = 302 - 35 = 267 for nine rows.
            Button ok = new Button() { Text = "OK", Left = 340, Top = ClientSize.Height - 35, DialogResult = DialogResult.OK };
            Button cancel = new Button() { Text = "Отмена", Left = 430, Top = ClientSize.Height - 35, DialogResult = DialogResult.Cancel };
            // Apply runs on the click, before the form closes with DialogResult OK; Enter reaches
            // it too, through AcceptButton.
            ok.Click += (s, e) => Apply();
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Keeps the entered requisites in the organization's settings file.
        /// </summary>
        public void Apply()
        {
            OrganizationDataConfig config = AppGlobal.Instance.OrganizationConfig;
            for (int i = 0; i < Requisites.Length; i++)
                config.SetData(Requisites[i][0], Boxes[i].Text);
            // Saved once, after all the values are set.
            config.Save();
        }
    }
}
