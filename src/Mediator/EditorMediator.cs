using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraBars;
using DevExpress.XtraPrinting;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;
using torbetra.Common.Serializer;
using torbetra.Common.Validator;
using torbetra.Common.View;
using torbetra.Utils;

namespace torbetra.Common.Mediator
{
    /// <summary>
    /// Controller of the editor's window: builds the tree and the pages of the report and handles
    /// every command that the window raises.
    /// </summary>
    public class EditorMediator : BaseMediator
    {
        private EditorView view;
        private TreeListMediator treeListMediator;
        private string fileName = string.Empty;
        private byte[] signedDocument;
        private byte[] signature;

        public EditorMediator(EditorView view, Report report, string fileName)
        {
            this.view = view;
            View = view;
            treeListMediator = new TreeListMediator(this);
            Report = report;
            view.Report = report;
            view.LoadAllPages();
            view.ShowFirstPage();

            view.SaveAs += (s, e) => AskFile(new SaveFileDialog(), "Документ (*.xtdd)|*.xtdd", SaveDocument);
            view.Save += (s, e) => SaveDocument(this.fileName);
            view.LoadFile += (s, e) => AskFile(new OpenFileDialog(), "Документ (*.xtdd)|*.xtdd", OpenDocument);
            view.OpenModels += (s, e) =>
            {
                ImportModels();
                MessageBox.Show("Список моделей обновлён", "Модели");
            };
            view.CreateNew += (s, e) => CreateNew();
            view.Validating += view_Validating;
            view.OrganizationData += (s, e) => new OrganizationDataForm().ShowDialog(view);
            view.AttachFile += (s, e) => AskFile(new OpenFileDialog(), "Все файлы (*.*)|*.*", AttachFile);
            view.PrintPacket += (s, e) => CreatePrintDocument().ShowPreviewDialog();
            view.AddSign += (s, e) => AskFile(new OpenFileDialog(), "Сертификат (*.pfx;*.p12)|*.pfx;*.p12", AskSign);
            view.SavePacketAs += (s, e) => AskFile(new SaveFileDialog(), "Пакет (*.zip)|*.zip", SavePacket);

            if (!string.IsNullOrEmpty(fileName))
                OpenDocument(fileName);
        }

        /// <summary>
        /// Shows the report's tree for a report set here; the window's model gets the report
        /// from whoever sets it.
        /// </summary>
        public override Report Report
        {
            get { return base.Report; }
            set
            {
                base.Report = value;
                value.RunMode = ViewType.Editor;
                treeListMediator.RefreshTreeList();
                view.AttachFileButton.Visibility = value.AttachFile ? BarItemVisibility.Always : BarItemVisibility.Never;
                ShowFiles();
            }
        }

        /// <summary>
        /// A repeated page added to its grid is selected in the tree.
        /// </summary>
        public override void PostProcessingControlAdd(BaseControl control)
        {
            if (control is Page && control.Parent is GridAddedPage)
                view.tlControls.FocusedNode = control.tlItem;
        }

        private void AskFile(FileDialog dialog, string filter, Action<string> action)
        {
            dialog.Filter = filter;
            if (dialog.ShowDialog(view) == DialogResult.OK)
                action(dialog.FileName);
        }

        /// <summary>
        /// Drops the entries whose file is gone, then registers each model file of the Models folder;
        /// a file that is not a model is passed over.
        /// </summary>
        public static void ImportModels()
        {
            AppGlobal.Instance.Config.ListModelInfo.RemoveAll(m => !File.Exists(m.Path));
            AppGlobal.Instance.Config.Save();
            foreach (string path in Directory.GetFiles(AppGlobal.Instance.Config.ModelsPath))
            {
                Report report;
                try
                {
                    report = LoadModel(path);
                }
                catch (Exception)
                {
                    continue;
                }
                AppGlobal.Instance.Config.AddModel(report.SerializingTag, path, report.SerialaizerConfig.appVersion, report.Caption);
            }
        }

        public static Report LoadModel(string path)
        {
            using (XmlTextReader reader = new XmlTextReader(path))
            {
                reader.XmlResolver = null;
                return new FormSerializer().Deserialize(reader);
            }
        }

