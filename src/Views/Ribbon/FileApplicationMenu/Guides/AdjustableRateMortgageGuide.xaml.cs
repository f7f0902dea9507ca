/*
 * Code-behind for the adjustable-rate mortgage guide: a GuideControl that only loads its XAML and
 * inherits the base keyboard and focus handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    /// <summary>
    /// Interaction logic for AdjustableRateMortgageGuide.xaml
    /// </summary>
    public partial class AdjustableRateMortgageGuide : GuideControl
    {
        public AdjustableRateMortgageGuide()
        {
            this.InitializeComponent();
        }        
    }
}
