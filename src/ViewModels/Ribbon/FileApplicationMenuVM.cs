/*
 * Holds the checked state of each page in the file application menu and turns some selections into
 * app-wide events. Selecting Print publishes RefreshPrintPreviewRequestEvent, which drives report
 * generation in the print preview. Selecting Options moves to Home and requests the options dialog
 * unless one is flagged open. Selecting Exit closes windows and shuts down. Incoming events choose
 * the starting page when the menu opens, select Print on request, and refresh all bindings after a
 * document reset.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;

namespace TValueApp.Desktop.ViewModels.Ribbon
{
	public class FileApplicationMenuVM : NotificationObject, IFileApplicationMenuVM
	{
		private bool isInfoChecked;
		private bool isRecentFilesChecked;
		private bool isPrintChecked;
		private bool isOptionsChecked;
		private bool isNewFileChecked;
		private bool isHelpChecked;
		private bool isSendToChecked;
		public ShellVM ShellVM { get; private set; }

		private readonly SingletonTValueEngineService tvalueEngineService;

		private readonly EventAggregator eventAggregator;

		private readonly IRegionManager regionManager;

		/// <summary>
		/// Static, so it is shared across instances, and each constructor resets it to false. While
		/// it is true, selecting Options does not request another dialog.
		/// </summary>
		internal static bool isOptionDialogOpen;

		public FileApplicationMenuVM(ISingletonTValueEngineService tvalueEngineService,
									 IEventAggregator eventAggregator,
									 ShellVM shellVM,
									 IRegionManager regionManager)
		{
			this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;

			this.eventAggregator = (EventAggregator)eventAggregator;
			this.regionManager = regionManager;
			this.ShellVM = shellVM;
			// New File is the selected page until an event or binding changes it.
			this.isNewFileChecked = true;
			isOptionDialogOpen = false;

			this.eventAggregator.GetEvent<FileApplicationMenuClicked>().Subscribe(InitActiveTab);
			this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(ResetParentDocument);
			this.eventAggregator.GetEvent<OpenPrintPreviewRequestEvent>().Subscribe(OpenPrintPreview);
		}

		private static bool CanExecuteGeneric(object arg)
		{
			return true;
		}

		/// <summary>
		/// A non-null DirectoryName selects the Info page, and a null one selects Recent Files.
		/// Only one flag is set here; the other keeps its prior value.
		/// </summary>
		private void InitActiveTab(string caller)
		{
			if (this.ParentDocument.DirectoryName != null)
				this.IsInfoChecked = true;
			else
				this.IsRecentFilesChecked = true;
		}

		private void ResetParentDocument(string caller)
		{
			// An empty property name makes WPF bindings re-read every property, including the
			// ParentDocument proxies.
			RaisePropertyChanged("");
		}

		/// <summary>
		/// Goes through the property rather than the field, so the setter publishes the preview
		/// refresh.
		/// </summary>
		private void OpenPrintPreview(string caller)
		{
			this.IsPrintChecked = true;
		}

		// public ViewModel proxies
		public EllaLinSoftware.TValue6Engine.TValueDocument ParentDocument
		{
			get
			{
				return tvalueEngineService.MyParentDocument;
			}
		}

		/// <summary>
		/// Formats the document's handle for display; for example, handle 7 gives "Ribbon cfmHandle
		/// = 7".
		/// </summary>
		public string CfmHandle
		{
			get
			{
				return string.Format("Ribbon cfmHandle = {0}", ParentDocument.CfmHandle);
			}
		}

		public bool IsInfoChecked
		{
			get { return isInfoChecked; }
			set
			{
				this.isInfoChecked = value;
				RaisePropertyChanged("IsInfoChecked");
			}
		}

		public bool IsRecentFilesChecked
		{
			get { return isRecentFilesChecked; }
			set
			{
				this.isRecentFilesChecked = value;
				RaisePropertyChanged("IsRecentFilesChecked");
			}
		}

		public bool IsPrintChecked
		{
			get { return isPrintChecked; }
			set
			{
				this.isPrintChecked = value;

				// The refresh is published only when the page is selected, not when it is
				// deselected, and before the change notification is raised.
				if (value == true)
				{
					this.eventAggregator.GetEvent<RefreshPrintPreviewRequestEvent>().Publish("From FileApplicationMenuVM");
				}
				RaisePropertyChanged("IsPrintChecked");
			}
		}


		public bool IsHelpChecked
		{
			get { return isHelpChecked; }
			set
			{
				this.isHelpChecked = value;
				RaisePropertyChanged("IsHelpChecked");
			}
		}

		public bool IsSendToChecked
		{
			get { return isSendToChecked; }
			set
			{
				this.isSendToChecked = value;
				RaisePropertyChanged("IsSendToChecked");
			}
		}

		public bool IsOptionsChecked
		{
			get { return isOptionsChecked; }
			set
			{
				// Published on every set, whether selecting or deselecting, before the new value
				// is stored.
				this.eventAggregator.GetEvent<RefreshGuidesEvent>().Publish("IsNewFileChecked");
				this.isOptionsChecked = value;
				this.RaisePropertyChanged("IsOptionsChecked");
				// The request is skipped while isOptionDialogOpen is true. Home is activated
				// before the options request is published.
				if (value == true && isOptionDialogOpen == false)
				{
					this.eventAggregator.GetEvent<ActivateTabRequestEvent>().Publish("Home");
					this.eventAggregator.GetEvent<OpenOptionsRequestEvent>().Publish("FileApplicationMenuVM");
				}
			}
		}

		public bool IsNewFileChecked
		{
			get { return isNewFileChecked; }
			set
			{
				this.eventAggregator.GetEvent<RefreshGuidesEvent>().Publish("IsNewFileChecked");
				this.isNewFileChecked = value;
				RaisePropertyChanged("IsNewFileChecked");
			}
		}

		/// <summary>
		/// Write-only. A true value activates Home and then runs the app's close and shutdown
		/// steps; false does nothing.
		/// </summary>
		public bool IsExitChecked
		{
			set
			{
				if (value == true)
				{
					this.eventAggregator.GetEvent<ActivateTabRequestEvent>().Publish("Home");

					// close all but shell and save user-settings
					App.CloseAllWindows();
					App.ShutDownApp();
				}
			}
		}
	}
}
