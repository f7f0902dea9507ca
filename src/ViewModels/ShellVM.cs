/*
 * Main-window view model that binds the ribbon's commands, tracks which workspace tab is showing,
 * and loads and saves the document the engine service holds for this process. The constructor sets
 * up a blank default cash flow, creates the commands, subscribes to shared events and loads any
 * file named on the command line, then queues start-tab selection on the dispatcher. Tab flags are
 * changed through their setters, which navigate the Prism "WorkspaceRegion". Opening or creating a
 * file either reuses this window or starts another copy of the program. Prism events carry
 * document resets, tab requests and print, compute and conversion requests to other components.
 */
#region Namespaces

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Enums;
using TValueApp.Desktop.Utilities;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Controls;
using TValueApp.Infrastructure.Events;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;

#endregion Namespaces

namespace TValueApp.Desktop.ViewModels
{
    /// <summary>
    /// Prism's NotificationObject supplies RaisePropertyChanged, which every bound property below
    /// uses to refresh the ribbon and window.
    /// </summary>
    public class ShellVM : NotificationObject, IShellVM
    {
        #region Fields

        /// <summary>
        /// Holds the current document; ParentDocument reads and writes it through this service
        /// rather than a field of its own.
        /// </summary>
        private SingletonTValueEngineService tvalueEngineService;
        private EventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        /// <summary>
        /// Set true only when OpenFileBase loads a ".TVR" file into this window.
        /// </summary>
        private bool isMultiFileMode = false;
        /// <summary>
        /// Tab flags. Each setter changes only its own flag. ActivateTab checks them in the order
        /// Home, Configuration, Report, AprInfo when it records the previous tab.
        /// </summary>
        private bool isConfigurationTabSelected;
        private bool isAprInfoTabSelected;
        private bool isAmortizationScheduleTabSelected;
        private bool isHomeTabSelected;
        private bool isFileApplicationMenuTabSelected;
        /// <summary>
        /// Computed once in the constructor from the OS version (major 5, minor 1).
        /// </summary>
        private bool isXP = false;
        /// <summary>
        /// Location of the entry assembly; OpenFileBase starts it again to open a file in a new
        /// process.
        /// </summary>
        private string myAssemblyFilePath;
        private bool isReady = false;
        /// <summary>
        /// Tab name recorded by ActivateTab and restored on a "PreviousTab" request.
        /// </summary>
        private string previousTab;
        /// <summary>
        /// Stays true until a file is loaded into this window. OpenFileBase reuses the window only
        /// while this is true and the document is not dirty.
        /// </summary>
        private bool IsInitialNonUserCreatedFile = true;
        public bool IsClosing = false;
        /// <summary>
        /// Recent-files list, updated on load, save and open, and pruned when an entry's file is
        /// missing.
        /// </summary>
        private RecentFilesVM rfVM;
        /// <summary>
        /// Created on the first schedule-tab navigation and reused after that.
        /// </summary>
        private Uri AmortizationScheduleView;
        readonly IUnityContainer _container;

        #region Commands
        /// <summary>
        /// ICommand views for XAML binding. Each one is the same instance as its DelegateCommand
        /// twin below.
        /// </summary>
        public ICommand CloseCommand { get; private set; }
        public ICommand NewFileCommand { get; private set; }
        public ICommand OpenAmortizationTabCommand { get; private set; }
        public ICommand OpenAprInfoTabCommand { get; private set; }
        public ICommand OpenFileCommand { get; private set; }
        public ICommand OpenHomeTabCommand { get; private set; }
        public ICommand OpenRecentCommand { get; private set; }
        public ICommand OpenConfigTabCommand { get; private set; }
        public ICommand OpenConfigurationCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }
        public ICommand PrintPreviewCommand { get; private set; }
        public ICommand RebuildWindowCollectionCommand { get; private set; }
        public ICommand RedoCommand { get; private set; }
        public ICommand SaveFileCommand { get; private set; }
        public ICommand SaveAsFileCommand { get; private set; }
        public ICommand UndoCommand { get; private set; }
        public ICommand EscapeCommand { get; private set; }

        /// <summary>
        /// Kept as DelegateCommand so code can call RaiseCanExecuteChanged, as
        /// UndoRedoManager_PropertyChanged does for undo and redo.
        /// </summary>
        public DelegateCommand<object> CloseDelegateCommand { get; private set; }
        public DelegateCommand<object> NewFileDelegateCommand { get; private set; }
        public DelegateCommand<object> OpenAmortizationTabDelegateCommand { get; private set; }
        public DelegateCommand<object> OpenAprInfoTabDelegateCommand { get; private set; }
        public DelegateCommand<object> OpenFileDelegateCommand { get; private set; }
        public DelegateCommand<object> OpenHomeTabDelegateCommand { get; private set; }
        public DelegateCommand<object> OpenRecentDelegateCommand { get; private set; }
        public DelegateCommand<object> OpenConfigTabDelegateCommand { get; private set; }
        public DelegateCommand<object> OpenConfigurationDelegateCommand { get; private set; }
        public DelegateCommand<object> PrintDelegateCommand { get; private set; }
        public DelegateCommand<object> PrintPreviewDelegateCommand { get; private set; }
        public DelegateCommand<object> RebuildWindowCollectionDelegateCommand { get; private set; }
        public DelegateCommand<object> RedoDelegateCommand { get; private set; }
        public DelegateCommand<object> SaveFileDelegateCommand { get; private set; }
        public DelegateCommand<object> SaveAsFileDelegateCommand { get; private set; }
        public DelegateCommand<object> UndoDelegateCommand { get; private set; }
        public DelegateCommand<object> EscapeDelegateCommand { get; private set; }

