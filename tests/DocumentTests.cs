/*
 * Checks that a filled-in document survives saving to a file and opening again, and that reading a
 * document into an already-changed form brings the form back to what the document holds. Fill sets
 * every kind of control of the sample model through its on-screen editor. That covers plain
 * fields, the combo, the three grid kinds, one added office page and the optional page.
 * PacketTests reuses Fill. The first test saves, checks the XML file, then opens it in a second
 * Session and reads each value back through the model controls.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using torbetra.Common.Control;
using torbetra.Common.ControlModel;
using torbetra.Common.Mediator;
using Xunit;

namespace Editor.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Fills every kind of control of the sample model.
        /// </summary>
        public static void Fill(Session s)
        {
            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = "ООО Ромашка";
            s.Editor<torbetraBaseEdit>("Anketa", "Inn").EditValue = "7701234567";
            s.Editor<torbetraBaseEdit>("Anketa", "RegDate").EditValue = new DateTime(2020, 3, 15);
            s.Editor<torbetraBaseEdit>("Anketa", "Staff").EditValue = 42;
            s.Editor<torbetraBaseEdit>("Anketa", "Capital").EditValue = 10000.5m;
            s.Editor<torbetraBaseEdit>("Anketa", "HasBranches").EditValue = true;
            s.Editor<torbetraBaseEdit>("Anketa", "BranchCount").EditValue = 3;
            var combo = s.Editor<torbetraComboBoxEdit>("Anketa", "Activity");
            // The first dictionary item has code "01"; the saved document is expected to give that
            // code back, and it also makes TradeSection visible.
            combo.EditValue = combo.Items.Items[0];
            s.Editor<torbetraBaseEdit>("Anketa", "TradeArea").EditValue = 250.75m;
            s.Editor<torbetraBaseEdit>("Page_Branches", "BranchAddress").EditValue = "Москва";

            var balance = s.Editor<torbetraGrid>("Page_Grids", "Balance");
            balance.gv.SetCellByUser(0, "BalValue", "100");
            balance.gv.SetCellByUser(1, "BalValue", "40");
            var sales = s.Editor<torbetraGridAddedRow>("Page_Grids", "SalesRows");
            sales.AddRow();
            sales.gv.SetCellByUser(0, "Product", "Чай");
            // "12,5" is written with a comma because Session sets the ru-RU culture, where the
            // comma is the decimal separator.
            sales.gv.SetCellByUser(0, "Amount", "12,5");
            sales.gv.SetCellByUser(0, "Qty", "3");
            var staffing = s.Editor<torbetraGridAddedRow>("Page_Grids", "Staffing");
            staffing.AddRow();
            staffing.gv.SetCellByUser(0, "PosName", "Директор");
            staffing.gv.SetCellByUser(0, "Salary", "90000");
            staffing.gv.SetCellByUser(0, "Hired", new DateTime(2019, 1, 10));
            staffing.gv.SetCellByUser(0, "FullTime", true);
            staffing.gv.SetCellByUser(0, "Kind", "03");

            // The first added page's editors carry the suffix "$1", so its fields are addressed as
            // "OfficeName$1" and "OfficeStaff$1" on the page's own name.
            Page office = s.Editor<torbetraGridAddedPage>("Page_Grids", "Offices").NewPage();
            s.View.LoadPage(office);
            s.Editor<torbetraBaseEdit>(office.Name, "OfficeName$1").EditValue = "Центральный";
            s.Editor<torbetraBaseEdit>(office.Name, "OfficeStaff$1").EditValue = 7;

            s.View.LoadPage(s.Control<Page>("Page_Optional"));
            s.Editor<torbetraBaseEdit>("Page_Optional", "Notes").EditValue = "заметка";
        }

        [Fact]
        public void SavedDocumentOpensWithEveryValueBack()
        {
            Session s = new Session();
            Fill(s);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xtdd");
            s.Mediator.SaveDocument(file);
            // Saving must leave the save button enabled, and a document opened from a file must
            // show it enabled too.
            Assert.True(s.View.SaveButton.Enabled);
            string xml = File.ReadAllText(file);
            Assert.StartsWith("<?xml", xml);
            // The root element carries the model's version "1.0", the version under which the
            // sample model is registered in ModelTests.
            Assert.Contains("<av:Anketa appVersion=\"1.0\"", xml);

            Session o = new Session(file);
            Assert.True(o.View.SaveButton.Enabled);
            Assert.Equal("ООО Ромашка", o.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue);
            // ShortName copies OrgName, so it comes back without ever being set.
            Assert.Equal("ООО Ромашка", o.Control<SimpleEdit>("ShortName").EditValue);
            Assert.Equal(new DateTime(2020, 3, 15), o.Control<SimpleEdit>("RegDate").EditValue);
            // Whole numbers set as int (42, 3, 7) are read back from SimpleEdit as decimal, so the
            // expected values are 42m, 3m and 7m.
            Assert.Equal(42m, o.Control<SimpleEdit>("Staff").EditValue);
            Assert.Equal(10000.5m, o.Control<SimpleEdit>("Capital").EditValue);
            Assert.Equal(true, o.Control<SimpleEdit>("HasBranches").EditValue);
            Assert.Equal(3m, o.Control<SimpleEdit>("BranchCount").EditValue);
            Assert.Equal("01", ((DictionaryListItem)o.Control<ComboBox>("Activity").EditValue).Code);
            Assert.Equal(250.75m, o.Control<SimpleEdit>("TradeArea").EditValue);
            Assert.True(o.Control<MetaConrol>("TradeSection").Visible);
            Assert.Equal("Москва", o.Control<SimpleEdit>("BranchAddress").EditValue);

            var balance = o.Editor<torbetraGrid>("Page_Grids", "Balance");
            Assert.Equal(100m, Convert.ToDecimal(balance.gv.GetRowCellValue(0, "BalValue")));
            // Row 2 was never typed in; 60 is its formula result from 100 and 40.
            Assert.Equal(60m, Convert.ToDecimal(balance.gv.GetRowCellValue(2, "BalValue")));
            var sales = o.Editor<torbetraGridAddedRow>("Page_Grids", "SalesRows");
            // Added-row grid cells come back with the column's own type: Amount as double 12.5 and
            // Qty as int 3, not as the typed strings.
            Assert.Equal(new object[] { "Чай", 12.5, 3 }, new[] { "Product", "Amount", "Qty" }.Select(c => sales.gv.GetRowCellValue(0, c)));
            var staffing = o.Editor<torbetraGridAddedRow>("Page_Grids", "Staffing");
            Assert.Equal(new object[] { "Директор", 90000.0, new DateTime(2019, 1, 10), true, "03" },
                new[] { "PosName", "Salary", "Hired", "FullTime", "Kind" }.Select(c => staffing.gv.GetRowCellValue(0, c)));

            var offices = o.Control<GridAddedPage>("Offices");
            // Two children means the template page at index 0 plus the one office added in Fill.
            Assert.Equal(2, offices.Children.Count);
            Assert.Equal("Центральный", offices.Children[1].Children[0].EditValue);
            Assert.Equal(7m, offices.Children[1].Children[1].EditValue);
            Assert.True(o.View.IsLoadPage(o.Control<Page>("Page_Optional")));
            Assert.Equal("заметка", o.Control<SimpleEdit>("Notes").EditValue);
        }

        [Fact]
        public void ReadingADocumentIntoTheFormLeavesAsManySheetsAsTheDocumentHolds()
        {
            Session s = new Session();
            var pages = s.Editor<torbetraGridAddedPage>("Page_Grids", "Offices");
            s.View.LoadPage(pages.NewPage());
            EditorViewSerializer serializer = new EditorViewSerializer();
            // The form is serialized with one added office page, then two more are added, so it
            // holds three while the stream holds one.
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(XmlWriter.Create(stream), s.View, s.Report, s.Report.SerialaizerConfig);
            pages.NewPage();
            pages.NewPage();

            // The stream is rewound so the reader starts at the written XML, and MoveToContent
            // places it on the root element before deserializing.
            stream.Position = 0;
            XmlReader reader = XmlReader.Create(stream);
            reader.MoveToContent();
            serializer.Deserialize(reader, s.View, s.Report);
            // The model, the grid's DataTable rows and the tree nodes under Page_Grids must all
            // shrink back to the single added page held in the stream.
            Assert.Equal(2, s.Control<GridAddedPage>("Offices").Children.Count);
            Assert.Equal(1, ((DataTable)pages.gc.DataSource).Rows.Count);
            Assert.Single(s.Control<Page>("Page_Grids").tlItem.Nodes);
        }
    }
}
