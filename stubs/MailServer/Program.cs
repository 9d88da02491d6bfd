// Stand-in for the game's mail server (http://203.0.113.10:8080/web), which is not rebuilt.
// POST /web?cmd=center.getReward (form: identity) answers the mail it was given at start, in the shape
// GameStateStart.GetMail reads: {"ResponseItem":{"Parames":[[{"ID":..,"RewardName":..,"RewardContent":..}]]}}.
// POST /web?cmd=center.receive (form: identity) clears that mail. Listens on 127.0.0.1 only.
// Usage: MailServer [--port N] [--mail FILE]   (FILE: a JSON array of mail objects); serves until stdin closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// The mail list is held in memory and guarded by a lock on that list. Each TCP connection gets
/// exactly one hand-parsed HTTP/1.1 request and a Connection: close reply. ReadMail accepts ID and
/// RewardContent either as JSON numbers or as numeric strings.
/// </summary>
public record Mail (int ID, string RewardName, int RewardContent);

public class MailServer : IDisposable {
	readonly List<Mail> mail;
	readonly int requestedPort;
	TcpListener listener;
	public int Port { get; private set; }
	public string Url => $"http://127.0.0.1:{Port}/web";
	public Action<string> Log = Console.WriteLine;

	public MailServer (string mailJsonPath, int port = 0) : this (ReadMail (File.ReadAllText (mailJsonPath)), port) { }
	public MailServer (IEnumerable<Mail> mail, int port = 0) { this.mail = mail.ToList (); requestedPort = port; }

	public Mail[] Pending { get { lock (mail) return mail.ToArray (); } }

	public static List<Mail> ReadMail (string json) {
		using var doc = JsonDocument.Parse (json);
		return doc.RootElement.EnumerateArray ().Select (e => new Mail (Int (e, "ID"), e.GetProperty ("RewardName").ToString (), Int (e, "RewardContent"))).ToList ();
	}
	static int Int (JsonElement e, string name) {
		var v = e.GetProperty (name);
		return v.ValueKind == JsonValueKind.Number ? v.GetInt32 () : int.Parse (v.GetString ());
	}

	public void Start () {
		listener = new TcpListener (IPAddress.Loopback, requestedPort);
		listener.Start ();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		_ = Task.Run (AcceptLoop);
	}

	public void Dispose () { try { listener?.Stop (); } catch { } }