        #endregion Commands

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Two guarded stages. If the first throws, the exception is logged and the second stage
        /// still runs. The second stage defers its tab selection to the dispatcher, so that work
        /// happens after the constructor returns.
        /// </summary>
        public ShellVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator, RecentFilesVM rfVM, IRegionManager regionManager, IUnityContainer container)
        {
            Logging.Log("ShellVM.cs, ShellVM ctor 1");
            try
            {
                this.rfVM = rfVM;
                this.regionManager = regionManager;
                // Both services are cast to their concrete types, which expose the members used
                // here such as MyWorkspace, WindowMenuItems and MyParentDocument.
                this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
                this.eventAggregator = (EventAggregator)eventAggregator;
                this._container = container;
                isXP = (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1);
                myAssemblyFilePath = Assembly.GetEntryAssembly().Location;
                string msg = string.Format("ShellVM.cs, ShellVM ctor, myAssemblyFilePath='{0}'", myAssemblyFilePath);
                Logging.Log(msg);

                Logging.Log("ShellVM.cs, ShellVM ctor 2");

                // Runs before the commands are built, so the document already has one line, a
                // clean dirty flag and an empty undo history.
                InitDefaultCashFlow();

                Logging.Log("ShellVM.cs, ShellVM ctor 3");

                #region Command Definitions

                // Every command below pairs an execute method with a can-execute method. Several
                // can-execute methods simply return true.
                OpenRecentDelegateCommand = new DelegateCommand<object>(OpenRecent, CanOpenRecent);
                this.OpenRecentCommand = OpenRecentDelegateCommand;

                NewFileDelegateCommand = new DelegateCommand<object>(NewFile, CanNewFile);
                this.NewFileCommand = NewFileDelegateCommand;

                OpenFileDelegateCommand = new DelegateCommand<object>(OpenFileDialog, CanOpenFile);
                this.OpenFileCommand = OpenFileDelegateCommand;

                SaveFileDelegateCommand = new DelegateCommand<object>(SaveFile, CanSaveFile);
                this.SaveFileCommand = SaveFileDelegateCommand;

                SaveAsFileDelegateCommand = new DelegateCommand<object>(SaveAsFile, CanSaveAsFile);
                this.SaveAsFileCommand = SaveAsFileDelegateCommand;

                CloseDelegateCommand = new DelegateCommand<object>(Close, CanClose);
                this.CloseCommand = CloseDelegateCommand;

                RebuildWindowCollectionDelegateCommand = new DelegateCommand<object>(RebuildWindowCollection, CanRebuildWindowCollection);
                this.RebuildWindowCollectionCommand = RebuildWindowCollectionDelegateCommand;

                OpenAmortizationTabDelegateCommand = new DelegateCommand<object>(OpenAmortizationTab, CanOpenAmortizationTab);
                this.OpenAmortizationTabCommand = OpenAmortizationTabDelegateCommand;

                OpenAprInfoTabDelegateCommand = new DelegateCommand<object>(OpenAprInfoTab, CanOpenAprInfoTab);
                this.OpenAprInfoTabCommand = OpenAprInfoTabDelegateCommand;

                OpenHomeTabDelegateCommand = new DelegateCommand<object>(OpenHomeTab, CanOpenHomeTab);
                this.OpenHomeTabCommand = OpenHomeTabDelegateCommand;

                OpenConfigTabDelegateCommand = new DelegateCommand<object>(OpenConfigTab, CanOpenConfigTab);
                this.OpenConfigTabCommand = OpenConfigTabDelegateCommand;

                UndoDelegateCommand = new DelegateCommand<object>(Undo, CanUndo);
                this.UndoCommand = UndoDelegateCommand;

                RedoDelegateCommand = new DelegateCommand<object>(Redo, CanRedo);
                this.RedoCommand = RedoDelegateCommand;

                PrintDelegateCommand = new DelegateCommand<object>(Print, CanPrint);
                this.PrintCommand = PrintDelegateCommand;

                // Print preview shares CanPrint, so both commands are enabled together.
                PrintPreviewDelegateCommand = new DelegateCommand<object>(PrintPreview, CanPrint);
                this.PrintPreviewCommand = PrintPreviewDelegateCommand;

                EscapeDelegateCommand = new DelegateCommand<object>(Escape, CanGeneric);
                this.EscapeCommand = EscapeDelegateCommand;

                OpenConfigurationDelegateCommand = new DelegateCommand<object>(OpenConfigurationTab, CanGeneric);
                this.OpenConfigurationCommand = OpenConfigurationDelegateCommand;

                #endregion Command Definitions

                Logging.Log("ShellVM.cs, ShellVM ctor 4");
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ShellVM.cs exception 1.");
            }

            try
            {
                // A document reset re-raises every binding and re-attaches the undo handler. A tab
                // request arrives as a tab name for ActivateTab.
                this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(ResetParentDocument);
                this.eventAggregator.GetEvent<ActivateTabRequestEvent>().Subscribe(ActivateTab);
                // Any property change on the undo manager re-queries CanUndo and CanRedo, which
                // keeps the ribbon buttons in step with the history.
                ParentDocument.UndoRedoManager.PropertyChanged += new PropertyChangedEventHandler(UndoRedoManager_PropertyChanged);

                App myArgs = (App)App.Current;
                bool isOpeningExistingFile = false;

                // A file from the command line is loaded only if it exists. A missing path is
                // reported later, in the deferred callback.
                if (!String.IsNullOrEmpty(myArgs.FilePathArg))
                {
                    if (File.Exists(myArgs.FilePathArg))
                    {
                        LoadFile(myArgs);
                        isOpeningExistingFile = true;
                        IsInitialNonUserCreatedFile = false;
                    }
                }

                Logging.Log("ShellVM.cs, ShellVM ctor 5");
                // Queued at Normal priority, so it runs after construction, once the dispatcher
                // processes its queue.
                App.Current.Dispatcher.BeginInvoke(
                 System.Windows.Threading.DispatcherPriority.Normal,
                 (Action)(() =>
                 {
                     InitStartTab(isOpeningExistingFile);
                     IsReady = true;
                     myArgs.IsLoadingNewFile = false;
                     myArgs.IsLoadingNewInstance = false;

                     // LoadFile clears FilePathArg, so a path still set here was not loaded. The
                     // existence check picks out the not-found case for the message.
                     if (!String.IsNullOrEmpty(myArgs.FilePathArg))
                     {
                         if (!File.Exists(myArgs.FilePathArg))
                         {
                            
                             MessageBoxResult result = TVSMessageBox.Show(Application.Current.MainWindow,
                                string.Format("The file \"{0}\" could not be found.", myArgs.FilePathArg),
                                "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                         }
                     }
                 }));
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ShellVM.cs exception 1.");
            }
            Logging.Log("ShellVM.cs, ShellVM ctor finished.");
        }

        /// <summary>
        /// Undo and redo availability depends only on the manager's state, so any property change
        /// on it refreshes both commands.
        /// </summary>
        private void UndoRedoManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UndoDelegateCommand.RaiseCanExecuteChanged();
            this.RedoDelegateCommand.RaiseCanExecuteChanged();
        }

        #endregion Constructors

        #region Command Execution

        #region Generic Command

        private bool CanGeneric(object arg)
        {
            return true;
        }
        #endregion Generic Command

        #region Close Command

        /// <summary>
        /// Expects the command parameter to be the window to close.
        /// </summary>
        private void Close(object arg)
        {
            Window win = arg as Window;
            win.Close();
        }

        private bool CanClose(object arg)
        {
            return true;
        }
        #endregion Close Command

        #region New File Command

        /// <summary>
        /// Start a new file with default values (no Directory)
        /// </summary>
        /// <param name="arg"></param>
        private void NewFile(object arg)
        {
            // While the App's IsLoadingNewFile flag is set, a repeated call returns at once. In
            // the shown code that flag is cleared only in the constructor's deferred startup
            // callback.
            App myArgs = (App)App.Current;
            if (myArgs.IsLoadingNewFile) return;
            myArgs.IsLoadingNewFile = true;

            // The blank document is built in memory, filled by the guide, saved to the temp folder
            // and handed to a new process. This window's own document is not touched.
            TValueDocument myParent = tvalueEngineService.MyWorkspace.CreateTValueDocument(false, true, 1);
            myParent.DirectoryName = Properties.Settings.Default.DefaultFileLocation;

            using (new WaitCursor())
            {
                BlankDocumentGuide g = new BlankDocumentGuide();
                g.FillDocument(myParent);
            }

            // The directory is switched to the temp folder just before saving, so the file written
            // is a temporary one.
            myParent.DirectoryName = Path.GetTempPath();
            myParent.Save();

            string myAssemblyFilePath = Assembly.GetEntryAssembly().Location;
            // Produces the quoted full path, then "-temp", then a trailing space from the empty
            // third placeholder. In the new process, LoadFile deletes the temp file when
            // IsTempFile is set.
            string arguments = string.Format("\"{0}\" {1} {2}", myParent.FullPath, "-temp", string.Empty);

            // The in-memory copy is released before the new process starts. The saved file is what
            // carries the document over.
            myParent.Dispose();
            myParent = null;

            Process.Start(myAssemblyFilePath, arguments);
        }

        private bool CanNewFile(object arg)
        {
            return true;
        }

        #endregion New File Command

        #region Open Configuration Command

        /// <summary>
        /// Goes through ActivateTab, so the current tab is recorded as the previous one.
        /// OpenConfigTab sets the flag directly and records nothing.
        /// </summary>
        private void OpenConfigurationTab(object arg)
        {
            ActivateTab("Configuration");
        }

        #endregion Open Configuration Command

        #region Open Amortization Tab Command

        private void OpenAmortizationTab(object arg)
        {
            // Commits any pending edit first, so the compute request sees the latest values. This
            // method does not set a tab flag itself.
            CommitFocusedElement();
            if (!IsAmortizationScheduleTabSelected) eventAggregator.GetEvent<ComputeAndAmortizeRequestEvent>().Publish("OpenAmortizationTab");
        }

        private bool CanOpenAmortizationTab(object arg)
        {
            // Enabled only while the matrix has at least one cash-flow line. The startup document
            // has one, from InitDefaultCashFlow.
            return ParentDocument.CashFlowMatrix.CashFlowLines.Count > 0;
        }

        #endregion Open Amortization Tab Command

        #region Open Apr Info Tab Command

        private void OpenAprInfoTab(object arg)
        {
            ActivateTab("AprInfo");
        }

        private bool CanOpenAprInfoTab(object arg)
        {
            return true;
        }
        #endregion Open Apr Info Tab Command

        #region Open File

        private void OpenFileDialog(object arg)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            // Starts in the document's folder, or in the configured default folder when the
            // document has no directory.
            ofd.InitialDirectory = string.IsNullOrEmpty(ParentDocument.DirectoryName) ?
                 Properties.Settings.Default.DefaultFileLocation : ParentDocument.DirectoryName;

            // Filter pairs run description|pattern. The first entry combines the three extensions
            // with semicolons.
            ofd.Filter = "All TValue Files ( *.TV6, *.TV5, *.TV4 )|*.TV6;*.TV5;*.TV4"
                        + "|TValue 6 Files (*.TV6)|*.TV6"
                        + "|TValue 5 Files (*.TV5)|*.TV5"
                        + "|TValue 4 Files (*.TV4)|*.TV4";

            // The dialog opens only when the parameter is a Window, which becomes its owner. Any
            // other parameter does nothing.
            if (arg is Window win)
            {
                bool? result = ofd.ShowDialog(win);

                if (result == true) OpenFileBase(ofd.FileName);
            }
        }

        private bool CanOpenFile(object arg)
        {
            return true;
        }

        #endregion Open File

        #region Open Home Tab Command

        private void OpenHomeTab(object arg)
        {
            // A first press in a partly selected or unselected TextBox selects all its text, and a
            // second press switches tabs. For example, with text "1000" and nothing selected, the
            // first press selects "1000"; the next finds Text equal to SelectedText and shows
            // Home. An empty TextBox has "" for both, so it switches at once.
            TextBox ctl = Keyboard.FocusedElement as TextBox;
            if (ctl == null || ctl.Text == ctl.SelectedText)
                IsHomeTabSelected = true;
            else { ctl.SelectAll(); }
        }

        private bool CanOpenHomeTab(object arg)
        {
            return true;
        }
        #endregion Open Home Tab Command

        #region Open Configuration Command

        private void OpenConfigTab(object arg)
        {
            // Same two-press rule as OpenHomeTab, applied to the Configuration tab.
            var ctl = Keyboard.FocusedElement as TextBox;
            if (ctl == null || ctl.Text == ctl.SelectedText)
                IsConfigurationTabSelected = true;
            else { ctl.SelectAll(); }
        }

        private bool CanOpenConfigTab(object arg)
        {
            return true;
        }
        #endregion Open Configuration Command

        #region Open RecentFiles Tab Command

        private void OpenRecent(object arg)
        {
            using (new WaitCursor())
            {
                // Only a RecentFileInfo parameter is handled. An entry with a null path or name,
                // or whose file no longer exists, is removed from the list instead of opened.
                RecentFileInfo rfi = arg as RecentFileInfo;
                if (rfi != null)
                {
                    if (rfi.FilePath != null && rfi.FileName != null)
                    {
                        string fileName = Path.Combine(rfi.FilePath, rfi.FileName);
                        if (File.Exists(fileName))
                        {
                            OpenFileBase(fileName);
                        }
                        else
                        {
                            rfVM.RemoveRecent(rfi);
                        }
                    }
                    else
                    {
                        rfVM.RemoveRecent(rfi);
                    }
                }
            }

        }

        private bool CanOpenRecent(object arg)
        {
            return true;
        }
        #endregion Open RecentFiles Tab Command

        #region Print And PreviewCommands

        private void PrintPreview(object arg)
        {
            // Selects the file-menu tab, then publishes the preview request. Its handler lives
            // outside this class.
            IsFileApplicationMenuTabSelected = true;
            eventAggregator.GetEvent<OpenPrintPreviewRequestEvent>().Publish("Shell [Ctrl]+[P]");
        }

        private void Print(object arg)
        {
            // Commits the focused edit so the printed figures include it.
            CommitFocusedElement();
            var dispatcher = System.Windows.Application.Current.Dispatcher;

            // Background priority puts the print behind higher-priority dispatcher work such as
            // input and data binding, so committed values settle first.
            dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new DispatcherOperationCallback(delegate(object param)
                    {
                        // Recalculates only when the matrix is dirty. The rounding notice is
                        // checked after that calculation, and only in that case.
                        if (ParentDocument.CashFlowMatrix.IsDirty)
                        {
                            using (new WaitCursor())
                            {
                                ParentDocument.Calculate();
                            }

                            if (ParentDocument.CashFlowMatrix.IsRoundingMessageRequired)
                            {
                                eventAggregator.GetEvent<OpenRoundingRequestEvent>().Publish("ShellVM Print");
                            }
                        }

                        using (new WaitCursor())
                        {
                            ParentDocument.AmortizationReport.PrintReport();
                        }

                        // DispatcherOperationCallback must return a value; nothing uses it.
                        return null;
                    }),
                null
                );

        }

        private bool CanPrint(object arg)
        {
            return true;
        }

        #endregion Print And PreviewCommands

        #region RebuildWindowCollection

        private void RebuildWindowCollection(object arg)
        {
            RebuildWindowCollection();
        }

        private bool CanRebuildWindowCollection(object arg)
        {
            return true;
        }

        #endregion RebuildWindowCollection

        #region Save Commands

        public void SaveFile(object arg)
        {
            // The command form ignores its parameter and drops the success result.
            SaveFile();
        }

        public bool SaveFile()
        {
            bool success = false;
            CommitFocusedElement();
            // Only an empty string, not null, sends the save to Save As. LoadFile sets the
            // directory to empty for temp files, so a new document's first save prompts for a
            // location.
            if (ParentDocument.DirectoryName == string.Empty)
            {
                success = SaveAsFile();
            }
            else
            {
                try
                {
                    string errorMessage;
                    if (ParentDocument.CanSave(ParentDocument.FullPath, out errorMessage))
                    {
                        // Older formats are never overwritten silently. The user is offered a
                        // conversion instead; the dialog is modal, so the save succeeded only if
                        // the document is no longer dirty (a cancelled conversion keeps a close
                        // from losing the changes).
                        if (ParentDocument.FileExtension != "TV6")
                        {
                            string msg = @"Your current file type is set to an older version.  Would you like to convert this file to TV6?";
                            eventAggregator.GetEvent<OpenFileConversionRequestEvent>().Publish(msg);
                        }
                        else
                        {
                            ParentDocument.Save(ParentDocument.FullPath);
                        }
                        success = !ParentDocument.IsDirty;
                    }
                    else
                    {
                        eventAggregator.GetEvent<OpenFileConversionRequestEvent>().Publish(errorMessage);
                        success = false;
                    }
                    // Runs whether or not CanSave passed: the path is added to the recent list,
                    // the title refreshed and the Home tab shown.
                    rfVM.AddRecent(ParentDocument.FullPath);
                    RaisePropertyChanged("AppTitle");
                    ActivateTab("Home");
                }
                catch (Exception ex)
                {
                    // An exception thrown while saving is logged and shown, and the method reports
                    // failure.
                    Logging.LogException(ex, "ShellVM.cs, SaveFile");
                    MessageBoxResult result = TVSMessageBox.Show(ex.Message, "Error",
                                          MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    success = false;
                }
            }
            return success;
        }

        private void SaveAsFile(object arg)
        {
            SaveAsFile();
        }

        private bool SaveAsFile()
        {
            bool success = false;
            SaveFileDialog dlg = new SaveFileDialog();
            // Suggests the current file name when the document has a directory; otherwise it
            // suggests a name cleaned from the matrix label by ScrubFileName.
            dlg.FileName = ParentDocument.DirectoryName != null && ParentDocument.DirectoryName != ""
                        ? ParentDocument.FileName : ScrubFileName(ParentDocument.CashFlowMatrix.Label);
            dlg.Filter = "TValue 6 Files (*.TV6)|*.TV6" + "|TValue 5 Files (*.TV5)|*.TV5";
            dlg.DefaultExt = ParentDocument.FileExtension;
            // Must follow the Filter and DefaultExt assignments, since it searches the filter for
            // the default extension.
            UseDefaultExtAsFilterIndex(dlg);
            dlg.AddExtension = true;
            dlg.InitialDirectory = string.IsNullOrEmpty(ParentDocument.DirectoryName) ?
                                Properties.Settings.Default.DefaultFileLocation : ParentDocument.DirectoryName;

            // A missing starting folder stops the save before the dialog opens and returns false,
            // with a message pointing to the options.
            if (!Directory.Exists(dlg.InitialDirectory))
            {

                string message = string.Format("The Default directory of '{0}' was not found.\n\nPlease select File => Options to specify another Default directory.", dlg.InitialDirectory);
                TVMessageBox tvmb = new TVMessageBox(Application.Current.MainWindow, message);
                tvmb.ShowDialog();
                return false;
            }

            bool? result = dlg.ShowDialog(App.Current.MainWindow);

            if (result == true)
            {
                string errorMessage;
                if (ParentDocument.CanSave(dlg.FileName, out errorMessage))
                {
                    // Success here means the save call returned. Unlike SaveFile, IsDirty is not
                    // checked.
                    ParentDocument.Save(dlg.FileName);
                    success = true;
                }
                else
                {
                    eventAggregator.GetEvent<OpenFileConversionRequestEvent>().Publish(errorMessage);
                    success = false;
                }
                rfVM.AddRecent(ParentDocument.FullPath);
                RaisePropertyChanged("AppTitle");
                ActivateTab("Home");
            }
            else
            {
                success = false;
            }

            return success;
        }

        private bool CanSaveFile(object arg)
        {
            return true;
        }

        /// <summary>
        /// Filter entries alternate description|pattern, so patterns sit at odd indices, and
        /// FilterIndex is 1-based. With "A|*.TV6|B|*.TV5" and DefaultExt "TV5", "*.TV5" matches at
        /// index 3, giving FilterIndex (3+1)/2 = 2. The comparison is exact and case-sensitive.
        /// With no match, FilterIndex is left unchanged.
        /// </summary>
        private static void UseDefaultExtAsFilterIndex(FileDialog dialog)
        {
            string intended = "*." + dialog.DefaultExt;
            var filters = dialog.Filter.Split('|');
            for (int i = 1; i < filters.Length; i = i + 2)
            {
                if (filters[i] == intended)
                {
                    dialog.FilterIndex = (i + 1) / 2;
                    return;
                }
            }
        }

        private bool CanSaveAsFile(object arg)
        {
            return true;
        }
        #endregion Save Command

        #region Redo Commands

        private void Redo(object arg)
        {
            using (new WaitCursor())
            {

                // An integer parameter redoes that many steps; a null parameter redoes one.
                // BeginEdit is published afterwards so listeners refresh for the changed values.
                if (arg != null) ParentDocument.UndoRedoManager.Redo((int)arg);
                else ParentDocument.UndoRedoManager.Redo();
                eventAggregator.GetEvent<BeginEdit>().Publish("Redo");
            }
        }

        private bool CanRedo(object arg)
        {
            return ParentDocument.UndoRedoManager.IsRedoPossible;
        }

        #endregion Redo Commands

        #region Undo Commands

        private void Undo(object arg)
        {
            using (new WaitCursor())
            {
                // Mirrors Redo: an integer parameter undoes that many steps, and a null parameter
                // undoes one.
                if (arg != null) ParentDocument.UndoRedoManager.Undo((int)arg);
                else ParentDocument.UndoRedoManager.Undo();
                eventAggregator.GetEvent<BeginEdit>().Publish("Undo");
            }
        }

        private bool CanUndo(object arg)
        {
            // Returns false while the document or its undo manager is null, which keeps the
            // command disabled during setup.
            if (ParentDocument == null || ParentDocument.UndoRedoManager == null) return false;
            else return ParentDocument.UndoRedoManager.IsUndoPossible;
        }

        #endregion Undo Commands

        #region Escape Command

        private void Escape(object arg)
        {
            // Escape only closes the file menu, by switching to Home. On any other tab it does
            // nothing.
            if (isFileApplicationMenuTabSelected)
                IsHomeTabSelected = true;
        }

        #endregion Escape Command

        #endregion Command Execution

        #region Methods

        private void LoadFile(App myArgs)
        {
            // Loads into the existing document object, then publishes a reset so bindings refresh
            // and the undo handler is attached again.
            ParentDocument.Load(myArgs.FilePathArg);
            if (ParentDocument.LoadWarning != null)
                TVSMessageBox.Show(ParentDocument.LoadWarning);

            eventAggregator.GetEvent<WindowDocumentResetEvent>().Publish("ShellVM LoadFile");

            // Sets the backing field only, with no navigation or notification. The deferred
            // InitStartTab then shows Home through the setter.
            if (Path.GetExtension(myArgs.FilePathArg).ToUpper() == ".TV4" ||
                Path.GetExtension(myArgs.FilePathArg).ToUpper() == ".TV5" ||
                Path.GetExtension(myArgs.FilePathArg).ToUpper() == ".TV6") isHomeTabSelected = true;

            if (myArgs.IsTempFile)
            {

                // A temp file made by NewFile in another process is deleted once loaded. An empty
                // directory makes the next save go through Save As.
                if (File.Exists(myArgs.FilePathArg)) File.Delete(myArgs.FilePathArg);


                ParentDocument.DirectoryName = string.Empty;
                // reset to trigger tool tip resolution for missing directory
                ParentDocument.IsDirty = myArgs.IsInitDirty;
                ParentDocument.UndoRedoManager.Clear();
                myArgs.IsTempFile = false;
            }
            else
            {
                // A real file joins the recent list and starts clean.
                rfVM.AddRecent(ParentDocument.FullPath);
                ParentDocument.IsDirty = false;
            }
            // Cleared so the constructor's deferred check treats the path as handled.
            myArgs.FilePathArg = null;
        }

        private void InitStartTab(bool isOpeningExistingFile)
        {
            // The start screen is shown only when it is enabled in settings and no file was opened
            // at launch.
            if (Properties.Settings.Default.IsStartScreenEnabled && !isOpeningExistingFile)
            {
                IsFileApplicationMenuTabSelected = true;
            }
            else
            {
                IsHomeTabSelected = true;
            }
        }

        private void InitDefaultCashFlow()
        {
            Logging.Log("ShellVM.cs, InitDefaultCashFlow started.");

            // Reading the default compounding period can throw. In that case the default is reset
            // to Monthly, saved with CashFlowSettingsSave.Tags, and applied again.
            ParentDocument.CashFlowMatrix.NominalAnnualRate = 0.0;

            try
            {
                ParentDocument.CashFlowMatrix.Compounding = ParentDocument.CashFlowSettings.DefaultCompoundPeriod;
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ShellVM.cs, InitDefaultCashFlow");
                ParentDocument.CashFlowSettings.DefaultCompoundPeriod = TVCompoundPeriod.Monthly;
                ParentDocument.CashFlowSettings.SaveSettingsAsDefault(CashFlowSettingsSave.Tags);
                ParentDocument.CashFlowMatrix.Compounding = ParentDocument.CashFlowSettings.DefaultCompoundPeriod;
            }
            Logging.Log("ShellVM.cs, InitDefaultCashFlow 1");
            // Adds one blank line, which enables the amortization command.
            CashFlowLine cashFlowLine = ParentDocument.CashFlowMatrix.CashFlowLines.Add();
            Logging.Log("ShellVM.cs, InitDefaultCashFlow 2");
            // Marked clean with an empty history, so OpenFileBase can still load a file into this
            // untouched window.
            ParentDocument.IsDirty = false;
            ParentDocument.UndoRedoManager.Clear();
            Logging.Log("ShellVM.cs, InitDefaultCashFlow finished.");
        }

        #endregion Methods

        #region Menu Item Click Event Handler

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            // No need to lock application.  Merely switch to the selected Window
            Application.Current.Dispatcher.BeginInvoke(
             System.Windows.Threading.DispatcherPriority.Input,
             (Action)(() =>
             {
                WindowMenuItem menuItem = (WindowMenuItem)sender;
                 menuItem.Window.Activate();
                 // A minimized window is restored after activation, so it becomes visible.
                 if (menuItem.Window.WindowState == WindowState.Minimized) menuItem.Window.WindowState = WindowState.Normal;
             }));
        }

        #endregion Menu Item Click Event Handler

        #region RebuildWindowCollection Method

        private void RebuildWindowCollection()
        {
            // The list lives in the engine service and is rebuilt from scratch. Only Shell windows
            // of this process whose view model and document are set get an entry, titled with the
            // document's file name.
            tvalueEngineService.WindowMenuItems.Clear();

            int lastDuplicate = 0;
            WindowMenuItem menuItem;

            foreach (Window win in Application.Current.Windows)
            {
                Shell sh = win as Shell;

                if (sh != null && sh.viewmodel != null && sh.viewmodel.ParentDocument != null)
                {
                    lastDuplicate++;
                    menuItem = new WindowMenuItem();
                    menuItem.Window = win;
                    // Checks the entry for the window that is currently active.
                    if (win == Application.Current.Windows.Cast<Window>().FirstOrDefault(x => x.IsActive)) menuItem.IsChecked = true;
                    menuItem.Header = sh.viewmodel.ParentDocument.FileName;
                    menuItem.Click += new RoutedEventHandler(menuItem_Click);
                    menuItem.Focusable = false;
                    tvalueEngineService.WindowMenuItems.Add(menuItem);
                }
            }
        }
        #endregion RebuildWindowCollection Method

        #region OpenFileBase()

        /// <summary>
        /// A window in this process that already shows the same path is activated instead of
        /// loading again. The path comparison is exact, ordinal and case-sensitive. Casting a
        /// non-Shell window throws InvalidCastException, which is logged, and the search goes on.
        /// </summary>
        public void OpenFileBase(string fileName)
        {
            //Check each window for matching file path + name.
            foreach (Window win in Application.Current.Windows)
            {
                try
                {
                    var xWin = (Shell)win;
                    var xPath = xWin.viewmodel.ParentDocument.FullPath;

                    if (fileName == xPath)
                    {
                        xWin.Activate();
                        xWin.viewmodel.IsHomeTabSelected = true;
                        return;
                    }
                }
                catch (InvalidCastException ex)
                {
                    Logging.LogException(ex, "ShellVM.cs, OpenFileBase");
                }
            }


            // Loads into this window only when nothing has been loaded yet and the startup
            // document is unchanged. Otherwise a new process gets the path in quotes, so spaces in
            // it survive.
            if (IsInitialNonUserCreatedFile && !ParentDocument.IsDirty)
            {
                ParentDocument.Load(fileName);
                if (ParentDocument.LoadWarning != null) TVSMessageBox.Show(ParentDocument.LoadWarning);

                eventAggregator.GetEvent<WindowDocumentResetEvent>().Publish("ShellVM OpenFileBase");

                // A ".TVR" file, compared with its dot and in upper case, sets multi-file mode;
                // any other file clears it and selects the Home tab.
                if (Path.GetExtension(fileName).ToUpper() == ".TVR")
                {
                    IsMultiFileMode = true;
                }
                else
                {
                    IsMultiFileMode = false;
                    IsHomeTabSelected = true;
                }
                IsInitialNonUserCreatedFile = false;
                RaisePropertyChanged("AppTitle");
                // The history is cleared and the document marked clean after loading, so the load
                // itself cannot be undone and does not count as an edit.
                ParentDocument.UndoRedoManager.Clear();
                ParentDocument.IsDirty = false;
            }
            else
            {
                Process.Start(myAssemblyFilePath, "\"" + fileName + "\"");
                // Queued so the Home tab is shown in this window once the current dispatcher work
                // finishes.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => { this.ActivateTab("Home"); }));
            }
            // This line runs on both branches, so the opened file goes on the recent list whether
            // it was loaded here or in a new process.
            rfVM.AddRecent(fileName);
        }

        #endregion OpenFileBase()

        #region Utility Methods

        /// <summary>
        /// Ensures nothing in the shell window has focus.
        /// Allows us to call Calculate() and correctly register updated data
        ///   rather than having to fire a PreviewLostKeyboardFocus event
        ///   or change tabs (which also results in focus loss)
        /// </summary>
        internal static void CommitFocusedElement()
        {
            // Ribbon tab headers, context menus and combo boxes keep their focus. Clearing focus
            // from them would interfere with their own handling.
            UIElement element = Keyboard.FocusedElement as UIElement;
            if (element != null)
            {
                if (element is RibbonTabHeader) return;
                if (element is ContextMenu) return;   // If closing the file click menu, return
                if (element is ComboBox) return;

                // Clearing both the scope's logical focus and keyboard focus, then focusing the
                // same element again, makes it lose and regain focus. Bindings that update on lost
                // focus, such as a TextBox's default, then push their value.
                DependencyObject scope = FocusManager.GetFocusScope(element);
                FocusManager.SetFocusedElement(scope, null);

                Keyboard.ClearFocus();
                element.Focus();
            }
        }

        private string ScrubFileName(string value)
        {
            // An empty label falls back to the document's file name. The value is cut to 50
            // characters before cleaning, so the result can be shorter than 50.
            if (value == string.Empty) value = ParentDocument.FileName;
            if (value.Count() > 50) value = value.Substring(0, 50);
            StringBuilder sb = new StringBuilder(value);
            // Newlines become spaces first; every other character that is invalid in a file name
            // is then removed. For example, "Car Loan\n2/3" becomes "Car Loan 23".
            sb.Replace("\n", " ");

            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (char invalidChar in invalidFileNameChars)
            {
                sb.Replace(invalidChar.ToString(), string.Empty);
            }

            return sb.ToString();
        }

        #endregion Utility Methods

        #region PropertyChangedEventHandlers

        private void ResetParentDocument(string caller)
        {
            // An empty property name tells WPF that every property changed, so all bindings
            // re-read the new document.
            RaisePropertyChanged(string.Empty);
            // Taken off first, so that a reload of the same document keeps one handler.
            ParentDocument.UndoRedoManager.PropertyChanged -= new PropertyChangedEventHandler(UndoRedoManager_PropertyChanged);
            ParentDocument.UndoRedoManager.PropertyChanged += new PropertyChangedEventHandler(UndoRedoManager_PropertyChanged);
        }

        private void ActivateTab(string tab)
        {
            // "PreviousTab" restores the recorded tab without recording a new one, so repeated
            // requests return to the same tab. Any other name records the current tab first. For
            // example, on Home, "Report" records "Home"; a later "PreviousTab" shows Home again.
            if (tab == "PreviousTab")
            {
                tab = previousTab;
            }
            else
            {
                previousTab = IsHomeTabSelected ? "Home"
                            : IsConfigurationTabSelected ? "Configuration"
                            : IsAmortizationScheduleTabSelected ? "Report"
                            : IsAprInfoTabSelected ? "AprInfo"
                            : string.Empty;
            }

            // Unknown names, including an empty recorded tab, change nothing.
            switch (tab)
            {
                case "Home":
                    IsHomeTabSelected = true;
                    return;

                case "Configuration":
                    IsConfigurationTabSelected = true;
                    return;

                case "Report":
                    IsAmortizationScheduleTabSelected = true;
                    return;

                case "AprInfo":
                    IsAprInfoTabSelected = true;
                    return;
            }
        }
        #endregion PropertyChangedEventHandlers

        #region Properties

        public bool IsXP
        {
            get
            {
                return isXP;
            }
        }

        public string AppTitle
        {
            get
            {
                // Raised again by name after loads and saves, so the title follows the current
                // file name.
                return ParentDocument.FileName + " - TValue 6";
            }
        }

        public string CfmHandle
        {
            // A formatted string showing the document's handle.
            get { return string.Format("Shell cfmHandle = {0}", ParentDocument.CfmHandle); }
        }

        /// <summary>
        /// The setter stores the document in the engine service and notifies only "ParentDocument".
        /// ResetParentDocument is what refreshes everything else.
        /// </summary>
        public TValueDocument ParentDocument
        {
            get
            {
                return tvalueEngineService.MyParentDocument;
            }
            set
            {
                tvalueEngineService.MyParentDocument = value;
                RaisePropertyChanged("ParentDocument");
            }
        }

        public bool IsVistaPlus
        {
            get { return App.IsVistaPlus; }
        }

        public bool IsMultiFileMode
        {
            get
            {
                return isMultiFileMode;
            }
            set
            {
                isMultiFileMode = value;
                RaisePropertyChanged("IsMultiFileMode");
            }
        }

        public bool IsConfigurationTabSelected
        {
            get
            {
                return isConfigurationTabSelected;
            }
            set
            {
                // Selecting navigates the workspace region and commits focus first. Clearing only
                // stores the flag and notifies. Configuration and Home both navigate to
                // CashFlowMatrixView.
                if (value)
                {
                    Uri cashFlowMatrixView = new Uri("CashFlowMatrixView", UriKind.Relative);
                    CommitFocusedElement();
                    regionManager.RequestNavigate("WorkspaceRegion", cashFlowMatrixView);
                }
                isConfigurationTabSelected = value;
                RaisePropertyChanged("IsConfigurationTabSelected");
            }
        }

        public bool IsAprInfoTabSelected
        {
            get
            {
                return isAprInfoTabSelected;
            }
            set
            {
                if (value)
                {
                    Uri aprInfoReportView = new Uri("AprInfoReportView", UriKind.Relative);
                    CommitFocusedElement();
                    regionManager.RequestNavigate("WorkspaceRegion", aprInfoReportView);
                }
                isAprInfoTabSelected = value;
                RaisePropertyChanged("IsAprInfoTabSelected");
                // Also notifies IsReportContext, which depends on this flag.
                RaisePropertyChanged("IsReportContext");
            }
        }

        public bool IsAmortizationScheduleTabSelected
        {
            get
            {
                return isAmortizationScheduleTabSelected;
            }
            set
            {
                if (value)
                {
                    if (AmortizationScheduleView == null) AmortizationScheduleView = new Uri("AmortizationScheduleView", UriKind.Relative);
                    CommitFocusedElement();
                    regionManager.RequestNavigate("WorkspaceRegion", AmortizationScheduleView);
                }
                isAmortizationScheduleTabSelected = value;
                RaisePropertyChanged("IsAmortizationScheduleTabSelected");
                RaisePropertyChanged("IsReportContext");
            }
        }

        public bool IsHomeTabSelected
        {
            get
            {
                return isHomeTabSelected;
            }
            set
            {
                if (value)
                {
                    Uri homeView = new Uri("CashFlowMatrixView", UriKind.Relative);
                    CommitFocusedElement();
                    regionManager.RequestNavigate("WorkspaceRegion", homeView);
                }
                isHomeTabSelected = value;
                RaisePropertyChanged("IsHomeTabSelected");
            }
        }

        public bool IsFileApplicationMenuTabSelected
        {
            get
            {
                return isFileApplicationMenuTabSelected;
            }
            set
            {
                if (value)
                {
                    Uri fileApplicationMenuView = new Uri("FileApplicationMenuView", UriKind.Relative);
                    CommitFocusedElement();
                    // The active window is captured before navigating and focused again
                    // afterwards. FileApplicationMenuClicked is then published to listeners.
                    Window win = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    regionManager.RequestNavigate("WorkspaceRegion", fileApplicationMenuView);
                    if (win != null)
                    {
                        win.Focus();
                    }
                    eventAggregator.GetEvent<FileApplicationMenuClicked>().Publish("ShellVM");
                }
                isFileApplicationMenuTabSelected = value;
                RaisePropertyChanged("IsFileApplicationMenuTabSelected");
                // Also notifies the negated property, which has no setter of its own.
                RaisePropertyChanged("IsNotFileApplicationMenuTabSelected");
            }
        }

        /// <summary>
        /// These three always return true.
        /// </summary>
        public bool QANewFileEnabled
        {
            get
            {
                return true;
            }
        }

        public bool QASaveFileEnabled
        {
            get
            {
                return true;
            }
        }

        public bool QAOpenFileEnabled
        {
            get
            {
                return true;
            }
        }

        public bool IsNotFileApplicationMenuTabSelected
        {
            get
            {
                return !IsFileApplicationMenuTabSelected;
            }
        }

        public bool IsReportContext
        {
            get
            {
                // Reads the backing fields, so it is true while either report tab flag is set.
                if (isAmortizationScheduleTabSelected || isAprInfoTabSelected) return true;
                else return false;
            }
        }

        public bool IsReady
        {
            // Set true once the deferred startup in the constructor has selected the start tab.
            get { return isReady; }
            set
            {
                isReady = value;
                RaisePropertyChanged("IsReady");
            }
        }

        public SingletonTValueEngineService TValueEngineService
        {
            get
            {
                return tvalueEngineService;
            }
        }

        public bool IncludeAPRInfoReport
        {
            get
            {
                // True only when the "APRInfo" tag exists with this exact value.
                return Workspace.TagExistsWithValue("APRInfo", "49398046");
            }
        }

        public bool AllowSDK
        {
            get
            {
                string value = "";
                bool exists = false;
                bool rtn = false;

                // Reads the "Per" system tag. If it is found, its value is parsed as an integer,
                // and 1 or 3 allow this. For example, "3" gives true and "2" gives false. A
                // missing tag gives false.
                rtn = Workspace.TagGetSystemValue("Per", ref value);

                if (rtn)
                {
                    int permission = Convert.ToInt32(value);

                    if (permission == 1 || permission == 3)
                        exists = true;
                }
                else
                {
                    exists = false;
                }

                return exists;
            }
        }

        public bool AllowAutomation
        {
            get
            {
                string value = "";
                bool exists = false;
                bool rtn = false;

                // Same "Per" tag as AllowSDK, but 1 or 2 allow this, so 1 enables both. For
                // example, "2" gives true here and false for AllowSDK.
                rtn = Workspace.TagGetSystemValue("Per", ref value);

                if (rtn)
                {
                    int permission = Convert.ToInt32(value);

                    if (permission == 1 || permission == 2)
                        exists = true;
                }
                else
                {
                    exists = false;
                }

                return exists;
            }
        }


        #endregion Properties
    }
}
