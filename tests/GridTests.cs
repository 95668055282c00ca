/*
 * Tests on the grids: cell formulas recomputed on entry, formulas that reference named cells or
 * whole columns of added rows, and added pages that copy a template page and fill a row of their
 * grid. Values are typed as strings with SetCellByUser, so they pass through the same parsing as
 * user input under ru-RU. NamesThatHoldOneAnother renames cells and sets formulas on the loaded
 * report before the mediator is built.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using torbetra.Common;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;
using Xunit;

namespace Editor.Tests
{
    public class GridTests
    {
        [Fact]
        public void EnteringCellsRecomputesFormulasIncludingOneOverAnotherFormula()
        {
            Session s = new Session();
            var grid = s.Editor<torbetraGrid>("Page_Grids", "Balance");
            Assert.Equal("Выручка", grid.gv.GetRowCellValue(0, "BalName"));
            grid.gv.SetCellByUser(0, "BalValue", "100");
            grid.gv.SetCellByUser(1, "BalValue", "40");
            // With 100 and 40 entered, row 2 is 60 and row 3 is 140. Row 4 is not a whole number,
            // so it is compared after rounding to two places (42.86).
            Assert.Equal(60m, Convert.ToDecimal(grid.gv.GetRowCellValue(2, "BalValue")));
            Assert.Equal(140m, Convert.ToDecimal(grid.gv.GetRowCellValue(3, "BalValue")));
            Assert.Equal(42.86m, Math.Round(Convert.ToDecimal(grid.gv.GetRowCellValue(4, "BalValue")), 2));
            // The computed value is written back to the model's grid cell as well as shown in the
            // view.
            Assert.Equal(60m, Convert.ToDecimal(s.Control<Grid>("Balance").Rows[2].Cells[1].EditValue));
        }

        /// <summary>
        /// The balance with its value cells named B10, summa and B1, where B1 = B10-summa, then
        /// max(B10:summa) and B1/B10*100; both sales totals sum(Amount).
        /// </summary>
        private static void NamesThatHoldOneAnother(Report report)
        {
            // Takes the value cell (index 1) of each balance row. The names are chosen so that B1
            // is a prefix of B10, which checks that formulas match whole names only.
            GridCellItem[] b = ((Grid)ReportUtils.GetControlByName(report, "Balance")).Rows.Select(r => r.Cells[1]).ToArray();
            b[0].Name = "B10";
            b[1].Name = "summa";
            b[2].Name = "B1";
            b[2].FormulaForCalculating = "B10-summa";
            b[3].FormulaForCalculating = "max(B10:summa)";
            b[4].FormulaForCalculating = "B1/B10*100";
            ((Grid)((MetaGrid)ReportUtils.GetControlByName(report, "Sales")).Tables[1]).Rows[1].Cells[1].FormulaForCalculating = "sum(Amount)";
        }

        [Fact]
        public void FormulasTakeWholeNamesMaxOverARangeAndTheSameTextInTwoCells()
        {
            Session s = new Session("", NamesThatHoldOneAnother);
            var grid = s.Editor<torbetraGrid>("Page_Grids", "Balance");
            // CheckFormula is called twice with the same text, and it must accept it both times.
            Assert.True(grid.CalculationHelper.CheckFormula("B10-summa", s.Control<Grid>("Balance")));
            Assert.True(grid.CalculationHelper.CheckFormula("B10-summa", s.Control<Grid>("Balance")));
            grid.gv.SetCellByUser(0, "BalValue", "100");
            grid.gv.SetCellByUser(1, "BalValue", "40");
            // From B10 = 100 and summa = 40: B1 = 100 − 40 = 60, max(B10:summa) = max(100, 40) =
            // 100, and B1/B10*100 = 60/100*100 = 60.
            Assert.Equal(new[] { 60m, 100m, 60m }, new[] { 2, 3, 4 }.Select(r => Convert.ToDecimal(grid.gv.GetRowCellValue(r, "BalValue"))));

            var rows = s.Editor<torbetraGridAddedRow>("Page_Grids", "SalesRows");
            var totals = s.Editor<torbetraGrid>("Page_Grids", "SalesTotal");
            rows.AddRow();
            rows.gv.SetCellByUser(0, "Amount", "15");
            // One added row with Amount 15 gives 15 in both total rows, since both sum the Amount
            // column.
            Assert.Equal(new[] { 15m, 15m }, new[] { 0, 1 }.Select(r => Convert.ToDecimal(totals.gv.GetRowCellValue(r, "TotValue"))));
        }

        [Fact]
        public void AddedRowsFeedAColumnFormulaAndDeletingARowRecomputesIt()
        {
            Session s = new Session();
            var rows = s.Editor<torbetraGridAddedRow>("Page_Grids", "SalesRows");
            var totals = s.Editor<torbetraGrid>("Page_Grids", "SalesTotal");
            rows.AddRow();
            rows.AddRow();
            Assert.Equal(2, rows.gv.RowCount);
            rows.gv.SetCellByUser(0, "Amount", "10,5");
            rows.gv.SetCellByUser(1, "Amount", "15");
            // 10,5 + 15 = 25.5 (comma as decimal separator under ru-RU); after deleting row 0 only
            // the 15 row is summed.
            Assert.Equal(25.5m, Convert.ToDecimal(totals.gv.GetRowCellValue(0, "TotValue")));
            rows.DeleteRow(0);
            Assert.Equal(15m, Convert.ToDecimal(totals.gv.GetRowCellValue(0, "TotValue")));
        }

        [Fact]
        public void AddedPageIsACopyWhoseFieldsFillItsRowAndDeletingDropsBoth()
        {
            Session s = new Session();
            var pages = s.Editor<torbetraGridAddedPage>("Page_Grids", "Offices");
            var grid = s.Control<GridAddedPage>("Offices");
            Page first = pages.NewPage();
            Page second = pages.NewPage();
            // Children[0] of the grid is the template page, and each page's fields point back to
            // their own page as parent.
            Assert.Same(grid.Children[0], grid.Children[0].Children[0].Parent);
            Assert.Same(second, second.Children[0].Parent);
            // Added pages are numbered from 1 and their tree items sit under the Page_Grids node.
            Assert.Equal("Office$1", first.Name);
            Assert.Same(s.Control<Page>("Page_Grids").tlItem, first.tlItem.ParentNode);

            s.View.tlControls.ClickNode(second.tlItem);
            s.Editor<torbetraBaseEdit>("Office$2", "OfficeName$2").EditValue = "Центральный";
            s.Editor<torbetraBaseEdit>("Office$2", "OfficeStaff$2").EditValue = 12;
            DataTable dt = (DataTable)pages.gc.DataSource;
            Assert.Equal("Центральный", dt.Rows[1]["OfficeName"]);
            // The grid's DataTable keeps the staff count entered in the page's field as the string
            // "12".
            Assert.Equal("12", dt.Rows[1]["OfficeStaff"]);
            // The value lands only on the second page; the same field on the first page stays
            // null.
            Assert.Equal("Центральный", second.Children[2].EditValue);
            Assert.Null(first.Children[2].EditValue);

            // Index 0 counts added pages, not the template, so this deletes the first added page
            // together with its DataTable row and tree item.
            pages.DeletePage(0);
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal(new BaseControl[] { grid.Children[0], second }, grid.Children);
            Assert.DoesNotContain(first.tlItem, s.Control<Page>("Page_Grids").tlItem.Nodes);
            Assert.Contains(second.tlItem, s.Control<Page>("Page_Grids").tlItem.Nodes);

            // A clone's Page is its own first child, not the original grid's template.
            GridAddedPage copy = (GridAddedPage)grid.Clone();
            Assert.Same(copy.Children[0], copy.Page);
            Assert.Same(grid.Children[0], grid.Page);
        }
    }
}
