// Stand-in for the chat service's incoming webhook that Tools' SlackHelper posts to, which cannot
// be reached from these machines: a small local receiver on 127.0.0.1 that shows the channel and
// text of each JSON message it gets and answers as an incoming webhook does: 200 "ok" for a JSON
// object with text or attachments, 400 with a short error word for anything else.
// Run it with: dotnet run --project stubs/SlackWebhook -- <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Stubs.SlackWebhook
{
	public class WebhookReceiver : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();

		/// <summary>
		/// The address to post to, e.g. http://127.0.0.1:8085/.
		/// </summary>
		public string Url { get; }

		/// <summary>
		/// The JSON bodies of the messages answered with ok, in the order they arrived.
		/// </summary>
		public List<string> Received { get; } = new List<string>();

		public WebhookReceiver(int port)
		{
			Url = "http://127.0.0.1:" + port + "/";
			_listener.Prefixes.Add(Url);
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					// The listener was closed.
					return;
				}

				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}

				var error = Check(body, out var channel, out var text);
				if (error == null)
				{
					lock (Received)
					{
						Received.Add(body);
					}
					Console.WriteLine("[" + channel + "] " + text);
				}
				else
				{
					Console.WriteLine("rejected (" + error + "): " + body);
				}

				var answer = Encoding.UTF8.GetBytes(error ?? "ok");
				context.Response.StatusCode = error == null ? 200 : 400;
				context.Response.ContentType = "text/plain";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}

		/// <summary>
		/// Returns null for a message the webhook takes, else the error word it answers with.
		/// </summary>
		private static string Check(string body, out string channel, out string text)
		{
			channel = null;
			text = null;
			try
			{
				using (var document = JsonDocument.Parse(body))
				{
					var root = document.RootElement;
					if (root.ValueKind != JsonValueKind.Object)
					{
						return "invalid_payload";
					}

					channel = StringOf(root, "channel");
					text = StringOf(root, "text");
					var hasAttachments = root.TryGetProperty("attachments", out var attachments)
						&& attachments.ValueKind == JsonValueKind.Array && attachments.GetArrayLength() > 0;
					return string.IsNullOrEmpty(text) && !hasAttachments ? "no_text" : null;
				}
			}
			catch (JsonException)
			{
				return "invalid_payload";
			}
		}

		private static string StringOf(JsonElement element, string name)
		{
			return element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String
				? value.GetString()
				: null;
		}

		public void Dispose()
		{
			_listener.Close();
		}

		public static void Main(string[] args)
		{
			var port = args.Length > 0 ? int.Parse(args[0]) : 8085;
			var receiver = new WebhookReceiver(port);
			Console.WriteLine("Webhook stand-in listening on " + receiver.Url + " (Ctrl+C stops it)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
