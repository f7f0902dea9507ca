/*
 * Shows a message in a dialog owned by the given window and pulls a trailing bracketed error
 * number out of the text. The Help button maps that number to a HelpEnum member, falling back to a
 * generic topic. It then passes the member's numeric value as the topic id into the application's
 * help file.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TValueApp.Desktop
{
    /// <summary>
    /// Interaction logic for TVMessageBox.xaml
    /// </summary>
    public partial class TVMessageBox : Window
    {
        private string helpTopic = null;

        public TVMessageBox(Window owner, string message)
        {
            InitializeComponent();

            Title = "TValue™ by EllaLin™ Software";

            Owner = owner;
            
            textBox1.Text = message;
            textBoxErrorNumber.Text = errorNumberFromMessage(message);
        }
        /// <summary>
        /// A plain opaque white background is swapped for light grey, and resizing and the icon are
        /// removed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.Brush mediaWhite = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            System.Windows.Media.Brush mediaInfoGrey = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 240, 240, 240));
            String result = Background.ToString();
            String standardWhite = mediaWhite.ToString();
            if (result == standardWhite)
            {
                Background = mediaInfoGrey;
                ResizeMode = ResizeMode.NoResize;
                Icon = null;
            }
        }
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelp();
            // ProcessHelp must run first, because it sets helpTopic.
            System.Windows.Forms.Help.ShowHelp(null, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TValue.chm"), System.Windows.Forms.HelpNavigator.TopicId, helpTopic);
            Close();
        }
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        /// <summary>
        /// Takes the text between the last '[' and the last ']' and keeps the digits directly
        /// before the ']'. For "Failed [E123]" the bracket part is "[E123]"; walking back from
        /// index 4 counts three digits, giving "123". "[abc]" gives "?", and text with no bracket
        /// pair gives "".
        /// </summary>
        private string errorNumberFromMessage(string message)
        {
            string retVal = "";
            if (message.LastIndexOf("[") != -1)
            {
                int end = message.LastIndexOf("]");
                if (message.LastIndexOf("[") < end)
                {
                    retVal = message.Substring(message.LastIndexOf("["), end - message.LastIndexOf("[") + 1);
                    message = message.Replace(retVal, "");

                    int next = retVal.Length - 2;
                    int cnt = 0;
                    while (char.IsDigit(retVal, next) && next > 0)
                    {
                        next--;
                        cnt++;
                    }
                    if (cnt > 0) retVal = retVal.Substring(next + 1, cnt);
                    else retVal = "?";
                }
            }
            return retVal;
        }


        /// <summary>
        /// An empty or unparsable number becomes 0, giving "HID_APPERROR_0". A name with no
        /// HelpEnum member makes Enum.Parse throw, and the generic topic is used instead.
        /// </summary>
        private void ProcessHelp()
        {
            int errorNumber = 0;

            if (this.textBoxErrorNumber.Text != "")
            {
                int.TryParse(this.textBoxErrorNumber.Text, out errorNumber);
            }
            string helpTopicString = this.getErrorHelpTopic(errorNumber);
            HelpEnum Help;
            try
            {
                Help = (HelpEnum)Enum.Parse(typeof(HelpEnum), helpTopicString);
            }
            catch (Exception e)
            {
                string msg = string.Format("TVMessageBox.cs, ProcessHelp");
                Logging.LogException(e, msg);
                
                msg = e.Message;
                helpTopicString = "HID_HELP_NOERRORMESSAGEHELP";
                Help = (HelpEnum)Enum.Parse(typeof(HelpEnum), helpTopicString);
            }
            // The topic id sent to the help viewer is the enum member's integer value as text.
            helpTopic = ((int)Help).ToString();
        }

        private string getErrorHelpTopic(int errorNumber)
        {
            return "HID_APPERROR_" + errorNumber;
        }
    }
}
