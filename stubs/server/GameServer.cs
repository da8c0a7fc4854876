// Stand-in for the game server: an HttpListener on a loopback port that routes each request by
// the file name of its path to a method marked [Endpoint("name.php")] in any part of this class.
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace StandIn {

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class EndpointAttribute(string fileName) : Attribute { public string FileName { get; } = fileName; }

// Host: the host the client named (the stand-in engine sends it in X-Requested-Host).
public sealed record Received(string FileName, Dictionary<string, string> Form, string Host = "");

public sealed partial class GameServer {
	readonly HttpListener listener = new();
	readonly Dictionary<string, Func<Dictionary<string, string>, string>> routes = new(StringComparer.OrdinalIgnoreCase);
	readonly object gate = new();
	string nextBody;
	int failCount;
	double nextDelay;
	GameServer() { }

	public string BaseUrl { get; private set; }
	public List<Received> Requests { get; } = new();
	// The starting save; the setting STANDIN_SAVE names a data file laid over it (e.g. sfend.json, a save at the end of a term).
	public Dictionary<string, string> Save { get; } = ReadSave();

	static Dictionary<string, string> ReadSave() {
		var save = ReadFlat("sf.json");
		var over = Environment.GetEnvironmentVariable("STANDIN_SAVE");
		if (!string.IsNullOrEmpty(over)) foreach (var kv in ReadFlat(over)) save[kv.Key] = kv.Value;
		return save;
	}

	public static string DataDir => Path.Combine(AppContext.BaseDirectory, "data");
	public static string ReadData(string rel) => File.ReadAllText(Path.Combine(DataDir, rel));
	// A flat table of strings from rel ("CHS/af.json") merged with its parts beside it ("CHS/af.*.json"), so each job's data keeps a file of its own.
	public static Dictionary<string, string> ReadFlat(string rel) {
		var t = JsonConvert.DeserializeObject<Dictionary<string, string>>(ReadData(rel));
		var dir = Path.GetDirectoryName(Path.Combine(DataDir, rel));
		foreach (var part in Directory.GetFiles(dir, Path.GetFileNameWithoutExtension(rel) + ".*.json").Order())
			foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(part))) t[kv.Key] = kv.Value;
		// A value "file:scripts/x.ks" stands for that data file's text (the story scripts are kept as plain files).
		foreach (var k in t.Keys.ToArray()) if (t[k].StartsWith("file:")) t[k] = ReadScript(t[k][5..]);
		return t;
	}

	// A script file followed by its parts beside it ("scripts/main.rooms.ks" after "scripts/main.ks"), each job's labels in a file of its own.
	public static string ReadScript(string rel) {
		var dir = Path.GetDirectoryName(Path.Combine(DataDir, rel));
		return string.Join("\n", Directory.GetFiles(dir, Path.GetFileNameWithoutExtension(rel) + ".*" + Path.GetExtension(rel)).Order().Prepend(Path.Combine(DataDir, rel)).Select(File.ReadAllText));
	}
	public static string Json(object o) => JsonConvert.SerializeObject(o);
	static string Get(Dictionary<string, string> form, string key) => form.TryGetValue(key, out var v) ? v : "";
	// The language folder the client posts as la ("CHS/" or "CHZ/") without its slash; CHZ when absent or unknown.
	static string La(Dictionary<string, string> form) => Get(form, "la").TrimEnd('/') == "CHS" ? "CHS" : "CHZ";

	public static GameServer Start() {
		var s = new GameServer();
		foreach (var m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			foreach (var a in m.GetCustomAttributes<EndpointAttribute>())
				s.routes[a.FileName] = m.CreateDelegate<Func<Dictionary<string, string>, string>>(s);
		for (int tries = 0; ; tries++) {
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			s.BaseUrl = $"http://127.0.0.1:{port}/";
			s.listener.Prefixes.Clear();
			s.listener.Prefixes.Add(s.BaseUrl);
			try { s.listener.Start(); break; } catch (HttpListenerException) when (tries < 20) { }
		}
		new Thread(s.Loop) { IsBackground = true, Name = "stand-in game server" }.Start();
		return s;
	}

	public Received[] Snapshot() { lock (Requests) return Requests.ToArray(); }
	// The next `times` requests answer body instead of their handler.
	public void FailNext(string body = "", int times = 1) { lock (gate) { nextBody = body; failCount = times; } }
	public void Answer13Next() => FailNext("13");
	public void DelayNext(double seconds) { lock (gate) nextDelay = seconds; }
	public void Stop() { try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { } }

	void Loop() {
		while (listener.IsListening) {
			HttpListenerContext c;
			try { c = listener.GetContext(); } catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Serve(c));
		}
	}

	void Serve(HttpListenerContext c) {
		var path = c.Request.Url.AbsolutePath;
		var file = path[(path.LastIndexOf('/') + 1)..];
		var form = new Dictionary<string, string>();
		string body;
		using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
		foreach (var q in new[] { c.Request.Url.Query.TrimStart('?'), body }) {
			var nv = System.Web.HttpUtility.ParseQueryString(q, Encoding.UTF8);
			foreach (string k in nv) if (k != null) form[k] = nv[k];
		}
		lock (Requests) Requests.Add(new Received(file, form, c.Request.Headers["X-Requested-Host"] ?? ""));
		string over; double delay;
		lock (gate) { over = nextBody; delay = nextDelay; nextDelay = 0; if (--failCount <= 0) nextBody = null; }
		if (delay > 0) Thread.Sleep(TimeSpan.FromSeconds(delay));
		int status = 200;
		string reply = over;
		if (reply == null) {
			if (!routes.TryGetValue(file, out var h)) { status = 404; reply = "<html><body>404 Not Found</body></html>"; }
			else try { lock (gate) reply = h(form) ?? ""; }
			catch (Exception e) { Console.Error.WriteLine($"stand-in server, {file}: {e}"); status = 500; reply = "<html><body>500 Internal Server Error</body></html>"; }
		}
		try {
			var bytes = Encoding.UTF8.GetBytes(reply);
			c.Response.StatusCode = status;
			c.Response.ContentType = "text/plain; charset=utf-8";
			c.Response.ContentLength64 = bytes.Length;
			c.Response.OutputStream.Write(bytes);
			c.Response.Close();
		} catch (Exception) { }
	}
}
}
