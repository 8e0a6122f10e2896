/*
 * Checks that UpgradeSettings survives a round trip through its ToString text into LoadSettings on
 * a fresh instance, and that malformed text leaves such an instance at its defaults. Saved
 * supplies the populated source instance for the round trip.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Upgrade;
using Xunit;

namespace Selvivik.Tests
{
    public class UpgradeSettingsTests
    {
        /// <summary>
        /// CompareRowsCount 500 and GetParameters false differ from the defaults asserted in the
        /// second test, so a load that silently did nothing would fail here.
        /// </summary>
        private static UpgradeSettings Saved()
        {
            return new UpgradeSettings
            {
                TimeOut = 90, ParallelUsers = 3, NoOfUsers = 2, CompareRowsCount = 500,
                DefaultFormat = "Excel2007", GetFilters = true, GetParameters = false,
                Data_ResultSet = ResultDataType.Summary, Report_Format = "pdf"
            };
        }

        [Fact]
        public void LoadSettingsRestoresWhatToStringSaved()
        {
            var loaded = new UpgradeSettings();
            loaded.LoadSettings(Saved().ToString());

            Assert.Equal(90, loaded.TimeOut);
            Assert.Equal(3, loaded.ParallelUsers);
            Assert.Equal(500, loaded.CompareRowsCount);
            Assert.Equal("Excel2007", loaded.DefaultFormat);
            Assert.True(loaded.GetFilters);
            Assert.False(loaded.GetParameters);
            Assert.Equal(ResultDataType.Summary, loaded.Data_ResultSet);
            Assert.Equal("pdf", loaded.Report_Format);
        }

        [Fact]
        public void BrokenSettingsLeaveTheDefaults()
        {
            var loaded = new UpgradeSettings();
            // The test expects LoadSettings not to throw on this text and to keep CompareRowsCount
            // at 10000 and GetParameters true.
            loaded.LoadSettings("{ not json");

            Assert.Equal(10000, loaded.CompareRowsCount);
            Assert.True(loaded.GetParameters);
        }
    }
}
