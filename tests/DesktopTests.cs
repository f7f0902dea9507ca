using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using TValueApp.Desktop;
using TValueApp.Desktop.Properties;
using TValueApp.Desktop.Utilities;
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
        public void LogFile_PrinterSection_WithNoPrinterInstalled_SaysSoInsteadOfThrowing()
        {
            // Program.Main writes the log file first, outside any catch; this machine has no
            // printer. The section is private to Logging, so it is reached by name.
            MethodInfo section = typeof(Logging).GetMethod("GetPrinterInformation", BindingFlags.NonPublic | BindingFlags.Static);

            string info = (string)section.Invoke(null, null);

            Assert.Contains("Printer Information", info);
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

        [Fact]
        public void RecentFiles_PastTheCapOf50_DropTheOldestUnpinnedAndKeepThePinned()
        {
            // The program's settings provider logs its folder's Windows access rules, which Mono
            // cannot read, so the settings are kept in memory here.
            foreach (SettingsProperty property in Settings.Default.Properties)
                property.Provider = new MemorySettingsProvider();
            var pinned = new RecentFileInfo { FilePath = "Loans", FileName = "Pinned.TV6", IsPinned = true, LastAccess = new DateTime(2020, 1, 1) };
            Settings.Default.RecentFiles = new RecentFilesSerializableObservableCollection { pinned };
            var vm = new RecentFilesVM();

            for (int i = 0; i < 51; i++)
                vm.AddRecent(Path.Combine("Loans", "Loan" + i + ".TV6"));

            Assert.Equal(50, Settings.Default.RecentFiles.Count);
            Assert.Contains(pinned, Settings.Default.RecentFiles);
            Assert.DoesNotContain(Settings.Default.RecentFiles, f => f.FileName == "Loan0.TV6");
            Assert.Contains(Settings.Default.RecentFiles, f => f.FileName == "Loan50.TV6");
        }

        private class MemorySettingsProvider : SettingsProvider
        {
            public override string ApplicationName { get; set; }

            public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
            {
                var values = new SettingsPropertyValueCollection();
                foreach (SettingsProperty property in properties)
                    values.Add(new SettingsPropertyValue(property));
                return values;
            }

            public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
            {
            }
        }
    }
}
