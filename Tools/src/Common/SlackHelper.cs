using System.IO;
using System.Net;
using Newtonsoft.Json;
using Tech.General;
using Tools.CommonUniversal;

namespace Tools.Common
{
	/// <summary>
	/// Sends chat notifications through the incoming-webhook address in WebhookUrl; the channel
	/// is chosen per message.
	/// </summary>
	public static class SlackHelper
	{
		/// <summary>
		/// The webhook address that messages are posted to; set it to your own webhook.
		/// </summary>
		public static string WebhookUrl { get; set; } = "https://hooks.slack.com/services/YOUR_TEAM_ID/YOUR_HOOK_ID/YOUR_WEBHOOK_TOKEN";

		/// <summary>
		/// Posts a message to Slack.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="channel">Channel.</param>
		public static void PostMessage (string text, string channel)
		{
			// This overload never throws: any failure, including a non-HTTP request, is logged
			// together with the text so the message is not lost.
			try {
				PostMessage (new SlackMessage {
					channel = channel,
					text = text
				});
			}
			catch (System.Exception e) {
				Log.Warning ("Error posting message to slack: " + e + ", text was: " + text);
			}
		}

		/// <summary>
		/// Network failures (WebException) are logged here, but other exceptions reach the caller.
		/// </summary>
		public static void PostMessage (SlackMessage message)
		{
			var request = WebRequest.Create (WebhookUrl) as HttpWebRequest;

			// WebRequest.Create returns a non-HTTP request type for other URI schemes, which lacks
			// the members set below.
			if (request == null) {
				throw new System.NullReferenceException ("request is not an http request");
			}

			// Set up the request properties.
			request.Method = "POST";
			request.ContentType = "application/json";

			try {
				// Send the data to the webhook URL.
				using (StreamWriter streamWriter = new StreamWriter (request.GetRequestStream ())) {
					var json = JsonConvert.SerializeObject (message);
					streamWriter.Write (json);
					streamWriter.Flush ();
					streamWriter.Close ();
				}

				// Get the response.
				using var httpResponse = request.GetResponse ();

				// The body is read only so it can be logged.
				using var streamReader = new StreamReader (httpResponse.GetResponseStream ());
				string responseText = streamReader.ReadToEnd ();

				Log.Debug ("Response: " + responseText);
			}
			catch (WebException e) {
				Log.Warning ("couldn't post slack message: " + e);
			}
		}
	}
}
