namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu
{
    using System.Windows.Controls;
    using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;

    /// <summary>
    /// Interaction logic for Info.xaml
    /// </summary>
    public partial class Info : UserControl
    {
        /// <summary>
        /// View model property of "Info" object.
        /// </summary>
        private InfoVM viewmodel;

        /// <summary>
        /// Initializes a new instance of the Info class.
        /// </summary>
        /// <param name="viewmodel">viewmodel of the Info object.</param>
        public Info(InfoVM viewmodel)
        {
            // The view only displays the view model through bindings; the field keeps a reference
            // alongside the data context.
            this.InitializeComponent();
            this.DataContext = viewmodel;
            this.viewmodel = viewmodel;
        }
    }
}
