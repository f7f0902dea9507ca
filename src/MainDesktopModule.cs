using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using TValueApp.Desktop.ViewModels;
using TValueApp.Desktop.ViewModels.Ribbon;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;
using TValueApp.Desktop.Views;
using TValueApp.Desktop.Views.Ribbon;
using TValueApp.Desktop.Views.Ribbon.FileApplicationMenu;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;

namespace TValueApp.Desktop
{
    /// <summary>
    /// Represents a Prism module used to express more coarse
    /// dependencies by groups of classes.
    /// </summary>
    [Module(ModuleName = "MainDesktopModule", OnDemand = true)]
    public class MainDesktopModule : IModule
    {
        /// <summary>
        /// Handles registration of views with the region manager.
        /// </summary>
        private readonly IRegionManager regionManager;

        /// <summary>
        /// Held as the concrete EventAggregator because the dialogs it creates take that type.
        /// </summary>
        private EventAggregator eventAggregator;

        private SingletonTValueEngineService tvalueEngineService;

        private Window parentWin;  

        /// <summary>
        /// Initializes a new instance of the MainDesktopModule class.
        /// </summary>
        /// <param name="regionManager">Handles registration of views with the region manager.</param>
        /// <param name="eventAggregator">Handles publishing and subscribing to events.</param>
        /// <param name="tvalueEngineService">The engine service.</param>
        public MainDesktopModule(IRegionManager regionManager, IEventAggregator eventAggregator, ISingletonTValueEngineService tvalueEngineService)
        {
            this.regionManager = regionManager;
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;
            // The owner for every dialog is the last window open when the module is built,
            // captured once and reused.
            parentWin = Application.Current.Windows[Application.Current.Windows.Count - 1];

            // Without an aggregator the options and file-conversion dialogs cannot be opened from
            // the ribbon.
            if (eventAggregator != null)
            {
                // The true argument keeps a strong reference, so the module stays subscribed while
                // the aggregator lives.
                eventAggregator.GetEvent<OpenOptionsRequestEvent>().Subscribe(this.OpenOptionsDialog, true);
                eventAggregator.GetEvent<OpenFileConversionRequestEvent>().Subscribe(this.OpenFileConversionDialog, true);
                
            }
        }

        /// <summary>
        /// Runs after all modules have been created. Used to register views with regions
        /// and set up any service locator dependencies.
        /// </summary>
        public void Initialize()
        {
            // Each region name must match a region declared in the shell or ribbon XAML, or the
            // view is never shown.
            this.regionManager.RegisterViewWithRegion("TopNavRegionSingle", typeof(RibbonView));
            this.regionManager.RegisterViewWithRegion("FileApplicationMenu_Info", typeof(Info));
            this.regionManager.RegisterViewWithRegion("FileApplicationMenu_RecentFiles", typeof(RecentFilesView));
            this.regionManager.RegisterViewWithRegion("FileApplicationMenu_NewFile", typeof(NewFile));
            this.regionManager.RegisterViewWithRegion("FileApplicationMenu_PrintPreview", typeof(PrintPreview));
            this.regionManager.RegisterViewWithRegion("FileApplicationMenu_SendTo", typeof(SendTo));
            this.regionManager.RegisterViewWithRegion("FileApplicationMenu_Help", typeof(Help));
        }

        /// <summary>
        /// Opens the options dialog window.
        /// </summary>
        /// <param name="caller">The name of the option subtab clicked from ribbon.</param>
        private void OpenOptionsDialog(string caller)
        {
            // Create a new Options dialog and pass in the
            // proper parameters.
            OptionsVM optionsVM = new OptionsVM(this.eventAggregator, tvalueEngineService);
            // A new view model and dialog are built on each request, so unsaved edits from an
            // earlier opening do not carry over.
            OptionsDialog optionsDialog =
                new OptionsDialog(optionsVM, eventAggregator, tvalueEngineService);
            // set the owner of the dialog to the parent window.
            optionsDialog.Owner = parentWin;
            // ShowDialog blocks until the dialog closes, so only one options dialog can be open
            // from this path.
            optionsDialog.ShowDialog();
        }

        /// <summary>
        /// The warning text from the request event is shown in the dialog through its view model.
        /// </summary>
        private void OpenFileConversionDialog(string warning)
        {
            FileConversionDialogVM vm = new FileConversionDialogVM(eventAggregator, tvalueEngineService);
            vm.Warning = warning;
            FileConversionDialog dialog = new FileConversionDialog(vm);
            dialog.Owner = parentWin;
            // Modal like the options dialog, with the same owner window.
            dialog.ShowDialog();
        }
    }
}
