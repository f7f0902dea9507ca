/*
 * Code-behind for a modal dialog that binds to a FileConversionDialogVM and shows the system
 * warning icon. Either save button closes the dialog with a true result.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using TValueApp.Desktop.ViewModels;
using TValueApp.Desktop.ViewModels.Ribbon;

namespace TValueApp.Desktop.Views
{
    public partial class FileConversionDialog : Window
    {
        #region fields
        FileConversionDialogVM viewmodel;
        #endregion

        #region constructor
        public FileConversionDialog(FileConversionDialogVM viewmodel)
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            //Setting up the viewmodel
            this.DataContext = viewmodel;
            this.viewmodel = viewmodel;

            // Converts the Windows warning icon into a WPF image source for the Warning image
            // element.
            Warning.Source = SystemImageHelper.ToImageSource(SystemIcons.Warning);
        }
        #endregion

        #region Methods
        #region buttons
        /// <summary>
        /// Setting DialogResult closes a dialog opened with ShowDialog and returns true. Both
        /// buttons give the same result, and this handler records nothing else.
        /// </summary>
        private void SaveTV6_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void SaveTV5_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        #endregion
        #endregion
    }
}
