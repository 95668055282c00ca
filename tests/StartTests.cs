/*
 * Starts an editor Session and checks what it shows first: the tree root carries the report, its
 * children carry the three model pages in order, and the first page's editors have the expected
 * types. Clicking a node then moves the current page and caption.
 */
using System.Linq;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;
using Xunit;

namespace Editor.Tests
{
    public class StartTests
    {
        [Fact]
        public void TreeHoldsModelPagesAndFirstPageHoldsItsEditors()
        {
            Session s = new Session();
            var root = s.View.tlControls.Nodes[0];
            Assert.Same(s.Report, root.Tag);
            Assert.Equal(new[] { "Page_Branches", "Page_Grids", "Page_Optional" }, root.Nodes.Select(n => ((Page)n.Tag).Name));
            // Page_Branches starts hidden, and the report itself is current rather than a page.
            Assert.False(root.Nodes[0].Visible);
            Assert.Same(s.Report, s.View.CurrentPage);
            Assert.IsType<torbetraTextEdit>(s.Editor<torbetraBaseEdit>("Anketa", "OrgName"));
            Assert.IsType<torbetraComboBoxEdit>(s.Editor<torbetraBaseEdit>("Anketa", "Activity"));

            s.View.tlControls.ClickNode(root.Nodes[1]);
            Assert.Equal("Page_Grids", s.View.CurrentPage.Name);
            Assert.Equal("Таблицы", s.View.PageCaption);
            Assert.IsType<torbetraGrid>(s.Editor<System.Windows.Forms.Control>("Page_Grids", "Balance"));
        }
    }
}
