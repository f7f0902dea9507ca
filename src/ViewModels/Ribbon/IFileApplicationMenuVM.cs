namespace TValueApp.Desktop.ViewModels.Ribbon
{
    /// <summary>
    /// The key the bootstrapper registers FileApplicationMenuVM under; nothing is called through it.
    /// </summary>
    public interface IFileApplicationMenuVM
    {
    }
}
