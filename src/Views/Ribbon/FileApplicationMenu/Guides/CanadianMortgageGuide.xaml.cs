/*
 * Code-behind for the Canadian mortgage guide: a GuideControl that only loads its XAML and
 * inherits the base focus handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    /// <summary>
    /// Interaction logic for CanadianMortgageGuide.xaml
    /// </summary>
    public partial class CanadianMortgageGuide : GuideControl
    {
        public CanadianMortgageGuide()
        {
            this.InitializeComponent();
        }
    }
}
