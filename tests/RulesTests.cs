/*
 * Checks that renaming a control to a name another control of the report holds throws
 * ArgumentException and leaves the old name, while re-setting its own name is accepted.
 */
using System;
using torbetra.Common.ControlModel;
using Xunit;

namespace Editor.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ANameThatAnotherControlOfTheReportHasIsRefused()
        {
            Session s = new Session();
            SimpleEdit inn = s.Control<SimpleEdit>("Inn");
            Assert.Throws<ArgumentException>(() => inn.Name = "OrgName");
            Assert.Equal("Inn", inn.Name);
            inn.Name = "Inn";
        }
    }
}
