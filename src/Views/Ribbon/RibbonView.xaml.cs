/*
 * Ribbon bound to RibbonVM that adjusts mouse and keyboard input. Upward wheel turns are swallowed
 * under certain viewmodel states. A left press first commits whatever element outside the ribbon
 * holds focus. Return and the arrow keys move focus inside the grid and popup handlers. A gallery
 * selection releases mouse capture.
 */
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows;
using TValueApp.Infrastructure.Controls;
using TValueApp.Desktop.ViewModels;
using TValueApp.Desktop.ViewModels.Ribbon;

namespace TValueApp.Desktop.Views.Ribbon
{
  public partial class RibbonView : System.Windows.Controls.Ribbon.Ribbon
  {
    public RibbonView(RibbonVM viewmodel)
      : base()
    {
      InitializeComponent();
      DataContext = viewmodel;
      RibbonControl_YearLength.Command = ApplicationCommands.NotACommand;
      RibbonControl_YearLength.Command = null;
      RibbonControl_CanadianYearBasis.Command = ApplicationCommands.NotACommand;
      RibbonControl_CanadianYearBasis.Command = null;
      RibbonControl_CanadianOddDays.Command = ApplicationCommands.NotACommand;
      RibbonControl_CanadianOddDays.Command = null;
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
      // The cast throws if DataContext is not a RibbonVM.
      RibbonVM viewmodel = (RibbonVM)DataContext;
      // Only upward scrolls are swallowed, and only while the home tab is selected and the special
      // series detail menu is closed; every other wheel event reaches the base ribbon.
      if (e.Delta > 0 && viewmodel.FileApplicationMenuVM.ShellVM.IsHomeTabSelected && (viewmodel.CashFlowMatrixVM.IsSpecialSeriesDetailMenuOpen == false))
      {
        e.Handled = true;
      }
      else
      {
        base.OnPreviewMouseWheel(e);
      }
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      // A ribbon button takes no keyboard focus, so the box or grid cell outside the ribbon that
      // has it is committed before the button's command runs. Focus inside the ribbon is left alone.
      if (!IsKeyboardFocusWithin) ShellVM.CommitFocusedElement();
      base.OnPreviewMouseLeftButtonDown(e);
    }

    private void GridControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {

        var element = e.OriginalSource as UIElement;
        // Shift+Return moves focus backward and plain Return moves it forward, in tab order.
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

    private void Popup_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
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
      // Up and Down move focus like Shift+Return and Return, so arrow keys step between the
      // popup's fields.
      if (e.Key == Key.Up)
      {
        var element = e.OriginalSource as UIElement;
        element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        e.Handled = true;
      }
      if (e.Key == Key.Down)
      {
        var element = e.OriginalSource as UIElement;
        element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        e.Handled = true;
      }
      // Tab is handled without moving focus, so it does nothing inside the popup.
      if (e.Key == Key.Tab)
      {
        e.Handled = true;
      }

    }

    private void RibbonGallery_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      // Passing null releases any mouse capture once a gallery item is picked.
      Mouse.Capture(null);
    }


  }
}
