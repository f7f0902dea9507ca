/*
 * Starts the WPF application and holds process-wide behaviour. OnStartup lowers the default
 * animation frame rate, records the Windows version in OSInfo and IsVistaPlus, and keeps the first
 * command-line argument. Under a wait cursor it shows the splash screen and runs the Bootstrapper.
 * It then registers two class-wide TextBox handlers that make clicking or tabbing into any text
 * box select all its text, and it routes unhandled dispatcher exceptions to a message box.
 * CloseAllWindows and ShutDownApp share the static IsCancelShutdown flag: closing stops once the
 * flag is set, and shutdown happens only while it is clear.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TValueApp.Desktop.ViewModels.Ribbon;
using TValueApp.Desktop.ViewModels;
using TValueApp.Infrastructure;
using TValueApp.Desktop.Views.Ribbon.FileApplicationMenu;

namespace TValueApp.Desktop
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // start with an empty filepath
        public string FilePathArg;
        public bool IsTempFile;

        public bool IsInitDirty; // dirty flag from loading a new filedoc
        public bool IsLoadingNewFile; // flag from loading a new filedoc
        public bool IsLoadingNewInstance; // flag from loading a new filedoc

        /// <summary>
        /// Filled by GetOSInfo during startup, e.g. "Windows 7 Service Pack 1 64-bit". It becomes
        /// an empty string when the platform is neither Win32Windows nor Win32NT.
        /// </summary>
        public static string OSInfo;
        /// <summary>
        /// Set only on the Win32NT path, to true when the major version is 6 or higher. On any
        /// other platform it keeps its default of false.
        /// </summary>
        public static bool IsVistaPlus;

        /// <summary>
        /// Shared by CloseAllWindows and ShutDownApp. Setting it while a window is closing vetoes
        /// the rest of the shutdown. It is reset to false at the end of OnStartup and at the start
        /// of each CloseAllWindows.
        /// </summary>
        public static bool IsCancelShutdown;

        protected override void OnStartup(StartupEventArgs e)
        {
            Logging.Log("App.xaml.cs, OnStartup, started");

            // Changes the default DesiredFrameRate of every Timeline, so animations that set no
            // rate of their own run at 30 frames per second.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(
                       typeof(Timeline),
                       new FrameworkPropertyMetadata() { DefaultValue = 30 }
                      );

            GetOSInfo();

            // The wait cursor object is disposed when this block ends, even if a startup step
            // throws.
            using (new Infrastructure.Controls.WaitCursor())
            {
                 base.OnStartup(e);                

                // get command line arguments

                if(e.Args.Length > 0)
                {
                    // Only the first argument is kept. Any further arguments are ignored, and with
                    // no arguments FilePathArg stays null.
                    FilePathArg = e.Args[0];
                }

                 //show reindeer splashscreen
                 SplashScreen splashscreen = new SplashScreen("/reindeer_splash_screen.png");
                 // Passing true makes the splash screen close itself once the application's first
                 // window has loaded.
                 splashscreen.Show(true);

                // begins the Bootstrapper creation/initialize process, setup services, modules and initial shell
                Bootstrapper bootstrapper = new Bootstrapper();
                bootstrapper.Run();

                // Passing true for handledEventsToo lets both handlers run even after a text box
                // has already handled the event. The mouse handler stops the first click from
                // placing the caret, so the select-all done by the focus handler is not undone.
                EventManager.RegisterClassHandler(typeof(TextBox), TextBox.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyHandleMouseButton), true);
                EventManager.RegisterClassHandler(typeof(TextBox), TextBox.GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
                
                // Sends any exception left unhandled on the UI thread to
                // AppDispatcherUnhandledException.
                Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);

            }

            IsCancelShutdown = false;
            Logging.Log("App.xaml.cs, OnStartup, finished");
        }


        /// <summary>
        /// Builds OSInfo from "Windows ", a version name, the service pack if any and the bitness.
        /// For example, Win32NT 6.1 with ServicePack "Service Pack 1" on 64-bit Windows gives
        /// "Windows 7 Service Pack 1 64-bit". An unlisted version such as 6.4 falls back to the
        /// full version string.
        /// </summary>
        private void GetOSInfo()
        {
            // get environment OS and version
            string osDetails = "";

            // Get operating system information.
            var os = System.Environment.OSVersion;
            var version = os.Version;

            // Format operating system and version information.
            if (os.Platform == PlatformID.Win32Windows)
            {
                switch (version.Minor)
                {
                    case 0:
                        osDetails = "95";
                        break;
                    case 10:
                        if (version.Revision.ToString() == "2222A")
                        {
                            osDetails = "98SE";
                        }
                        else
                        {
                            osDetails = "98";
                        }
                        break;
                    case 90:
                        osDetails = "Me";
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                switch (version.Major)
                {
                    case 3:
                        osDetails = "NT 3.51";
                        break;
                    case 4:
                        osDetails = "NT 4.0";
                        break;
                    case 5:
                        if (version.Minor == 0)
                        {
                            osDetails = "2000";
                        }
                        else
                        {
                            osDetails = "XP";
                        }
                        break;
                    case 6:
                        switch (version.Minor)
                        {
                            case 0:
                                osDetails = "Vista";
                                break;
                            case 1:
                                osDetails = "7";
                                break;
                            case 2:
                                osDetails = "8";
                                break;
                            case 3:
                                osDetails = "8.1";
                                break;
                            default:
                                osDetails = version.ToString();
                                break;
                        }
                        break;
                    case 10:
                        switch (version.Minor)
                        {
                            case 0:
                                osDetails = "10";
                                break;
                            case 1:
                                osDetails = "10.1";
                                break;
                            default:
                                osDetails = version.ToString();
                                break;
                        }

                        break;
                    default:
                        osDetails = version.ToString();
                        break;
                }
                IsVistaPlus = (version.Major >= 6);
            }
            // When no version name was found, nothing is appended and OSInfo stays empty.
            if (!string.IsNullOrEmpty(osDetails))
            {
                // Windows version.

                osDetails = "Windows " + osDetails;
                // Service pack.
                if (!string.IsNullOrEmpty(os.ServicePack))
                {
                    osDetails += " " + os.ServicePack;
                }
                // OS architecture.
                osDetails += " " + getOSArchitecture().ToString() + "-bit";
            }
            OSInfo = osDetails;
        }
        /// <summary>
        /// Reads PROCESSOR_ARCHITEW6432, which only a 32-bit process on 64-bit Windows has, else
        /// PROCESSOR_ARCHITECTURE. Returns 32 when that is missing or starts with "x86"
        /// (case-insensitive), and 64 for any other value.
        /// </summary>
        private int getOSArchitecture()
        {
            string pa =
                    System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432") ??
                    System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            // Example: a 32-bit process on 64-bit Windows sees PROCESSOR_ARCHITEW6432 = "AMD64"
            // and returns 64. A process on 32-bit Windows sees only PROCESSOR_ARCHITECTURE = "x86"
            // and returns 32.
            return ((string.IsNullOrEmpty(pa) ||
                     String.Compare(pa, 0, "x86", 0, 3, true) == 0)
                ? 32 : 64);
        }

        /// <summary>
        /// Shows an unhandled dispatcher exception in a message box and marks it handled. The text
        /// joins the Message of the exception and of each inner exception with no separator, so
        /// "Outer failed." followed by "Inner failed." gives "Outer failed.Inner failed.".
        /// </summary>
        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string errorMessages = string.Empty;

            Exception currentException = e.Exception;

            while (currentException != null)
            {
                errorMessages += currentException.Message;
                currentException = currentException.InnerException;
            }

            // The owner window is chosen in this order: the active window, else the first window
            // in Windows, else a new window that is minimized and kept off the taskbar.
            var control = Application.Current.Windows
                .OfType<Window>()
                .SingleOrDefault(x => x.IsActive);

            if (control != null)
            {
                TVSMessageBox.Show(control, errorMessages, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                if (Application.Current.Windows.Count > 0 && Application.Current.Windows[0] != null)
                {
                    // any open window: use that as owner
                    TVSMessageBox.Show(Application.Current.Windows[0], errorMessages, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // Only this branch, reached when no window is open, closes everything and ends
                    // the application once the user presses OK. The other branches keep the app
                    // running after the message.
                    Window win = new Window();

                    win.WindowState = System.Windows.WindowState.Minimized;
                    win.ShowInTaskbar = false;
                    // no open windows: create one :-(
                    win.Show();
                    var msgResult = TVSMessageBox.Show(win, errorMessages, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    if (msgResult == MessageBoxResult.OK)
                    {
                        CloseAllWindows();
                        ShutDownApp();
                    }
                }
            }
            // Marking the exception handled stops WPF from ending the process because of it.
            e.Handled = true;



        }

        public void Activate()
        {
            MainWindow.Activate();
        }

        /// <summary>
        /// Class-wide preview handler for every TextBox. If a text box without keyboard focus is
        /// clicked on an element whose type is named TextBoxView, the click is swallowed and the
        /// box is focused instead, so no caret is placed. Clicks on a box that already has focus
        /// pass through as normal.
        /// </summary>
        private static void SelectivelyHandleMouseButton(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox != null)
            {
                if (!textBox.IsKeyboardFocusWithin)
                {
                    string name = e.OriginalSource.GetType().Name;
                    if (name == "TextBoxView")
                    {
                        e.Handled = true;
                        textBox.Focus();
                    }
                }
            }
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                // Queued at Background priority, so the selection runs after pending input work
                // instead of inside the focus event. ScrollToHome brings the start of long text
                // into view.
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(delegate
                    {
                        textBox.SelectAll();
                        textBox.ScrollToHome();
                    }),
                                          System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// While the options dialog is flagged open, activating the application re-activates each
        /// OptionsDialog window, so the dialog comes back to the front.
        /// </summary>
        private void Application_Activated(object sender, EventArgs e)
        {
            if (FileApplicationMenuVM.isOptionDialogOpen)
            {
                foreach (Window window in this.Windows)
                {
                    if (window is OptionsDialog) window.Activate();
                }
            }
        }

        /// <summary>
        /// Closes windows until one sets IsCancelShutdown, then gives focus back to the window that
        /// was active, if one was.
        /// </summary>
        public static void CloseAllWindows()
        {

            // Remembered before closing, so focus can be given back to it if the shutdown is
            // cancelled.
            Window current = Application.Current.Windows
                .OfType<Window>()
                .SingleOrDefault(x => x.IsActive);


            IsCancelShutdown = false;
            // Once a window's closing sets IsCancelShutdown, the remaining windows are skipped and
            // left open.
            foreach (Window window in Application.Current.Windows)
            {
                if (!IsCancelShutdown)
                    window.Close();
            }

            if (IsCancelShutdown && current != null)
            {
                current.Focus();
            }
        }

        public static void ShutDownApp()
        {
            if (!IsCancelShutdown)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
