namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    /// <summary>
    /// The key the bootstrapper registers OptionsVM under; nothing is called through it.
    /// </summary>
    public interface IOptionsVM
    {
    }
}
