using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using torbetra.Common.Mediator;

namespace torbetra.Common
{
    static class Program
    {
        /// <summary>
        /// Loads the settings, registers the models of the Models folder and opens the editor on
        /// the first model, or on the document given as the argument.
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
            if (AppGlobal.Instance.Config.ListModelInfo.Count == 0)
            {
                MessageBox.Show("В папке моделей нет ни одной модели данных", "Ошибка");
                return;
            }
            EditorApp app = new EditorApp(EditorMediator.LoadModel(AppGlobal.Instance.Config.ListModelInfo[0].Path));
            if (args.Length > 0)
                app.GetMainForm(args[0]).ShowDialog();
            else
                app.Run();
        }
    }
}
