/*
 * Tests on filling in the form: editors and model fields kept in step, value limits, the combo's
 * dictionary, fields that copy a source, and sections and pages shown or hidden by a checkbox or a
 * combo. It also covers links that open a page and the optional page's create and clear buttons.
 * MoreOnTheOptionalPage is passed to Session as its change step. It alters the freshly loaded
 * report before the mediator and view are built, so the extra controls exist when pages are first
 * laid out. Handlers counts subscribers on a control's PropertyChanged event, showing that
 * reloading pages leaves no extra subscriptions behind.
 */
using System;
using System.Linq;
using System.Reflection;
using DevExpress.XtraEditors;
using torbetra.Common;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;
using Xunit;

namespace Editor.Tests
{
    public class FillingTests
    {
        /// <summary>
        /// The sample model with, on the optional page, a flag that copies "Есть филиалы", a
        /// section shown while there are no branches inside a plain section, and a section for the
        /// third activity; the branches' page stands in the branches' section.
        /// </summary>
        private static void MoreOnTheOptionalPage(Report report)
        {
            BaseControl hasBranches = ReportUtils.GetControlByName(report, "HasBranches");
            Page optional = (Page)ReportUtils.GetControlByName(report, "Page_Optional");
            // The copy takes its value from HasBranches through SourceControlName.
            optional.AddChildren(new SimpleEdit() { Name = "CopyOfBranches", DataType = SimpleDataType.Bool, SourceControlName = "HasBranches" }, report);
            MetaConrol outer = new MetaConrol() { Name = "OuterSection", Visible = true };
            optional.AddChildren(outer, report);
            // IsChecked False makes this section visible while HasBranches is unchecked, the
            // opposite of BranchSection, and nesting it in OuterSection tests a section inside a
            // plain section.
            outer.AddChildren(new MetaConrol() { Name = "NoBranchSection", ListControl = hasBranches, IsChecked = Check_State.False }, report);
            // A combo-type section tied to Activity, shown only for the items listed in Items,
            // here code "03".
            MetaConrol third = new MetaConrol() { Name = "ThirdSection", type = TypeControl.combo, ListControl = ReportUtils.GetControlByName(report, "Activity") };
            third.Items.Add("03");
            optional.AddChildren(third, report);
            Page branches = (Page)ReportUtils.GetControlByName(report, "Page_Branches");
            // Page_Branches is taken off the report root and put inside BranchSection, so the page
            // now hangs under a section rather than the report.
            report.Children.Remove(branches);
            ReportUtils.GetControlByName(report, "BranchSection").AddChildren(branches, report);
        }

        private static int Handlers(BaseControl control)
        {
            // Reads the private PropertyChanged delegate field by reflection and returns how many
            // handlers its invocation list holds.
            return ((Delegate)typeof(BaseControl).GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control)).GetInvocationList().Length;
        }

        [Fact]
        public void EditorAndModelFieldFollowEachOtherAndAnEditMarksTheReportChanged()
        {
            Session s = new Session();
            var edit = s.Editor<torbetraBaseEdit>("Anketa", "OrgName");
            // ReportChange is cleared first so the assertion below proves the single edit set it.
            s.Report.ReportChange = false;
            edit.EditValue = "ООО Ромашка";
            Assert.Equal("ООО Ромашка", s.Control<SimpleEdit>("OrgName").EditValue);
            Assert.True(s.Report.ReportChange);

            // The reverse direction: a value set on the model control appears in its editor.
            s.Control<SimpleEdit>("Capital").EditValue = 1500.5m;
            Assert.Equal(1500.5m, s.Editor<torbetraBaseEdit>("Anketa", "Capital").EditValue);
        }

        [Fact]
        public void NumericFieldsKeepTheirLimitsAndTextFieldItsLength()
        {
            Session s = new Session();
            // Staff is capped at 10000: entering 20000 stores 10000, and 12.6 is rounded to the
            // whole number 13.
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
            // The combo lists the three dictionary codes in order and starts on "02".
            Assert.Equal(new[] { "01", "02", "03" }, combo.Items.Items.Select(i => i.Code));
            Assert.Equal("02", ((DictionaryListItem)combo.EditValue).Code);
            // Editor and model hold the very same item object, not an equal copy.
            Assert.Same(combo.EditValue, s.Control<ComboBox>("Activity").EditValue);
        }

