/*
 * Code-behind for the auto loan guide: a GuideControl that only loads its XAML and inherits the
 * base focus handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    /// <summary>
    /// Interaction logic for AutoLoanGuide.xaml
    /// </summary>
    public partial class AutoLoanGuide : GuideControl
    {
        public AutoLoanGuide()
        {
            this.InitializeComponent();
        }
    }
}
