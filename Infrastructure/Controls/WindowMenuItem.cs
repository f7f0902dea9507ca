using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Infrastructure.Controls
{
    /// <summary>
    /// An item of the Window menu: the window it switches to.
    /// </summary>
    public class WindowMenuItem : MenuItem
    {
        public Window Window { get; set; }
    }
}