	async Task AcceptLoop () {
		while (true) {
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync (); } catch { return; }
			_ = Task.Run (() => Serve (client));
		}
	}

	void Serve (TcpClient client) {
		using (client) {
			try {
				var s = client.GetStream ();
				s.ReadTimeout = 10000;
				var (method, target, headers, body) = ReadRequest (s);
				var (status, json, note) = Handle (method, target, headers, body);
				byte[] b = Encoding.UTF8.GetBytes (json);
				string head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Error")}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {b.Length}\r\nConnection: close\r\n\r\n";
				s.Write (Encoding.ASCII.GetBytes (head));
				s.Write (b);
				Log ($"[MailServer] {method} {target}{(note == "" ? "" : " " + note)} -> {status}");
			} catch (Exception e) { Log ("[MailServer] bad request: " + e.Message); }
		}
	}

	(int, string, string) Handle (string method, string target, Dictionary<string, string> headers, byte[] body) {
		int q = target.IndexOf ('?');
		string path = q < 0 ? target : target.Substring (0, q);
		var query = ParseUrlEncoded (q < 0 ? "" : target.Substring (q + 1));
		if (path != "/web") return (404, "{\"error\":\"not found\"}", "");
		if (method != "POST") return (405, "{\"error\":\"POST only\"}", "");
		headers.TryGetValue ("content-type", out string type);
		var form = ParseForm (type ?? "", body);
		if (!form.TryGetValue ("identity", out string id)) return (400, "{\"error\":\"identity missing\"}", "");
		query.TryGetValue ("cmd", out string cmd);
		lock (mail) {
			if (cmd == "center.getReward") {
				string list = JsonSerializer.Serialize (mail, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
				return (200, "{\"ResponseItem\":{\"Parames\":[" + list + "]}}", $"identity={id}: {mail.Count} mail");
			}
			if (cmd == "center.receive") {
				int n = mail.Count, gems = mail.Sum (m => m.RewardContent);
				mail.Clear ();
				return (200, $"{{\"ResponseItem\":{{\"Parames\":[[]]}},\"Received\":{n}}}", $"identity={id}: received {n} mail, {gems} gems");
			}
		}
		return (404, "{\"error\":\"unknown cmd\"}", "cmd=" + cmd);
	}

	static (string, string, Dictionary<string, string>, byte[]) ReadRequest (Stream s) {
		var buf = new List<byte> ();
		while (buf.Count < 4 || !(buf[^4] == '\r' && buf[^3] == '\n' && buf[^2] == '\r' && buf[^1] == '\n')) {
			int c = s.ReadByte ();
			if (c < 0 || buf.Count > 65536) throw new IOException ("incomplete header");
			buf.Add ((byte)c);
		}
		var lines = Encoding.ASCII.GetString (buf.ToArray ()).Split ("\r\n", StringSplitOptions.RemoveEmptyEntries);
		var first = lines[0].Split (' ');
		var headers = new Dictionary<string, string> ();
		foreach (var l in lines.Skip (1)) { int i = l.IndexOf (':'); if (i > 0) headers[l.Substring (0, i).Trim ().ToLowerInvariant ()] = l.Substring (i + 1).Trim (); }
		var body = new MemoryStream ();
		if (headers.TryGetValue ("content-length", out string len)) Copy (s, body, int.Parse (len));
		else if (headers.TryGetValue ("transfer-encoding", out string te) && te.Contains ("chunked")) {
			while (true) {
				int size = Convert.ToInt32 (ReadLine (s).Split (';')[0].Trim (), 16);
				if (size == 0) { while (ReadLine (s) != "") { } break; }
				Copy (s, body, size);
				ReadLine (s);
			}
		}
		return (first[0], first.Length > 1 ? first[1] : "/", headers, body.ToArray ());
	}

	static void Copy (Stream s, Stream to, int n) {
		var b = new byte[n];
		for (int got = 0, r; got < n; got += r) if ((r = s.Read (b, got, n - got)) <= 0) throw new IOException ("body cut short");
		to.Write (b);
	}

	static string ReadLine (Stream s) {
		var sb = new StringBuilder ();
		for (int c; (c = s.ReadByte ()) >= 0 && c != '\n';) if (c != '\r') sb.Append ((char)c);
		return sb.ToString ();
	}

	static Dictionary<string, string> ParseUrlEncoded (string text) {
		var d = new Dictionary<string, string> ();
		foreach (var pair in text.Split ('&', StringSplitOptions.RemoveEmptyEntries)) {
			int i = pair.IndexOf ('=');
			d[WebUtility.UrlDecode (i < 0 ? pair : pair.Substring (0, i))] = i < 0 ? "" : WebUtility.UrlDecode (pair.Substring (i + 1));
		}
		return d;
	}

	static Dictionary<string, string> ParseForm (string type, byte[] body) {
		string text = Encoding.UTF8.GetString (body);
		int bi = type.IndexOf ("boundary=", StringComparison.OrdinalIgnoreCase);
		if (!type.StartsWith ("multipart/form-data", StringComparison.OrdinalIgnoreCase) || bi < 0) return ParseUrlEncoded (text);
		var d = new Dictionary<string, string> ();
		foreach (var part in text.Split ("--" + type.Substring (bi + 9).Trim ('"'))) {
			int h = part.IndexOf ("\r\n\r\n"), n = part.IndexOf ("name=\"");
			if (h < 0 || n < 0 || n > h) continue;
			string name = part.Substring (n + 6, part.IndexOf ('"', n + 6) - n - 6);
			string value = part.Substring (h + 4);
			d[name] = value.EndsWith ("\r\n") ? value[..^2] : value;
		}
		return d;
	}
}

public static class Program {
	public static int Main (string[] args) {
		int port = 0;
		string mailFile = null;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--port") port = int.Parse (args[i + 1]);
			else if (args[i] == "--mail") mailFile = args[i + 1];
			else { Console.Error.WriteLine ("usage: MailServer [--port N] [--mail FILE]"); return 2; }
		}
		if (args.Length % 2 != 0) { Console.Error.WriteLine ("usage: MailServer [--port N] [--mail FILE]"); return 2; }
		using var server = mailFile != null ? new MailServer (mailFile, port) : new MailServer (new Mail[0], port);
		server.Start ();
		Console.WriteLine ($"[MailServer] listening on {server.Url} with {server.Pending.Length} mail; close stdin to stop");
		Console.In.ReadToEnd ();
		return 0;
	}
}
