using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace TValueApp.Infrastructure.Controls
{
    // The controls the views name from this assembly. Each is its framework base, whose look
    // and behaviour it keeps (the app's class handlers for TextBox apply to CustomTextBox too).

    /// <summary>
    /// The text box of the guides' figures and the print copies.
    /// </summary>
    public class CustomTextBox : TextBox
    {
    }

    /// <summary>
    /// The date picker of the guides and the ribbon's schedule range.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
    }

    /// <summary>
    /// A guide's choice on the New page; one of them is checked.
    /// </summary>
    public class CustomGuideButton : RadioButton
    {
    }

    /// <summary>
    /// The button that creates the new document.
    /// </summary>
    public class CustomCreateButton : Button
    {
    }

    /// <summary>
    /// A group of the ribbon's tabs.
    /// </summary>
    public class RibbonGroupFix : RibbonGroup
    {
    }
}
