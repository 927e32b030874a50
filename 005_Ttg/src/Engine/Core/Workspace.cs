/*
 * Gives the workspace a persistent id stored as raw bytes in Id.bin, creating and saving a new one
 * when absent, and reads an optional backup id; both load once, on first use.
 */
using System;
using System.IO;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Engine.Core
{
    public static class Workspace
    {
        static Workspace()
        {
            var path = Path.Combine(Folder.DynamicData, IdFileName);
            if(File.Exists(path))
            {
                var bytes = File.ReadAllBytes(path);
                // The Guid constructor requires exactly 16 bytes and throws for any other length.
                Id = new Guid(bytes);
            }
            else
            {
                Id = Guid.NewGuid();
                var bytes = Id.ToByteArray();
                File.WriteAllBytes(path, bytes);
            }

            path = Path.Combine(Folder.DynamicData, BackupIdFileName);
            if(File.Exists(path))
            {
                var bytes = File.ReadAllBytes(path);
                BackupId = new Guid(bytes);
            }
            else
            {
                // Without the file the backup id stays empty; nothing here writes BackupId.bin.
                BackupId = Guid.Empty;
            }
        }

        public static Guid Id { get; }

        const string IdFileName = "Id.bin";

        public static Guid BackupId { get; }

        const string BackupIdFileName = "BackupId.bin";
    }
}