        /// <summary>
        /// Starts a new, empty document of the current model, read afresh from its model file.
        /// </summary>
        public void CreateNew()
        {
            string path = AppGlobal.Instance.Config.ListModelInfo.Find(new ModelConfig.ModelInfoSearcher(Report.SerializingTag, "", Report.SerialaizerConfig.appVersion).Condition_Save).Path;
            if (!File.Exists(path))
            {
                MessageBox.Show("Не удалось найти файл модели данных", "Ошибка");
                return;
            }
            Report report = LoadModel(path);
            view.ReInit();
            Report = report;
            view.Report = report;
            view.LoadAllPages();
            view.ShowFirstPage();
            fileName = string.Empty;
            view.SaveButton.Enabled = false;
            signature = null;
        }

        /// <summary>
        /// The document as it is saved: an XML declaration, then the report.
        /// </summary>
        public byte[] SerializeDocument()
        {
            MemoryStream stream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings() { Encoding = new UTF8Encoding(false), Indent = true });
            writer.WriteStartDocument();
            new EditorViewSerializer().Serialize(writer, view, Report, Report.SerialaizerConfig);
            return stream.ToArray();
        }

        public void SaveDocument(string path)
        {
            File.WriteAllBytes(path, SerializeDocument());
            fileName = path;
            view.SaveButton.Enabled = true;
            Report.ReportChange = false;
        }

        /// <summary>
        /// Opens a document in the model it names; the editor stays as it was when no model fits.
        /// </summary>
        public void OpenDocument(string path)
        {
            Report before = Report;
            new EditorViewSerializer().Deserialize(path, view, this);
            if (Report == before)
                return;
            view.LoadAllPages();
            view.ShowFirstPage();
            fileName = path;
            view.SaveButton.Enabled = true;
            signature = null;
            Report.ReportChange = false;
            ShowFiles();
        }

        private void view_Validating(object sender, ValidatingEventArgs e)
        {
            var errors = ValidationCollection.Validate(e.Page ?? Report, e.IsRecurently);
            if (errors.Count == 0)
                MessageBox.Show("Ошибок не найдено", "Проверка");
            else
                MessageBox.Show("Не заполнены или заполнены неверно поля:\n" + string.Join("\n", errors), "Проверка");
        }

        /// <summary>
        /// Adds the file to the report and lists it above the page.
        /// </summary>
        public void AttachFile(string path)
        {
            Report.File.Add(new FileList(Path.GetFileName(path), Convert.ToBase64String(File.ReadAllBytes(path)), "File"));
            Report.ReportChange = true;
            ShowFiles();
        }

        private void ShowFiles()
        {
            view.FlowPanel.Controls.Clear();
            foreach (FileList file in Report.File)
                view.FlowPanel.Controls.Add(new Label() { Text = file.Name, AutoSize = true });
            view.PanelFile.Visible = Report.File.Count > 0;
        }

        /// <summary>
        /// What the document holds, in its order: the pages' captions, each followed by its fields'
        /// captions and values and its grids' rows.
        /// </summary>
        public PrintingSystem CreatePrintDocument()
        {
            StringBuilder text = new StringBuilder();
            AppendPage(Report, text);
            PrintingSystem ps = new PrintingSystem();
            new TextLink(text.ToString()).CreateDocument(ps);
            return ps;
        }

        private void AppendPage(Page page, StringBuilder text)
        {
            // The pages that EditorViewSerializer writes: one that is not mandatory once loaded;
            // the others are loaded here as they are to be saved.
            if (!page.IsMandatoryToFill && !view.IsLoadPage(page))
                return;
            view.GetPage(page);
            text.AppendLine(page.Caption);
            AppendControls(page, page.Children, text);
            text.AppendLine();
        }

