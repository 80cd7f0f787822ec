/*
 * Filesystem utilities for deleting, copying and clearing directory trees and for finding an
 * executable on PATH. DirectoryDelete hands the removal to robocopy, and DirectoryDeleteInProcess
 * uses .NET calls. DirectoryCopy recurses one directory level per call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Tech.General;

namespace Tools.CommonUniversal
{
	public class FileHelper
	{
		/// <summary>
		///     Delete a directory from the file system. Works with long paths (Path > 260).
		/// </summary>
		public static void DirectoryDelete(string path)
		{
			if (!Directory.Exists(path))
				return;

			// A fresh GUID-named empty directory is the mirror source, so robocopy /mir removes
			// everything in the target, including paths longer than 260 characters.
			DirectoryInfo tempEmptyDirectory = new DirectoryInfo(Path.GetTempPath() + "\\TempEmptyDirectory-" +
			                                                     Guid.NewGuid().ToString());
			try
			{
				tempEmptyDirectory.Create();

				using (Process p = new Process())
				{
					p.StartInfo.FileName = "robocopy.exe";
					// /xj skips junctions and /sl copies symlinks as links, so the mirror does not
					// follow links out of the tree; /r:1 /w:1 limit each failure to one retry
					// after one second.
					p.StartInfo.Arguments = "\"" + tempEmptyDirectory.FullName + "\" \"" + path + "\" /mir /r:1 /w:1 /np /xj /sl";
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.CreateNoWindow = true;
					p.Start();
					p.WaitForExit();
				}

				tempEmptyDirectory.Delete();
				// Directory.Delete without recursion needs an empty directory, which the mirror
				// step has just produced; resetting the attributes clears a read-only flag on the
				// directory itself.
				new DirectoryInfo(path).Attributes = FileAttributes.Normal;
				Directory.Delete(path);
			}
			catch (IOException e)
			{
				Log.Error("Could not delete directory: " + path + ", exception: " + e);
			}
		}

		/// <summary>
		///     Recurse through subdirectories and copy all the contents to 'destDirName'.
		/// </summary>
		/// <param name="removeReadOnly">Prevent the files from being readonly in the destination.</param>
		public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, string filter = "*",
			bool verbose = false, bool removeReadOnly = false)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);

			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: "
				                                     + sourceDirName);
			}

			DirectoryInfo[] dirs = dir.GetDirectories();

			// If the destination directory doesn't exist, create it. 
			int tries = 0;
			// Creation is retried until the directory is seen, with a 10 ms sleep before every
			// attempt after the first; there is no upper bound on attempts.
			while (!Directory.Exists(destDirName))
			{
				if (tries > 0)
				{
					Thread.Sleep(10);
				}

				Directory.CreateDirectory(destDirName);
				tries++;
			}

			if (tries > 1)
			{
				Log.Warning("Took " + tries.ToString() + " attempts to create dir: " + destDirName);
			}

			FileInfo[] files = dir.GetFiles(filter);

			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(destDirName, file.Name);

				FileInfo copiedFile;

				// A failed copy is retried once at once; a second failure propagates out of
				// DirectoryCopy.
				try
				{
					copiedFile = file.CopyTo(temppath, true);
				}
				catch (Exception e)
				{
					Log.Warning("Issue copying file, retrying: " + file + " to " + temppath);
					Log.Warning(e.ToString());
					copiedFile = file.CopyTo(temppath, true);
				}

				if (removeReadOnly)
				{
					copiedFile.IsReadOnly = false;
				}
			}

			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					// Each recursive call applies the same filter only to files, so subdirectories
					// are always created even if no file in them matches.
					DirectoryCopy(subdir.FullName, temppath, copySubDirs, filter, verbose, removeReadOnly);
				}
			}
		}

		public static void DirectoryDeleteInProcess(string dirPath)
		{
			// Unlike DirectoryDelete, this empties the directory but keeps the directory itself.
			if (Directory.Exists(dirPath))
			{
				DirectoryInfo di = new DirectoryInfo(dirPath);

				FileInfo[] files = di.GetFiles();

				foreach (FileInfo file in files)
				{
					Log.Debug("Deleting file:" + file.FullName);
					file.Delete();
				}

				DirectoryInfo[] subDirectories = di.GetDirectories();

				foreach (DirectoryInfo subDirectory in subDirectories)
				{
					Log.Debug("Deleting directory:" + subDirectory.FullName);
					subDirectory.Delete(true);
				}
			}
		}

		public static bool ExistsOnPath(string fileName)
		{
			return GetFullPath(fileName) != null;
		}

		/// <summary>
		/// The current directory is checked first, then each PATH entry split on the platform's
		/// separator (';' on Windows, ':' elsewhere).
		/// </summary>
		public static string GetFullPath(string fileName)
		{
			if (File.Exists(fileName))
				return Path.GetFullPath(fileName);

			var values = Environment.GetEnvironmentVariable("PATH");
			// Entries are tried in PATH order and the first match wins, so an earlier directory
			// shadows a later one.
			foreach (var path in values.Split(Path.PathSeparator))
			{
				var fullPath = Path.Combine(path, fileName);
				if (File.Exists(fullPath))
					return fullPath;
			}
			return null;
		}
	}
}
