/*
 * Code-behind for the lease guide: a GuideControl that only loads its XAML and inherits the base
 * focus handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    /// <summary>
    /// Interaction logic for LeaseGuide.xaml
    /// </summary>
    public partial class LeaseGuide : GuideControl
    {
        public LeaseGuide()
        {
            this.InitializeComponent();
        }
    }
}