        private void AppendControls(Page page, System.Collections.Generic.List<BaseControl> controls, StringBuilder text)
        {
            foreach (BaseControl control in controls)
            {
                if (control is Page)
                    AppendPage(control as Page, text);
                else if (control is MetaConrol && (control as MetaConrol).Visible)
                    AppendControls(page, control.Children, text);
                else if (control is SimpleEdit || control is ControlModel.ComboBox)
                    text.AppendLine(string.Format("{0}: {1}", control.Caption, PrintedValue(control.EditValue)));
                else if (control is MetaGrid)
                {
                    text.AppendLine(control.Caption);
                    foreach (BaseGrid table in (control as MetaGrid).Tables)
                        AppendGrid(page, table, text);
                }
                else if (control is BaseGrid)
                {
                    AppendGrid(page, control as BaseGrid, text);
                    if (control is GridAddedPage)
                        foreach (Page sheet in control.Children.Skip(1))
                            AppendPage(sheet, text);
                }
            }
        }

        /// <summary>
        /// The grid's caption, then a line per row with its cells' values, tab-separated.
        /// </summary>
        private void AppendGrid(Page page, BaseGrid grid, StringBuilder text)
        {
            text.AppendLine(grid.Caption);
            System.Data.DataTable dt = (System.Data.DataTable)((torbetraGridBase)view.GetControl(page.Name, grid.Name)).gc.DataSource;
            foreach (System.Data.DataRow row in dt.Rows)
                text.AppendLine(string.Join("\t", row.ItemArray.Select(PrintedValue)));
        }

        /// <summary>
        /// A value as the document writes it: a flag as its word, a date without its time.
        /// </summary>
        private static object PrintedValue(object value)
        {
            if (value is bool)
                return new YesNoClass(null, (bool)value);
            return value is DateTime ? ((DateTime)value).ToShortDateString() : value;
        }

        private void AskSign(string certificateFile)
        {
            string password = AskPassword();
            if (password == null)
                return;
            string error = Sign(certificateFile, password);
            MessageBox.Show(error ?? "Документ подписан", "Подпись");
        }

        private string AskPassword()
        {
            Form form = new Form() { Text = "Пароль сертификата", Width = 300, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent };
            Label label = new Label() { Text = "Введите пароль сертификата:", Left = 10, Top = 10, AutoSize = true };
            TextBox box = new TextBox() { Left = 10, Top = 30, Width = 260, UseSystemPasswordChar = true };
            Button ok = new Button() { Text = "OK", Left = 110, Top = 60, DialogResult = DialogResult.OK };
            Button cancel = new Button() { Text = "Отмена", Left = 195, Top = 60, DialogResult = DialogResult.Cancel };
            form.Controls.AddRange(new System.Windows.Forms.Control[] { label, box, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            return form.ShowDialog(view) == DialogResult.OK ? box.Text : null;
        }

        /// <summary>
        /// Signs the document as it would be saved with a detached CMS signature. Returns the
        /// reason when nothing was signed, else null.
        /// </summary>
        public string Sign(string certificateFile, string password)
        {
            X509Certificate2 certificate;
            try
            {
                certificate = new X509Certificate2(certificateFile, password);
            }
            catch (CryptographicException)
            {
                return "Неверный пароль или файл сертификата";
            }
            if (!certificate.HasPrivateKey)
                return "Сертификат не содержит закрытого ключа";
            byte[] document = SerializeDocument();
            SignedCms cms = new SignedCms(new ContentInfo(document), true);
            cms.ComputeSignature(new CmsSigner(certificate));
            signedDocument = document;
            signature = cms.Encode();
            return null;
        }

        /// <summary>
        /// Writes one zip file with the document and, when it was signed as it is, its signature.
        /// </summary>
        public void SavePacket(string path)
        {
            string dir = Path.Combine(Config.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string name = string.IsNullOrEmpty(fileName) ? Report.SerializingTag : Path.GetFileNameWithoutExtension(fileName);
            byte[] document = SerializeDocument();
            File.WriteAllBytes(Path.Combine(dir, name + ".xtdd"), document);
            if (signature != null && document.SequenceEqual(signedDocument))
                File.WriteAllBytes(Path.Combine(dir, name + ".xtdd.sig"), signature);
            if (File.Exists(path))
                File.Delete(path);
            ZipFile.CreateFromDirectory(dir, path);
        }
    }
}
