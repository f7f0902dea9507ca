using System.Windows;
using System.Windows.Controls;
using TValueApp.AmortizationScheduleModule.ViewModels;

namespace TValueApp.AmortizationScheduleModule.Views
{
    /// <summary>
    /// The schedule rows within the report range.
    /// </summary>
    public partial class AmortizationScheduleView : UserControl
    {
        public AmortizationScheduleView(AmortizationScheduleVM viewmodel)
        {
            this.InitializeComponent();
            this.DataContext = viewmodel;
            // The workspace region loads the view each time the Report tab navigates to it.
            this.Loaded += delegate(object sender, RoutedEventArgs e) { viewmodel.Refresh(); };
        }
    }
}
