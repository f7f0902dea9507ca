/*
 * Hosts the send-to options, keeping the supplied SendToVM as both a field and the data context
 * for bindings.
 */
using System.Windows;
using System.Windows.Controls;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu;

namespace TValueApp.Desktop.Views.Ribbon.FileApplicationMenu
{
  public partial class SendTo : UserControl
  {
    SendToVM viewmodel;
    public SendTo(SendToVM viewmodel)
      : base()
    {
      InitializeComponent();
      this.viewmodel = viewmodel;
      this.DataContext = viewmodel;
    }

  }


}
