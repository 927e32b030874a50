// Stand-in for the Teamwork ("Noon") server: its store of schools, accounts, admin passwords and files. With a folder it
// keeps them in "Noon.json" and the uploads in "Files"; without one it keeps them in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Jalbebex.Ttg.Noon.Server {
    public sealed class School {
        public string Number { get; set; }
        public string RegistrationKey { get; set; }
        public string AdminPasswordHash { get; set; }
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<StoredFile> Files { get; set; } = new List<StoredFile>();

        public bool IsAdminPassword(string password) {
            return password != null && AdminPasswordHash == HashPassword(Number, password);
        }

        public static string HashPassword(string schoolNumber, string password) {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("Noon" + schoolNumber + "\n" + password)));
        }
    }

    /// <summary>An account: its public key (base64 CSP blob) and its name (base64 UTF-8), both as the client sends them.</summary>
    public sealed class Account {
        public string PublicKey { get; set; }
        public string Name { get; set; }
    }

    /// <summary>An upload: its sender, its time (Unix seconds) and the session key wrapped for each recipient not yet served.</summary>
    public sealed class StoredFile {
        public string Id { get; set; }
        public string SourcePublicKey { get; set; }
        public long Uploaded { get; set; }
        public Dictionary<string, string> Targets { get; set; } = new Dictionary<string, string>();
    }

    public sealed class SchoolStore {
        private readonly string folder;
        private readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

        public SchoolStore(string folder) {
            this.folder = folder;
            Schools = new Dictionary<string, School>();
            if (folder == null)
                return;

            Directory.CreateDirectory(Path.Combine(folder, "Files"));
            string path = Path.Combine(folder, "Noon.json");
            if (File.Exists(path))
                Schools = JsonSerializer.Deserialize<Dictionary<string, School>>(File.ReadAllText(path));
        }

        public Dictionary<string, School> Schools { get; }

        public void Save() {
            if (folder != null)
                File.WriteAllText(Path.Combine(folder, "Noon.json"), JsonSerializer.Serialize(Schools));
        }

        public void WriteContent(string id, byte[] content) {
            if (folder == null)
                contents[id] = content;
            else
                File.WriteAllBytes(Path.Combine(folder, "Files", id), content);
        }

        public byte[] ReadContent(string id) {
            return folder == null ? contents[id] : File.ReadAllBytes(Path.Combine(folder, "Files", id));
        }

        public void DeleteContent(string id) {
            if (folder == null)
                contents.Remove(id);
            else
                File.Delete(Path.Combine(folder, "Files", id));
        }
    }
}
