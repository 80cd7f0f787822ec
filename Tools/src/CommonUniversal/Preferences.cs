/*
 * A static string key-value store kept in a file under the user's application data folder, one
 * "key|value" pair per line. Load must run first, since it sets the file name that FilePath and
 * Save depend on. Every setter rewrites the whole file at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tech.General;

namespace Tools.CommonUniversal
{
	public static class Preferences
	{
		private const char Separator = '|';

		public static void Load(string filename)
		{
			_filename = filename;
			if (!File.Exists(FilePath))
			{
				return;
			}

			string[] lines = File.ReadAllLines(FilePath);

			var parsedLines = lines.Select(x => x.Split(Separator));

			foreach (var line in parsedLines)
			{
				// Lines with no separator or more than one, such as "a|b|c", are skipped, so a
				// value containing '|' is not read back.
				if (line.Length == 2)
				{
					// A key that appears twice keeps its last value.
					_keys[line[0]] = line[1];
				}
			}
		}

		public static void Save()
		{
			var serializedData = _keys.Select(kvp => kvp.Key + Separator + kvp.Value).ToArray();

			//if this directory doesn't exist, File.WriteAllLines will fail
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));

			try
			{
				//make a temp file, then move it over the final file
				string tempFilePath = FilePath + ".temp";
				File.WriteAllLines(tempFilePath, serializedData);
				File.Delete(FilePath);
				File.Move(tempFilePath, FilePath);
			}
			catch (Exception)
			{
				Log.Error("Error writing preferences file: " + FilePath);
			}
		}

		private static readonly Dictionary<string, string> _keys = new Dictionary<string, string>();

		private static string _filename = null;

		private static string FilePath
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _filename);
			}
		}

		public static bool HasKey(string key)
		{
			return _keys.ContainsKey(key);
		}

		#region Setters/Getters

		public static string GetString(string key, string defaultValue = "")
		{
			if (HasKey(key))
			{
				return _keys[key];
			}

			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			_keys[key] = value;

			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			if (HasKey(key))
			{
				// A stored value that is not an integer makes int.Parse throw instead of falling
				// back to the default.
				return int.Parse(_keys[key]);
			}

			return defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			_keys[key] = value.ToString();

			Save();
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			if (HasKey(key))
			{
				return bool.Parse(_keys[key]);
			}

			return defaultValue;
		}

		public static void SetBool(string key, bool value)
		{
			_keys[key] = value.ToString();

			Save();
		}

		#endregion Setters/Getters
	}
}
