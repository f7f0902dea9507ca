namespace TValueApp.Desktop.ViewModels
{
    /// <summary>
    /// Implemented by FileConversionDialogVM; nothing is called through it.
    /// </summary>
    public interface IFileConversionDialogVM
    {
    }
}
