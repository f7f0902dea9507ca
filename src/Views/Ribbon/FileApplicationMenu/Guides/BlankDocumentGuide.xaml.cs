/*
 * Code-behind for the blank document guide: a GuideControl that only loads its XAML and inherits
 * the base focus handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    /// <summary>
    /// Interaction logic for BlankDocumentGuide.xaml
    /// </summary>
    public partial class BlankDocumentGuide : GuideControl
    {
        public BlankDocumentGuide()
        {
            this.InitializeComponent();
        }
    }
}
