/*
 * Hosts the main ribbon window and starts the application through a Prism Unity bootstrapper. The
 * bootstrapper creates the engine service and its parent document, registers view models and named
 * views, then resolves Shell with its ShellVM and shows it at the bounds stored in user settings.
 * Once Shell has loaded, it repaints its window class background, extends the DWM glass frame into
 * the client area and shifts template parts to sit below the glass. Closing asks whether to save a
 * dirty document, stores the window bounds, and the Closed handler disposes the document.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using System.IO;
using TValueApp.Desktop.ViewModels;
using System.Windows.Controls.Ribbon;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Threading;
using System.Windows.Media;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using EllaLinSoftware.TValue6Engine;
using TValueApp.Infrastructure;
using TValueApp.Desktop.Properties;
using TValueApp.Desktop.ViewModels.Ribbon;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using Microsoft.Practices.Unity;

namespace TValueApp.Desktop
{
    public partial class Shell : RibbonWindow
    {

        /// <summary>
        /// Win32 index for the window class background brush, passed to SetClassLong in
        /// setBackgroundOnShellWinFixResize.
        /// </summary>
        private const int GCL_HBRBACKGROUND = -10;
        private const int COLOR_WINDOW = 5;
        public System.Windows.Shell.JumpList _MostRecentFiles;

        public ShellVM   viewmodel;

        /// <summary>
        /// System color indices in Win32 order. An alias shares its target's value and the next
        /// entry continues from it: DESKTOP is 1 like BACKGROUND, ACTIVECAPTION is 2 and WINDOW is
        /// 5, the same value as COLOR_WINDOW.
        /// </summary>
        public enum COLOR
        {
            SCROLLBAR = 0, BACKGROUND = 1, DESKTOP = COLOR.BACKGROUND, ACTIVECAPTION, INACTIVECAPTION, MENU, WINDOW, WINDOWFRAME, MENUTEXT, WINDOWTEXT, CAPTIONTEXT, ACTIVEBORDER, INACTIVEBORDER, APPWORKSPACE, HIGHLIGHT, HIGHLIGHTTEXT, BTNFACE, THREEDFACE = BTNFACE, BTNSHADOW, THREEDSHADOW = BTNSHADOW, GRAYTEXT, BTNTEXT, INACTIVECAPTIONTEXT, BTNHIGHLIGHT, TREEDHIGHLIGHT = BTNHIGHLIGHT, THREEDHILIGHT = BTNHIGHLIGHT, BTNHILIGHT = BTNHIGHLIGHT, THREEDDKSHADOW, THREEDLIGHT, INFOTEXT, INFOBK
        }
        /// <summary>
        /// Two class-long entry points are declared because SetClassLongPtr is exported only by
        /// 64-bit user32; on 32-bit Windows only SetClassLong exists. The wrapper SetClassLong
        /// below picks between them.
        /// </summary>
        internal static class NativeMethods
        {
            [DllImport("gdi32.dll", EntryPoint = "CreateSolidBrush")]
            internal static extern IntPtr CreateSolidBrush(uint crColor);

            [DllImport("user32.dll", EntryPoint = "SetClassLong")]
            internal static extern uint SetClassLongPtr32(IntPtr hWnd, int nIndex, uint dwNewLong);

            [DllImport("user32.dll", EntryPoint = "SetClassLongPtr")]
            internal static extern IntPtr SetClassLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

            [DllImport("user32.dll", EntryPoint = "GetSysColorBrush")]
            internal static extern IntPtr GetSysColorBrush(int nIndex);

            [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
            internal static extern bool DeleteObject(IntPtr hObject);
        }



        /// <summary>
        /// Unity injects the view model when Bootstrapper.CreateShell resolves Shell. The view
        /// model is kept both as DataContext for XAML bindings and in the public field that the
        /// bootstrapper's close handlers read.
        /// </summary>
        public Shell(ShellVM viewmodel)
        {
            InitializeComponent();

            this.DataContext = viewmodel;
            this.viewmodel = viewmodel;
            Loaded += new RoutedEventHandler(Shell_Loaded);
            Activated += new EventHandler(Shell_Activated);
        }

        /// <summary>
        /// With several Shell windows open, whichever is activated becomes Application.MainWindow
        /// and puts its document into the shared Workspace singleton, so code that reads either
        /// value acts on the window the user is in.
        /// </summary>
        void Shell_Activated(object sender, EventArgs e)
        {
            Application.Current.MainWindow = this;
            Workspace.SingletonInstance.ActiveDocument = viewmodel.ParentDocument;
        }

        /// <summary>
        /// Returns an HRESULT, where 0 means success; ExtentFrameToClient treats any other value as
        /// failure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS pMarInset);
        /// <summary>
        /// Mirrors the native MARGINS struct passed by ref, so the field order left, right, top,
        /// bottom must stay as it is.
        /// </summary>
        public struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        void Shell_Loaded(object sender, RoutedEventArgs e)
        {
            // The work is queued at Render priority so it runs after Loaded returns, with the HWND
            // and template already in place.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new ThreadStart(() =>
            {
                setBackgroundOnShellWinFixResize();
                ExtentFrameToClient();
                // The client border is pushed down 35 and in 4 on each side so content starts
                // below the glass band that ExtentFrameToClient extends 35 units down and 5 in at
                // each edge.
                Border ClientAreaBorder = this.Template.FindName("PART_ClientAreaBorder", this) as Border;
                ClientAreaBorder.Margin = new Thickness(4, 35, 4, 4);

                System.Windows.Controls.Image Icon = this.Template.FindName("PART_Icon", this) as System.Windows.Controls.Image;
                Icon.Margin = new Thickness(4);
            }));
        }

        /// <summary>
        /// Replaces the window class background brush with a light gray one, so areas exposed while
        /// resizing are painted gray by Windows before WPF draws them. Because this is a class
        /// setting, it also applies to other windows of the same class. EnsureHandle creates the
        /// HWND if it does not exist yet. The brush it replaces is deleted; a stock or system
        /// brush ignores the call.
        /// </summary>
        void setBackgroundOnShellWinFixResize()
        {
            IntPtr hWnd = new WindowInteropHelper(this).EnsureHandle();
            // CreateSolidBrush takes a COLORREF, which ColorTranslator.ToWin32 builds from
            // LightGray. SetClassLong returns the brush it replaced, and that handle is then
            // deleted.
            IntPtr back = SetClassLong(hWnd, GCL_HBRBACKGROUND, NativeMethods.CreateSolidBrush((uint)ColorTranslator.ToWin32(System.Drawing.Color.LightGray)));
            NativeMethods.DeleteObject(back);
        }

        /// <summary>
        /// IntPtr.Size above 4 means a 64-bit process, which calls SetClassLongPtr with the full
        /// pointer. A 32-bit process calls SetClassLong with the value cut to 32 bits by an
        /// unchecked cast. Either way the previous class value comes back as an IntPtr.
        /// </summary>
        public static IntPtr SetClassLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            if (IntPtr.Size > 4)
                return NativeMethods.SetClassLongPtr64(hWnd, nIndex, dwNewLong);
            else
                return new IntPtr(NativeMethods.SetClassLongPtr32(hWnd, nIndex, unchecked((uint)dwNewLong.ToInt32())));
        }


        /// <summary>
        /// Sets the drop cursor: copy only when the first dropped path exists and its uppercased
        /// extension starts with ".TV". For example "loan.tv6" gives ".TV6", which is accepted,
        /// while "notes.txt" gives ".TXT", which shows no-drop.
        /// </summary>
        private void ehDragOver(object sender, DragEventArgs args)
        {
            if (GetDroppedFile(args) != null && Path.GetExtension(GetDroppedFile(args)).ToUpper().StartsWith(".TV"))
            {
                args.Effects = DragDropEffects.Copy;
            }
            else
                args.Effects = DragDropEffects.None;
            // Marking the event handled stops the ribbon's child controls from overriding the
            // effect chosen here.
            args.Handled = true;
        }

        /// <summary>
        /// Opens the file from GetDroppedFile through the view model. When that returns null, the
        /// event is left unhandled and nothing opens.
        /// </summary>
        private void ehDrop(object sender, DragEventArgs args)
        {
            string filename = GetDroppedFile(args);
            if (filename == null)
                return;
            viewmodel.OpenFileBase(filename);
            args.Handled = true;
        }

        /// <summary>
        /// Returns only the first path of a multi-file drop, and null when the data holds no file
        /// list or that path is not an existing file; a dropped folder fails File.Exists and gives
        /// null.
        /// </summary>
        private string GetDroppedFile(DragEventArgs args)
        {
            if (args.Data.GetDataPresent(DataFormats.FileDrop, true) == true)
            {
                string[] filenames = args.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (File.Exists(filenames[0]))
                {
                    return filenames[0];
                }
            }
            return null;
        }

        private void ExtentFrameToClient()
        {
            try
            {
                IntPtr _hWnd = new WindowInteropHelper(this).Handle;
                System.Windows.Interop.HwndSource _HwndSource = System.Windows.Interop.HwndSource.FromHwnd(_hWnd);
                // A transparent composition background lets the DWM glass show through wherever
                // WPF does not paint.
                _HwndSource.CompositionTarget.BackgroundColor = System.Windows.Media.Colors.Transparent;
     
                // Win7 Aero on: Margin => glass inset, Windows:WindowChrome => Caption + Resizeborder size
                System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(_hWnd);
                // DWM margins are in device pixels, so the 96-DPI sizes are scaled by the DPI read
                // from a GDI+ Graphics on the window. At 144 DPI the factor is 1.5: 5 becomes 7.5
                // and 35 becomes 52.5, and Convert.ToInt32 rounds halves to even, giving 8 and 52.
                float dpiX = g.DpiX;
                float dpiY = g.DpiY;
                g.Dispose();

                MARGINS margin;
                margin.cxLeftWidth = Convert.ToInt32(5f * (dpiX / 96));
                margin.cxRightWidth = Convert.ToInt32(5f * (dpiX / 96));
                margin.cyTopHeight = Convert.ToInt32(35f * (dpiX / 96));
                margin.cyBottomHeight = Convert.ToInt32(5f * (dpiX / 96));

                int rv = DwmExtendFrameIntoClientArea(_HwndSource.Handle, ref margin);
                // With desktop composition off the call fails and the transparent client area
                // would show black, so the window gets the same white background as below.
                if (rv != 0)
                    Application.Current.MainWindow.Background = System.Windows.Media.Brushes.White;
            }
            catch (System.DllNotFoundException ex)
            {
                // DwmApi.dll is missing on systems without the Desktop Window Manager. That lands
                // here, where the error is logged and the window falls back to a plain white
                // background.
                string sMsg = String.Format("Shell.xaml.cs, ExtentFrameToClient");
                Logging.LogException(ex, sMsg);
               
                Application.Current.MainWindow.Background = System.Windows.Media.Brushes.White;
            }
        }
    }

    /// <summary>
    /// Prism runs these overrides in a fixed order: ConfigureModuleCatalog, ConfigureContainer,
    /// CreateShell, InitializeShell, then InitializeModules. Because of that order, the container
    /// registrations exist before the shell is resolved, and the shell exists before its position
    /// is restored and it is shown.
    /// </summary>
    class Bootstrapper : Microsoft.Practices.Prism.UnityExtensions.UnityBootstrapper
    {

        #region Bootstrapper Methods
        protected override DependencyObject CreateShell()
        {
            Logging.Log("Bootstrapper.cs, CreateShell started.");
            // Unity builds Shell and supplies the ShellVM its constructor asks for.
            Shell shell = Container.Resolve<Shell>();
            Logging.Log("Bootstrapper.cs, CreateShell finished.");
            return shell;
        }

        protected override void ConfigureModuleCatalog()
        {
            base.ConfigureModuleCatalog();
            var moduleCatalog = (Microsoft.Practices.Prism.Modularity.ModuleCatalog)ModuleCatalog;
            // Adds the desktop module and the three feature modules; Prism initializes them during
            // base.InitializeModules.
            moduleCatalog.AddModule(typeof(MainDesktopModule));
            moduleCatalog.AddModule(typeof(TValueApp.CashFlowMatrixModule.MainCashFlowMatrixModule));
            moduleCatalog.AddModule(typeof(TValueApp.AmortizationScheduleModule.MainAmortizationScheduleModule));
            moduleCatalog.AddModule(typeof(TValueApp.ConsolidatedReportsModule.MainConsolidatedReportsModule));
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();
            SingletonTValueEngineService singletonTValueService;
            TValueDocument parentDocumentInstance;
            try
            {
                Logging.Log("Bootstrapper.cs, ConfigureContainer 1");
                // Creating the engine service is where startup can fail, for example on a license
                // problem. Each failure branch below shows a dialog and shuts the app down, and
                // its return skips the type registrations that follow.
                singletonTValueService = new SingletonTValueEngineService();
                Logging.Log("Bootstrapper.cs, ConfigureContainer 2");
                Container.RegisterInstance<ISingletonTValueEngineService>(singletonTValueService,
                    new ContainerControlledLifetimeManager());
                Logging.Log("Bootstrapper.cs, ConfigureContainer 3");
                // The engine's parent document is registered as a single container-owned instance,
                // so every resolve of TValueDocument gets the same document.
                parentDocumentInstance = singletonTValueService.MyParentDocument;
                Logging.Log("Bootstrapper.cs, ConfigureContainer 4");
                Container.RegisterInstance<TValueDocument>(parentDocumentInstance,
                    new ContainerControlledLifetimeManager());
            }
            catch (NullReferenceException ex)
            {
                Logging.Log("Bootstrapper.cs, ConfigureContainer NullReferenceException 1");
                Logging.Log("Message = " + ex.Message);
                Logging.Log("StackTrace = " + ex.StackTrace);
                Logging.Log("InnerException = " + ex.InnerException + "\r\n\r\n");
                // OverrideCursor applies to the whole app, so it is forced to the arrow before a
                // dialog appears. A minimized window that stays off the taskbar is shown before
                // each dialog.
                Mouse.OverrideCursor = Cursors.Arrow;
                Window win = new Window() { WindowState = WindowState.Minimized, ShowInTaskbar = false };
                win.Show();
                Logging.Log("Bootstrapper.cs, ConfigureContainer NullReferenceException 2");
                // Must be because of expired TValue Evaluation License.
                var regdlg = new TValueApp.Desktop.Views.RegisterDialog(new ViewModels.RegisterDialogVM());
                regdlg.ShowDialog();
                App.CloseAllWindows();
                App.ShutDownApp();
                return;
            }
            catch (Exception ex)
            {
                Logging.Log("Bootstrapper.cs, ConfigureContainer Exception");
                if (ex == null)
                {
                    Logging.Log("ex is null.");
                }
                else
                {
                    Logging.Log("Message = " + ex.Message);
                    Logging.Log("StackTrace = " + ex.StackTrace);
                    Logging.Log("InnerException = " + ex.InnerException + "\r\n\r\n");
                }
                Logging.Log("Bootstrapper.cs, ConfigureContainer Exception, 2");
                Mouse.OverrideCursor = Cursors.Arrow;
                Window win = new Window() { WindowState = WindowState.Minimized, ShowInTaskbar = false };
                win.Show();
                Logging.Log("Bootstrapper.cs, ConfigureContainer Exception, 3");
                if (ex == null)
                {
                    // Unknown errors
                    string myMsg = "Error. The License may have expired.\r\n\r\n" +
                                              "Please contact EllaLin Software Support at 800-555-0100.";
                    MessageBox.Show(myMsg);
                    App.CloseAllWindows();
                    App.ShutDownApp();
                    return;
                }
                Logging.Log("Bootstrapper.cs, ConfigureContainer Exception, 4");
                // An engine message containing " 220]" takes the same register-dialog path as the
                // NullReferenceException case.
                if (ex.Message.Contains(" 220]"))
                {
                    Logging.Log("Processing Error 220");
                    // Display register dialog
                    // Must be because of expired TValue Evaluation License.
                    var regdlg = new TValueApp.Desktop.Views.RegisterDialog(new ViewModels.RegisterDialogVM());
                    regdlg.ShowDialog();
                    App.CloseAllWindows();
                    App.ShutDownApp();
                    return;
                }

                Logging.Log("Bootstrapper.cs, ConfigureContainer Exception, 5");
                // Joins the messages down the inner-exception chain. For example outer "A", inner
                // "B", innermost "C" gives "A\r\nB\r\nC". The loop reassigns ex, so afterwards it
                // refers to the innermost exception.
                String myErrMsg = ex.Message;
                while (ex.InnerException != null)
                {    // Chase down root cause of error
                    ex = ex.InnerException;
                    myErrMsg = myErrMsg + "\r\n" + ex.Message;
                }
                TVMessageBox _TVMessageBox = new TVMessageBox(null, myErrMsg);
                _TVMessageBox.ShowDialog();
                App.ShutDownApp();
                return;
            }
            Logging.Log("Bootstrapper.cs, ConfigureContainer, RegisterType Begin");
            try
            {
                // ContainerControlledLifetimeManager gives one instance per container, so the
                // shell and ribbon menu panes share the same view models wherever they are
                // resolved.
                Container.RegisterType<IShellVM, ShellVM>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IFileApplicationMenuVM, FileApplicationMenuVM>(new ContainerControlledLifetimeManager());
                Container.RegisterType<TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.IInfoVM, TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.InfoVM>(new ContainerControlledLifetimeManager());
                Container.RegisterType<TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.INewFileVM, TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.NewFileVM>(new ContainerControlledLifetimeManager());
                Container.RegisterType<TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.IOptionsVM, TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.OptionsVM>(new ContainerControlledLifetimeManager());
                Container.RegisterType<TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.IPrintPreviewVM, TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.PrintPreviewVM>(new ContainerControlledLifetimeManager());
                Container.RegisterType<TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.IRecentFilesVM, TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.RecentFilesVM>(new ContainerControlledLifetimeManager());
                #region CashFlowMatrix Register Type, if needed
                Container.RegisterType<CashFlowMatrixModule.ViewModels.ICashFlowMatrixVM,
                                        CashFlowMatrixModule.ViewModels.CashFlowMatrixVM>(new ContainerControlledLifetimeManager());
                #endregion CashFlowMatrix Register Type, if needed
                #region AprInfoReport Register Type, if needed
                Container.RegisterType<ConsolidatedReportsModule.ViewModels.IAprInfoReportVM,
                                        ConsolidatedReportsModule.ViewModels.AprInfoReportVM>(new ContainerControlledLifetimeManager());
                #endregion AprInfoReport Register Type, if needed
                #region AmortizationSchedule Register Type
                Container.RegisterType<AmortizationScheduleModule.ViewModels.IAmortizationScheduleVM,
                    AmortizationScheduleModule.ViewModels.AmortizationScheduleVM>(new ContainerControlledLifetimeManager());
                Container.RegisterType<ConsolidatedReportsModule.ViewModels.IConsolidatedReportsVM,
                    ConsolidatedReportsModule.ViewModels.ConsolidatedReportsVM>(new ContainerControlledLifetimeManager());
                #endregion AmortizationSchedule Register Type
                #region Views to Register
                // Views are registered as object under their view name, the form Prism region
                // navigation resolves by name. With no lifetime manager they are transient, so
                // each resolve builds a new view.
                Container.RegisterType<object, CashFlowMatrixModule.Views.CashFlowMatrixView>
                    ("CashFlowMatrixView");
                Container.RegisterType<object, ConsolidatedReportsModule.Views.AprInfoReportView>
                    ("AprInfoReportView");
                Container.RegisterType<object, AmortizationScheduleModule.Views.AmortizationScheduleView>
                    ("AmortizationScheduleView");
                Container.RegisterType<object, TValueApp.Desktop.Views.Ribbon.FileApplicationMenuView>
                    ("FileApplicationMenuView");
                #endregion Views to Register
            }
            catch (Exception ex)
            {
                // A registration failure is only logged and startup goes on, so any missing type
                // surfaces later when it is resolved.
                String msg = "Bootstrapper.cs, ConfigureContainer, RegisterType failed. " + ex.Message;
                Logging.Log(msg);
            }
            Logging.Log("Bootstrapper.cs, ConfigureContainer, RegisterType End");
        }
      
        protected override void InitializeShell()
        {
            base.InitializeShell();
        }

        /// <summary>
        /// Runs after the modules load. The saved bounds are applied before Show so the window
        /// first appears in place, and the handlers are attached afterwards.
        /// </summary>
        protected override void InitializeModules()
        {
            base.InitializeModules();
            Application.Current.MainWindow = (Window)this.Shell;
            InitWindowPositionAndSize(Application.Current.MainWindow);
            Application.Current.MainWindow.Show();
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            Application.Current.MainWindow.Closed += MainWindow_Closed;
        }

        /// <summary>
        /// Saves the bounds and writes the settings file on every size change. A move with no
        /// resize does not raise SizeChanged, so position alone is stored when the window closes.
        /// </summary>
        void MainWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Shell shell = sender as Shell;
            SaveWindowPositionAndSize(shell);
        }

        /// <summary>
        /// Runs only after Closing let the close go ahead. It disposes the document and clears the
        /// view model's reference to it.
        /// </summary>
        void MainWindow_Closed(object sender, EventArgs e)
        {
            Shell shell = sender as Shell;
            ShellVM thisControllerShell = shell.viewmodel;
            thisControllerShell.ParentDocument.Dispose();
            thisControllerShell.ParentDocument = null;

            int winCount = Application.Current.Windows.Count;
        }

        /// <summary>
        /// Keyboard.ClearFocus runs before anything else, so the focused control gets
        /// LostKeyboardFocus while the window still exists.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //  Lots of stuff going on here including checking if Customer's selection did not prevent a file from closing.
            Shell shell = sender as Shell;
            ShellVM thisControllerShell = shell.viewmodel;
            // From https://msdn.microsoft.com/en-us/library/system.windows.input.keyboard.clearfocus.aspx
            // Eliminates method InputDevice not calling LostKeyBoardFocus for focused control when window is closed -- Fixes System.Transactions error.
            Keyboard.ClearFocus();
            // IsClosing guards against re-entry while the save prompt is up; a nested Closing
            // skips the prompt and goes straight to the cancel check.
            if (!thisControllerShell.IsClosing)
            {
                thisControllerShell.IsClosing = true;

                if (thisControllerShell.ParentDocument.IsDirty)
                {
                    var myWin = sender as Window;
                    myWin.Activate();
                    myWin.BringIntoView();
                    // Topmost keeps the window in front while the prompt is open. Each handled
                    // answer sets it back to false.
                    myWin.Topmost = true;
                    String msg = String.Format("Do you want to save changes to {0}?",
                                               thisControllerShell.ParentDocument.FileName);
                    String caption = "Closing File";
                    MessageBoxButton buttons = MessageBoxButton.YesNoCancel;
                    MessageBoxImage image = MessageBoxImage.Exclamation;

                    var mbResult = TVSMessageBox.Show(myWin, msg, caption, buttons, image);
                    switch (mbResult)
                    {
                        case MessageBoxResult.Yes:
                            // SaveFile returning false, for a failed or abandoned save, cancels
                            // the close just like Cancel. App.IsCancelShutdown is raised so an
                            // application-wide shutdown stops too.
                            if (thisControllerShell.SaveFile())
                            {
                                if (e != null) e.Cancel = false;
                                myWin.Topmost = false;
                            }
                            else
                            {
                                if (e != null) e.Cancel = true;
                                App.IsCancelShutdown = true;
                                myWin.Topmost = false;
                            }
                            break;
                        case MessageBoxResult.No:
                            if (e != null) e.Cancel = false;
                            myWin.Topmost = false;
                            break;
                        case MessageBoxResult.Cancel:
                            if (e != null) e.Cancel = true;
                            App.IsCancelShutdown = true;
                            myWin.Topmost = false;
                            break;
                    }
                }
                thisControllerShell.IsClosing = false;
            }
            // Bounds are stored only when the window really closes.
            if (e.Cancel) return;
            SaveWindowPositionAndSize(shell);
        }

        /// <summary>
        /// When maximized, RestoreBounds holds the normal-state rectangle, so that rectangle is
        /// stored with IsMaximized true. For example a 800x600 window at (100,50) that is maximized
        /// saves Top 50, Left 100, Height 600, Width 800, and on the next start it is restored
        /// there and then maximized again.
        /// </summary>
        void SaveWindowPositionAndSize(Window window)
        {
            if (window != null && Properties.Settings.Default != null)
            {
                if (window.WindowState == WindowState.Maximized)
                {
                    Properties.Settings.Default.Top = window.RestoreBounds.Top;
                    Properties.Settings.Default.Left = window.RestoreBounds.Left;
                    Properties.Settings.Default.Height = window.RestoreBounds.Height;
                    Properties.Settings.Default.Width = window.RestoreBounds.Width;
                    Properties.Settings.Default.IsMaximized = true;
                }
                else
                {
                    Properties.Settings.Default.Top = window.Top;
                    Properties.Settings.Default.Left = window.Left;
                    Properties.Settings.Default.Height = window.Height;
                    Properties.Settings.Default.Width = window.Width;
                    Properties.Settings.Default.IsMaximized = false;
                }
                string errMsg;
                try
                {
                    Properties.Settings.Default.Version = Properties.Settings.Default.Version;
                    // A failed write is logged and also shown to the user, and the window keeps
                    // closing or resizing.
                    Properties.Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    errMsg = String.Format("Message:{0}\n\nTargetSite:{1}\n\nStackTrace:{2}", ex.Message, ex.TargetSite, ex.StackTrace);
                    Logging.Log(errMsg);
                    TVSMessageBox.Show(errMsg);
                }
            }
        }

        /// <summary>
        /// A Top and Left of -1 in settings mean no saved position, so the window is centered.
        /// </summary>
        void InitWindowPositionAndSize(Window window)
        {
            if (TValueApp.Desktop.Properties.Settings.Default.Top == -1 &&
               TValueApp.Desktop.Properties.Settings.Default.Left == -1)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            // A saved position is used only when Top is less than VirtualScreenHeight and Left is
            // less than VirtualScreenWidth. For example a Top of 1200 on a 1080-high virtual
            // screen fails the check and the window is centered instead.
            if (SystemParameters.VirtualScreenHeight > Properties.Settings.Default.Top &&
                SystemParameters.VirtualScreenWidth > Properties.Settings.Default.Left)
            {
                window.Top = Properties.Settings.Default.Top;
                window.Left = Properties.Settings.Default.Left;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            window.Height = Properties.Settings.Default.Height;
            window.Width = Properties.Settings.Default.Width;
            // With another window already open, the new one is cascaded 30 units right and down
            // from the second-to-last entry in Application.Windows. A window at (100,50) places
            // the new one at (130,80).
            if (Application.Current.Windows.Count > 1)
            {
                window.Top = Application.Current.Windows[Application.Current.Windows.Count - 2].Top + 30;
                window.Left = Application.Current.Windows[Application.Current.Windows.Count - 2].Left + 30;
            }
            // Maximizing comes last so the restored Top, Left, Height and Width become its normal
            // bounds.
            if (Properties.Settings.Default.IsMaximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }
        #endregion Bootstrapper Methods



    }
}
