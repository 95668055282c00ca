/*
 * Starts the editor. Each GetMainForm call makes a new EditorView and passes it, with the report
 * and a file name, to an EditorMediator; the parameterless form passes an empty file name. It then
 * wraps the view in a Splash form in editor mode, and Run shows that form modally.
 */
using System.Windows.Forms;

using torbetra.Common.View;
using torbetra.Common.ControlModel;
using torbetra.Common.Mediator;

namespace torbetra.Common
{
    public class EditorApp : IAnketaApp
    {

        private Report Report;

        public EditorApp(Report report)
        {
            Report = report;
        }

        public void Run()
        {
            this.GetMainForm().ShowDialog();
        }

        public Form GetMainForm()
        {
            EditorView editorView = new EditorView();

            // The mediator object is not kept here; only the Splash form built around the view is
            // returned.
            new EditorMediator(editorView, this.Report, "");
            return new View.Splash.Splash(editorView, ViewType.Editor);

        }

        

        public Form GetMainForm(string filename)
        {
            EditorView editorView = new EditorView();

           

          new EditorMediator(editorView, this.Report, filename);

          return new View.Splash.Splash(editorView, ViewType.Editor);
        }

    }
}
