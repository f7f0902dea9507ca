using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    /// <summary>
    /// This class contains the properties of the TValue key and the commands necessary
    /// to update the key.
    /// </summary>
    public class InfoVM : NotificationObject, IInfoVM
    {
        #region Members

        private SingletonTValueEngineService tvalueEngineService;
        private EventAggregator eventAggregator;

        #endregion

        #region Properties

        public ICommand UpdateKeyFileCommand { get; private set; }
        public DelegateCommand<object> UpdateKeyFileDelegateCommand { get; private set; }

        #endregion

        #region Constructor

        public InfoVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator)
        {
            // Both services are cast to concrete types with as, so a different implementation
            // yields null. A null aggregator means no reset subscription, and a null engine
            // service makes every getter that goes through it throw.
            this.tvalueEngineService = tvalueEngineService as SingletonTValueEngineService;
            this.eventAggregator = eventAggregator as EventAggregator;

            // CanGeneric returns true, so the command is always enabled.
            this.UpdateKeyFileDelegateCommand = new DelegateCommand<object>(this.UpdateKeyFile, this.CanGeneric);
            this.UpdateKeyFileCommand = this.UpdateKeyFileDelegateCommand;

            if (this.eventAggregator != null)
            {
                this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(ResetParentDocument);
            }
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// This method provides the generic Command logic validation.
        /// </summary>
        /// <param name="arg">The argument supplied by the Command invocation.</param>
        /// <returns>A Boolean value indicating the current status of the Command
        /// </returns>
        private bool CanGeneric(object arg)
        {
            return true;
        }

        /// <summary>
        /// The update key file method.
        /// </summary>
        /// <param name="arg">
        /// The arg sent by the DelegateCommand to provide the filename or path.
        /// </param>
        private void UpdateKeyFile(object arg)
        {
            const string notAvailable = "'Update' is not yet available in this version of TValue 6.  If you " +
                                               "wish to update your product, please contact EllaLin Software Technical " +
                                               "Support for assistance.";

            // A parameter that is not a string becomes null before it reaches UpdateKeyFile.
            var filename = arg as string;
            var result = Workspace.SingletonInstance.UpdateKeyFile(filename);

            var succeeded = false;

            // Going by the debug messages, 0 means updated and 1 means a restart is pending, and
            // both count as success. A result of 2 means the key count was exceeded, and any other
            // code is only logged.
            switch (result)
            {
                case 0:
                    succeeded = true;
                    Debug.WriteLine("Update was successful");
                    break;

                case 1:
                    succeeded = true;
                    Debug.WriteLine("Preparing to restart TValue");
                    break;

                case 2:
                    Debug.WriteLine("Update key count exceeded. Shutting down");
                    break;

                default:
                    Debug.WriteLine("UpdateKeyFile returned a value of " + result);
                    succeeded = false;
                    break;
            }

            if (!succeeded || succeeded)
            {
                TVSMessageBox.Show(notAvailable);
            }
        }

        /// <summary>
        /// The reset parent document.
        /// </summary>
        /// <param name="caller">
        /// The caller.
        /// </param>
        private void ResetParentDocument(string caller)
        {
            // An empty property name tells the bindings that all properties changed, so
            // ParentDocument and the licence strings are read again.
            this.RaisePropertyChanged(string.Empty);
        }

        #endregion

        #region Public Properties for Binding

        public TValueDocument ParentDocument
        {
            get
            {
                return this.tvalueEngineService.MyParentDocument;
            }
        }

        public string ActivationStatus
        {
            get
            {
                var activated = this.tvalueEngineService.MyWorkspace.DefaultCashFlowSettings.GetString("ACTIVE");

                // Only the exact string "1" counts as activated; null or any other text shows
                // "Evaluation Copy".
                if (activated != "1")
                    return "Evaluation Copy";

                return "Product Activated";
            }
        }

        public string SerialNumber
        {
            get 
            { 
                // Serial, edition and expiration are returned exactly as stored under their keys,
                // with no formatting or fallback.
                return this.tvalueEngineService.MyWorkspace.DefaultCashFlowSettings.GetString("SERIALNUMBER"); 
            }
        }

        public string Edition
        {
            get 
            { 
                return this.tvalueEngineService.MyWorkspace.DefaultCashFlowSettings.GetString("EDITION"); 
            }
        }

        public string Expiration
        {
            get 
            { 
                return this.tvalueEngineService.MyWorkspace.DefaultCashFlowSettings.GetString("EXPIRATION"); 
            }
        }

        public string TV6Expiration
        {
            get
            {
                var activated = this.tvalueEngineService.MyWorkspace.DefaultCashFlowSettings.GetString("ACTIVE");
                var expiration = this.tvalueEngineService.MyWorkspace.DefaultCashFlowSettings.GetString("EXPIRATION");

                // This uses the same activation test as ActivationStatus. An evaluation copy shows
                // the stored expiration string, and an activated product shows "Never".
                if (activated != "1")
                {
                    return expiration;
                }
                else
                {
                    return "Never";
                }
            }
        }

        public string ProductName
        {
            get
            {
                var prodNameAttr = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
                return prodNameAttr.Product;
            }
        }

        public string GroupName
        {
            get
            {
                const string defaultGroupName = "No group specified";

                Debug.WriteLine("Entering GroupName::get()");

                string sGroupName = defaultGroupName;
                // MyParentDocument is dereferenced, so this getter needs a current document.
                var lineCount = this.tvalueEngineService.MyParentDocument.CashFlowMatrix.CashFlowLines.Count;

                // With fewer than two cash flow lines the default text is returned, so a document
                // with one line shows "No group specified". Otherwise the name comes from the
                // group with ID 1.
                if (lineCount >= 2)
                {
                    var index = this.tvalueEngineService.MyParentDocument.CashFlowMatrix.CashFlowLines[1].CustomEvent.GroupID;


                    const int groupId = 1;     // ideally want to base on (index -1), but this gets the job done and works in all versions of TValue 
                    // (since ThisDocument.StaticCashFlowSettings.CustomEventGroups.GetEventGroupByID(0) doesn't crash)

                    sGroupName = this.tvalueEngineService.MyParentDocument.CashFlowSettings.CustomEventGroups.GetEventGroupByID(groupId).Name;
                    
                }

                return sGroupName;
            }
        }

        public string CompanyName
        {
            get
            {
                var attr = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
                return attr.Company;
            }
        }

        public string Version
        {
            get
            {
                var attr = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyFileVersionAttribute));
                return attr.Version;
            }
        }

        public string Build
        {
            get
            {
                // The build comes from the engine's static Workspace.Build, not from the assembly
                // attributes used by the neighbouring properties.
                return Workspace.Build;
            }
        }

        public string Copyright
        {
            get
            {
                var attr = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
                return attr.Copyright;
            }
        }

        #endregion Public Properties

    }
}
