using System.Linq;
using DevExpress.XtraEditors;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;
using Xunit;

namespace Editor.Tests
{
    public class FillingTests
    {
        [Fact]
        public void EditorAndModelFieldFollowEachOtherAndAnEditMarksTheReportChanged()
        {
            Session s = new Session();
            var edit = s.Editor<torbetraBaseEdit>("Anketa", "OrgName");
            s.Report.ReportChange = false;
            edit.EditValue = "ООО Ромашка";
            Assert.Equal("ООО Ромашка", s.Control<SimpleEdit>("OrgName").EditValue);
            Assert.True(s.Report.ReportChange);

            s.Control<SimpleEdit>("Capital").EditValue = 1500.5m;
            Assert.Equal(1500.5m, s.Editor<torbetraBaseEdit>("Anketa", "Capital").EditValue);
        }

        [Fact]
        public void NumericFieldsKeepTheirLimitsAndTextFieldItsLength()
        {
            Session s = new Session();
            s.Editor<torbetraBaseEdit>("Anketa", "Staff").EditValue = 20000;
            Assert.Equal(10000m, s.Control<SimpleEdit>("Staff").EditValue);
            s.Editor<torbetraBaseEdit>("Anketa", "Staff").EditValue = 12.6m;
            Assert.Equal(13m, s.Control<SimpleEdit>("Staff").EditValue);
            Assert.Equal(100, s.Editor<torbetraTextEdit>("Anketa", "OrgName").MaxLength);
        }

        [Fact]
        public void ComboListsItsDictionaryAndStartsOnItsDefault()
        {
            Session s = new Session();
            var combo = s.Editor<torbetraComboBoxEdit>("Anketa", "Activity");
            Assert.Equal(new[] { "01", "02", "03" }, combo.Items.Items.Select(i => i.Code));
            Assert.Equal("02", ((DictionaryListItem)combo.EditValue).Code);
            Assert.Same(combo.EditValue, s.Control<ComboBox>("Activity").EditValue);
        }

        [Fact]
        public void FieldCopiesItsSourceAsTheSourceChanges()
        {
            Session s = new Session();
            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = "ООО Ромашка";
            Assert.Equal("ООО Ромашка", s.Control<SimpleEdit>("ShortName").EditValue);
            Assert.Equal("ООО Ромашка", s.Editor<torbetraBaseEdit>("Anketa", "ShortName").EditValue);
        }

        [Fact]
        public void CheckboxAndComboShowAndHideTheirSectionsAndPages()
        {
            Session s = new Session();
            var branchPage = s.Control<Page>("Page_Branches");
            Assert.False(s.Control<MetaConrol>("BranchSection").Visible);
            Assert.False(branchPage.tlItem.Visible);

            s.Editor<torbetraBaseEdit>("Anketa", "HasBranches").EditValue = true;
            Assert.True(s.Control<MetaConrol>("BranchSection").Visible);
            Assert.True(branchPage.tlItem.Visible);
            s.Editor<torbetraBaseEdit>("Anketa", "HasBranches").EditValue = false;
            Assert.False(s.Control<MetaConrol>("BranchSection").Visible);
            Assert.False(branchPage.tlItem.Visible);

            var combo = s.Editor<torbetraComboBoxEdit>("Anketa", "Activity");
            combo.EditValue = combo.Items.Items[0];
            Assert.True(s.Control<MetaConrol>("TradeSection").Visible);
            combo.EditValue = combo.Items.Items[2];
            Assert.False(s.Control<MetaConrol>("TradeSection").Visible);
        }

        [Fact]
        public void LinkShowsItsPage()
        {
            Session s = new Session();
            var link = s.Editor<torbetraLinkEdit>("Anketa", "LinkToGrids");
            ((HyperLinkEdit)link.Editor).PerformClick();
            Assert.Equal("Page_Grids", s.View.CurrentPage.Name);
        }

        [Fact]
        public void OptionalPageIsCreatedThenClearedByItsButtons()
        {
            Session s = new Session();
            s.View.Show();
            var page = s.Control<Page>("Page_Optional");
            s.View.tlControls.ClickNode(page.tlItem);
            Assert.False(s.View.IsLoadPage(page));
            Assert.True(s.View.CreatePageButton.Enabled);
            Assert.False(s.View.ClearPageButton.Enabled);

            s.View.CreatePageButton.PerformClick();
            Assert.True(s.View.IsLoadPage(page));
            Assert.False(s.View.CreatePageButton.Enabled);
            Assert.True(s.View.ClearPageButton.Enabled);
            s.Editor<torbetraBaseEdit>("Page_Optional", "Notes").EditValue = "заметка";

            s.View.ClearPageButton.PerformClick();
            Assert.False(s.View.IsLoadPage(page));
            Assert.Null(s.Control<SimpleEdit>("Notes").EditValue);
            Assert.True(s.View.CreatePageButton.Enabled);
            s.View.Close();
        }
    }
}
