using DevExpress.Compression;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Static entry points for checking, downloading and installing update packages; downloads are
	/// stored in the update folder as masked .bin files named after their version, and
	/// InstallUpdate is called separately to unpack one into the root folder.
	/// </summary>
	public static class UpdateManager
	{
		/// <summary>
		/// Runs AutoUpdate on a worker thread without an argument, so it counts as an automatic
		/// check: it waits ten seconds first and shows no info dialogs.
		/// </summary>
		public static void StartUpdateThreadAsync()
		{
			var backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += AutoUpdate;
			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Starts the same check on the calling thread with the argument true, which skips the
		/// delay and enables the wait dialog and the result messages.
		/// </summary>
		public static void RunUpdateCheck()
		{
			AutoUpdate(null, new DoWorkEventArgs(true));
		}

		public static IEnumerable<string> GetLocalUpdates()
		{
			// Collects both plain zip packages and masked .bin packages.
			var updatePaths = Directory.GetFiles(Folder.Update, "*.zip").Concat(Directory.GetFiles(Folder.Update, "*.bin")).ToList();

			// Drops any file whose name is not a version newer than the running one; this also
			// guarantees that the comparer below can parse every remaining name.
			updatePaths.RemoveAll(u => !IsValidUpdate(u));

			Comparison<string> comparer = (path1, path2) =>
				{
					var versionText1 = Path.GetFileNameWithoutExtension(path1);
					var versionText2 = Path.GetFileNameWithoutExtension(path2);

					if (versionText1 == null || versionText2 == null)
					{
						throw new InvalidStateException();
					}

					var version1 = Version.Parse(versionText1);
					var version2 = Version.Parse(versionText2);

					return version1.CompareTo(version2);
				};
			updatePaths.Sort(comparer);

			return updatePaths.ToArray();
		}

		public static bool InstallUpdate(string updatePath)
		{
			Release.ValidateNotNull(updatePath);

			// The file name without extension is the version; here it is used only to tag backups
			// of replaced files.
			var version = Path.GetFileNameWithoutExtension(updatePath);

			var data = File.ReadAllBytes(updatePath);
			// .bin packages were masked by XorBytes at download, and masking them again restores
			// the zip bytes because XOR with the same value undoes itself.
			if (Path.GetExtension(updatePath).ToLower() == ".bin")
			{
				XorBytes(data);
			}

			using (var inputStream = new MemoryStream(data))
			{
				try
				{
					using (var zipArchive = ZipArchive.Read(inputStream))
					{
						foreach (var zipItem in zipArchive)
						{
							var zipItemName = zipItem.Name;
							// Entries ending in a slash are folder entries; the folders for file
							// entries are created on demand below.
							if (zipItemName.EndsWith("/"))
							{
								continue;
							}

							// Zip paths use forward slashes, so they are converted to Windows
							// separators before being combined with the root folder.
							zipItemName = zipItemName.Replace("/", "\\");

							var outputFileName = Path.Combine(Folder.Root, zipItemName);
							var outputFolder = Path.GetDirectoryName(outputFileName);

							if (!Directory.Exists(outputFolder))
							{
								Directory.CreateDirectory(outputFolder);
							}

							// An existing file is first renamed into the temp folder, e.g.
							// Bin\App.dll from package 3.2.6 becomes Bin\App.dll.3.2.6.old; a
							// leftover backup with that name is deleted beforehand, because
							// File.Move fails when the target exists.
							if (File.Exists(outputFileName))
							{
								var bakFileName = Path.Combine(Folder.Temp, zipItemName + "." + version + ".old");
								if (File.Exists(bakFileName))
								{
									File.Delete(bakFileName);
								}
								else
								{
									var bakFolder = Path.GetDirectoryName(bakFileName);
									if (!Directory.Exists(bakFolder))
									{
										Directory.CreateDirectory(bakFolder);
									}
								}
								File.Move(outputFileName, bakFileName);

								// Deleting the backup right away is attempted; if the file is
								// locked it stays in the temp folder and the error is ignored.
								try
								{
									File.Delete(bakFileName);
								}
								catch (IOException)
								{
								}
								catch (UnauthorizedAccessException)
								{
								}
							}

							using (var outputStream = File.Create(outputFileName))
							{
								zipItem.Extract(outputStream);
							}
						}
					}
				}
				catch (Exception e)
				{
					// Any failure while reading or extracting stops the install and returns false;
					// entries that were already written stay in place, and the flag below is not
					// set.
					Event.LogException(e);
					return false;
				}
			}

			// Only a fully extracted package records UpdateInstalled, and the configuration is
			// saved at once.
			AppConfig.SetValue("UpdateInstalled", true);
			AppConfig.Save();

			try
			{
				// Removing the package is best effort; if it fails, the error is ignored and true
				// is still returned.
				File.Delete(updatePath);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}

			return true;
		}

		/// <summary>
		/// Tells why this system gets hotfixes only; the window stays until the notice is confirmed as read.
		/// </summary>
		private static void ShowUpdateWarning()
		{
			// The first matching OS check wins; the .NET case is the fallback because this method
			// is only called after AutoUpdate has found one of the legacy conditions.
			var warningType = WindowsOs.IsWindowsXp ? UpdateWarningType.WindowsXp
				: WindowsOs.IsWindowsServer2003 ? UpdateWarningType.WindowsServer2003
				: WindowsOs.IsWindowsVistaOrServer2008 ? UpdateWarningType.WindowsVistaOrServer2008
				: WindowsOs.IsWindows7OrServer2008R2WithoutServicePack ? UpdateWarningType.Windows7OrServer2008R2WithoutServicePack
				: UpdateWarningType.DotNetLessThan461;
			// Runs on the UI dispatcher because AutoUpdate runs off the UI thread; ShowDialog
			// blocks the calling thread until the window is closed.
			Application.Current.Dispatcher.Invoke(() => new Dialogs.Views.UpdateWarningView { DataContext = new Dialogs.ViewModels.UpdateWarningViewModel(warningType), Owner = Application.Current.MainWindow }.ShowDialog());
		}

		private static async void AutoUpdate(object sender, DoWorkEventArgs args)
		{
			// RunWorkerAsync passes no argument, so null becomes false (automatic); RunUpdateCheck
			// passes true.
			var manualStart = (bool?) args.Argument ?? false;
			if (!manualStart)
			{
				System.Threading.Thread.Sleep(10000);
			}

			bool hasAvailableUpdates;
			IEnumerable<Update> availableUpdates;
			try
			{
				hasAvailableUpdates = GetAvailableUpdates(out availableUpdates);
			}
			catch
			{
				// Catch weird exceptions, like ArgumentException in GetAvailableUpdates(out updates).
				return;
			}

			// False means the list could not be fetched or read, not that it was empty.
			if (!hasAvailableUpdates)
			{
				if (manualStart)
				{
					Dialog.ShowInfo("Die Updateprüfung konnte nicht gestartet werden");
				}
				return;
			}

			var current = EntryAssembly.CurrentVersion;
			// Only versions above the running one count; invalidUpdates are those that change the
			// major or minor number, so with 3.2.5 running, 3.2.6 is a hotfix while 3.3.0 and
			// 4.0.1 are invalid.
			var updates = availableUpdates.Where(u => u.Version > current).ToArray();
			var invalidUpdates = updates.Where(u => u.Version.Major > current.Major || (u.Version.Major == current.Major && u.Version.Minor > current.Minor)).ToArray();

			var isBadSystem = false;
			// do not install version changes on legacy systems
			if (WindowsOs.IsWindowsXp || WindowsOs.IsWindowsServer2003 || WindowsOs.IsWindowsVistaOrServer2008 || WindowsOs.IsWindows7OrServer2008R2WithoutServicePack || DotNet.IsLessThan461)
			{
				isBadSystem = true;
				// On legacy systems only the hotfixes remain in updates.
				updates = updates.Except(invalidUpdates).ToArray();
				if (invalidUpdates.Length != 0)
					ShowUpdateWarning();

				// has this system no hotfixes
				if (!updates.Any())
				{
					if (manualStart)
					{
						Dialog.ShowInfo(invalidUpdates.Length != 0 ? "Es sind Updates verfügbar, diese können allerdings nicht installiert werden" : "TLH to Go ist auf dem neuesten Stand");
					}
					return;
				}
			}
			else if (!updates.Any() && manualStart)
			{
				Dialog.ShowInfo("TLH to Go ist auf dem neuesten Stand");
				return;
			}

			// On an automatic run with nothing newer, the steps below only read the window
			// visibility and then end without any message.
			WaitDialog waitDialog = null;
			if (manualStart)
			{
				// The wait dialog exists only for manual runs, and every later Dispose is guarded
				// by the same flag.
				waitDialog = new WaitDialog(isBadSystem ? "Verfügbare Hotfixes werden heruntergeladen..." : "Verfügbare Updates werden heruntergeladen...");
			}

			var isMainWindowVisible = false;
			// Visibility is read on the dispatcher because WPF objects belong to the UI thread; it
			// decides whether the main window shows download progress.
			Application.Current.Dispatcher.Invoke(() =>
			{
				if (Application.Current?.MainWindow != null)
				{
					isMainWindowVisible = Application.Current.MainWindow.Visibility == Visibility.Visible;
				}
			});

			//hohl verfügbare updates
			if (updates.Length != 0)
			{
				try
				{

					if (isMainWindowVisible)
					{
						MainWindow.BeginDownloadUpdate(updates.Length);
					}

					// Updates download one at a time in list order; the first failure stops the
					// rest, and files that were already saved stay.
					for (var updateIndex = 0; updateIndex < updates.Length; updateIndex++)
					{
						if (!await DownloadUpdate(updates[updateIndex], updateIndex, updates.Length))
						{
							if (manualStart)
							{
								waitDialog.Dispose();
								Dialog.ShowInfo(isBadSystem ? "Mindestens ein Hotfix konnte nicht heruntergeladen werden" : "Mindestens ein Update konnte nicht heruntergeladen werden");
							}
							return;
						}
					}
				}
				finally
				{
					// The finally block ends the progress display on success, on failure and on
					// the early return.
					if (isMainWindowVisible)
					{
						MainWindow.EndDownloadUpdate();
					}
				}

				if (isMainWindowVisible)
				{
					MainWindow.ShowUpdateHint();
				}
			}

			if (manualStart)
			{
				waitDialog.Dispose();

				if (isBadSystem)
				{
					Dialog.ShowInfo(invalidUpdates.Length != 0 ? "Die verfügbaren Updates können auf diesem System nicht installiert werden, es wurden jedoch alle verfügbaren Hotfixes heruntergeladen und diese werden beim nächsten Programmstart installiert" : "Alle verfügbaren Hotfixes wurden heruntergeladen und werden beim nächsten Programmstart installiert");
				}
				else
				{
					Dialog.ShowInfo("Alle verfügbaren Updates wurden heruntergeladen und werden beim nächsten Programmstart installiert");
				}
			}
		}

		private static bool GetAvailableUpdates(out IEnumerable<Update> availableUpdates)
		{
			using (var client = new System.Net.WebClient())
			{
				var updatePath = "https://updates.example/ttg/Update/Updates.xml";
				// A marker file TestUpdates.on in the dynamic data folder switches the check to
				// the test list.
				if (File.Exists(Path.Combine(Folder.DynamicData, "TestUpdates.on")))
				{
					updatePath = "https://updates.example/ttg/Update/TestUpdates.xml";
				}

				try
				{
					using (var stream = client.OpenRead(updatePath))
					{
						try
						{
							var root = XDocument.Load(stream).Root;
							if (root == null)
							{
								availableUpdates = new Update[0];
								return false;
							}

							// Each Update element needs address, version and isRequired; a missing
							// attribute or an unparsable version throws out of this method, and
							// AutoUpdate's catch then ends the check silently.
							var updateElements = root.Elements("Update");

							var updates = new List<Update>();

							foreach (var updateElement in updateElements)
							{
								var addressAttribute = updateElement.Attribute("address");
								var versionAttribute = updateElement.Attribute("version");
								var isRequiredAttribute = updateElement.Attribute("isRequired");

								var updateAddress = addressAttribute.Value;
								var updateVersion = Version.Parse(versionAttribute.Value);
								// bool.TrueString is "True" and the comparison is case-sensitive,
								// so "true" or "1" counts as not required.
								var updateIsRequired = isRequiredAttribute.Value == bool.TrueString;

								var update = new Update(updateAddress, updateVersion, updateIsRequired);
								updates.Add(update);
							}

							availableUpdates = RemoveNonRequiredUpdates(updates.ToArray());
							return true;
						}
						catch (XmlException e)
						{
							Event.LogException(e);
							availableUpdates = new Update[0];
							return false;
						}
					}
				}
				catch (System.Net.WebException e)
				{
					Event.LogException(e);
					availableUpdates = new Update[0];
					return false;
				}
			}
		}

		private static IEnumerable<Update> RemoveNonRequiredUpdates(IEnumerable<Update> availableUpdates)
		{
			var updates = availableUpdates.ToList();
			var removeUpdates = new List<Update>();

			// Every update except the last one is dropped unless it is marked required, e.g. A
			// (optional), B (required), C (optional) yields B and C; this depends on the document
			// order.
			for (var u = 0; u < updates.Count; u++)
			{
				var update = updates[u];
				//entferne nicht erforderliche updates bis auf das letzte
				if (!update.IsRequired && u + 1 < updates.Count)
				{
					removeUpdates.Add(update);
				}
			}

			// Removal happens after the loop so that indices stay valid while the loop scans.
			updates.RemoveAll(removeUpdates.Contains);
			return updates.ToArray();
		}

		private static async Task<bool> DownloadUpdate(Update update, int updateIndex, int updateCount)
		{
			var updateVersion = update.Version?.ToString();
			// Naming the file after the version plus .bin matches what GetLocalUpdates and
			// InstallUpdate parse back.
			var updateFileName = updateVersion + ".bin";
			var updatePath = Path.Combine(Folder.Update, updateFileName);

			using (var client = new System.Net.WebClient())
			{
				byte[] data;
				try
				{
					var isMainWindowVisible = false;
					Application.Current.Dispatcher.Invoke(() =>
					{
						if (Application.Current?.MainWindow != null)
						{
							isMainWindowVisible = Application.Current.MainWindow.Visibility == Visibility.Visible;
						}
					});
					if (isMainWindowVisible)
					{
						// Progress is reported as -1 before any bytes arrive, then as whole
						// percentages, e.g. 512 of 2048 bytes gives 25.
						MainWindow.SetUpdateProgressPercentage(updateIndex, updateCount, -1);

						client.DownloadProgressChanged += (s, a) =>
						{
							MainWindow.SetUpdateProgressPercentage(updateIndex, updateCount, (int) (a.BytesReceived * 100 / a.TotalBytesToReceive));
						};
					}

					data = await client.DownloadDataTaskAsync(update.Address);
				}
				catch (System.Net.WebException e)
				{
					Event.LogException(e);
					return false;
				}

				using (var inputStream = new MemoryStream(data))
				{
					try
					{
						// The archive is opened and disposed at once only to prove the download is
						// a readable zip; a corrupt download returns false and nothing is written.
						ZipArchive.Read(inputStream).Dispose();
					}
					catch (Exception e)
					{
						Event.LogException(e);
						return false;
					}
				}

				// Masking happens in place after the check, so the file on disk is no longer a
				// plain zip; InstallUpdate reverses it.
				XorBytes(data);

				try
				{
					// An existing file for the same version is overwritten.
					File.WriteAllBytes(updatePath, data);
				}
				catch (IOException e)
				{
					Event.LogException(e);
					return false;
				}
				catch (UnauthorizedAccessException e)
				{
					Event.LogException(e);
					return false;
				}
			}

			return true;
		}

		private static void XorBytes(byte[] data)
		{
			for (var index = 0; index < data.Length; index++)
			{
				// Each byte is XORed with the low eight bits of its index, e.g. index 300 uses 44;
				// applying this twice restores the original bytes.
				data[index] = (byte)(data[index] ^ index);
			}
		}

		private static bool IsValidUpdate(string updatePath)
		{
			Version version;
			// Names that do not parse as a version, such as setup, are not update packages.
			if (!Version.TryParse(Path.GetFileNameWithoutExtension(updatePath), out version))
			{
				return false;
			}

			// Equal versions are rejected, so a package for the version already running is
			// ignored.
			return version > EntryAssembly.CurrentVersion;
		}
	}
}
