using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;
using EllaLinSoftware.TValue6Engine;
using System.Windows;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    /// <summary>
    /// Menu view model that opens the help file and refreshes its bindings when the parent document
    /// is reset.
    /// </summary>
    public class HelpVM : NotificationObject, IHelpVM
    {
        #region Members
        private SingletonTValueEngineService tvalueEngineService;
        private EventAggregator eventAggregator;
        #endregion

        #region Properties
        public ICommand HelpCommand { get; private set; }
        public DelegateCommand<object> HelpDelegateCommand { get; private set; }
        #endregion

        #region Constructor
        public HelpVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator)
        {
            // The "as" casts give null for any other implementation. A null engine service makes
            // ParentDocument throw, while a null aggregator only skips the subscription.
            this.tvalueEngineService = tvalueEngineService as SingletonTValueEngineService;
            this.eventAggregator = eventAggregator as EventAggregator;

            if (this.eventAggregator != null)
            {
                this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(ResetParentDocument);
            }

            // The command can always run.
            this.HelpDelegateCommand = new DelegateCommand<object>(this.HelpHandler, this.CanGeneric);
            this.HelpCommand = this.HelpDelegateCommand;
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// This method provides the generic Command logic validation.
        /// </summary>
        /// <param name="arg">The argument supplied by the Command invocation.</param>
        /// <returns>A Boolean value indicating the current status of the Command</returns>
        private bool CanGeneric(object arg)
        {
            return true;
        }

        /// <summary>
        /// This is the method that gets invoked whenever the Help Command is fired
        /// from the user clicking the button with a reference in the hierarchy
        /// </summary>
        private void HelpHandler(object arg)
        {
            // The help file lies beside the program, whatever the current working directory is.
            System.Windows.Forms.Help.ShowHelp(null, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TValue.chm"));
        }
        
        /// <summary>
        /// This is the method that gets fired when the ResetParentDocument event is invoked, likely 
        /// due to an undo/redo. The purpose here is to refresh the ParentDocument property. 
        /// </summary>
        private void ResetParentDocument(string caller)
        {
            // An empty property name tells bindings that every property changed, so ParentDocument
            // is read again after an undo or redo.
            this.RaisePropertyChanged("");
        }
        #endregion

        #region IHelpVM Public Properties
        public TValueDocument ParentDocument
        {
            get { return this.tvalueEngineService.MyParentDocument; }
        }
        #endregion
    }
}
