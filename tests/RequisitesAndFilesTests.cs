/*
 * Tests that organization requisites kept by OrganizationDataForm are saved, read back and used as
 * a field default when a page is built. They also test that an attached file is listed in the view
 * and its bytes survive saving and opening as Base64 in the document. The requisites test clears
 * the saved list in finally so later sessions start without those defaults.
 */
using System;
using System.IO;
using System.Windows.Forms;
using torbetra.Common;
using torbetra.Common.Control;
using torbetra.Common.View;
using Xunit;

namespace Editor.Tests
{
    public class RequisitesAndFilesTests
    {
        [Fact]
        public void KeptRequisitesReachAFieldDefaultWhenItsPageIsBuilt()
        {
            OrganizationDataForm form = new OrganizationDataForm();
            form.Boxes[0].Text = "7701234567";
            // Box 8 is stored under the name ФИОРуководителя; a new form reads it back into the
            // same box.
            form.Boxes[8].Text = "Иванов И. И.";
            form.Apply();
            try
            {
                OrganizationDataConfig saved = new OrganizationDataConfig();
                saved.Load();
                Assert.Contains(saved.ListOrganizationDataInfo, i => i.Name == "ФИОРуководителя" && i.Data == "Иванов И. И.");
                Assert.Equal("Иванов И. И.", new OrganizationDataForm().Boxes[8].Text);

                Session s = new Session();
                // The value of box 0 becomes the default of the Inn field when a new session
                // builds the page.
                Assert.Equal("7701234567", s.Editor<torbetraBaseEdit>("Anketa", "Inn").EditValue);
            }
            finally
            {
                AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo.Clear();
                AppGlobal.Instance.OrganizationConfig.Save();
            }
        }

        [Fact]
        public void AttachedFileIsListedAndItsBytesSurviveSaveAndOpen()
        {
            Session s = new Session();
            Assert.Equal(DevExpress.XtraBars.BarItemVisibility.Always, s.View.AttachFileButton.Visibility);
            string attached = Path.Combine(Path.GetTempPath(), "scan.bin");
            byte[] bytes = { 0, 1, 2, 254, 255 };
            File.WriteAllBytes(attached, bytes);
            s.Mediator.AttachFile(attached);
            Assert.Equal("scan.bin", s.View.FlowPanel.Controls[0].Text);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xtdd");
            s.Mediator.SaveDocument(file);
            Session o = new Session(file);
            var kept = Assert.Single(o.Report.File);
            Assert.Equal("scan.bin", kept.Name);
            // The attachment is kept in the document as Base64 and must decode to the exact bytes
            // written.
            Assert.Equal(bytes, Convert.FromBase64String(kept.Data));
            Assert.Equal("scan.bin", o.View.FlowPanel.Controls[0].Text);
        }
    }
}
