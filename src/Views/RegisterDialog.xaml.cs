using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using TValueApp.Desktop.ViewModels;
using TValueApp.Infrastructure;

namespace TValueApp.Desktop.Views
{
    public partial class RegisterDialog : Window
    {
        #region fields
        RegisterDialogVM viewmodel;
        #endregion

        #region constructor
        public RegisterDialog(RegisterDialogVM viewmodel)
        {
           InitializeComponent();


           this.DataContext = viewmodel;
           this.viewmodel = viewmodel;
        }
        #endregion

        #region Methods
         /// <summary>
         /// Adds a subject and body to the mailto address from the hyperlink; the body carries the
         /// serial number and expiration, with line breaks written as %0D%0A.
         /// </summary>
         private void Hyperlink_RequestMailTo(object sender, RequestNavigateEventArgs e)
         {
             // build a subject and body for the mailto link
             string subject = "Request for updated registration key";
             string body = string.Format("Please send me instructions for updating my license key.%0D%0A%0D%0AProduct: TValue %0D%0ASerialNumber: {0} %0D%0AExpiration: {1}", viewmodel.SerialNumber, viewmodel.Expiration);

             // build a mailto link from the uri provided by the runtime and our subject and body
             var mailto = string.Format("{0}?subject={1}&body={2}", e.Uri.AbsoluteUri, subject, body);

             // open the configured mail handler with the new uri
             System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(mailto));
             // Marked handled so the hyperlink does not navigate again by itself.
             e.Handled = true;
         }
        #endregion
    }
}
