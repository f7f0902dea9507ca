/*
 * Backs a dialog that saves the engine's current document under a TV6 or TV5 extension. Both save
 * commands act on ParentDocument, which is read through the engine service on every access. Each
 * command switches the extension first and asks before replacing an existing file through a shared
 * Yes/No/Cancel prompt. If the user declines, it puts the old extension back. The TV5 command is
 * unavailable while Warning contains the code 434; the TV6 command can always run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using TValueApp.Infrastructure;
using EllaLinSoftware.TValue6Engine;

namespace TValueApp.Desktop.ViewModels
{
    public class FileConversionDialogVM : NotificationObject, IFileConversionDialogVM
    {
        private EventAggregator eventAggregator;
        
        private SingletonTValueEngineService tvalueEngineService;

        private string warning;

        public ICommand SaveTV6Command { get; private set; }
        public DelegateCommand<object> SaveTV6DelegateCommand { get; private set; }
        public ICommand SaveTV5Command { get; private set; }
        public DelegateCommand<object> SaveTV5DelegateCommand { get; private set; }
        
        /// <summary>
        /// Both arguments must be the concrete EventAggregator and SingletonTValueEngineService,
        /// since they are cast to those types; any other implementation makes the constructor throw
        /// InvalidCastException.
        /// </summary>
        public FileConversionDialogVM(IEventAggregator eventAggregator, ISingletonTValueEngineService tvalueEngineService)
        {
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;
            SaveTV6DelegateCommand = new DelegateCommand<object>(SaveTV6, CanGeneric);
            SaveTV6Command = SaveTV6DelegateCommand;
            SaveTV5DelegateCommand = new DelegateCommand<object>(SaveTV5, CanSaveTV5);
            SaveTV5Command = SaveTV5DelegateCommand;
        }

        private bool CanGeneric(object arg)
        {
            return true;
        }

        /// <summary>
        /// Matches the code as text anywhere in Warning, so any warning containing 434 disables the
        /// command. The field is used directly, so it must be non-null when availability is
        /// queried.
        /// </summary>
        private bool CanSaveTV5(object arg)
        {
            int cannotSaveTV5Code = 434;
            if (warning.Contains(cannotSaveTV5Code.ToString()))
            {
                return false;
            }
            else
                return true;
        }

        private void SaveTV6(object arg)
        {
            bool doSave = true;
            var originalExt = ParentDocument.FileExtension;
            ParentDocument.FileExtension = "TV6";

            // The extension changes before FullPath is read, so the existence check and the save
            // both use the TV6 path. Unlike SaveTV5, this prompts even when the document already
            // is a TV6 file.
            if (System.IO.File.Exists(ParentDocument.FullPath))
            {
                // Yes has no case and leaves doSave true. No and Cancel both skip the save and
                // restore the old extension, so the document keeps its former name.
                switch (ShowReplacePrompt())
                {
                    case MessageBoxResult.Cancel:
                    case MessageBoxResult.No:
                        doSave = false;
                        ParentDocument.FileExtension = originalExt;
                        break;
                }
            }

            if (doSave)
                ParentDocument.Save(ParentDocument.FullPath);
        }

        /// <summary>
        /// Keeps the TV5 extension afterwards. Another file of the same name is replaced only when
        /// the user agrees, as in SaveTV6; a document that is a TV5 file is saved over itself.
        /// </summary>
        private void SaveTV5(object arg)
        {
            var originalExt = ParentDocument.FileExtension;
            ParentDocument.FileExtension = "TV5";
            if (originalExt != "TV5" && System.IO.File.Exists(ParentDocument.FullPath) && !IsReplaceConfirmed())
            {
                ParentDocument.FileExtension = originalExt;
                return;
            }
            ParentDocument.Save(ParentDocument.FullPath);
        }

        // SaveTV5 calls this, not the prompt, so that its own body names no WPF type.
        private bool IsReplaceConfirmed()
        {
            return ShowReplacePrompt() == MessageBoxResult.Yes;
        }

        private MessageBoxResult ShowReplacePrompt()
        {
            return TVSMessageBox.Show(String.Format("\"{0}\" already exists.  Do you want to replace it?", ParentDocument.FullPath), "Saving", System.Windows.MessageBoxButton.YesNoCancel);
        }

        public TValueDocument ParentDocument
        {
            get { return tvalueEngineService.MyParentDocument; }
        }

        public string Warning
        {
            get
            {
                return warning;
            }
            set
            {
                warning = value;
                RaisePropertyChanged("Warning");
            }
        }
    }
}
