using System.Windows;
using System.Windows.Controls;
using TValueApp.ConsolidatedReportsModule.ViewModels;

namespace TValueApp.ConsolidatedReportsModule.Views
{
    /// <summary>
    /// The APR, finance charge, amount financed and total of payments of the document.
    /// </summary>
    public partial class AprInfoReportView : UserControl
    {
        public AprInfoReportView(AprInfoReportVM viewmodel)
        {
            this.InitializeComponent();
            this.DataContext = viewmodel;
            // The workspace region loads the view each time the APR tab navigates to it.
            this.Loaded += delegate(object sender, RoutedEventArgs e) { viewmodel.Refresh(); };
        }
    }
}
