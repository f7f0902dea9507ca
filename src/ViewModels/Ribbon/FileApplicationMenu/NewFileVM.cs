/*
 * View model behind the new-file menu: it holds one instance of each of seven document guides and
 * builds a new TValueDocument from whichever guide is chosen, either via NewFileCommand or a
 * NewFileRequestEvent. The guide fills a document created from the engine workspace, after which
 * every guide is rebuilt and a change for all properties is raised. If the current parent document
 * is dirty, the new document is saved to the temp folder and opened in a newly started process of
 * the entry assembly; otherwise it replaces the parent document and a WindowDocumentResetEvent is
 * published. It also exposes the start-screen setting and keeps it in step with the application
 * settings.
 */
using System;
using System.Linq;

using TValueApp.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides;
using TValueApp.Infrastructure.Events;
using TValueApp.Infrastructure.Controls;
using System.Windows;
using System.Windows.Input;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    public class NewFileVM :NotificationObject, INewFileVM
    {
        #region Services

        SingletonTValueEngineService tvalueEngineService;
        EventAggregator eventAggregator;
        ShellVM shellVM;
        #endregion

        int newFileType;

        BlankDocumentGuide blank;
        BasicMortgageGuide fixedRateMortgage;
        AdjustableRateMortgageGuide adjustableRateMortgage;
        CommercialLoanGuide commercialLoan;
        AutoLoanGuide autoLoan;
        CanadianMortgageGuide canadianMortgage;
        LeaseGuide lease;

        public ICommand ChooseFileTypeCommand { get; private set; }
        public ICommand NewFileCommand { get; private set; }
        public DelegateCommand<object> ChooseFileTypeDelegateCommand { get; private set; }
        public DelegateCommand<object> NewFileDelegateCommand { get; private set; }

        public NewFileVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator, IShellVM shellVM)
        {
            // The injected interfaces are cast to concrete types, so any other implementation
            // throws InvalidCastException here. Guides are built before the commands and
            // subscriptions are wired, because NewFile and RefreshGuides use them.
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;
            this.shellVM = (ShellVM)shellVM;
            InitGuides();

            // Commands
            ChooseFileTypeDelegateCommand = new DelegateCommand<object>(ChooseFileType, CanGeneric);
            ChooseFileTypeCommand = ChooseFileTypeDelegateCommand;

            NewFileDelegateCommand = new DelegateCommand<object>(NewFile, CanGeneric);
            NewFileCommand = NewFileDelegateCommand;

            // Events subscribe
            this.eventAggregator.GetEvent<NewFileRequestEvent>().Subscribe(NewFile);
            this.eventAggregator.GetEvent<RefreshGuidesEvent>().Subscribe(RefreshGuides);
         
            // Settings
            Desktop.Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
        }

        /// <summary>
        /// Calls KillTestDocument on each current guide but, unlike NewFile, does not replace the
        /// guide instances.
        /// </summary>
        void RefreshGuides(object arg)
        {
            Blank.KillTestDocument();
            FixedRateMortgage.KillTestDocument();
            AdjustableRateMortgage.KillTestDocument();
            CommercialLoan.KillTestDocument();
            AutoLoan.KillTestDocument();
            CanadianMortgage.KillTestDocument();
            Lease.KillTestDocument();
        }

        /// <summary>
        /// Assigns through the properties so each replacement raises its own change notification.
        /// The previous instances are dropped without KillTestDocument being called on them.
        /// </summary>
        void InitGuides()
        {
            Blank = new BlankDocumentGuide();
            FixedRateMortgage = new BasicMortgageGuide();
            AdjustableRateMortgage = new AdjustableRateMortgageGuide();
            CommercialLoan = new CommercialLoanGuide();
            AutoLoan = new AutoLoanGuide();
            CanadianMortgage = new CanadianMortgageGuide();
            Lease = new LeaseGuide();
        }

        /// <summary>
        /// Relays changes made to the setting elsewhere, so bindings to IsStartScreenEnabled
        /// refresh even when this class's setter was not used.
        /// </summary>
        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsStartScreenEnabled")
                RaisePropertyChanged("IsStartScreenEnabled");
        }
        

        /// <summary>
        /// Both commands are always executable.
        /// </summary>
        bool CanGeneric(object arg)
        {
            return true;
        }

        /// <summary>
        /// arg must be a boxed GuideType, or the cast throws. IsDirty is read once up front,
        /// because in the clean case ParentDocument is replaced before the later branches run.
        /// </summary>
        void NewFile(object arg)  
        {
            Logging.Log("NewFileVM.cs, NewFile 1");

            EllaLinSoftware.TValue6Engine.TValueDocument newDocument;
            GuideType guideType = (GuideType)arg;
            bool isDirty = ParentDocument.IsDirty;

            // Create new TValueDocument in dirty state if current document is dirty, else create clean TValueDocument, keeping existing one
            if (!isDirty)
            {
                Logging.Log("NewFileVM.cs, NewFile 2");

                // The old parent is disposed and cleared before the new one is created. The first
                // argument to CreateTValueDocument is !isDirty, which is true on this path and
                // false on the dirty path.
                ParentDocument.Dispose();
                ParentDocument = null;
                newDocument = tvalueEngineService.MyWorkspace.CreateTValueDocument(!isDirty, true, 1L);
                ParentDocument = newDocument;

                Logging.Log("NewFileVM.cs, NewFile 3");
            }
            else
            {
                // The dirty parent stays untouched; the new document is separate and is only used
                // to launch another process.
                newDocument = tvalueEngineService.MyWorkspace.CreateTValueDocument(!isDirty, true, 1L);
            }

            Logging.Log("NewFileVM.cs, NewFile 4");

            // Set contents of TValueDocument
            using (WaitCursor waitCursor = new WaitCursor())
            {
                try
                {
                    // A GuideType with no matching case leaves the document unfilled, and the rest
                    // of the method still runs.
                    switch (guideType)
                    {
                        case GuideType.BlankDocumentGuide:
                            Blank.KillTestDocument();
                            Blank.FillDocument(newDocument);
                            break;
                        case GuideType.BasicMortgageGuide:
                            FixedRateMortgage.KillTestDocument();
                            FixedRateMortgage.FillDocument(newDocument);
                            break;
                        case GuideType.AdjustableRateMortgageGuide:
                            AdjustableRateMortgage.KillTestDocument();
                            AdjustableRateMortgage.FillDocument(newDocument);
                            break;
                        case GuideType.CommercialLoanGuide:
                            CommercialLoan.KillTestDocument();
                            CommercialLoan.FillDocument(newDocument);
                            break;
                        case GuideType.AutoLoanGuide:
                            AutoLoan.KillTestDocument();
                            AutoLoan.FillDocument(newDocument);
                            break;
                        case GuideType.CanadianMortgageGuide:
                            CanadianMortgage.KillTestDocument();
                            CanadianMortgage.FillDocument(newDocument);
                            break;
                        case GuideType.LeaseGuide:
                            Lease.KillTestDocument();
                            Lease.FillDocument(newDocument);
                            break;
                    }
                }
                catch (Exception ex)
                {                
                    string description = string.Format("NewFileVM.cs, NewFile");
                    Logging.LogException(ex, description);

                    // On a fill failure the new document is marked clean and the exception is
                    // rethrown. That skips the guide rebuild and the launch or reset steps, while
                    // the using block still disposes the wait cursor.
                    newDocument.IsDirty = false;
                    throw;
                }

                Logging.Log("NewFileVM.cs, NewFile 5");

                // When a new document is made from a guide, other guides must refresh.
                // All guides are re-initialized every time we pick a guide to start a document.
                InitGuides();
                // An empty property name tells bindings that every property changed. This covers
                // all seven guides just replaced and a possibly new ParentDocument.
                RaisePropertyChanged(""); // All properties in this class have changed

                shellVM.IsHomeTabSelected = true;
            }

            // Relaunch in dirty state if current document is dirty
            if (isDirty)
            {
                // Example: with a dirty parent and LeaseGuide chosen, the document is saved under
                // the temp path and the arguments become the quoted full path, then -temp, then
                // -dirty. For BlankDocumentGuide the third argument is empty, so only the path and
                // -temp are passed.
                newDocument.DirectoryName = System.IO.Path.GetTempPath();
                newDocument.Save();

                string location = System.Reflection.Assembly.GetEntryAssembly().Location;
                string dirtyString = guideType == GuideType.BlankDocumentGuide ? string.Empty : "-dirty";
                string processArgs = string.Format("\"{0}\" {1} {2}",
                        newDocument.FullPath, "-temp", dirtyString);
                // The new document is disposed before the process starts, and this process keeps
                // running with its dirty parent document.
                newDocument.Dispose();
                newDocument = null;
                System.Diagnostics.Process.Start(location, processArgs);
            }
            else
            {
                // In the clean case the new document is already ParentDocument. Only a blank
                // document is then forced clean; documents filled by the other guides keep
                // whatever dirty state filling gave them.
                eventAggregator.GetEvent<WindowDocumentResetEvent>().Publish("NewFileVM");
                if (guideType == GuideType.BlankDocumentGuide)
                    ParentDocument.IsDirty = false;
            }
        }

        /// <summary>
        /// arg must be a boxed int, or the cast throws.
        /// </summary>
        void ChooseFileType(object arg)
        {
            NewFileType = (int)arg;
        }

        public int NewFileType
        {
            get { return newFileType; }
            set
            {
                newFileType = value;
                RaisePropertyChanged("NewFileType");
            }
        }

        /// <summary>
        /// Establishes whether the startup user interface is active.
        /// </summary>
        public bool IsStartScreenEnabled
        {
            // The value lives in the application settings, and the setter saves them at once so
            // the choice persists across runs.
            get { return Desktop.Properties.Settings.Default.IsStartScreenEnabled; }
            set
            {
                Desktop.Properties.Settings.Default.IsStartScreenEnabled = value;
                Desktop.Properties.Settings.Default.Save();
                RaisePropertyChanged("IsStartScreenEnabled");
            }
        }

        /// <summary>
        /// Returns the ParentDocument (not the currently active TValueDocument, hence "Parent")
        /// </summary>
        public EllaLinSoftware.TValue6Engine.TValueDocument ParentDocument
        {
            // The parent document is stored in the engine service, so it is shared with every
            // other holder of that service rather than owned by this view model.
            get { return tvalueEngineService.MyParentDocument; }
            set
            {
                tvalueEngineService.MyParentDocument = value;
                RaisePropertyChanged("ParentDocument");
            }
        }

        public bool DefaultsIsWholeDollarOnly
        {
            get 
            {
                // Read straight from the workspace defaults, with no change notification, so
                // bindings see updates only when a full refresh is raised.
                return tvalueEngineService.MyWorkspace.DefaultComputeSettings.IsWholeDollarOnly;
            }
        }

        /// <summary>
        /// Each guide property raises its own change notification when set. InitGuides relies on
        /// this to notify bindings as it replaces the guides.
        /// </summary>
        public BlankDocumentGuide Blank { get { return blank; } set { blank = value; RaisePropertyChanged("Blank"); } }
        public BasicMortgageGuide FixedRateMortgage { get { return fixedRateMortgage; } set { fixedRateMortgage = value; RaisePropertyChanged("FixedRateMortgage"); } }
        public AdjustableRateMortgageGuide AdjustableRateMortgage { get { return adjustableRateMortgage; } set { adjustableRateMortgage = value; RaisePropertyChanged("AdjustableRateMortgage"); } }
        public CommercialLoanGuide CommercialLoan { get { return commercialLoan; } set { commercialLoan = value; RaisePropertyChanged("CommercialLoan"); } }
        public AutoLoanGuide AutoLoan { get { return autoLoan; } set { autoLoan = value; RaisePropertyChanged("AutoLoan"); } }
        public CanadianMortgageGuide CanadianMortgage { get { return canadianMortgage; } set { canadianMortgage = value; RaisePropertyChanged("CanadianMortgage"); } }
        public LeaseGuide Lease { get { return lease; } set { lease = value; RaisePropertyChanged("Lease"); } }
    }
}
