using System.Linq;

namespace Jalbebex.Ttg.IO
{
	/// <summary>
	/// Encapsulates direct file system access.
	/// </summary>
	public static class DiskProxy
	{
		#region Methods (3)

		/// <summary>
		/// Returns an array containing the file names that match the given search pattern in the given directory. 
		/// The file names are sorted in ascending order and the array is empty if there are no files in the directory.
		/// </summary>
		public static string[] GetFiles(string path, string searchPattern, System.IO.SearchOption option = System.IO.SearchOption.TopDirectoryOnly)
		{
			// Sorted by file name alone, so with AllDirectories, files from different subfolders
			// interleave. A missing directory throws.
			return System.IO.Directory.GetFiles(path, searchPattern, option).OrderBy(file => System.IO.Path.GetFileName(file)).ToArray();
		}

		/// <summary>
		/// Returns whether or not the given directory exists, and this does not throw any exceptions.
		/// </summary>
		public static bool DirectoryExists(string path)
		{
			// Directory.Exists returns false for null, invalid or inaccessible paths instead of
			// throwing.
			return System.IO.Directory.Exists(path);
		}

		/// <summary>
		/// Returns whether or not the given file exists, and this does not throw any exceptions.
		/// </summary>
		public static bool FileExists(string path)
		{
			return System.IO.File.Exists(path);
		}

		#endregion Methods
	}
}
