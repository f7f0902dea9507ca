/*
 * Shows a print preview that can be panned by dragging and zoomed with a slider. Mouse-wheel
 * events only step the slider. Each slider change applies the scale and records the viewport
 * centre on the grid. The ScrollChanged that follows from the changed extent then shifts the
 * offsets so the recorded point stays in place. If the zoom came from the wheel, that point is the
 * mouse position; otherwise it is the centre. Each time the preview becomes visible, the viewmodel
 * checks for installed printers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu
{
  /// <summary>
  /// Interaction logic for PrintPreview.xaml
  /// </summary>
  public partial class PrintPreview : UserControl
  {
    PrintPreviewVM viewmodel;
    /// <summary>
    /// Viewport centre in grid coordinates, recorded at every slider change; it is the zoom anchor
    /// when no wheel position is pending.
    /// </summary>
    Point? lastCenterPositionOnTarget;
    /// <summary>
    /// Mouse position on the grid taken at a wheel step; the next extent change uses it and resets
    /// it to null, so it anchors only one zoom.
    /// </summary>
    Point? lastMousePositionOnTarget;
    /// <summary>
    /// Last pointer position of a drag, in scroll viewer coordinates; null when no drag is active,
    /// which makes OnMouseMove do nothing.
    /// </summary>
    Point? lastDragPoint;

    public PrintPreview(PrintPreviewVM printpreviewVM)
      : base()
    {
      InitializeComponent();
      this.DataContext = printpreviewVM;
      viewmodel = printpreviewVM;

      scrollViewer.ScrollChanged += new ScrollChangedEventHandler(OnScrollViewerScrollChanged);
      scrollViewer.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnMouseLeftButtonUp);
      scrollViewer.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnMouseLeftButtonUp);
      scrollViewer.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(OnPreviewMouseWheel);
      scrollViewer.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnMouseLeftButtonDown);
      scrollViewer.MouseMove += new System.Windows.Input.MouseEventHandler(OnMouseMove);

      slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(OnSliderValueChanged);

      // Every showing of the preview checks for an installed printer, as printing needs one.
      this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(PrintPreview_IsVisibleChanged);
    }

    private void PrintPreview_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // NewValue is true only on becoming visible, so hiding runs no check.
      if ((bool)e.NewValue)
        viewmodel.CheckForInstalledPrintersCommand.Execute(null);
    }

    private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      if (lastDragPoint.HasValue)
      {
        Point posNow = e.GetPosition(scrollViewer);

        double dX = posNow.X - lastDragPoint.Value.X;
        double dY = posNow.Y - lastDragPoint.Value.Y;

        lastDragPoint = posNow;

        // Offsets move against the pointer: dragging 10 pixels right lowers the horizontal offset
        // by 10, so the page follows the mouse.
        scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - dX);
        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - dY);
      }
    }

    private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      Point mousePos = e.GetPosition(scrollViewer);
      // Presses right of or below the viewport fall on the scroll bars, so no drag starts there.
      if (mousePos.X <= scrollViewer.ViewportWidth && mousePos.Y < scrollViewer.ViewportHeight) //make sure we still can use the scrollbars
      {
        scrollViewer.Cursor = System.Windows.Input.Cursors.SizeAll;
        lastDragPoint = mousePos;
        // Capture keeps MouseMove and button-up arriving at the viewer even after the pointer
        // leaves it.
        System.Windows.Input.Mouse.Capture(scrollViewer);
      }
    }

    private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      lastMousePositionOnTarget = Mouse.GetPosition(grid);

      // Each wheel event moves the slider by exactly 1, whatever the size of Delta; the slider
      // change then performs the zoom.
      if (e.Delta > 0)
      {
        slider.Value += 1;
      }
      if (e.Delta < 0)
      {
        slider.Value -= 1;
      }

      // Marking the event handled stops the scroll viewer from also scrolling the content with the
      // wheel.
      e.Handled = true;
    }

    private void OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      scrollViewer.Cursor = System.Windows.Input.Cursors.Arrow;
      scrollViewer.ReleaseMouseCapture();
      lastDragPoint = null;
    }

    private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
      scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
      scaleTransform.ScaleX = e.NewValue;
      scaleTransform.ScaleY = e.NewValue;
      Point centerPoint = new Point(scrollViewer.ViewportWidth / 2, scrollViewer.ViewportHeight / 2);
      // OnScrollViewerScrollChanged uses this point to hold the same grid spot at the viewport
      // centre once the extent has changed.
      lastCenterPositionOnTarget = scrollViewer.TranslatePoint(centerPoint, grid);
    }

    private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // Only extent changes, as caused by zooming, trigger re-anchoring; plain scrolling, dragging
      // included, skips this block.
      if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
      {

        Point? targetBefore = null;
        Point? targetNow = null;

        // A pending wheel position takes priority over the centre anchor.
        if (!lastMousePositionOnTarget.HasValue)
        {
          if (lastCenterPositionOnTarget.HasValue)
          {
            var centerOfViewport = new Point(scrollViewer.ViewportWidth / 2, scrollViewer.ViewportHeight / 2);
            Point centerOfTargetNow = scrollViewer.TranslatePoint(centerOfViewport, grid);

            targetBefore = lastCenterPositionOnTarget;
            targetNow = centerOfTargetNow;
          }
        }
        else
        {
          targetBefore = lastMousePositionOnTarget;
          targetNow = Mouse.GetPosition(grid);

          // Cleared so that a later slider-only zoom anchors on the centre again.
          lastMousePositionOnTarget = null;
        }

        if (targetBefore.HasValue)
        {
          double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
          double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

          // Extent divided by the grid's declared size gives viewer pixels per grid unit. For
          // example, a grid 800 wide with an extent of 1600 gives 2; if the anchor moved -10 grid
          // units, the offset rises by 20.
          double multiplicatorX = e.ExtentWidth / grid.Width;
          double multiplicatorY = e.ExtentHeight / grid.Height;

          double newOffsetX = scrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
          double newOffsetY = scrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

          // FrameworkElement.Width and Height are NaN when unset, which makes the multipliers and
          // offsets NaN; scrolling is then skipped.
          if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
          {
            return;
          }

          scrollViewer.ScrollToHorizontalOffset(newOffsetX);
          scrollViewer.ScrollToVerticalOffset(newOffsetY);
        }
      }
    }

    /// <summary>
    /// If you type in the field and hit Return, it will update the field
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UpdateFieldOnEnter(object sender, System.Windows.Input.KeyEventArgs e)
    {
      var textBox = sender as TextBox;
      if (e.Key == Key.Return || e.Key == Key.Enter)
      {
        // A box without a binding on Text is left unchanged.
        var binding = textBox.GetBindingExpression(TextBox.TextProperty);
        if (binding != null)
        {
          binding.UpdateSource();
        }
      }
    }

    private void TextBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Handling the mouse-up stops it bubbling beyond the text box.
      e.Handled = true;
    }
  }
}
