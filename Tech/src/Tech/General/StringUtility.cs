/*
 * Provides stateless string and character helpers, mostly extension methods, for text cleanup,
 * splitting, escaping, truncation, searching and spelling conversion. The methods share three
 * read-only-in-practice tables: the escape pairs, the punctuation list and a whitespace regex
 * built once. Punctuation helpers all test against the same seven entries, so editing that array
 * changes removal, splitting and detection together. Each method returns a new value and keeps no
 * state between calls, except ApplyAlphaNumericSorting, which sorts the caller's list in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Tech.General
{
	public static class StringUtility
	{
		// Usually we would need to escape \r as well, but it's not really
		// required for our case
		private static string[] _charactersToEscape = { "\"" };
		/// <summary>
		/// Paired by index with _charactersToEscape, so a double quote becomes a backslash followed
		/// by a quote, and DescapeCharacters reverses it; both arrays must stay the same length.
		/// </summary>
		private static string[] _charactersToDescape = { "\\\"" };
		private static string[] _punctuationCharacters = { ".", ",", "?", "!", "'", "/", "-" };

		//! THESE ARE QUITE EXPENSIVE OPERATIONS - save the result.
		private static readonly Regex _whiteSpaceRegex = new Regex(@"\s+");

		public static string Capitalize(this string str)
		{
			if (str == null)
			{
				return null;
			}

			// Strings of length 0 or 1 go through ToUpper, so an empty string comes back empty.
			if (str.Length > 1)
			{
				return char.ToUpper(str[0]) + str.Substring(1);
			}
			else
			{
				return str.ToUpper();
			}
		}

		public static string Scramble(this string str)
		{
			var characters = new StringBuilder(str);
			var numberOfCharacters = characters.Length;
			var randomiser = new Random();

			for (var i = numberOfCharacters - 1; i > 0; i--)
			{
				// Next(i) returns 0 to i-1, so each position from the end is swapped with a
				// strictly earlier one.
				var swapLocation = randomiser.Next(i);
				var val = characters[swapLocation];
				characters[swapLocation] = characters[i];
				characters[i] = val;
			}

			return characters.ToString();
		}

		public static string EscapeCharacters(this string str)
		{
			var ret = str;

			for (var i = 0; i<_charactersToEscape.Length; i++)
			{
				ret = ret.Replace(_charactersToEscape[i], _charactersToDescape[i]);
			}

			return ret;
		}

		public static string DescapeCharacters(this string str)
		{
			var ret = str;

			for (var i=0; i<_charactersToDescape.Length; i++)
			{
				ret = ret.Replace(_charactersToDescape[i], _charactersToEscape[i]);
			}

			return ret;
		}

		public static string RemovePunctuation(this string str)
		{
			var ret = str;

			foreach (var punctuationCharacter in _punctuationCharacters)
			{
				ret = ret.Replace(punctuationCharacter, "");
			}

			return ret;
		}

		public static string[] SplitOnPunctuation(this string str, bool splitOnSpaces = false)
		{
			var punctuationCharactersList = new List<string>(_punctuationCharacters);
		

			if (splitOnSpaces)
			{
				punctuationCharactersList.Add(" ");
			}

			// StringSplitOptions.None keeps empty entries; with splitOnSpaces, "a, b" gives "a",
			// "" and "b" because the comma and space are adjacent separators.
			return str.Split(punctuationCharactersList.ToArray(), StringSplitOptions.None);
		}
	

		public static string RemoveWhiteSpace(this string str)
		{
			return ReplaceWhiteSpace(str, string.Empty);
		}

		public static string ReplaceWhiteSpace(this string str, string replacement)
		{
			// Each run of whitespace becomes one replacement, so "a \t b" with "_" gives "a_b".
			return _whiteSpaceRegex.Replace(str, replacement);
		}

		public static bool DoesContainPunctuation(this string str)
		{
			foreach (var punctuationCharacter in _punctuationCharacters)
			{
				if (str.Contains(punctuationCharacter))
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsPunctuation(this char character)
		{
			return IsPunctuation(character.ToString());
		}

		public static bool IsPunctuation(this string character)
		{
			foreach (var punctuationCharacter in _punctuationCharacters)
			{
				// Matches the whole string against an entry, so "!!" is not punctuation.
				if (punctuationCharacter == character)
				{
					return true;
				}
			}

			return false;
		}

		public static string RemoveNumbers(string stringValue)
		{
			// Only ASCII 0-9 is removed, unlike ExtractNumbers, which keeps any character
			// char.IsDigit accepts.
			return Regex.Replace(stringValue, "[0-9]", "");
		}

		public static string GetFileNameFromPath(this string path)
		{
			return new FileInfo(path).Name;
		}

		public static string LastBitAfterCharacter(this string str, char character)
		{
			// When the character is absent, LastIndexOf gives -1, the start becomes 0, and the
			// whole string is returned.
			return str.Substring(str.LastIndexOf(character) + 1);
		}

		public static bool IsLetter(this char character)
		{
			// Only ASCII letters count; accented letters return false.
			return character >= 'a' && character <= 'z' || character >= 'A' && character <= 'Z';
		}

		public static Stream ToStream(this string str)
		{
			MemoryStream stream = new MemoryStream();
			StreamWriter writer = new StreamWriter(stream);
			writer.Write(str);
			// Flushing before rewinding puts the buffered text into the stream; the writer is not
			// disposed because that would close the stream returned.
			writer.Flush();
			stream.Position = 0;
			return stream;
		}

		public static void ApplyAlphaNumericSorting(this List<string> stringValues)
		{
			var comparer = new AlphaNumericComparer();
			stringValues.Sort(comparer);
		}

		public static string GetNamePossessiveEnglish(this string name)
		{
			var possessiveName = name + "'";

			// Expects a non-empty name: "James" gives "James'" and "Anna" gives "Anna's".
			if (name[name.Length - 1] != 's' && name[name.Length - 1] != 'z')
			{
				possessiveName += "s";
			}

			return possessiveName;
		}

		public static string Truncate(this string str, int length)
		{
			if (string.IsNullOrEmpty(str))
			{
				return string.Empty;
			}
			else
			{
				if (str.Length > length)
				{
					return str.Substring(0, length);
				}
				else
				{
					return str;
				}
			}
		}

		public static string ExtractNumbers(this string str)
		{
			return new string(str.Where(char.IsDigit).ToArray());
		}

		public static string SortCommaSeparatedValues(this string str, char separator = ',')
		{
			var items = str.Split(separator).Select(item => item.Trim()).ToList();
			items.Sort();

			// Items are trimmed, sorted and rejoined with the separator plus a space, so "c,a , b"
			// gives "a, b, c".
			return string.Join(string.Format("{0} ", separator), items.ToArray());
		}

		/// <summary>
		/// Returns an IEnumerable of character indexes case by case.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="searchPattern">The search pattern.</param>
		/// <param name="stringComparison">The string comparison.</param>
		public static IEnumerable<int> AllIndexesOf(this string text, string searchPattern, StringComparison stringComparison = StringComparison.Ordinal)
		{
			// This is an iterator, so the exception is raised when enumeration starts, not at the
			// call.
			if (string.IsNullOrEmpty(searchPattern))
			{
				throw new ArgumentException("Provided a null or empty search pattern", "searchPattern");
			}

			int index = 0;
			while (true)
			{
				index = text.IndexOf(searchPattern, index, stringComparison);
				if (index == -1)
				{
					break;
				}

				yield return index;

				// Skipping the pattern's length makes matches non-overlapping: "aaaa" with "aa"
				// yields 0 and 2.
				index += searchPattern.Length;
			}
		}

		public static string ConvertToUk(string text)
		{
			var replacements = new Dictionary<string, string>();
			replacements.Add("Color", "Colour");
			replacements.Add("color", "colour");
			replacements.Add("Favorite", "Favourite");
			replacements.Add("favorite", "favourite");
			replacements.Add("Gray", "Grey");
			replacements.Add("gray", "grey");
			replacements.Add("Mom", "Mum");
			replacements.Add("mom", "mum");

			// Replacements are case-sensitive and hit every occurrence anywhere in the text, so
			// only the listed capitalisations change.
			foreach (var replacement in replacements)
			{
				text = text.Replace(replacement.Key, replacement.Value);
			}

			return text;
		}

		public static string ConvertToUs(string text)
		{
			var replacements = new Dictionary<string, string>();
			replacements.Add("Colour", "Color");
			replacements.Add("colour", "color");
			replacements.Add("Favourite", "Favorite");
			replacements.Add("favourite", "favorite");
			replacements.Add("Grey", "Gray");
			replacements.Add("grey", "gray");
			replacements.Add("Mum", "Mom");
			replacements.Add("mum", "mom");

			foreach (var replacement in replacements)
			{
				text = text.Replace(replacement.Key, replacement.Value);
			}

			return text;
		}

		public static string Range(this string text, int startIndex, int endIndex)
		{
			// endIndex is excluded, so Range(0, 4) on "abcdef" gives "abcd".
			return text.Substring(startIndex, endIndex - startIndex);
		}
	}
}
