/*
 * Tests on the model registry and on starting a new document. The first test puts a text file, a
 * copy of the sample model with one default value changed to another type, and a registration of a
 * missing file into the models setup. It then runs the import twice and reloads the saved
 * registry, which must hold the sample model exactly once at its own path. The second test checks
 * that the "Создать" ribbon button replaces the report with a fresh one of the same model.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using torbetra.Common;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;
using torbetra.Common.Mediator;
using Xunit;

namespace Editor.Tests
{
    public class ModelTests
    {
        [Fact]
        public void RefreshingTwiceRegistersTheModelOnceAndPassesOverOtherFilesAndDropsGoneOnes()
        {
            string junk = Path.Combine(AppGlobal.Instance.Config.ModelsPath, "notes.txt");
            File.WriteAllText(junk, "not a model");
            string foreign = Path.Combine(AppGlobal.Instance.Config.ModelsPath, "Foreign.xml");
            // The copy differs from the sample model only in that the OrganizationDataItem default
            // value is replaced by a TimeSpan value.
            File.WriteAllText(foreign, Regex.Replace(File.ReadAllText(Session.ModelPath), "<DefaultValue z:Type=\"[^\"]*OrganizationDataItem\".*?</DefaultValue>",
                "<DefaultValue z:Type=\"System.TimeSpan\" z:Assembly=\"0\">PT1H</DefaultValue>"));
            AppGlobal.Instance.Config.AddModel("Anketa", Path.Combine(AppGlobal.Instance.Config.ModelsPath, "Gone.xml"), "1.0", "Анкета организации");
            try
            {
                EditorMediator.ImportModels();
                EditorMediator.ImportModels();
            }
            finally
            {
                File.Delete(junk);
                File.Delete(foreign);
            }
            // A fresh ModelConfig reads the registry from its saved form, so this checks what the
            // import persisted rather than memory.
            ModelConfig saved = new ModelConfig();
            saved.Load();
            var model = Assert.Single(saved.ListModelInfo);
            Assert.Equal("Anketa", model.Name);
            Assert.Equal("1.0", model.Version);
            Assert.Equal("Анкета организации", model.Description);
            Assert.Equal(Session.ModelPath, model.Path);
        }

        [Fact]
        public void CreateStartsAnEmptyDocumentOfTheModel()
        {
            Session s = new Session();
            Report before = s.Report;
            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = "ООО Ромашка";
            s.Editor<torbetraGridAddedPage>("Page_Grids", "Offices").NewPage();

            s.Click("Создать");
            Assert.NotSame(before, s.Report);
            // The new report's root becomes the current page, the field is empty, Offices is back
            // to its template only and the tree lists the three pages in model order.
            Assert.Same(s.Report, s.View.CurrentPage);
            Assert.Null(s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue);
            Assert.Single(s.Control<GridAddedPage>("Offices").Children);
            Assert.Equal(new[] { "Page_Branches", "Page_Grids", "Page_Optional" }, s.View.tlControls.Nodes[0].Nodes.Select(n => ((Page)n.Tag).Name));
        }
    }
}
