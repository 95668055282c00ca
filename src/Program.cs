using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using torbetra.Common.Mediator;

namespace torbetra.Common
{
    static class Program
    {
        /// <summary>
        /// Loads the settings, registers the models of the Models folder and opens the editor on
        /// the first registered model whose file exists, or on the document given as the argument.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The editor reads and writes numbers with a comma as the decimal separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AppGlobal.Instance.Config.Load();
            AppGlobal.Instance.OrganizationConfig.Load();
            EditorMediator.ImportModels();
            // A registered model whose file has since been removed is passed over.
            string modelPath = AppGlobal.Instance.Config.ListModelInfo.Find(m => File.Exists(m.Path)).Path;
            if (modelPath == null)
            {
                MessageBox.Show("В папке моделей нет ни одной модели данных", "Ошибка");
                return;
            }
            EditorApp app = new EditorApp(EditorMediator.LoadModel(modelPath));
            if (args.Length > 0)
                app.GetMainForm(args[0]).ShowDialog();
            else
                app.Run();
        }
    }
}
