/*
 * Hands the command-line arguments to a SingleInstanceManager and runs it; any exception that
 * escapes the run is logged with a shut-down notice and shown in an error box, and then Main
 * returns.
 */
using System;
using TValueApp.Infrastructure;

namespace TValueApp.Desktop
{
    /// <summary>
    /// Main class implementing Entry Point for the application.
    /// </summary>
    public static class EntryPoint
    {
        #region Main

        /// <summary>
        /// WPF windows and message boxes, including the error box below, need the single-threaded
        /// apartment that this attribute sets on the main thread.
        /// </summary>
        [STAThread]
        public static void Main (string[] args)
        {
            try
            {
                var boot = new SingleInstanceManager ();
                boot.Run (args);
                }
            catch (Exception ex)
                {
                var msg = ex.Message + " Sorry, but TValue must shut down.";
                Logging.Log (msg);
                TVSMessageBox.Show (msg, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }

        #endregion
        }
    }
