/*
 * Backs an options dialog. It edits application settings kept in the desktop Settings store, the
 * custom cash flow event groups and events of the parent document's CashFlowSettings, and the
 * workspace's default compute and report settings. Group edits go through a private filteredList:
 * a copy of the document's groups with any leading ID 0 group dropped. The list is rebuilt after
 * each structural change and published as CEG. Every command is kept both as an ICommand for
 * binding and as a DelegateCommand so the code can call RaiseCanExecuteChanged once selection or
 * group state changes. IncludedCustomEvents is rebuilt on each read, so each edit ends by raising
 * its change notification.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Enums;
using TValueApp.Infrastructure;
using System.Collections.ObjectModel;
using TValueApp.Infrastructure.Events;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;
using TValueApp.Infrastructure.Controls;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    /// <summary>
    /// OptionsVM
    /// </summary>
    public class OptionsVM : NotificationObject, IOptionsVM
    {
        #region Fields

        /// <summary>
        /// The last event added or chosen in each list of the selected group. Their setters only
        /// notify when given a non-null value.
        /// </summary>
        private CustomEvent selectedPositiveCashFlowEvent;
        private CustomEvent selectedNegativeCashFlowEvent;
        /// <summary>
        /// Every Add/Remove event predicate and CanRemoveGroup reads this field, so whenever it
        /// changes those commands must have RaiseCanExecuteChanged called.
        /// </summary>
        private CustomEventGroup selectedEventGroup;
        /// <summary>
        /// Held as the concrete singleton type because the constructor casts the injected interface
        /// to it.
        /// </summary>
        private SingletonTValueEngineService tvalueEngineService;

        /// <summary>
        /// The live selection lists handed over by the selection-changed commands. The remove
        /// commands copy them before acting on them.
        /// </summary>
        private IList positiveSelectedItems;
        private IList negativeSelectedItems;

        private EventAggregator eventAggregator;
        /// <summary>
        /// A fresh copy of CashFlowSettings.CustomEventGroups with a leading ID 0 group removed. It
        /// is replaced by a new instance on every rebuild and is read directly by CEG and the
        /// add-group limit checks.
        /// </summary>
        private List<CustomEventGroup> filteredList;
        private int selectedIndexNegativeCashFlowEvent;
        private int selectedIndexPositiveCashFlowEvent;

        /// <summary>
        /// These flags decide which categories ResetOptions clears. They are bound through the
        /// IsReset* properties.
        /// </summary>
        private bool isResetStartupOptions = false;
        private bool isResetEventNames = false;
        private bool isResetCashFlowSettings = false;
        private bool isResetReportSettings = false;

        private bool isClosingWindowsCancelled = false;

        private int selectedEventGroupIndex = 0;
        private CustomEvent dummyDefaultEvent;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Both casts need the concrete EventAggregator and SingletonTValueEngineService types, and
        /// an InvalidCastException is thrown if other implementations are injected.
        /// </summary>
        public OptionsVM(IEventAggregator eventAggregator, ISingletonTValueEngineService tvalueEngineService)
        {
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;

            // All four reset categories start selected, so a reset with no changes in the dialog
            // clears everything.
            this.isResetStartupOptions = true;
            this.isResetEventNames = true;
            this.isResetCashFlowSettings = true;
            this.isResetReportSettings = true;

            //registering events, properties and commands
            AddDepositWithdrawalGroupDelegateCommand = new DelegateCommand<object>(AddDepositWithdrawalGroup, CanAddDepositWithdrawalGroup);
            // Each command is stored twice: the ICommand property is what bindings use, and the
            // DelegateCommand property lets this class call RaiseCanExecuteChanged.
            AddDepositWithdrawalGroupCommand = AddDepositWithdrawalGroupDelegateCommand;

            AddLoanPaymentGroupDelegateCommand = new DelegateCommand<object>(AddLoanPaymentGroup, CanAddLoanPaymentGroup);
            AddLoanPaymentGroupCommand = AddLoanPaymentGroupDelegateCommand;

            AddNegativeCashFlowEventDelegateCommand = new DelegateCommand<object>(AddNegativeCashFlowEvent, CanAddNegativeCashFlowEvent);
            AddNegativeCashFlowEventCommand = AddNegativeCashFlowEventDelegateCommand;

            AddPositiveCashFlowEventDelegateCommand = new DelegateCommand<object>(AddPositiveCashFlowEvent, CanAddPositiveCashFlowEvent);
            AddPositiveCashFlowEventCommand = AddPositiveCashFlowEventDelegateCommand;

            NegativeSelectionChangedDelegateCommand = new DelegateCommand<object>(NegativeSelectionChanged, CanGeneric);
            NegativeSelectionChangedCommand = NegativeSelectionChangedDelegateCommand;

            PositiveSelectionChangedDelegateCommand = new DelegateCommand<object>(PositiveSelectionChanged, CanGeneric);
            PositiveSelectionChangedCommand = PositiveSelectionChangedDelegateCommand;

            RemoveGroupDelegateCommand = new DelegateCommand<object>(RemoveGroup, CanRemoveGroup);
            RemoveGroupCommand = RemoveGroupDelegateCommand;

            RemovePositiveCashFlowEventDelegateCommand = new DelegateCommand<object>(RemovePositiveCashFlowEvent, CanRemovePositiveCashFlowEvent);
            RemovePositiveCashFlowEventCommand = RemovePositiveCashFlowEventDelegateCommand;

            RemoveNegativeCashFlowEventDelegateCommand = new DelegateCommand<object>(RemoveNegativeCashFlowEvent, CanRemoveNegativeCashFlowEvent);
            RemoveNegativeCashFlowEventCommand = RemoveNegativeCashFlowEventDelegateCommand;

            ResetOptionsDelegateCommand = new DelegateCommand<object>(ResetOptions, CanGeneric);
            ResetOptionsCommand = ResetOptionsDelegateCommand;

            ResetDocumentOptionsDelegateCommand = new DelegateCommand<object>(ResetDocumentOptions, CanGeneric);
            ResetDocumentOptionsCommand = ResetDocumentOptionsDelegateCommand;

            SaveEventsDelegateCommand = new DelegateCommand<object>(SaveEvents, CanGeneric);
            SaveEventsCommand = SaveEventsDelegateCommand;

            UpdateIncludedCustomEventsDelegateCommand = new DelegateCommand<object>(UpdateIncludedCustomEvents, CanGeneric);
            UpdateIncludedCustomEventsCommand = UpdateIncludedCustomEventsDelegateCommand;

            CloseDialogDelegateCommand = new DelegateCommand<object>(CloseDialog, CanGeneric);
            CloseDialogCommand = CloseDialogDelegateCommand;

            // ResetParentDocument rebuilds the group list whenever a WindowDocumentResetEvent is
            // published. The Settings.Default subscription that follows relays
            // IsStartScreenEnabled changes made elsewhere.
            this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(ResetParentDocument);

            (TValueApp.Desktop.Properties.Settings.Default).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Default_PropertyChanged);

            // This runs last because it needs ParentDocument and sets the initial group selection
            // straight into the field, without notifications.
            this.InitFilteredGroupList();
        }

        /// <summary>
        /// The can-execute predicate for commands that are always enabled.
        /// </summary>
        private bool CanGeneric(object arg)
        {
            return true;
        }
        #endregion Constructors

        /// <summary>
        /// The bindable command surface. Each property refers to the same object as the matching
        /// *DelegateCommand property below.
        /// </summary>
        public ICommand AddDepositWithdrawalGroupCommand { get; private set; }
        public ICommand AddLoanPaymentGroupCommand { get; private set; }
        public ICommand AddPositiveCashFlowEventCommand { get; private set; }
        public ICommand AddNegativeCashFlowEventCommand { get; private set; }
        public ICommand NegativeSelectionChangedCommand { get; private set; }
        public ICommand PositiveSelectionChangedCommand { get; private set; }
        public ICommand RemoveGroupCommand { get; private set; }
        public ICommand RemoveNegativeCashFlowEventCommand { get; private set; }
        public ICommand RemovePositiveCashFlowEventCommand { get; private set; }
        public ICommand ResetOptionsCommand { get; private set; }
        public ICommand ResetDocumentOptionsCommand { get; private set; }
        public ICommand SaveEventsCommand { get; private set; }
        public ICommand UpdateIncludedCustomEventsCommand { get; private set; }
        public ICommand CloseDialogCommand { get; private set; }

        /// <summary>
        /// Typed handles on the same commands, used internally to re-query can-execute after state
        /// changes.
        /// </summary>
        public DelegateCommand<object> AddDepositWithdrawalGroupDelegateCommand { get; private set; }
        public DelegateCommand<object> AddLoanPaymentGroupDelegateCommand { get; private set; }

        public DelegateCommand<object> AddPositiveCashFlowEventDelegateCommand { get; private set; }
        public DelegateCommand<object> AddNegativeCashFlowEventDelegateCommand { get; private set; }

        public DelegateCommand<object> NegativeSelectionChangedDelegateCommand { get; private set; }
        public DelegateCommand<object> PositiveSelectionChangedDelegateCommand { get; private set; }

        public DelegateCommand<object> RemoveGroupDelegateCommand { get; private set; }
        public DelegateCommand<object> RemoveNegativeCashFlowEventDelegateCommand { get; private set; }
        public DelegateCommand<object> RemovePositiveCashFlowEventDelegateCommand { get; private set; }

        public DelegateCommand<object> ResetOptionsDelegateCommand { get; private set; }
        public DelegateCommand<object> ResetDocumentOptionsDelegateCommand { get; private set; }
        public DelegateCommand<object> SaveEventsDelegateCommand { get; private set; }
        public DelegateCommand<object> UpdateIncludedCustomEventsDelegateCommand { get; private set; }

        public DelegateCommand<object> CloseDialogDelegateCommand { get; private set; }

        #region Public Properties

        /// <summary>
        /// Read from the engine service on every access rather than cached, so all group and
        /// settings edits in this class go through whatever document the service currently holds.
        /// </summary>
        public TValueDocument ParentDocument
        {
            get { return tvalueEngineService.MyParentDocument; }
        }

        /// <summary>
        /// Every assignment writes the Settings store to disk immediately with Save() before
        /// notifying the view.
        /// </summary>
        public string DefaultFileLocation
        {
            get { return TValueApp.Desktop.Properties.Settings.Default.DefaultFileLocation; }
            set
            {
                TValueApp.Desktop.Properties.Settings.Default.DefaultFileLocation = value;
                TValueApp.Desktop.Properties.Settings.Default.Save();
                RaisePropertyChanged("DefaultFileLocation");
            }
        }

        /// <summary>
        /// Saved as soon as it is set, like DefaultFileLocation. Default_PropertyChanged also
        /// re-raises this name when the setting changes through Settings.Default.
        /// </summary>
        public bool IsStartScreenEnabled
        {
            get { return TValueApp.Desktop.Properties.Settings.Default.IsStartScreenEnabled; }
            set
            {
                TValueApp.Desktop.Properties.Settings.Default.IsStartScreenEnabled = value;
                TValueApp.Desktop.Properties.Settings.Default.Save();
                RaisePropertyChanged("IsStartScreenEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the selected event.
        /// </summary>
        /// <value>
        /// The selected event.
        /// </value>
        public CustomEvent SelectedPositiveCashFlowEvent
        {
            get { return selectedPositiveCashFlowEvent; }
            set
            {
                selectedPositiveCashFlowEvent = value;
                // A null value still overwrites the field, but no notification or command refresh
                // takes place for it.
                if (value != null)
                {
                    RaisePropertyChanged("SelectedPositiveCashFlowEvent");
                    RemovePositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                    AddPositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                }
            }
        }


        /// <summary>
        /// Mirrors SelectedPositiveCashFlowEvent for the negative list: null is stored silently,
        /// and non-null values refresh the negative add and remove commands.
        /// </summary>
        public CustomEvent SelectedNegativeCashFlowEvent
        {
            get { return selectedNegativeCashFlowEvent; }
            set
            {
                selectedNegativeCashFlowEvent = value;
                if (value != null)
                {
                    RaisePropertyChanged("SelectedNegativeCashFlowEvent");
                    RemoveNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                    AddNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The list index values only store and notify. Nothing else in this class reads them.
        /// </summary>
        public int SelectedIndexNegativeCashFlowEvent
        {
            get { return selectedIndexNegativeCashFlowEvent; }
            set
            {
                selectedIndexNegativeCashFlowEvent = value;
                RaisePropertyChanged("SelectedIndexNegativeCashFlowEvent");
            }
        }

        public int SelectedIndexPositiveCashFlowEvent
        {
            get { return selectedIndexPositiveCashFlowEvent; }
            set
            {
                selectedIndexPositiveCashFlowEvent = value;
                RaisePropertyChanged("SelectedIndexPositiveCashFlowEvent");
            }
        }

        /// <summary>
        /// Gets or sets the selected event group.
        /// </summary>
        /// <value>
        /// The selected event group.
        /// </value>
        public CustomEventGroup SelectedEventGroup
        {
            get { return selectedEventGroup; }

            set
            {
                // The change notification is raised even for null, but the five group-dependent
                // commands are re-queried only when a group is selected.
                selectedEventGroup = value;
                RaisePropertyChanged("SelectedEventGroup");
                if (value != null)
                {
                    RemovePositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                    RemoveNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                    AddPositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                    AddNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
                    RemoveGroupDelegateCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// A plain bindable index. The selection logic here works through SelectedEventGroup, not
        /// this value.
        /// </summary>
        public int SelectedEventGroupIndex
        {
            get { return selectedEventGroupIndex; }
            set { selectedEventGroupIndex = value; RaisePropertyChanged("SelectedEventGroupIndex"); }
        }

        public CustomEvent DummyDefaultEvent
        {
            get
            {
                return dummyDefaultEvent;
            }
            set
            {
                dummyDefaultEvent = value;
            }
        }

        #endregion Public Properties

        #region Events

        /// <summary>
        /// Invoked directly after a group is added, once the new group is already selected and
        /// IncludedCustomEvents has not yet been re-raised.
        /// </summary>
        public event EventHandler NewEventGroupAdded;


        /// <summary>
        /// Each of these is raised after the selected group has been changed and the related
        /// commands re-queried.
        /// </summary>
        public event EventHandler PositiveCashFlowEventAdded;
        public event EventHandler NegativeCashFlowEventAdded;
        public event EventHandler PositiveCashFlowEventRemoved;
        public event EventHandler NegativeCashFlowEventRemoved;

        #endregion Events

        /// <summary>
        /// The command parameter is expected to be the dialog's Window. Anything else becomes null
        /// through the "as" cast.
        /// </summary>
        private void CloseDialog(object arg)
        {
            Window window = arg as Window;
            window.Close();
        }

        /// <summary>
        /// Lets the view force a re-read of IncludedCustomEvents, which builds a new collection on
        /// every get.
        /// </summary>
        private void UpdateIncludedCustomEvents(object arg)
        {
            RaisePropertyChanged("IncludedCustomEvents");
        }

        /// <summary>
        /// The count is taken from filteredList, so a leading ID 0 group does not count toward
        /// MAX_CUST_EVT_GROUPS. Both add-group commands share this same limit.
        /// </summary>
        private bool CanAddDepositWithdrawalGroup(object arg)
        {

            return this.filteredList.Count < EllaLinSoftware.TValue6Engine.Constants.Global.MAX_CUST_EVT_GROUPS;
        }

        private void AddDepositWithdrawalGroup(object arg)
        {
            // New groups are created with an empty name.
            string NewGroupName = string.Empty;

            CustomEventGroup newGroup
                = ParentDocument.CashFlowSettings.AddNewCustomEventGroup(NewGroupName,
                    TVCustomGroupType.DepositWithdrawal, true, true);
            // Rebuilding here publishes a new CEG list that includes the group just added by
            // CashFlowSettings.
            this.UpdateFilteredGroupList();

            // The new group is looked up by ID in the rebuilt list, so the selection is the
            // instance CEG exposes. First() throws if that ID is missing.
            this.SelectedEventGroup = this.filteredList.Where(x => x.ID == newGroup.ID).First();
            // Both add-group commands are re-queried because the group count has just moved toward
            // the limit.
            this.AddLoanPaymentGroupDelegateCommand.RaiseCanExecuteChanged();
            this.AddDepositWithdrawalGroupDelegateCommand.RaiseCanExecuteChanged();

            NewEventGroupAdded(this, EventArgs.Empty);

            RaisePropertyChanged("IncludedCustomEvents");
        }

        private bool CanAddLoanPaymentGroup(object arg)
        {
            return this.filteredList.Count < EllaLinSoftware.TValue6Engine.Constants.Global.MAX_CUST_EVT_GROUPS;
        }

        /// <summary>
        /// Same sequence as AddDepositWithdrawalGroup, except the group is created as
        /// TVCustomGroupType.LoanPayment.
        /// </summary>
        private void AddLoanPaymentGroup(object arg)
        {
            string NewGroupName = string.Empty;

            CustomEventGroup newGroup
                = ParentDocument.CashFlowSettings.AddNewCustomEventGroup(NewGroupName,
                    TVCustomGroupType.LoanPayment, true, true);
            this.UpdateFilteredGroupList();
            this.SelectedEventGroup = this.filteredList.Where(x => x.ID == newGroup.ID).First();
            this.AddLoanPaymentGroupDelegateCommand.RaiseCanExecuteChanged();
            this.AddDepositWithdrawalGroupDelegateCommand.RaiseCanExecuteChanged();
            NewEventGroupAdded(this, EventArgs.Empty);

            RaisePropertyChanged("IncludedCustomEvents");
        }

        /// <summary>
        /// Disabled when no group is selected. Otherwise the selected group's own
        /// CanAddPositiveCashFlowEvent flag decides.
        /// </summary>
        private bool CanAddPositiveCashFlowEvent(object arg)
        {
            bool result = false;
            if (selectedEventGroup != null)
                result = selectedEventGroup.CanAddPositiveCashFlowEvent;

            return result;
        }

        private void AddPositiveCashFlowEvent(object arg)
        {
            // The event created by the group becomes the selection, and the non-null setter
            // re-queries the positive add and remove commands.
            SelectedPositiveCashFlowEvent = selectedEventGroup.AddPositiveCashFlowEvent();

            // Re-queried again here after the add has finished, so the group's updated flags are
            // picked up.
            AddPositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
            RemovePositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();

            PositiveCashFlowEventAdded(this, EventArgs.Empty);

            RaisePropertyChanged("IncludedCustomEvents");
        }


        /// <summary>
        /// Disabled without a selected group, otherwise deferred to the group's
        /// CanAddNegativeCashFlowEvent.
        /// </summary>
        private bool CanAddNegativeCashFlowEvent(object arg)
        {
            bool result = false;
            if (selectedEventGroup != null)
                result = selectedEventGroup.CanAddNegativeCashFlowEvent;

            return result;
        }

        /// <summary>
        /// Negative-side twin of AddPositiveCashFlowEvent: add to the selected group, select the
        /// result, refresh commands, raise the event, then re-raise IncludedCustomEvents.
        /// </summary>
        private void AddNegativeCashFlowEvent(object arg)
        {
            SelectedNegativeCashFlowEvent = selectedEventGroup.AddNegativeCashFlowEvent();

            AddNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
            RemoveNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();

            NegativeCashFlowEventAdded(this, EventArgs.Empty);

            RaisePropertyChanged("IncludedCustomEvents");
        }

        /// <summary>
        /// Bound to the negative list's selection-changed notification. The parameter must be the
        /// list's selected items as an IList.
        /// </summary>
        private void NegativeSelectionChanged(object arg)
        {
            // Stored by reference, so the field tracks the view's selection collection, not a
            // snapshot of it.
            negativeSelectedItems = (IList)arg;
            RemoveNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps the positive list's selection for RemovePositiveCashFlowEvent. It also re-queries
        /// the add-group commands.
        /// </summary>
        private void PositiveSelectionChanged(object arg)
        {
            positiveSelectedItems = (IList)arg;

            RemovePositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();

            this.AddLoanPaymentGroupDelegateCommand.RaiseCanExecuteChanged();
            this.AddDepositWithdrawalGroupDelegateCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Determines whether this instance [can remove group] the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        private bool CanRemoveGroup(object arg)
        {
            // Only an editable group (IsEditable) can be removed. With no selection the command is
            // disabled.
            bool result = false;
            if (selectedEventGroup != null)
                result = selectedEventGroup.IsEditable;

            return result;
        }

        /// <summary>
        /// Refuses to remove a group that an open Shell document uses. Otherwise it removes the
        /// group and moves the selection to the group that takes its place in the list.
        /// </summary>
        private void RemoveGroup(object arg)
        {
            if (selectedEventGroup != null)
            {
                bool InUse = false;
                // Every Shell window is checked, and only the first cash flow line of each
                // document's matrix is compared against the selected group's ID.
                foreach (Window window in Application.Current.Windows)
                {
                    Shell shellView = window as Shell;
                    if (shellView != null)
                    {
                        if (shellView.viewmodel != null)
                        {
                            if (shellView.viewmodel.ParentDocument != null)
                            {
                                CashFlowLinesObservableCollection cfLines = shellView.viewmodel.ParentDocument.CashFlowMatrix.CashFlowLines;
                                if (cfLines.Count > 0)
                                {
                                    int groupID = cfLines.First().CustomEvent.GroupID;
                                    if (groupID == selectedEventGroup.ID)
                                    {
                                        InUse = true;
                                    }
                                }
                            }
                        }

                    }
                }

                // When the group is in use, the user is told and the method returns before
                // anything is removed or refreshed.
                if (InUse)
                {
                    MessageBoxResult result = TVSMessageBox.Show(
                        "Cannot remove group. This group is currently in use.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }


                // The position is captured before removal so the neighbouring group can be
                // selected afterwards.
                int index = filteredList.IndexOf(selectedEventGroup);

                ParentDocument.CashFlowSettings.RemoveCustomEventGroup(selectedEventGroup);


                this.UpdateFilteredGroupList();
                // Selects the group that slid into the removed one's place, or the new last group
                // when the removed one was last. For example, with [A,B,C], removing C (index 2)
                // leaves [A,B] and selects B, while removing A (index 0) selects B from [B,C].
                this.SelectedEventGroup = index < filteredList.Count() ? filteredList[index] : filteredList[filteredList.Count() - 1];
            }

            // Removal frees a slot under MAX_CUST_EVT_GROUPS, so both add-group commands are
            // re-queried.
            this.AddDepositWithdrawalGroupDelegateCommand.RaiseCanExecuteChanged();
            this.AddLoanPaymentGroupDelegateCommand.RaiseCanExecuteChanged();

            // The list is rebuilt once more, and CEG is raised again with a new list instance.
            this.UpdateFilteredGroupList();

            RaisePropertyChanged("IncludedCustomEvents");
        }

        /// <summary>
        /// Disabled without a selected group, otherwise the group's CanRemoveNegativeCashFlowEvent
        /// flag decides.
        /// </summary>
        private bool CanRemoveNegativeCashFlowEvent(object arg)
        {
            bool result = false;
            if (selectedEventGroup != null)
                result = selectedEventGroup.CanRemoveNegativeCashFlowEvent;

            return result;
        }

        private void RemoveNegativeCashFlowEvent(object arg)
        {
            // The selected items are copied into an array first, so the loop no longer depends on
            // negativeSelectedItems, which may change as events leave the group.
            CustomEvent[] arrData = new CustomEvent[negativeSelectedItems.Count];

            // Each selected event is then removed from the selected group one by one.
            negativeSelectedItems.CopyTo(arrData, 0);
            foreach (CustomEvent eventItem in arrData)
            {
                selectedEventGroup.RemoveNegativeCashFlowEvent(eventItem);
            }

            RemoveNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
            AddNegativeCashFlowEventDelegateCommand.RaiseCanExecuteChanged();

            NegativeCashFlowEventRemoved(this, EventArgs.Empty);

            RaisePropertyChanged("IncludedCustomEvents");
            // Raised so the view re-reads the selected negative event after the removals.
            RaisePropertyChanged("SelectedNegativeCashFlowEvent");
        }

        private void CancelClosingWindows(bool val)
        {
            this.isClosingWindowsCancelled = val;
        }

        /// <summary>
        /// Disabled without a selected group, otherwise the group's CanRemovePositiveCashFlowEvent
        /// flag decides.
        /// </summary>
        private bool CanRemovePositiveCashFlowEvent(object arg)
        {
            bool result = false;

            if (selectedEventGroup != null)
                result = selectedEventGroup.CanRemovePositiveCashFlowEvent;

            return result;
        }

        /// <summary>
        /// Positive-side twin of RemoveNegativeCashFlowEvent: snapshot the selection, remove each
        /// item from the group, refresh commands, then notify.
        /// </summary>
        private void RemovePositiveCashFlowEvent(object arg)
        {
            CustomEvent[] arrData = new CustomEvent[positiveSelectedItems.Count];

            positiveSelectedItems.CopyTo(arrData, 0);
            foreach (CustomEvent eventItem in arrData)
            {
                selectedEventGroup.RemovePositiveCashFlowEvent(eventItem);
            }

            RemovePositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();
            AddPositiveCashFlowEventDelegateCommand.RaiseCanExecuteChanged();

            PositiveCashFlowEventRemoved(this, EventArgs.Empty);

            RaisePropertyChanged("IncludedCustomEvents");
            RaisePropertyChanged("SelectedPositiveCashFlowEvent");
        }

        /// <summary>
        /// After a Yes confirmation, clears every category whose IsReset* flag is set, then shuts
        /// the application down. No does nothing.
        /// </summary>
        private void ResetOptions(object arg)
        {
            string caption = "Warning";
            string msg = "Resetting defaults will close the TValue application. Are you sure you want to continue?";

            MessageBoxButton buttons = MessageBoxButton.YesNo;

            MessageBoxImage image = MessageBoxImage.Exclamation;

            switch (TVSMessageBox.Show(msg, caption, buttons, image))
            {
                case MessageBoxResult.Yes:
                    // Windows are closed first, and the reset goes ahead only if that close was
                    // not cancelled.
                    App.CloseAllWindows();

                    // If shutdown was cancelled, nothing has been deleted or rewritten yet.
                    if (App.IsCancelShutdown) return;

                    // Startup options are reset by deleting the per-user config under the roaming
                    // ApplicationData folder.
                    if (isResetStartupOptions)
                        File.Delete((Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                     @"\EllaLin Software\TValue\6.0\TValueApp.config"));

                    // Event names are reset by removing the "Groups:" and "Events:" blocks from
                    // the shared workspace text file under CommonApplicationData.
                    if (isResetEventNames)
                    {
                        String[] contents = File.ReadAllLines(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                              @"\EllaLin Software\TValue 6\TValue6.wks");

                        // convert the string array to an arraylist so we can use the RemoveRange method
                        ArrayList lines = new ArrayList(contents);

                        // Each header gives its block's length. The index records the header's
                        // line, and 0 serves as "no header found".
                        int lineCount = 0;
                        int groupsIndex = 0;
                        int eventsIndex = 0;
                        int groupsCount = 0;
                        int eventsCount = 0;
                        foreach (String item in contents) // contents is filled with each line in the file
                        {

                            // If a header appears more than once, the last occurrence wins because
                            // later matches overwrite the index and count.
                            if (item.StartsWith("Groups:"))
                            {
                                groupsIndex = lineCount;
                                // The number after "Groups: " is parsed as the block length, and a
                                // header without a valid number there makes int.Parse throw.
                                groupsCount = int.Parse(item.Replace("Groups: ", string.Empty));
                            }

                            if (item.StartsWith("Events:"))
                            {
                                eventsIndex = lineCount;
                                eventsCount = int.Parse(item.Replace("Events: ", string.Empty));
                            }

                            lineCount++;
                        }

                        // Each RemoveRange drops the header plus count lines. For example,
                        // "Events: 3" at index 10 removes indexes 10 to 13. The Events block is
                        // removed first, so groupsIndex stays correct when the Groups block comes
                        // before it.
                        if (eventsIndex != 0) lines.RemoveRange(eventsIndex, eventsCount + 1);
                        if (groupsIndex != 0) lines.RemoveRange(groupsIndex, groupsCount + 1);

                        // ArrayList.ToArray with typeof(string) gives back a string[] for
                        // WriteAllLines.
                        contents = (string[])lines.ToArray(typeof(string));

                        File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                              @"\EllaLin Software\TValue 6\TValue6.wks", contents);
                    }

                    // Cash flow and compute defaults are reset by deleting their tags from the
                    // workspace's DefaultComputeSettings, then saving once at the end.
                    if (isResetCashFlowSettings)
                    {
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(CashFlowSettingTags.DefaultEvent);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(CashFlowSettingTags.DefaultCompoundPeriod);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(CashFlowSettingTags.IsDefaultSecondEventDateSameAsFirst);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(CashFlowSettingTags.IsSeriesInfoAlwaysVisible);

                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.IsWholeDollarOnly);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.CanadianYearBasis);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.CanadianOddDays);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.RoundingSpecificLineSeriesLocation);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.YearLength);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.RoundingSpecificLine);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.ComputeMethod);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.RoundingAdjustmentType);
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.DeleteWorkspaceObjectTag(ComputeSettingTags.DateCountMethod);

                        // One save after all tag deletions persists them together.
                        tvalueEngineService.MyWorkspace.DefaultComputeSettings.SaveWorkspaceSettings();
                    }

                    // Report defaults are reset the same way, by deleting each amortization
                    // schedule tag from DefaultAmortizationScheduleSettings.
                    if (isResetReportSettings)
                    {
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.ThemeType);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeDailyRate);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludePeriodicRate);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeGrandTotals);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.CombineUserColumns);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeLabel);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.FooterTemplateA);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.FooterTemplateB);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeTime);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeNominalRate);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeCompoundPeriod);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeEffectiveRate);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeDate);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeMemo);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.HeaderTemplateA);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.HeaderTemplateB);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.ReportItems);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.FiscalYearendMonth);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeQuarterlyTotals);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeMonthlyTotals);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.ThemeTValue6);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.CurrentTheme);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeAnnualTotals);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.ThemeTValue5);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IsTotalsOnly);
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.DeleteWorkspaceObjectTag(AmortizationSettingTags.IncludeRateChanges);

                        // A single save commits all the report tag deletions.
                        tvalueEngineService.MyWorkspace.DefaultAmortizationScheduleSettings.SaveWorkspaceSettings();
                    }

                    // Windows are closed again before the shutdown call, after all the reset
                    // steps.
                    App.CloseAllWindows();
                    App.ShutDownApp();

                    break;
                case MessageBoxResult.No:

                    break;
            }
        }

        /// <summary>
        /// Only the current document's cash flow settings are restored here, without closing the
        /// application. The first remaining group is then selected.
        /// </summary>
        private void ResetDocumentOptions(object arg)
        {
            // The wait cursor covers the reset and the list rebuild, while the
            // IncludedCustomEvents notification is raised after it ends.
            using (new WaitCursor())
            {
                this.ParentDocument.CashFlowSettings.ResetToFactoryDefault();

                this.UpdateFilteredGroupList();
                RaisePropertyChanged("CEG");
                // First() throws if the factory defaults leave no groups other than a leading ID 0
                // group.
                this.SelectedEventGroup = this.filteredList.First();
            }
            RaisePropertyChanged("IncludedCustomEvents");
        }

        /// <summary>
        /// Saves the document's cash flow settings as defaults. On failure it offers to switch the
        /// default compute method to Normal and then tries again.
        /// </summary>
        private void SaveEvents(object arg)
        {
            using (new WaitCursor())
            {
                try
                {
                    this.ParentDocument.CashFlowSettings.SaveSettingsAsDefault();

                }
                catch (System.Exception ex)
                {
                    // The failure is logged before the user is asked, whatever they answer.
                    Logging.LogException(ex, "OptionsVM.cs, SaveEvents");

                    string caption = "Error";
                    // The exception message is put into the prompt text.
                    string msg = string.Format("Cannot set defaults: {0} Would you like to change the default compute method to normal?", ex.Message);
                    MessageBoxButton buttons = MessageBoxButton.YesNo;
                    MessageBoxImage image = MessageBoxImage.Exclamation;
                    switch (TVSMessageBox.Show(msg, caption, buttons, image))
                    {
                        case MessageBoxResult.Yes:
                            // On Yes, the workspace default compute method becomes Normal and is
                            // saved before the retry.
                            tvalueEngineService.MyWorkspace.DefaultComputeSettings.ComputeMethod = TVComputeMethod.Normal;
                            tvalueEngineService.MyWorkspace.DefaultComputeSettings.SaveSettingsAsDefault();
                            // Calling SaveEvents again retries the save. A further failure prompts
                            // again, so the cycle ends only on success or a No answer.
                            SaveEvents(arg);
                            break;
                        case MessageBoxResult.No:

                            break;
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Used only by the constructor: it builds filteredList and sets the starting selection
        /// without raising notifications or re-querying commands.
        /// </summary>
        private void InitFilteredGroupList()
        {
            // ToList copies the group references into a new list, so removing the ID 0 entry does
            // not change the document's collection.
            filteredList = this.ParentDocument.CashFlowSettings.CustomEventGroups.ToList<CustomEventGroup>();

            // Only the first group is checked for ID 0. An ID 0 group anywhere else stays in the
            // list.
            if (filteredList.Count > 0)
                if (filteredList.First().ID == 0)
                    filteredList.Remove(filteredList.First());

            // With no groups left, the selection starts as null.
            selectedEventGroup = filteredList.FirstOrDefault();
        }

        /// <summary>
        /// Same filtering as InitFilteredGroupList, but it keeps the current selection and notifies
        /// CEG, because the list is a new instance the view would not otherwise see.
        /// </summary>
        private void UpdateFilteredGroupList()
        {
            filteredList = this.ParentDocument.CashFlowSettings.CustomEventGroups.ToList<CustomEventGroup>();

            if (filteredList.Count > 0)
                if (filteredList.First().ID == 0)
                    filteredList.Remove(filteredList.First());

            // CEG is a plain List, so this notification is the only way bindings learn of the
            // change.
            RaisePropertyChanged("CEG");
        }

        /// <summary>
        /// Relays changes from the shared Settings store, so the checkbox stays in step when
        /// IsStartScreenEnabled is changed elsewhere.
        /// </summary>
        private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsStartScreenEnabled") RaisePropertyChanged("IsStartScreenEnabled");
        }

        /// <summary>
        /// Handler for WindowDocumentResetEvent. The caller argument is not used.
        /// </summary>
        private void ResetParentDocument(string caller)
        {
            this.UpdateFilteredGroupList();
            this.SelectedEventGroup = this.filteredList.First();

            // An empty property name tells WPF bindings that every property of this view model has
            // changed.
            RaisePropertyChanged("");

            // Taken off first, so that repeated resets keep one handler.
            (TValueApp.Desktop.Properties.Settings.Default).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Default_PropertyChanged);
            (TValueApp.Desktop.Properties.Settings.Default).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Default_PropertyChanged);
        }

        /// <summary>
        /// Excluded from XML serialization because it is a view-only projection that is rebuilt on
        /// each read.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<CustomEvent> IncludedCustomEvents
        {
            get
            {
                // Events are sorted by group, then base type, then ID. Events in group 0 are
                // dropped, as are events whose group has Include set to false. The group is looked
                // up by ID for each event.
                var events = ParentDocument.CashFlowSettings.CustomEvents
                    .OrderBy(i => i.GroupID)
                    .ThenBy(k => k.BaseType)
                    .ThenBy(n => n.ID)
                    .Where(e => e.GroupID != 0)
                    .Where(e => ParentDocument.CashFlowSettings.CustomEventGroups.GetEventGroupByID(e.GroupID).Include == true);

                // A new collection is made on every get, so the view only sees changes when
                // "IncludedCustomEvents" is raised.
                ObservableCollection<CustomEvent> includedEvents = new ObservableCollection<CustomEvent>(events);

                // With no included events, an empty collection is returned with no separators.
                if(includedEvents.Count > 0)
                {
                    // The scan starts from the last item's group, so the first change of group
                    // found while walking backwards places a separator after it.
                    int groupID = includedEvents.Last().GroupID;

                    // The loop walks backwards so each insert does not move the items still to be
                    // visited. It goes down to index 0, and a null only ever goes after an item,
                    // so none comes first. For example, group IDs [1,1,2,3] become
                    // [1,1,null,2,null,3], and [1,2,2] become [1,null,2,2].
                    for (int i = includedEvents.Count - 1; i >= 0; i--)
                    {
                        if (groupID != includedEvents[i].GroupID)
                        {
                            groupID = includedEvents[i].GroupID;
                            includedEvents.Insert(i + 1, null);
                        }
                    }
                }

                // The result holds CustomEvent items with null entries marking group boundaries,
                // so consumers must allow for nulls.
                return includedEvents;
            }
        }

        /// <summary>
        /// The getter reads the document's default event. The setter checks it first and saves it
        /// as the new default.
        /// </summary>
        public CustomEvent CFSettings_DefaultEvent
        {
            get
            {
                return ParentDocument.CashFlowSettings.DefaultEvent;
            }
            set
            {
                // Validation runs only when the workspace singleton and its
                // DefaultCashFlowSettings exist. Otherwise the value is accepted unchecked.
                if (Workspace.SingletonInstance != null)
                {
                    if (Workspace.SingletonInstance.DefaultCashFlowSettings != null)
                    {
                        try
                        {
                            // The event is checked against the workspace's default compute method.
                            CommonValidation.ValidateCustomEvent(value, Workspace.SingletonInstance.DefaultComputeSettings.ComputeMethod);
                        }
                        catch (System.Exception ex)
                        {
                            Logging.LogException(ex, "OptionsVM.cs, CFSettings_DefaultEvent");

                            string msg = string.Format("Cannot set defaults: {0}", ex.Message);
                            MessageBoxResult result =
                                TVSMessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            // On a validation failure the document keeps its previous default, and
                            // no save or notification takes place.
                            return;
                        }
                    }
                }

                // The new default is stored on the document and then saved with
                // CashFlowSettingsSave.All. The three settings below save with
                // CashFlowSettingsSave.Tags instead.
                ParentDocument.CashFlowSettings.DefaultEvent = value;

                ParentDocument.CashFlowSettings.SaveSettingsAsDefault(CashFlowSettingsSave.All);
                RaisePropertyChanged("CFSettings_DefaultEvent");
            }

        }

        /// <summary>
        /// Like the next two properties, this writes the value straight to the document's cash flow
        /// settings, saves it as a default, and notifies, with no validation.
        /// </summary>
        public TVCompoundPeriod CFSettings_DefaultCompoundPeriod
        {
            get
            {
                return ParentDocument.CashFlowSettings.DefaultCompoundPeriod;
            }
            set
            {
                // Takes effect on the document before the save, so the document holds the value
                // even if saving fails.
                ParentDocument.CashFlowSettings.DefaultCompoundPeriod = value;
                ParentDocument.CashFlowSettings.SaveSettingsAsDefault(CashFlowSettingsSave.Tags);
                RaisePropertyChanged("CFSettings_DefaultCompoundPeriod");
            }
        }

        public bool CFSettings_IsDefaultSecondEventDateSameAsFirst
        {
            get
            {
                return ParentDocument.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst;
            }
            set
            {
                ParentDocument.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = value;
                ParentDocument.CashFlowSettings.SaveSettingsAsDefault(CashFlowSettingsSave.Tags);
                RaisePropertyChanged("CFSettings_IsDefaultSecondEventDateSameAsFirst");
            }
        }

        public bool CFSettings_IsSeriesInfoAlwaysVisible
        {
            get
            {
                return ParentDocument.CashFlowSettings.IsSeriesInfoAlwaysVisible;
            }
            set
            {
                ParentDocument.CashFlowSettings.IsSeriesInfoAlwaysVisible = value;
                ParentDocument.CashFlowSettings.SaveSettingsAsDefault(CashFlowSettingsSave.Tags);
                RaisePropertyChanged("CFSettings_IsSeriesInfoAlwaysVisible");
            }
        }

        #region MyRegion
        /// <summary>
        /// Returns filteredList itself, not a copy. Callers see a new list only after
        /// UpdateFilteredGroupList raises "CEG".
        /// </summary>
        public List<CustomEventGroup> CEG
        {
            get
            {
                return this.filteredList;
            }
        }

        /// <summary>
        /// The four reset flags below are bound to the reset dialog's checkboxes and read by
        /// ResetOptions when the user confirms.
        /// </summary>
        public bool IsResetStartupOptions
        {
            get { return isResetStartupOptions; }
            set { isResetStartupOptions = value; RaisePropertyChanged("IsResetStartupOptions"); }
        }

        public bool IsResetEventNames
        {
            get { return isResetEventNames; }
            set { isResetEventNames = value; RaisePropertyChanged("IsResetEventNames"); }
        }

        public bool IsResetCashFlowSettings
        {
            get { return isResetCashFlowSettings; }
            set { isResetCashFlowSettings = value; RaisePropertyChanged("IsResetCashFlowSettings"); }
        }

        public bool IsResetReportSettings
        {
            get { return isResetReportSettings; }
            set { isResetReportSettings = value; RaisePropertyChanged("IsResetReportSettings"); }
        } 
        #endregion
    }
}
