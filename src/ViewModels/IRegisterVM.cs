namespace TValueApp.Desktop.ViewModels
{
    /// <summary>
    /// Implemented by RegisterDialogVM; nothing is called through it.
    /// </summary>
    public interface IRegisterVM
    {
    }
}
