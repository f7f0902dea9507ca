/*
 * Checks that the licence gate stays shut: passing true as the first argument of
 * CreateTValueDocument always throws, key files are refused, and licence-like values in a
 * workspace file are not picked up, while a document made with false still works. All three tests
 * share Workspace.SingletonInstance and the WorkspaceTest folder, and the "Workspace" collection
 * keeps xUnit from running them in parallel.
 */
using System;
using System.IO;
using EllaLinSoftware.TValue6Engine;
using Xunit;

namespace TValue.Tests
{
    /// <summary>The licence check: without a key nothing passes it.</summary>
    [Collection("Workspace")]
    public class LicenceTests : WorkspaceTest
    {
        [Fact]
        public void CreateTValueDocument_RefusesAParentWith220_AndMakesOtherDocuments()
        {
            // ThrowsAny accepts any exception type, so only the message text decides the outcome.
            Exception ex = Assert.ThrowsAny<Exception>(() => Workspace.SingletonInstance.CreateTValueDocument(true, true, 1));
            // Bootstrapper.ConfigureContainer looks for " 220]" in the outermost message.
            Assert.Contains(" 220]", ex.Message);

            // With false as the first argument the call succeeds and yields an empty matrix; the
            // document is disposed by hand because it is not in a using block.
            TValueDocument scratch = Workspace.SingletonInstance.CreateTValueDocument(false, true, 1);
            Assert.Equal(0, scratch.CashFlowMatrix.CashFlowLines.Count);
            scratch.Dispose();
        }

        [Fact]
        public void UpdateKeyFile_RefusesEveryKey_AndLeavesNoLicence()
        {
            string key = Path.Combine(folder, "written.key");
            // The file carries the kind of fields a licence would hold, so a refusal cannot come
            // from the file being empty or malformed.
            File.WriteAllText(key, "SERIALNUMBER=12345\r\nACTIVE=1\r\nEXPIRATION=Never\r\n");

            // 0, 1 and 2 are the codes InfoVM and RegisterDialogVM treat as an accepted key; the
            // path is null when the dialog hands on no file name.
            Assert.NotInRange(Workspace.SingletonInstance.UpdateKeyFile(key), 0, 2);
            Assert.NotInRange(Workspace.SingletonInstance.UpdateKeyFile(null), 0, 2);
            // After both key attempts the gate still refuses, so neither call left a licence
            // behind.
            Assert.ThrowsAny<Exception>(() => Workspace.SingletonInstance.CreateTValueDocument(true, true, 1));
        }

        [Fact]
        public void LicenceStringsAndSystemTags_AreAbsent_EvenWhenTheWorkspaceFileNamesThem()
        {
            File.WriteAllLines(Path.Combine(folder, "TValue6.wks"),
                new[] { "TValue 6 Workspace", "ACTIVE=1", "APRInfo=49398046", "EXPIRATION=Never", "Per=1" });
            Workspace workspace = Workspace.SingletonInstance;
            // The value is preset so the test can see that a false result leaves the ref argument
            // untouched.
            string value = "unchanged";

            Assert.NotEqual("1", workspace.DefaultCashFlowSettings.GetString("ACTIVE"));
            Assert.NotEqual("Never", workspace.DefaultCashFlowSettings.GetString("EXPIRATION"));
            Assert.False(Workspace.TagExistsWithValue("APRInfo", "49398046"));
            Assert.False(Workspace.TagGetSystemValue("Per", ref value));
            Assert.Equal("unchanged", value);
            Assert.ThrowsAny<Exception>(() => workspace.CreateTValueDocument(true, true, 1));
        }
    }
}
