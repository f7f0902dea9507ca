/*
 * Shows the new-file choices bound to NewFileVM and keeps keyboard focus across unload and reload.
 * On unload it remembers the focused element unless that element is a ribbon tab header. On load
 * it puts focus back there, or moves it to the next element. Each time visibility changes, the
 * choice is reset to the blank document.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;
using TValueApp.Infrastructure.Controls;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu
{
  public partial class NewFile : UserControl
  {
    private IInputElement focusedElement;

    NewFileVM viewmodel;
    public NewFile(NewFileVM viewmodel)
      : base()
    {
      InitializeComponent();
      this.viewmodel = viewmodel;
      this.DataContext = viewmodel;

      this.Loaded += new RoutedEventHandler(NewFile_Loaded);
      this.Unloaded += new RoutedEventHandler(NewFile_Unloaded);
      this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(NewFile_IsVisibleChanged);
    }

    private void NewFile_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // This handler runs on both showing and hiding, so the checked button and the viewmodel's
      // chosen type are reset together each time.
      BlankFileButton.IsChecked = true;
      viewmodel.ChooseFileTypeCommand.Execute(GuideType.BlankDocumentGuide);
    }

    private void NewFile_Unloaded(object sender, RoutedEventArgs e)
    {
      // When a ribbon tab header has focus, the element stored earlier is kept unchanged.
      if (Keyboard.FocusedElement is System.Windows.Controls.Ribbon.RibbonTabHeader == false) focusedElement = Keyboard.FocusedElement;
    }

    private void NewFile_Loaded(object sender, RoutedEventArgs e)
    {
      // Nothing is stored before the first unload, so the first load moves focus to the next
      // element instead.
      if (focusedElement != null) Keyboard.Focus(focusedElement);
      else MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

    }

  }


}
