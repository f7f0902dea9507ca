/*
 * Runs the WPF App inside the Visual Basic single-instance framework, so a second launch is passed
 * to the first process instead of starting another. OnStartup creates and runs the App. Later
 * launches reach OnStartupNextInstance, which copies command-line values onto the App, runs a
 * Bootstrapper and activates the App. InitDefaults fills empty recent-files and default-folder
 * settings on both paths.
 */
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;
using TValueApp.Infrastructure.Controls;
using TValueApp.Desktop.Utilities;

namespace TValueApp.Desktop
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private App app;

        public SingleInstanceManager()
        {
            this.IsSingleInstance = true;
        }

        /// <summary>
        /// App.Run blocks until the application ends; returning false then stops the base class
        /// from running its own main loop.
        /// </summary>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            app = new App();
            app.IsLoadingNewInstance = true;
            app.InitializeComponent();

            InitDefaults();
            Logging.Log("SingleInstanceManager.cs, OnStartup");
            app.Run();
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            // Launches that arrive while IsLoadingNewInstance is true are dropped.
            if (app.IsLoadingNewInstance)
            {
                return;
            }
            app.IsLoadingNewInstance = true;

            using (WaitCursor wc = new WaitCursor())
            {
                base.OnStartupNextInstance(eventArgs);

                if (eventArgs != null && eventArgs.CommandLine.Count > 1)
                {
                    // A second command-line item becomes FilePathArg, and "-temp" or "-dirty"
                    // anywhere on the line sets the matching flag.
                    app.FilePathArg = eventArgs.CommandLine[1];
                }
                app.IsTempFile = eventArgs.CommandLine.Contains("-temp");
                app.IsInitDirty = eventArgs.CommandLine.Contains("-dirty");

                InitDefaults();

                Bootstrapper boot = new Bootstrapper();
                boot.Run();

                app.Activate();

            }
        }
        private void InitDefaults()
        {
            if (Properties.Settings.Default.RecentFiles == null)
            {
                Properties.Settings.Default.RecentFiles = new RecentFilesSerializableObservableCollection();
            }
            if (string.IsNullOrEmpty(Properties.Settings.Default.DefaultFileLocation))
            {
                Properties.Settings.Default.DefaultFileLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\TValue 6";
            }
        }
    }
}
