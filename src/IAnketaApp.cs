using System.Windows.Forms;

namespace torbetra.Common
{
    /// <summary>
    /// A program over one model: runs it, or gives its main form, optionally on a document.
    /// </summary>
    public interface IAnketaApp
    {
        void Run();
        Form GetMainForm();
        Form GetMainForm(string filename);
    }
}
