namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Navigation;
    using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;

    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : UserControl  
    {
        /// <summary>
        /// View model for Help Section of T-Value user interface
        /// </summary>
        private HelpVM viewmodel;
        
        /// <summary>
        /// Initializes a new instance of the Help class.
        /// </summary>
        /// <param name="viewmodel">Ribbon help screens View Model.</param>
        public Help(HelpVM viewmodel)
        {
            // InitializeComponent must run first so the XAML bindings exist before the data
            // context is assigned.
            this.InitializeComponent();
            this.DataContext = viewmodel;
            this.viewmodel = viewmodel;
        }

        /// <summary>
        /// Method to access different help screen depending on hyperlink selected by user.
        /// </summary>
        /// <param name="sender">Object associated with action.</param>
        /// <param name="e">Navigation request parameters of the hyperlink.</param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to the shell, which opens it with the default handler
            // for that scheme instead of navigating inside the control.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the request handled stops the hyperlink's own navigation from also running.
            e.Handled = true;
        }
    }
}
