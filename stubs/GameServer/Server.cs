// Stand-in for the game's NVP server: an HTTP server on 127.0.0.1. A POST carries the form
// field "Packet", a JSON array of packet units, and is answered with a JSON array of results
// (Store); any GET is the time request, answered with the server's UTC time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// The game-server stand-in: listens on 127.0.0.1 at a port (0: a free one) until disposed,
	/// and keeps users' data and mails in memory for as long as it runs.
	/// </summary>
	public sealed class Server : IDisposable
	{
		readonly HttpListener mListener = new HttpListener();
		readonly Store mStore;

		public readonly int port;

		/// <summary>The address the game's client posts to, ending in "/".</summary>
		public string url { get { return "http://127.0.0.1:" + port + "/"; } }

		/// <summary>How far the server's clock runs ahead of this machine's.</summary>
		public TimeSpan offset;

		public DateTime utcNow { get { return DateTime.UtcNow + offset; } }

		public Server(int port)
		{
			if (port == 0) {
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
			}
			this.port = port;
			mStore = new Store(this);
			mListener.Prefixes.Add(url);
			mListener.Start();
			Task.Run(Listen);
		}

		async Task Listen()
		{
			while (mListener.IsListening) {
				HttpListenerContext context;
				try {
					context = await mListener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				try {
					Answer(context);
				} catch (Exception e) {
					Console.Error.WriteLine("GameServer: " + e.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		void Answer(HttpListenerContext context)
		{
			string reply;
			if (context.Request.HttpMethod == "GET") {
				reply = utcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
			} else {
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				string packet = (context.Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded") ? FormField(body, "Packet") : null;
				List<Dictionary<string, object>> results = new List<Dictionary<string, object>>();
				if (packet != null) {
					foreach (Dictionary<string, JsonElement> unit in JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(packet))
						results.Add(mStore.Answer(unit));
				}
				reply = JsonSerializer.Serialize(results, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// The last value of a field of a url-encoded form, or null.
		/// </summary>
		static string FormField(string body, string name)
		{
			string value = null;
			foreach (string pair in body.Split('&')) {
				int equals = pair.IndexOf('=');
				if (equals > 0 && Uri.UnescapeDataString(pair.Substring(0, equals).Replace('+', ' ')) == name)
					value = Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
			}
			return value;
		}

		public void Dispose()
		{
			mListener.Close();
		}
	}
}
