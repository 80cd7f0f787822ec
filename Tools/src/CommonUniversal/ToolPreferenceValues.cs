/*
 * Named, typed access to tool settings in Preferences. Each getter reads the in-memory store, and
 * each setter saves the whole preferences file immediately.
 */
using Tech.General;

namespace Tools.CommonUniversal
{
	public static class ToolPreferenceValues
	{
		public static string LocalFileServerFolder
		{
			get
			{
				return Preferences.GetString("local_file_server_folder");
			}
			set
			{
				Preferences.SetString("local_file_server_folder", value);
			}
		}

		public static string IosProjectBuilderLocation
		{
			get
			{
				// The default applies only while the key is absent; once the setter has stored ""
				// (null is stored as ""), the getter returns "" instead.
				return Preferences.GetString("ios_project_builder_location", @"..\Additional\iOS Project Builder");
			}
			set
			{
				Preferences.SetString("ios_project_builder_location", value == null ? "" : value);
			}
		}

		public static string TorvoTecWorkspacesLocation
		{
			get
			{
				string value = Preferences.GetString("ks_workspaces_location");

				// A missing value is only logged; the empty string is still returned, so callers
				// must handle it.
				if (string.IsNullOrEmpty(value))
				{
					Log.Error("Please Set TorvoTecWorkspacesLocation to a valid value");
				}
				
				return value;
			}
			set
			{
				Preferences.SetString("ks_workspaces_location", value);
			}
		}

		public static string UnityBuildFolder
		{
			get
			{
				string value = Preferences.GetString("unity_build_folder");

				if (string.IsNullOrEmpty(value))
				{
					Log.Error("Please set UnityBuildFolder to a valid value");
				}

				return value;
			}
			set
			{
				Preferences.SetString("unity_build_folder", value);
			}
		}

		public static bool QrCodeUsesExternalIp
		{
			get
			{
				return Preferences.GetBool("qr_code_uses_external_ip", false);
			}
			set
			{
				Preferences.SetBool("qr_code_uses_external_ip", value);
			}
		}
	}
}