        [Fact]
        public void FieldCopiesItsSourceAsTheSourceChanges()
        {
            Session s = new Session();
            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = "ООО Ромашка";
            Assert.Equal("ООО Ромашка", s.Control<SimpleEdit>("ShortName").EditValue);
            Assert.Equal("ООО Ромашка", s.Editor<torbetraBaseEdit>("Anketa", "ShortName").EditValue);

            // An empty document name opens a new document of the model, with MoreOnTheOptionalPage
            // applied to the report first.
            Session m = new Session("", MoreOnTheOptionalPage);
            m.Editor<torbetraBaseEdit>("Anketa", "HasBranches").EditValue = true;
            // HasBranches is set before the optional page is built, so the copy must pick up the
            // source's current value when its page loads.
            m.View.LoadPage(m.Control<Page>("Page_Optional"));
            Assert.Equal(true, m.Control<SimpleEdit>("CopyOfBranches").EditValue);
            Assert.Equal(true, m.Editor<torbetraBaseEdit>("Page_Optional", "CopyOfBranches").EditValue);
        }

        [Fact]
        public void CheckboxAndComboShowAndHideTheirSectionsAndPages()
        {
            Session s = new Session();
            var branchPage = s.Control<Page>("Page_Branches");
            // While HasBranches is unchecked, both the section and the tree item of the page
            // inside it are hidden.
            Assert.False(s.Control<MetaConrol>("BranchSection").Visible);
            Assert.False(branchPage.tlItem.Visible);

            s.Editor<torbetraBaseEdit>("Anketa", "HasBranches").EditValue = true;
            Assert.True(s.Control<MetaConrol>("BranchSection").Visible);
            Assert.True(branchPage.tlItem.Visible);
            s.Editor<torbetraBaseEdit>("Anketa", "HasBranches").EditValue = false;
            Assert.False(s.Control<MetaConrol>("BranchSection").Visible);
            Assert.False(branchPage.tlItem.Visible);

            var combo = s.Editor<torbetraComboBoxEdit>("Anketa", "Activity");
            // Item 0 (code "01") shows TradeSection; item 2 (code "03") hides it again.
            combo.EditValue = combo.Items.Items[0];
            Assert.True(s.Control<MetaConrol>("TradeSection").Visible);
            combo.EditValue = combo.Items.Items[2];
            Assert.False(s.Control<MetaConrol>("TradeSection").Visible);

            // Loading the root page and the optional page again must leave HasBranches with the
            // same number of PropertyChanged handlers, so reloading does not stack subscriptions.
            int handlers = Handlers(s.Control<SimpleEdit>("HasBranches"));
            s.View.LoadPage(s.Report);
            s.View.LoadPage(s.Control<Page>("Page_Optional"));
            Assert.Equal(handlers, Handlers(s.Control<SimpleEdit>("HasBranches")));
        }

        [Fact]
        public void SectionsOnOtherPagesOrInRebuiltPagesAndPagesInSectionsFollowTheirOwnControl()
        {
            Session s = new Session("", MoreOnTheOptionalPage);
            // The view is shown so tree clicks and button clicks run as on screen; it is closed at
            // the end.
            s.View.Show();
            var hasBranches = s.Editor<torbetraBaseEdit>("Anketa", "HasBranches");
            hasBranches.EditValue = true;
            Assert.True(s.View.GetControl("Anketa", "BranchSection").Visible);
            var combo = s.Editor<torbetraComboBoxEdit>("Anketa", "Activity");
            combo.EditValue = combo.Items.Items[0];
            Assert.True(s.View.GetControl("Anketa", "TradeSection").Visible);

            // Create, clear and create again rebuild the optional page, and NoBranchSection in the
            // rebuilt page must still follow HasBranches: hidden while true, shown after false.
            s.View.tlControls.ClickNode(s.Control<Page>("Page_Optional").tlItem);
            s.View.CreatePageButton.PerformClick();
            s.View.ClearPageButton.PerformClick();
            s.View.CreatePageButton.PerformClick();
            Assert.False(s.View.GetControl("Page_Optional", "NoBranchSection").Visible);
            hasBranches.EditValue = false;
            Assert.True(s.View.GetControl("Page_Optional", "NoBranchSection").Visible);
            s.View.Close();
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
            // A page not yet created offers only the create button; after creating, only the clear
            // button is enabled.
            Assert.False(s.View.IsLoadPage(page));
            Assert.True(s.View.CreatePageButton.Enabled);
            Assert.False(s.View.ClearPageButton.Enabled);

            s.View.CreatePageButton.PerformClick();
            Assert.True(s.View.IsLoadPage(page));
            Assert.False(s.View.CreatePageButton.Enabled);
            Assert.True(s.View.ClearPageButton.Enabled);
            s.Editor<torbetraBaseEdit>("Page_Optional", "Notes").EditValue = "заметка";

            // Clearing unloads the page and drops the values its fields held, so Notes goes back
            // to null.
            s.View.ClearPageButton.PerformClick();
            Assert.False(s.View.IsLoadPage(page));
            Assert.Null(s.Control<SimpleEdit>("Notes").EditValue);
            Assert.True(s.View.CreatePageButton.Enabled);
            s.View.Close();
        }
    }
}
