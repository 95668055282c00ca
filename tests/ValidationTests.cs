/*
 * Runs ValidationCollection.Validate on a fresh Session's editors. With false it checks the
 * current page, and with true it checks the whole report, returning messages in a fixed order.
 */
using torbetra.Common.Control;
using torbetra.Common.Validator;
using Xunit;

namespace Editor.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Each message is a field caption and its rule's text. Empty belongs to OrgName, Mask to
        /// Inn, and OtherPage to a field on Page_Branches.
        /// </summary>
        private const string Empty = "Наименование организации: Значение должно быть установлено";
        private const string Mask = "ИНН: ИНН должен состоять из 10 или 12 цифр";
        private const string OtherPage = "Адрес головного филиала: Значение должно быть установлено";

        [Fact]
        public void PageCheckReportsEmptyAndOffMaskFieldsUntilTheyAreCorrected()
        {
            Session s = new Session();
            s.Editor<torbetraBaseEdit>("Anketa", "Inn").EditValue = "123";
            // OrgName is left empty and the three-digit Inn breaks its rule, so two messages come
            // back in this order.
            Assert.Equal(new[] { Empty, Mask }, ValidationCollection.Validate(s.View.CurrentPage, false));

            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = "ООО Ромашка";
            s.Editor<torbetraBaseEdit>("Anketa", "Inn").EditValue = "770123456789";
            Assert.Empty(ValidationCollection.Validate(s.View.CurrentPage, false));
        }

        [Fact]
        public void WholeDocumentCheckReachesOtherShownPagesUntilTheirPanelOrTheDocumentGoes()
        {
            Session s = new Session();
            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = "ООО Ромашка";
            Assert.Empty(ValidationCollection.Validate(s.Report, true));

            // Setting HasBranches brings Page_Branches into the check.
            s.Editor<torbetraBaseEdit>("Anketa", "HasBranches").EditValue = true;
            Assert.Equal(new[] { OtherPage }, ValidationCollection.Validate(s.Report, true));

            // Disposing that panel removes its fields from the check.
            s.View.PagePanels.DisposePanel("Page_Branches");
            Assert.Empty(ValidationCollection.Validate(s.Report, true));

            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = null;
            // After ReInit nothing is reported, even with OrgName cleared.
            s.View.ReInit();
            Assert.Empty(ValidationCollection.Validate(s.Report, true));
        }
    }
}
