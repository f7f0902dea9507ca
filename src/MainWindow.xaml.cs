/*
 * Code-behind for a ribbon window whose constructor only loads its XAML layout.
 */
using System.Windows.Controls.Ribbon;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TValueApp.Desktop
{
    /// <summary>
    /// Interaction logic for TestRibbonWindow.xaml
    /// </summary>
    public partial class TestRibbonWindow : RibbonWindow
    {
        public TestRibbonWindow()
        {
            this.InitializeComponent();
        }
    }
}
