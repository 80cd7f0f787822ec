using System;

namespace Tools.CommonUniversal
{
	/// <summary>
	/// The lowercase field names are serialized as-is and become the JSON keys of the webhook
	/// payload.
	/// </summary>
	[Serializable]
	public class SlackMessage
	{
		// ReSharper disable once InconsistentNaming
		public string channel;

		// ReSharper disable once InconsistentNaming
		public string text;

		// ReSharper disable once InconsistentNaming
		public SlackMessageAttachment[] attachments;

		// ReSharper disable once InconsistentNaming
		public string mrkdwn = "true";
	}

	[Serializable]
	public class SlackMessageAttachment
	{
		// ReSharper disable once InconsistentNaming
		public string text;

		// ReSharper disable once InconsistentNaming
		public string title;

		// ReSharper disable once InconsistentNaming
		public string image_url;
	}
}
