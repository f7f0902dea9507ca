/*
 * Backs a registration dialog. Its one command passes the entered key to the workspace and reports
 * the outcome in Status. The remaining properties read the product name and version from the
 * running assembly's attributes, and the activation details from Global.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using TValueApp.Infrastructure;
using System.Windows;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine;

namespace TValueApp.Desktop.ViewModels
{
    public class RegisterDialogVM : NotificationObject, IRegisterVM
    {
        private string status;
        
        public ICommand UpdateKeyFileCommand { get; private set; }
        public DelegateCommand<object> UpdateKeyFileDelegateCommand { get; private set; }
        /// <summary>
        /// Counts rejected keys only; once it reaches 3, further submissions are not passed to the
        /// workspace.
        /// </summary>
        private int tryCount = 0;

        public RegisterDialogVM()
        {
            UpdateKeyFileDelegateCommand = new DelegateCommand<object>(UpdateKeyFile, CanGeneric);
            UpdateKeyFileCommand = UpdateKeyFileDelegateCommand;
        }

        private bool CanGeneric(object arg)
        {
            return true;
        }

        private void UpdateKeyFile(object arg)
        {
            if (tryCount < 3)
            {
                // The command parameter is taken as the key; a parameter that is not a string
                // becomes null and is passed on as null.
                var keyFile = arg as System.String;

                // A return of 0 means the key was accepted and leaves tryCount unchanged; any
                // other value counts as one failed try.
                if (Workspace.SingletonInstance.UpdateKeyFile(keyFile) == 0)
                {
                    Status = "Key Accepted";
                    var result = TVSMessageBox.Show("Your registration will activate the next time you run the program.", "Shutting Down", MessageBoxButton.OK);
                }
                else
                {
                    Status = "Bad Key";
                    tryCount += 1;
                }
            }
            else
            {
            }
        }

        public string ProductName
        {
            get
            {
                var attProductName = (System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute));
                return attProductName.Product;
            }
        }

        public string Version
        {
            get
            {
                var attVersion = (System.Reflection.AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyFileVersionAttribute));
                return String.Format("Version: {0}", attVersion.Version);
            }
        }

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// These three read Global on each get and raise no change notice of their own.
        /// </summary>
        public string ActivationStatus
        {
            get { return Global.ActivationStatus; }
        }

        public string SerialNumber
        {
            get { return Global.SerialNumber; }
        }

        public string Expiration
        {
            get { return Global.Expiration; }
        }
    }
}
