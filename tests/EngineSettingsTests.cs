/*
 * Checks the custom event groups and events, the workspace default settings, and their TValue6.wks
 * file. Tests change a document's CashFlowSettings, save them as defaults, and then simulate a
 * restart with Workspace.Reset, so that the next document reads the file afresh.
 * RemoveBlocksAsResetOptionsDoes edits that file the way the options page does for a reset. Other
 * tests cover the group limit, the removal rules, validation under the Canadian method, ID
 * allocation, the factory reset and the XML round trip. The "Workspace" collection keeps these
 * tests from running in parallel with other classes that share the workspace singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using Xunit;

namespace TValue.Tests
{
    /// <summary>Event groups and events, the workspace defaults and TValue6.wks.</summary>
    [Collection("Workspace")]
    public class EngineSettingsTests : WorkspaceTest
    {
        /// <summary>
        /// TValue6.wks is written into folder, so each test inspects and edits its own copy there.
        /// </summary>
        private string WksPath { get { return Path.Combine(folder, "TValue6.wks"); } }

        /// <summary>Starts the program again: the next document reads TValue6.wks afresh.</summary>
        private TValueDocument NewDocumentAfterRestart()
        {
            Workspace.Reset();
            return NewDocument();
        }

        [Fact]
        public void AddNewCustomEventGroup_StopsAtTheLimit_GroupZeroNotCounted()
        {
            TValueDocument doc = NewDocument();
            CashFlowSettings settings = doc.CashFlowSettings;

            // The factory settings hold one user group (Loans and Loan Payments) besides group 0.
            for (int i = 1; i < Global.MAX_CUST_EVT_GROUPS; i++)
                settings.AddNewCustomEventGroup("", TVCustomGroupType.DepositWithdrawal, true, true);

            // One more group is refused through AddNewCustomEventGroup.
            Assert.Throws<InvalidOperationException>(() => settings.AddNewCustomEventGroup("", TVCustomGroupType.LoanPayment, true, true));
            // Adding a group straight to the collection is refused too, with a message ending in a
            // bracketed code.
            Exception ex = Assert.Throws<InvalidOperationException>(() =>
                settings.CustomEventGroups.Add(new CustomEventGroup(ref doc, "Leases and Lease Payments", TVCustomGroupType.LoanPayment, true, true, false)));
            Assert.EndsWith("]", ex.Message);

            Assert.Equal(Global.MAX_CUST_EVT_GROUPS + 1, settings.CustomEventGroups.Count);
            Assert.Equal(0, settings.CustomEventGroups[0].ID);
            // Every group, group 0 included, has a distinct ID.
            Assert.Equal(settings.CustomEventGroups.Count, settings.CustomEventGroups.Select(g => g.ID).Distinct().Count());
        }

        [Fact]
        public void RemoveCustomEventGroup_TakesItsEventsAndTheDefaultEventAlong()
        {
            CashFlowSettings settings = NewDocument().CashFlowSettings;
            // The new group gets one positive event, which is made the default, and one negative
            // event.
            CustomEventGroup savings = settings.AddNewCustomEventGroup("Savings", TVCustomGroupType.DepositWithdrawal, true, true);
            settings.DefaultEvent = savings.AddPositiveCashFlowEvent();
            savings.AddNegativeCashFlowEvent();

            // Removing the group removes both of its events. Because the default was one of them,
            // the default falls back to the Loan event.
            settings.RemoveCustomEventGroup(savings);

            Assert.Null(settings.CustomEventGroups.GetEventGroupByName("Savings"));
            Assert.DoesNotContain(settings.CustomEvents, e => e.GroupID == savings.ID);
            // No event is left pointing at a group that is gone.
            Assert.All(settings.CustomEvents, e => Assert.NotNull(settings.CustomEventGroups.GetEventGroupByID(e.GroupID)));
            Assert.Same(settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan), settings.DefaultEvent);
        }

        [Fact]
        public void RemoveCustomEventGroup_RefusesTheLoansGroup()
        {
            CashFlowSettings settings = NewDocument().CashFlowSettings;
            CustomEventGroup loans = settings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LoanAndPayments);

            // The built-in Loans group is not editable, and removing it throws. Both the group and
            // its Loan event stay in place.
            Assert.False(loans.IsEditable);
            Assert.Throws<InvalidOperationException>(() => settings.RemoveCustomEventGroup(loans));
            Assert.Contains(loans, settings.CustomEventGroups);
            Assert.NotNull(settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan));
        }

        [Fact]
        public void GroupEvents_AreFoundByName_AndTheLastOfAKindStays()
        {
            // The Lease guide's way: a group of its own, then events renamed as they are added.
            TValueDocument doc = NewDocument();
            // The group is added under the name held in
            // PredefinedCustomGroupNames.LeasesAndLeasePayments, so the lookup by that constant
            // finds it.
            doc.CashFlowSettings.CustomEventGroups.Add(new CustomEventGroup(ref doc, "Leases and Lease Payments", TVCustomGroupType.LoanPayment, true, true, false));
            CustomEventGroup lease = doc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LeasesAndLeasePayments);
            // Each event is renamed as soon as it is added, so it can later be found by name.
            lease.AddPositiveCashFlowEvent().Name = PredefinedCustomEventNames.Lease;
            lease.AddNegativeCashFlowEvent().Name = PredefinedCustomEventNames.LeasePayment;
            lease.AddNegativeCashFlowEvent().Name = PredefinedCustomEventNames.LeaseResidual;

            CustomEvent leaseEvent = doc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Lease);
            Assert.Equal(lease.ID, leaseEvent.GroupID);
            Assert.Equal(CustomEventBaseType.Positive, leaseEvent.BaseType);
            // The group has one positive event and two negative ones, so only a negative event may
            // be removed.
            Assert.False(lease.CanRemovePositiveCashFlowEvent);
            Assert.True(lease.CanRemoveNegativeCashFlowEvent);

            // OptionsVM removes every selected event in turn; the last one of a kind stays.
            foreach (CustomEvent ev in lease.FilteredNegativeCashFlowEvents.ToArray())
                lease.RemoveNegativeCashFlowEvent(ev);
            lease.RemovePositiveCashFlowEvent(leaseEvent);

            // LeaseResidual, the last negative event, stays, while LeasePayment is gone from the
            // document's events.
            Assert.Equal(new[] { PredefinedCustomEventNames.LeaseResidual }, lease.FilteredNegativeCashFlowEvents.Select(e => e.Name));
            Assert.Null(doc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.LeasePayment));
            Assert.Same(leaseEvent, doc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Lease));
            // Group 0 takes no positive events.
            Assert.False(doc.CashFlowSettings.CustomEventGroups.GetEventGroupByID(0).CanAddPositiveCashFlowEvent);
        }

        [Theory]
        [InlineData(TVCustomGroupType.DepositWithdrawal, TVComputeMethod.Canadian, true)]
        [InlineData(TVCustomGroupType.DepositWithdrawal, TVComputeMethod.Normal, false)]
        [InlineData(TVCustomGroupType.LoanPayment, TVComputeMethod.Canadian, false)]
        public void ValidateCustomEvent_RefusesDepositsUnderTheCanadianMethod(TVCustomGroupType groupType, TVComputeMethod method, bool refused)
        {
            CustomEventGroup group = NewDocument().CashFlowSettings.AddNewCustomEventGroup("Group", groupType, true, true);
            CustomEvent ev = group.AddPositiveCashFlowEvent();

            // Record.Exception captures the exception instead of failing, so one theory covers
            // both outcomes.
            Exception ex = Record.Exception(() => CommonValidation.ValidateCustomEvent(ev, method));

            // Only a positive event from a deposit/withdrawal group under the Canadian method is
            // refused.
            Assert.Equal(refused, ex != null);
        }

        [Fact]
        public void ValidateCustomEvent_RefusesNoEvent()
        {
            // The options list puts a null between the groups; choosing it must not be stored.
            Assert.Throws<ArgumentException>(() => CommonValidation.ValidateCustomEvent(null, TVComputeMethod.Normal));
        }

        [Fact]
        public void ResetToFactoryDefault_RestoresTheBuiltInGroupsEventsAndDefaults()
        {
            CashFlowSettings settings = NewDocument().CashFlowSettings;
            CustomEvent loan = settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
            // The test changes a factory event's name, adds a group, and changes the default
            // event, the compound period and a flag, so the reset has something to undo in each
            // area.
            loan.Name = "Advance";
            settings.AddNewCustomEventGroup("Savings", TVCustomGroupType.DepositWithdrawal, true, true).AddPositiveCashFlowEvent();
            settings.DefaultEvent = settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
            settings.DefaultCompoundPeriod = TVCompoundPeriod.Annual;
            settings.IsSeriesInfoAlwaysVisible = true;

            settings.ResetToFactoryDefault();

            // After the reset only group 0 and the Loans group are left.
            Assert.Equal(new[] { 0, 1 }, settings.CustomEventGroups.Select(g => g.ID));
            Assert.Equal(PredefinedCustomGroupNames.LoanAndPayments, settings.CustomEventGroups[1].Name);
            // The three factory events remain: ID 2 is negative, and RateChange sits in group 0.
            Assert.Equal(3, settings.CustomEvents.Count);
            Assert.Equal(CustomEventBaseType.Negative, settings.CustomEvents.GetEventByID(2).BaseType);
            Assert.Equal(0, settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.RateChange).GroupID);
            // The event object stays, so a line that uses it keeps its event.
            Assert.Same(loan, settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan));
            // The default is back on the same Loan object, now carrying its factory name again.
            Assert.Same(loan, settings.DefaultEvent);
            Assert.Equal(TVCompoundPeriod.Monthly, settings.DefaultCompoundPeriod);
            Assert.False(settings.IsSeriesInfoAlwaysVisible);
        }

        [Fact]
        public void SaveSettingsAsDefault_ReachesANewDocumentAfterRestart()
        {
            CashFlowSettings settings = NewDocument().CashFlowSettings;
            settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan).Name = "Mortgage";
            CustomEvent deposit = settings.AddNewCustomEventGroup("Savings", TVCustomGroupType.DepositWithdrawal, true, true).AddPositiveCashFlowEvent();
            deposit.Name = "Deposit";
            settings.DefaultEvent = deposit;
            settings.DefaultCompoundPeriod = TVCompoundPeriod.Quarterly;

            settings.SaveSettingsAsDefault();

            // The blocks that OptionsVM.ResetOptions edits: header, then exactly N lines each.
            string[] lines = File.ReadAllLines(WksPath);
            // "Groups: 3" counts group 0, Loans and Savings; "Events: 4" counts the three factory
            // events plus Deposit.
            int groups = Array.IndexOf(lines, "Groups: 3");
            int events = Array.IndexOf(lines, "Events: 4");
            Assert.True(groups > 0);
            // The Groups header and its three lines come right before the Events header, so the
            // Events header sits at groups + 4.
            Assert.Equal(groups + 4, events);
            // The Events header and its four lines close the file, so the Events block is the last
            // one.
            Assert.Equal(events + 5, lines.Length);

            CashFlowSettings restarted = NewDocumentAfterRestart().CashFlowSettings;
            // The IDs and the renamed names come back unchanged after the restart.
            Assert.Equal(deposit.ID, restarted.CustomEvents.GetEventByName("Deposit").ID);
            Assert.Equal("Savings", restarted.CustomEventGroups.GetEventGroupByID(deposit.GroupID).Name);
            Assert.Equal("Mortgage", restarted.CustomEvents.GetEventByID(1).Name);
            Assert.Equal("Deposit", restarted.DefaultEvent.Name);
            Assert.Equal(TVCompoundPeriod.Quarterly, restarted.DefaultCompoundPeriod);
        }

        [Fact]
        public void SaveSettingsAsDefault_RefusesADepositDefaultUnderTheCanadianDefaultMethod()
        {
            CashFlowSettings settings = NewDocument().CashFlowSettings;
            // A deposit event becomes the default while the workspace's default method is
            // Canadian.
            settings.DefaultEvent = settings.AddNewCustomEventGroup("Savings", TVCustomGroupType.DepositWithdrawal, true, true).AddPositiveCashFlowEvent();
            Workspace.SingletonInstance.DefaultComputeSettings.ComputeMethod = TVComputeMethod.Canadian;

            // The save throws ArgumentException and puts nothing into the workspace defaults.
            Assert.Throws<ArgumentException>(() => settings.SaveSettingsAsDefault());
            Assert.Null(Workspace.SingletonInstance.DefaultCashFlowSettings.CustomEventGroups.GetEventGroupByName("Savings"));

            // OptionsVM's answer: the default method becomes Normal and the save is tried again.
            Workspace.SingletonInstance.DefaultComputeSettings.ComputeMethod = TVComputeMethod.Normal;
            // Once the default method is Normal, the same save goes through.
            settings.SaveSettingsAsDefault();
            Assert.NotNull(Workspace.SingletonInstance.DefaultCashFlowSettings.CustomEventGroups.GetEventGroupByName("Savings"));
        }

        [Fact]
        public void ResetOptionsEdit_DropsTheBlocks_AndTheNextStartHasTheFactoryEvents()
        {
            CashFlowSettings settings = NewDocument().CashFlowSettings;
            settings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment).Name = "Installment";
            settings.AddNewCustomEventGroup("Savings", TVCustomGroupType.DepositWithdrawal, true, true).AddPositiveCashFlowEvent();
            settings.DefaultCompoundPeriod = TVCompoundPeriod.Quarterly;
            settings.SaveSettingsAsDefault();

            // The Groups and Events blocks are stripped from the file before the rest of the reset
            // runs.
            RemoveBlocksAsResetOptionsDoes();
            // Run after the edit with the old groups still in memory: they must not come back.
            Workspace ws = Workspace.SingletonInstance;
            // These steps follow the reset's order: delete the compute-method tag, save the
            // compute and schedule defaults, then save only the cash-flow tags. Saving in Tags
            // mode must not write the groups still held in memory back to the file.
            ws.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.ComputeMethod);
            ws.DefaultComputeSettings.SaveWorkspaceSettings();
            ws.DefaultAmortizationScheduleSettings.SaveWorkspaceSettings();
            settings.SaveSettingsAsDefault(CashFlowSettingsSave.Tags);

            Assert.DoesNotContain(File.ReadAllLines(WksPath), l => l.StartsWith("Groups:") || l.StartsWith("Events:"));
            CashFlowSettings restarted = NewDocumentAfterRestart().CashFlowSettings;
            Assert.Equal(new[] { 0, 1 }, restarted.CustomEventGroups.Select(g => g.ID));
            // Event 2 has its factory name again, and the default event is Loan.
            Assert.Equal(PredefinedCustomEventNames.Payment, restarted.CustomEvents.GetEventByID(2).Name);
            Assert.Equal(PredefinedCustomEventNames.Loan, restarted.DefaultEvent.Name);
            // The cash-flow tags were not reset, so they stay.
            Assert.Equal(TVCompoundPeriod.Quarterly, restarted.DefaultCompoundPeriod);
        }

        [Fact]
        public void DeleteWorkspaceObjectTag_ThroughComputeSettings_FallsBackToTheFactoryValues()
        {
            TValueDocument doc = NewDocument();
            doc.CashFlowSettings.DefaultCompoundPeriod = TVCompoundPeriod.Annual;
            doc.CashFlowSettings.SaveSettingsAsDefault(CashFlowSettingsSave.Tags);
            doc.ComputeSettings.YearLength = TVYearLength.Y360;
            // A cash-flow tag and a compute tag are saved as defaults, then read back after a
            // restart.
            doc.ComputeSettings.SaveSettingsAsDefault();

            TValueDocument saved = NewDocumentAfterRestart();
            Assert.Equal(TVCompoundPeriod.Annual, saved.CashFlowSettings.DefaultCompoundPeriod);
            Assert.Equal(TVYearLength.Y360, saved.ComputeSettings.YearLength);

            // ResetOptions deletes the cash-flow tags through the compute settings too.
            ComputeSettings defaults = Workspace.SingletonInstance.DefaultComputeSettings;
            // The cash-flow tag is deleted through the compute-settings object, and the deletion
            // still reaches the file.
            defaults.DeleteWorkspaceObjectTag(CashFlowSettingTags.DefaultCompoundPeriod);
            defaults.DeleteWorkspaceObjectTag(ComputeSettingTags.YearLength);
            // A single save on the compute defaults writes both deletions.
            defaults.SaveWorkspaceSettings();

            TValueDocument reset = NewDocumentAfterRestart();
            // With both tags gone, the factory values Monthly and Y365 return.
            Assert.Equal(TVCompoundPeriod.Monthly, reset.CashFlowSettings.DefaultCompoundPeriod);
            Assert.Equal(TVYearLength.Y365, reset.ComputeSettings.YearLength);
        }

        [Fact]
        public void RefreshDocumentWorkspace_BringsSavedNamesToAnOpenDocument()
        {
            TValueDocument first = NewDocument();
            TValueDocument second = NewDocument();
            CustomEvent secondPayment = second.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
            // The second document gets a group of its own before the defaults change.
            CustomEventGroup secondOwn = second.CashFlowSettings.AddNewCustomEventGroup("Own", TVCustomGroupType.LoanPayment, true, true);

            // The first document renames event 2 and adds a group, then saves them as the
            // defaults.
            first.CashFlowSettings.CustomEvents.GetEventByID(2).Name = "Installment";
            first.CashFlowSettings.AddNewCustomEventGroup("Savings", TVCustomGroupType.DepositWithdrawal, true, true).AddPositiveCashFlowEvent();
            first.CashFlowSettings.SaveSettingsAsDefault();

            // The refresh renames the second document's event 2 in place, keeping the same object.
            // It adds the new group and keeps the document's own group.
            Workspace.SingletonInstance.RefreshDocumentWorkspace(second);

            Assert.Equal("Installment", secondPayment.Name);
            Assert.Same(secondPayment, second.CashFlowSettings.CustomEvents.GetEventByID(2));
            Assert.NotNull(second.CashFlowSettings.CustomEventGroups.GetEventGroupByName("Savings"));
            Assert.Contains(secondOwn, second.CashFlowSettings.CustomEventGroups);
            // The document's own group and the saved group have different IDs, so they do not
            // collide.
            Assert.NotEqual(secondOwn.ID, first.CashFlowSettings.CustomEventGroups.GetEventGroupByName("Savings").ID);
        }

        [Fact]
        public void NewIDs_AfterARestart_AreNotOnesGivenBefore()
        {
            // A document's own group, kept in its file and not in the defaults, as the Lease guide
            // makes: the factory has groups 0 and 1 and events 1 to 3.
            CustomEventGroup own = NewDocument().CashFlowSettings.AddNewCustomEventGroup("Leases", TVCustomGroupType.LoanPayment, true, true);
            // The first user group after the factory ones is ID 2, and its first event is ID 4.
            Assert.Equal(2, own.ID);
            Assert.Equal(4, own.AddPositiveCashFlowEvent().ID);

            // Group 2 lived only in a document, not in the defaults. Even so, after a restart the
            // next IDs are 3 and 5, not 2 and 4 again.
            CustomEventGroup next = NewDocumentAfterRestart().CashFlowSettings.AddNewCustomEventGroup("Savings", TVCustomGroupType.DepositWithdrawal, true, true);

            Assert.Equal(3, next.ID);
            Assert.Equal(5, next.AddPositiveCashFlowEvent().ID);
        }

        [Fact]
        public void SettingsXml_KeepsTheDocumentsGroupsEventsAndComputeSettings()
        {
            TValueDocument doc = NewDocument();
            // The name contains & < and > to test escaping in the XML. The third argument, false,
            // is what later reads back as Include.
            CustomEventGroup lease = doc.CashFlowSettings.AddNewCustomEventGroup("Leases & <Payments>", TVCustomGroupType.LoanPayment, false, true);
            CustomEvent leaseEvent = lease.AddPositiveCashFlowEvent();
            doc.CashFlowSettings.DefaultEvent = leaseEvent;
            doc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = true;
            doc.ComputeSettings.ComputeMethod = TVComputeMethod.Canadian;
            doc.ComputeSettings.IsWholeDollarOnly = true;

            TValueDocument copy = NewDocument();
            // Each settings object is copied with FromXml(ToXml()).
            copy.CashFlowSettings.FromXml(doc.CashFlowSettings.ToXml());
            copy.ComputeSettings.FromXml(doc.ComputeSettings.ToXml());

            // The group is looked up by its original ID, so IDs survive the XML round trip.
            CustomEventGroup copied = copy.CashFlowSettings.CustomEventGroups.GetEventGroupByID(lease.ID);
            Assert.Equal("Leases & <Payments>", copied.Name);
            Assert.False(copied.Include);
            Assert.Equal(leaseEvent.Name, copied.FilteredPositiveCashFlowEvents.Single().Name);
            Assert.Equal(leaseEvent.ID, copy.CashFlowSettings.DefaultEvent.ID);
            Assert.True(copy.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst);
            Assert.Equal(TVComputeMethod.Canadian, copy.ComputeSettings.ComputeMethod);
            Assert.True(copy.ComputeSettings.IsWholeDollarOnly);
        }

        /// <summary>The edit OptionsVM.ResetOptions makes to TValue6.wks for "reset event names".</summary>
        private void RemoveBlocksAsResetOptionsDoes()
        {
            List<string> lines = File.ReadAllLines(WksPath).ToList();
            // 0 serves as "not found", because a header never sits on the file's first line.
            int index1 = 0, index2 = 0, count1 = 0, count2 = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].StartsWith("Groups:"))
                {
                    index1 = i;
                    // The header's number is how many lines follow it in the block.
                    count1 = int.Parse(lines[i].Replace("Groups: ", string.Empty));
                }
                if (lines[i].StartsWith("Events:"))
                {
                    index2 = i;
                    count2 = int.Parse(lines[i].Replace("Events: ", string.Empty));
                }
            }
            // The edit needs both blocks present.
            Assert.True(index1 != 0 && index2 != 0);
            // The Events block comes after the Groups block, so it is removed first; this keeps
            // index1 pointing at the Groups header. Each removal takes the header plus its counted
            // lines.
            lines.RemoveRange(index2, count2 + 1);
            lines.RemoveRange(index1, count1 + 1);
            File.WriteAllLines(WksPath, lines.ToArray());
        }
    }
}
