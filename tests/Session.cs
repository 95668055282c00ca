using System;
using System.Globalization;
using System.IO;
using System.Threading;
using torbetra.Common;
using torbetra.Common.ControlModel;
using torbetra.Common.Mediator;
using torbetra.Common.View;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Editor.Tests
{
    /// <summary>
    /// Starts the editor as EditorApp does: the settings and models as Program loads them, then an
    /// EditorView with its EditorMediator on the sample model, changed first by change if given.
    /// </summary>
    public class Session
    {
        public EditorView View;
        public EditorMediator Mediator;

        public static string ModelPath
        {
            get { return Path.Combine(torbetra.Utils.Config.GetAppPath(), "Models", "Anketa.xml"); }
        }

        static Session()
        {
            AppGlobal.Instance.Config.Load();
            AppGlobal.Instance.OrganizationConfig.Load();
            EditorMediator.ImportModels();
        }

        public Session(string document = "", Action<Report> change = null)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            View = new EditorView();
            Report report = EditorMediator.LoadModel(ModelPath);
            if (change != null)
                change(report);
            Mediator = new EditorMediator(View, report, document);
        }

        public Report Report
        {
            get { return Mediator.Report; }
        }

        public T Control<T>(string name) where T : BaseControl
        {
            return (T)ReportUtils.GetControlByName(Report, name);
        }

        /// <summary>
        /// Clicks the ribbon's button with this caption.
        /// </summary>
        public void Click(string caption)
        {
            foreach (DevExpress.XtraBars.BarItem item in View.Ribbon.Items)
                if (item.Caption == caption)
                    item.PerformClick();
        }

        /// <summary>
        /// The editor of a control of a loaded page.
        /// </summary>
        public T Editor<T>(string page, string name) where T : System.Windows.Forms.Control
        {
            return (T)View.GetControl(page, name);
        }
    }
}
