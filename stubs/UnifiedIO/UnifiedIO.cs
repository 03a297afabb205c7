// Stand-in for UnifiedIO: synchronous file and directory access with paths relative to
// Application.persistentDataPath. Text is stored as UTF-8 without a byte-order mark.
using System.IO;
using System.Linq;
using System.Text;
using IOFile = System.IO.File;
using IODirectory = System.IO.Directory;

namespace UnifiedIO
{
    internal static class Root
    {
        internal static string Full(string path) => Path.Combine(UnityEngine.Application.persistentDataPath, path ?? "");
    }

    public static class File
    {
        static readonly Encoding Utf8 = new UTF8Encoding(false);

        public static bool Exists(string path) => IOFile.Exists(Root.Full(path));

        /// <summary>The whole text of the file, exactly as written.</summary>
        public static string ReadText(string path) => IOFile.ReadAllText(Root.Full(path), Utf8);

        /// <summary>Creates or overwrites the file with exactly the text.</summary>
        public static void WriteText(string path, string text) => IOFile.WriteAllText(Root.Full(path), text, Utf8);
    }

    public static class Directory
    {
        /// <summary>Creates the folder and any missing parents.</summary>
        public static void Create(string path) => IODirectory.CreateDirectory(Root.Full(path));

        public static bool Exists(string path) => IODirectory.Exists(Root.Full(path));

        /// <summary>The bare names of the immediate subfolders, in name order.</summary>
        public static string[] GetDirectories(string path)
            => IODirectory.GetDirectories(Root.Full(path)).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();

        /// <summary>Deletes the folder with everything in it.</summary>
        public static void Delete(string path) => IODirectory.Delete(Root.Full(path), true);
    }
}
