namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu
{
    using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RecentFilesView.xaml
    /// </summary>
    public partial class RecentFilesView : UserControl
    {
        /// <summary>
        /// View model property of "RecentFilesView" object.
        /// </summary>
        private RecentFilesVM viewmodel;
        
        /// <summary>
        /// Initializes a new instance of the RecentFilesView class.
        /// </summary>
        /// <param name="viewmodel">viewmodel of the RecentFilesView object.</param> 
        public RecentFilesView(RecentFilesVM viewmodel)
        {
            // The view model becomes the data context, so the recent-files list comes only from
            // its bindings.
            this.InitializeComponent();
            this.viewmodel = viewmodel;
            this.DataContext = viewmodel;
        }
    }
}
