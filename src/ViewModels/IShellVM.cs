namespace TValueApp.Desktop.ViewModels
{
    /// <summary>
    /// The key the bootstrapper registers ShellVM under; nothing is called through it.
    /// </summary>
    public interface IShellVM
    {
    }
}
