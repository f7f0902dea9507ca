using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace TValueApp.Infrastructure
{
    /// <summary>
    /// A mail with files attached, handed to the user's mail program through Windows' Simple MAPI
    /// (MAPISendMail in mapi32.dll), which shows its own send dialog.
    /// </summary>
    public class MapiMailMessage
    {
        private const uint MAPI_LOGON_UI = 0x1;
        private const uint MAPI_DIALOG = 0x8;
        private const uint SUCCESS_SUCCESS = 0;
        private const uint MAPI_E_USER_ABORT = 1;

        private readonly string subject;
        private readonly string body;

        public MapiMailMessage(string subject, string body)
        {
            this.subject = subject;
            this.body = body;
            Files = new List<string>();
        }

        /// <summary>
        /// The full paths of the files to attach.
        /// </summary>
        public List<string> Files { get; private set; }

        /// <summary>
        /// Shows the mail program's dialog with the mail filled in, and returns once the user has
        /// sent or dropped it (so the attached files may be deleted then).
        /// </summary>
        public void ShowDialog()
        {
            int fileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr fileDescs = Files.Count > 0 ? Marshal.AllocHGlobal(fileDescSize * Files.Count) : IntPtr.Zero;
            int filesWritten = 0;
            try
            {
                for (; filesWritten < Files.Count; filesWritten++)
                {
                    MapiFileDesc fileDesc = new MapiFileDesc();
                    // No place in the body text: the file is only attached.
                    fileDesc.Position = uint.MaxValue;
                    fileDesc.PathName = Files[filesWritten];
                    fileDesc.FileName = Path.GetFileName(Files[filesWritten]);
                    Marshal.StructureToPtr(fileDesc, fileDescs + filesWritten * fileDescSize, false);
                }

                MapiMessage message = new MapiMessage();
                message.Subject = subject;
                message.NoteText = body;
                message.FileCount = (uint)Files.Count;
                message.Files = fileDescs;

                // No parent window: the dialog is modal to the whole application, and the call
                // returns when it closes.
                uint result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, ref message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                if (result != SUCCESS_SUCCESS && result != MAPI_E_USER_ABORT)
                {
                    throw new InvalidOperationException(
                        "The mail program could not make the mail (Simple MAPI error " + result + ").");
                }
            }
            finally
            {
                for (int i = 0; i < filesWritten; i++)
                {
                    Marshal.DestroyStructure(fileDescs + i * fileDescSize, typeof(MapiFileDesc));
                }
                if (fileDescs != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(fileDescs);
                }
            }
        }

        #region Simple MAPI

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern uint MAPISendMail(IntPtr session, IntPtr uiParam, ref MapiMessage message, uint flags, uint reserved);

        /// <summary>
        /// MapiMessage of the Simple MAPI C API.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiMessage
        {
            public uint Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationID;
            public uint Flags;
            public IntPtr Originator;
            public uint RecipCount;
            public IntPtr Recips;
            public uint FileCount;
            public IntPtr Files;
        }

        /// <summary>
        /// MapiFileDesc of the Simple MAPI C API.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public uint Reserved;
            public uint Flags;
            public uint Position;
            public string PathName;
            public string FileName;
            public IntPtr FileType;
        }

        #endregion Simple MAPI
    }
}
