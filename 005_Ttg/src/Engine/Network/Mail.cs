/*
 * Hands a new message with a subject, a body and the collected attachment paths to the default
 * mail client through Simple MAPI's MAPISendMail, so the user adds recipients and sends it.
 * SendMailPopup marshals each attachment into an unmanaged array of MapiFileDesc, points the
 * MapiMessage at that array and frees it afterwards. The nested types mirror the MAPI C structures
 * field by field, so their field order and types must stay as they are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Jalbebex.Ttg.Engine.Network
{
    /// <summary>
    /// Öffnet eine neue E-Mail mit Anhängen im Standard-E-Mailprogramm (Simple MAPI).
    /// </summary>
    public sealed class Mail
    {
        /// <summary>
        /// MapiLogonUi lets the client ask for a logon if needed; MapiDialog makes it show the
        /// compose window instead of sending directly.
        /// </summary>
        private const int MapiLogonUi = 0x00000001;
        private const int MapiDialog = 0x00000008;
        private const int SuccessSuccess = 0;
        private const int MapiUserAbort = 1;

        private readonly List<string> attachments = new List<string>();

        public void AddAttachment(string path)
        {
            attachments.Add(path);
        }

        /// <summary>
        /// Zeigt die E-Mail im E-Mailprogramm, damit der Benutzer Empfänger einträgt und sie sendet.
        /// </summary>
        /// <exception cref="InvalidOperationException">Kein E-Mailprogramm oder kein Konto eingerichtet.</exception>
        public void SendMailPopup(string subject, string body)
        {
            int fileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
            // At least one element is allocated so the buffer is never zero-sized, even without
            // attachments; with three attachments the size is three times the marshaled struct
            // size.
            IntPtr files = Marshal.AllocHGlobal(fileDescSize * Math.Max(1, attachments.Count));
            try
            {
                for (int i = 0; i < attachments.Count; i++)
                {
                    // Position -1 keeps the attachment out of the message text; the display name
                    // is the file name without its folder.
                    var file = new MapiFileDesc { Position = -1, Path = attachments[i], Name = Path.GetFileName(attachments[i]) };
                    // Each struct is written at its own offset, i times the struct size; false
                    // because the memory holds nothing to free yet.
                    Marshal.StructureToPtr(file, files + i * fileDescSize, false);
                }

                var message = new MapiMessage
                {
                    Subject = subject,
                    NoteText = body,
                    FileCount = attachments.Count,
                    Files = attachments.Count > 0 ? files : IntPtr.Zero
                };

                int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
                // A user who closes the compose window without sending is not treated as an error;
                // every other nonzero code throws.
                if (result != SuccessSuccess && result != MapiUserAbort)
                {
                    throw new InvalidOperationException("Das E-Mailprogramm meldet den Fehler " + result + ".");
                }
            }
            finally
            {
                for (int i = 0; i < attachments.Count; i++)
                {
                    // Frees the ANSI strings that StructureToPtr allocated for each path and name
                    // before the buffer itself is released.
                    Marshal.DestroyStructure(files + i * fileDescSize, typeof(MapiFileDesc));
                }
                Marshal.FreeHGlobal(files);
            }
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// A class, so it is passed to MAPISendMail by reference as the C function expects a
        /// message pointer; unused fields stay null or zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private sealed class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationId;
            public int Flags;
            public IntPtr Originator;
            public int RecipientCount;
            public IntPtr Recipients;
            public int FileCount;
            public IntPtr Files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int Reserved;
            public int Flags;
            public int Position;
            public string Path;
            public string Name;
            public IntPtr Type;
        }
    }
}
