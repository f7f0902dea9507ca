namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    /// <summary>
    /// Implemented by HelpVM; nothing is called through it.
    /// </summary>
    public interface IHelpVM
    {
    }
}
