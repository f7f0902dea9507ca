/*
 * Code-behind for the basic mortgage guide: a GuideControl that only loads its XAML and inherits
 * the base focus handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    /// <summary>
    /// Interaction logic for BasicMortgageGuide.xaml
    /// </summary>
    public partial class BasicMortgageGuide : GuideControl
    {
        public BasicMortgageGuide()
        {
            this.InitializeComponent();
        }
    }
}
