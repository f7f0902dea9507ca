/*
 * Base class for the guide controls, offering two handlers that guides can use. One makes Return
 * move focus forward and Shift+Return move it backward. The other focuses a text box when it is
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu.Guides
{
    public class GuideControl : UserControl
    {
        #region Handling Key_Down Event and SetFocus at the Loaded event.
        protected void GridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Return handled stops the key from reaching the focused control after focus
            // has moved.
            if (e.Key == Key.Return)
            {
                var element = e.OriginalSource as UIElement;
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// The sender must be a TextBox, because the cast result is used without a check.
        /// </summary>
        protected void SetFocus(object sender, RoutedEventArgs e)
        {
            //Set focus at this textbox if Guide is loaded:
            TextBox txtBox = sender as TextBox;
            txtBox.Focus();
        }
        #endregion
    }
}
