namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    /// <summary>
    /// Implemented by SendToVM; nothing is called through it.
    /// </summary>
    public interface ISendToVM
    {
    }
}
