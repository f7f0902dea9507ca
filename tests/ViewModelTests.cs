/*
 * Tests drive the file-conversion dialog, the options and info view models, and the enum filter
 * through their bound commands and properties, with no window shown. Each test gets a fresh
 * workspace folder from the base class. The constructor then builds one document and an engine
 * service that holds it. Dispose frees the document before the base resets the workspace and
 * deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Enums;
using Microsoft.Practices.Prism.Events;
using TValueApp.Desktop.Utilities;
using TValueApp.Desktop.ViewModels;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;
using TValueApp.Infrastructure;
using Xunit;

namespace TValue.Tests
{
    /// <summary>
    /// The file-menu view models and dialogs, through the commands and properties their views bind,
    /// on the paths that show no window.
    /// </summary>
    [Collection("Workspace")]
    public class ViewModelTests : WorkspaceTest
    {
        private readonly TValueDocument document;
        private readonly SingletonTValueEngineService service;

        public ViewModelTests()
        {
            document = NewDocument();
            service = Service(document);
        }

        public override void Dispose()
        {
            document.Dispose();
            base.Dispose();
        }

        [Fact]
        public void FileConversionDialog_SaveTV5_WritesTheDocumentAsATV5File()
        {
            // The document is first saved as a TV6 file so that it has a path, and the TV5 copy is
            // expected beside it under the same name, as Loan.TV5 in the same folder.
            document.Save(Path.Combine(folder, "Loan.TV6"));
            // Any warning other than the engine's refusal text leaves the TV5 command enabled.
            var vm = new FileConversionDialogVM(new EventAggregator(), service) { Warning = "Save this file in another format?" };

            Assert.True(vm.SaveTV5Command.CanExecute(null));
            vm.SaveTV5Command.Execute(null);

            Assert.True(File.Exists(Path.Combine(folder, "Loan.TV5")));
            // Saving in the older format also switches the document's own extension.
            Assert.Equal("TV5", document.FileExtension);
        }

        [Fact]
        public void FileConversionDialog_RefusesTV5_WhenTheWarningIsTheEngines434()
        {
            // A points-and-fees line is one TValue 5 files cannot hold.
            document.CashFlowMatrix.CashFlowLines.Add().SpecialSeriesType = TVSpecialSeriesType.PointsAndFees;
            string refusal;
            // CanSave gives back the refusal message without writing a file, and that exact text
            // is handed to the dialog as its warning.
            Assert.False(document.CanSave(Path.Combine(folder, "Loan.TV5"), out refusal));

            var vm = new FileConversionDialogVM(new EventAggregator(), service) { Warning = refusal };

            // Only the TV5 route is blocked, so saving as TV6 stays available.
            Assert.False(vm.SaveTV5Command.CanExecute(null));
            Assert.True(vm.SaveTV6Command.CanExecute(null));
        }

        [Fact]
        public void Options_GroupAndEventCommands_AddAGroupAndAddAndRemoveItsEvent()
        {
            var vm = new OptionsVM(new EventAggregator(), service);
            vm.NewEventGroupAdded += delegate { };
            vm.PositiveCashFlowEventAdded += delegate { };
            vm.PositiveCashFlowEventRemoved += delegate { };
            // The count is taken first because the workspace may already hold groups before the
            // command runs.
            int groups = vm.CEG.Count;

            vm.AddLoanPaymentGroupCommand.Execute(null);

            Assert.Equal(groups + 1, vm.CEG.Count);
            CustomEventGroup group = vm.SelectedEventGroup;
            // The new group is appended at the end and becomes the selection, so the event
            // commands below act on it.
            Assert.Same(vm.CEG.Last(), group);
            Assert.Equal(TVCustomGroupType.LoanPayment, group.GroupType);

            // A group keeps its last event of a kind, so two are added and one removed.
            vm.AddPositiveCashFlowEventCommand.Execute(null);
            vm.AddPositiveCashFlowEventCommand.Execute(null);
            CustomEvent added = vm.SelectedPositiveCashFlowEvent;
            // Both additions land in the new group's positive list, and the event added second
            // holds the selection.
            Assert.Equal(2, group.FilteredPositiveCashFlowEvents.Count);

            // The view passes the grid's SelectedItems on every selection change.
            vm.PositiveSelectionChangedCommand.Execute(new List<CustomEvent> { added });
            Assert.True(vm.RemovePositiveCashFlowEventCommand.CanExecute(null));
            vm.RemovePositiveCashFlowEventCommand.Execute(null);

            Assert.DoesNotContain(added, group.FilteredPositiveCashFlowEvents);
            Assert.Single(group.FilteredPositiveCashFlowEvents);
        }

        [Fact]
        public void Info_WithoutALicence_ShowsAnEvaluationCopy()
        {
            var vm = new InfoVM(service, new EventAggregator());

            // With no licence, the info view reports an evaluation copy, and its general
            // expiration matches the TV6 one.
            Assert.Equal("Evaluation Copy", vm.ActivationStatus);
            Assert.Equal(vm.Expiration, vm.TV6Expiration);
        }

        [Fact]
        public void EnumDataProvider_FilteredCompoundPeriods_LeaveOutNone()
        {
            Array periods = EnumDataProvider.Filtered_TVCompoundPeriod(typeof(TVCompoundPeriod));

            // Assert.Equal compares the sequences in order, so the filter must keep every period
            // in Enum.GetValues order with only None removed.
            var expected = Enum.GetValues(typeof(TVCompoundPeriod)).Cast<TVCompoundPeriod>().Where(p => p != TVCompoundPeriod.None);
            Assert.Equal(expected, periods.Cast<TVCompoundPeriod>());
        }
    }
}
