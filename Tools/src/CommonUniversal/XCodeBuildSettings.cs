/*
 * Produces the signing identity and provisioning profile name for an iOS build, with the profile
 * chosen by build type.
 */
namespace Tools.CommonUniversal
{
	public struct XCodeBuildSettings
	{
		public readonly string SigningIdentity;

		public readonly string ProvisioningProfileName;

		private XCodeBuildSettings(string signingIdentity, string provisioningProfileName)
		{
			SigningIdentity = signingIdentity;
			ProvisioningProfileName = provisioningProfileName;
		}

		public static XCodeBuildSettings GetSettings(string password, bool isClassroomBuild)
		{
			var certName = "distribution_cert.cer";
			var keyName = "distribution_key.key";

			// The identity joins certificate, key and password with colons, for example password
			// "pw" gives "distribution_cert.cer:distribution_key.key:pw".
			var signingIdentity = certName + ":" + keyName + ":" + password;

			string provisioningProfileName;

			if (isClassroomBuild)
			{
				provisioningProfileName = "Classroom_Ad_Hoc_Distribution.mobileprovision";
			}
			else
			{
				provisioningProfileName = "Game_World_Ad_Hoc_Distribution.mobileprovision";
			}

			return new XCodeBuildSettings(signingIdentity, provisioningProfileName);
		}
	}
}
