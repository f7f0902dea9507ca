using TValueApp.Desktop.Properties;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;
using Xunit;

namespace TValue.Tests
{
    /// <summary>What the desktop exe's build must give the code that reads its own assembly.</summary>
    public class DesktopTests
    {
        [Fact]
        public void SettingsFile_IsTheOneLoggingReadsAndResetDeletes()
        {
            // The provider names the file after its assembly; Logging and OptionsVM.ResetOptions
            // name "TValueApp.config" outright.
            Assert.Equal("TValueApp.config", new CustomProvider().GetSettingsFilename());
        }

        [Fact]
        public void InfoPage_ReadsProductCompanyVersionAndCopyrightFromTheExe()
        {
            // Each property dereferences its assembly attribute without a null check.
            var info = new InfoVM(null, null);

            Assert.Equal("EllaLin Software", info.CompanyName);
            Assert.False(string.IsNullOrEmpty(info.ProductName));
            Assert.False(string.IsNullOrEmpty(info.Version));
            Assert.False(string.IsNullOrEmpty(info.Copyright));
        }
    }
}
