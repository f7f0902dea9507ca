using Microsoft.Practices.Prism.Events;

namespace TValueApp.Infrastructure.Events
{
    /// <summary>
    /// The window's parent document was replaced (loaded, opened or new); the payload names the
    /// publisher.
    /// </summary>
    public class WindowDocumentResetEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks the shell to select a ribbon tab: "Home", "Configuration", "Report", "AprInfo" or
    /// "PreviousTab".
    /// </summary>
    public class ActivateTabRequestEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks for the options dialog; the payload names the caller.
    /// </summary>
    public class OpenOptionsRequestEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks for the file conversion dialog; the payload is the warning it shows.
    /// </summary>
    public class OpenFileConversionRequestEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks the file menu to show the print preview; the payload names the caller.
    /// </summary>
    public class OpenPrintPreviewRequestEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks the print preview to render the report again; the payload names the caller.
    /// </summary>
    public class RefreshPrintPreviewRequestEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// The File tab was selected; the payload names the caller.
    /// </summary>
    public class FileApplicationMenuClicked : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks the New page to refresh its guides.
    /// </summary>
    public class RefreshGuidesEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks for a new document; the payload is the boxed GuideType to start from.
    /// </summary>
    public class NewFileRequestEvent : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// Asks to compute the document and then show the amortization schedule.
    /// </summary>
    public class ComputeAndAmortizeRequestEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Asks for the rounding message before printing or a report; the payload names the caller.
    /// </summary>
    public class OpenRoundingRequestEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// An undo or redo ("Undo" / "Redo") changed the cash flow, so its grid must be refreshed.
    /// </summary>
    public class BeginEdit : CompositePresentationEvent<string>
    {
    }
}
