using System;
using System.Windows.Input;

namespace TValueApp.Infrastructure.Controls
{
    /// <summary>
    /// Shows the wait cursor over the whole application until disposed, then puts back the cursor
    /// it replaced (so nested uses keep the outer one's wait cursor).
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor previousCursor;

        public WaitCursor()
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previousCursor;
        }
    }
}
