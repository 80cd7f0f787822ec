/*
 * Shared constants for build tooling: fixed build and temp paths, manifest locations for both
 * platforms, and executable names with the process names derived from them.
 */
using System.IO;
using Tech.General;

namespace Tools.CommonUniversal
{
	public static class ToolsConstants
	{
		public const string TfsRootPath = "$/TorvoTec";

		public const string RootBuildDir = "c:/Builds/RenriVel/";

		public const string RootBuildLogsPath = "c:/Builds/RenriVel/Temp/RenriVelBuildLogs/";

		public const string TempFolder = "c:/Builds/RenriVel/Temp/";

		public const string xCodeProjectBuilderFolder = "c:/Builds/RenriVel/iOS/";

		public const string IOSBuildManifestsKey = "iOS/BuildManifests/";

		public const string AndroidBuildManifestsKey = "Android/BuildManifests/";

		/// <summary>
		/// Each URL joins the private base with its key, for example the base followed by
		/// "iOS/BuildManifests/".
		/// </summary>
		public const string IOSBuildManifestsUrl = BaseManifestUrl + IOSBuildManifestsKey;

		public const string AndroidBuildManifestsUrl = BaseManifestUrl + AndroidBuildManifestsKey;

		private const string BaseManifestUrl = "https://build-bucket.example/";

		/// <summary>
		/// The general manifest URL is the same as the iOS one.
		/// </summary>
		public const string BuildManifestsUrl = IOSBuildManifestsUrl;

		public static class RenriVelTeacherPlatform
		{
			public const string WindowsExecutable = "RenriVel-Classroom.exe";

			public const string MacExecutable = "RenriVel-Classroom.app";

			/// <summary>
			/// The process name is the executable name without its extension, for example
			/// "RenriVel-Classroom".
			/// </summary>
			public static string WindowsProcessName
			{
				get
				{
					// The name Windows reports for the running process, for example
					// "RenriVel-Classroom".
					return Path.GetFileNameWithoutExtension(WindowsExecutable);
				}
			}
		}

		public static class RenriVelWorld
		{
			public const string WindowsExecutable = "RenriVelWorld.exe";

			public const string MacExecutable = "RenriVelWorld.app";

			public static string WindowsProcessName
			{
				get
				{
					return Path.GetFileNameWithoutExtension(WindowsExecutable);
				}
			}
		}
	}
}
