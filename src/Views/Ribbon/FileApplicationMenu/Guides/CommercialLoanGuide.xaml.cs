/*
 * Code-behind for the commercial loan guide: a GuideControl that only loads its XAML and inherits
 * the base focus handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    /// <summary>
    /// Interaction logic for CommercialLoanGuide.xaml
    /// </summary>
    public partial class CommercialLoanGuide : GuideControl
    {
        public CommercialLoanGuide()
        {
            this.InitializeComponent();
        }
    }
}
