namespace TValueApp.Desktop.Views.Ribbon
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Controls.Ribbon;
    using TValueApp.Desktop.ViewModels.Ribbon;

    /// <summary>
    /// Interaction logic for FileApplicationMenuView.xaml
    /// </summary>
    public partial class FileApplicationMenuView : UserControl
    {
        /// <summary>
        /// Stores the element that had the focus before it
        /// was switched to the "File Tab".
        /// </summary>
        private IInputElement focusedElement;

        /// <summary>
        /// Initializes a new instance of the FileApplicationMenuView.
        /// </summary>
        /// <param name="viewmodel">The ViewModel for the control.</param>
        public FileApplicationMenuView(FileApplicationMenuVM viewmodel)
        {
            this.InitializeComponent();
            this.DataContext = viewmodel;

            // Loaded and Unloaded fire each time the File tab content is shown or hidden, which
            // drives saving and restoring focus.
            this.Loaded += new RoutedEventHandler(this.FileApplicationMenuView_Loaded);
            this.Unloaded += new RoutedEventHandler(this.FileApplicationMenuView_Unloaded);
        }

        /// <summary>
        /// Handles the unloaded event which saves the element that
        /// previously had focus when the file tab was selected.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Routed event arguments.</param>
        private void FileApplicationMenuView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only save the focused element if it is not the file tab
            if (!(Keyboard.FocusedElement is RibbonTabHeader))
                this.focusedElement = Keyboard.FocusedElement;
        }

        /// <summary>
        /// Handles the loaded event which restores focus to the
        /// element that had focus when the "File" tab was loaded.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Routed event arguments.</param>
        private void FileApplicationMenuView_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a saved element, for example on the first showing, focus moves to the next
            // focusable element in the view.
            if (this.focusedElement != null)
                this.focusedElement.Focus();
            else
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
