// Stand-in for the game's server: answers api.php messages and assets/ files on loopback from the data files in GameServerData/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

// Reply files (replies/<message>.json, or <message>.<field>.json when the request has that field) are JSON.
// Strings may hold placeholders: {{field}} or {{field|default}} (request value), {{now}}, {{now+N}}, {{now-N}} (Unix time),
// {{@name.path}} (data file shared/name.json), {{$name.path}} (the last value this server sent for the reply field
// "name", else shared/name.json). A path segment key=v or key=[a,b] picks the children whose "key" matches.
// Top-level "$check" {field: path or [paths]} answers result:false when no path finds anything for the request's
// value (each element of a "[a,b]" value); "$set" {path: value}, "$remove" [path], "$add" {path: value} edit the reply.
public sealed class GameServer : IDisposable
{
	readonly string _prefix, _data;
	readonly List<string> _requests = new List<string>();
	readonly Dictionary<string, Dictionary<string, string>> _forms = new Dictionary<string, Dictionary<string, string>>();
	readonly Dictionary<string, JsonNode> _sent = new Dictionary<string, JsonNode>();
	HttpListener _listener;
	int _plays, _nextUser = new Random().Next(100000, 900000);

	public GameServer(string prefix)
	{
		_prefix = prefix;
		_data = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "GameServerData");
	}

	public List<string> Requests { get { lock (_requests) return new List<string>(_requests); } }

	public Dictionary<string, string> LastForm(string message)
	{
		lock (_requests) return _forms.TryGetValue(message, out var f) ? new Dictionary<string, string>(f) : null;
	}

	public void Start()
	{
		if (_listener != null) return;
		var l = _listener = new HttpListener();
		l.Prefixes.Add(_prefix);
		l.Start();
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext c;
				try { c = l.GetContext(); } catch { return; }
				try { Handle(c); } catch (Exception e) { Console.Error.WriteLine("game server: " + e); }
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		var l = _listener;
		_listener = null;
		if (l != null) l.Close();
	}

	public void Dispose() { Stop(); }

	void Handle(HttpListenerContext c)
	{
		string path = c.Request.Url.AbsolutePath.Substring(new Uri(_prefix).AbsolutePath.Length);
		byte[] body;
		if (path.StartsWith("assets/"))
		{
			string file = Path.Combine(_data, path);
			body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0]; // anything else: a blank asset bundle
		}
		else
		{
			var v = new Dictionary<string, string>();
			var query = c.Request.QueryString;
			foreach (string k in query.AllKeys) if (k != null) v[k] = query[k];
			using (var r = new StreamReader(c.Request.InputStream)) { var form = HttpUtility.ParseQueryString(r.ReadToEnd()); foreach (string k in form.AllKeys) if (k != null) v[k] = form[k]; }
			body = Encoding.UTF8.GetBytes(Reply(v));
			c.Response.ContentType = "application/json; charset=utf-8";
		}
		c.Response.ContentLength64 = body.Length;
		c.Response.OutputStream.Write(body, 0, body.Length);
		c.Response.Close();
	}

	string Reply(Dictionary<string, string> v)
	{
		string msg = Get(v, "message");
		lock (_requests) { _requests.Add(msg); _forms[msg] = new Dictionary<string, string>(v); }
		lock (_sent)
		{
			try
			{
				if (msg == "getUserAccount" && Get(v, "user_id") == "")
				{
					v["new_user"] = (_nextUser++).ToString();
					v["new_password"] = "pw" + Guid.NewGuid().ToString("N").Substring(0, 12);
				}
				string name = v.Where(p => p.Value != "").Select(p => msg + "." + p.Key).FirstOrDefault(n => File.Exists(ReplyFile(n))) ?? msg;
				if (msg == "playCard" && _plays > 0) name = "playCard.won"; // a later play in the same battle ends it won
				if (!File.Exists(ReplyFile(name))) return Error(v, "Unknown message: " + msg);
				var raw = JsonNode.Parse(File.ReadAllText(ReplyFile(name)));
				if (raw is JsonObject ro && ro["$check"] is JsonObject checks)
				{
					ro.Remove("$check");
					foreach (var check in checks)
					{
						string value = Get(v, check.Key);
						if (value == "") continue;
						foreach (string item in Items(value))
						{
							var cv = new Dictionary<string, string>(v) { [check.Key] = item };
							var paths = check.Value is JsonArray a ? a.Select(x => (string)x) : new[] { (string)check.Value };
							if (!paths.Any(p => Resolve(Text(Subst(p, cv)), null, cv).Any())) return Error(v, "Unknown " + check.Key + ": " + item);
						}
					}
				}
				var reply = (JsonObject)Subst(raw, v);
				if (reply["$set"] is JsonObject set)
					foreach (var p in set)
					{
						int dot = p.Key.LastIndexOf('.');
						foreach (var n in Resolve(p.Key.Substring(0, dot), reply, v))
							foreach (var o in n is JsonArray arr ? arr.OfType<JsonObject>() : new[] { n as JsonObject })
								if (o != null) o[p.Key.Substring(dot + 1)] = p.Value == null ? null : p.Value.DeepClone();
					}
				if (reply["$remove"] is JsonArray remove)
					foreach (var p in remove)
						foreach (var n in Resolve((string)p, reply, v).ToList())
							if (n.Parent is JsonArray pa) pa.Remove(n); else if (n.Parent is JsonObject po) po.Remove(n.GetPropertyName());
				if (reply["$add"] is JsonObject add)
					foreach (var p in add)
						foreach (var n in Resolve(p.Key, reply, v).OfType<JsonArray>()) n.Add(p.Value.DeepClone());
				foreach (string k in new[] { "$set", "$remove", "$add" }) reply.Remove(k);
				Common(reply, v);
				_plays = msg == "playCard" ? _plays + 1 : reply.ContainsKey("battle_data") ? 0 : _plays;
				foreach (var p in reply) _sent[p.Key] = p.Value == null ? null : p.Value.DeepClone();
				return reply.ToJsonString();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("game server: " + msg + ": " + e);
				return Error(v, "Server error in " + msg);
			}
		}
	}

	string Error(Dictionary<string, string> v, string message)
	{
		var reply = new JsonObject { ["result"] = false, ["result_message"] = message };
		Common(reply, v);
		return reply.ToJsonString();
	}

	// The fields every reply carries: result, time, version and the request echoed back (no password).
	void Common(JsonObject reply, Dictionary<string, string> v)
	{
		foreach (var p in (JsonObject)Fragment("common", v)) if (!reply.ContainsKey(p.Key)) reply[p.Key] = p.Value == null ? null : p.Value.DeepClone();
		var request = new JsonObject();
		foreach (var p in v) if (p.Key != "password") request[p.Key] = Literal(p.Value);
		reply["request"] = request;
	}

	string ReplyFile(string name) { return Path.Combine(_data, "replies", name + ".json"); }

	static string Get(Dictionary<string, string> v, string key) { return v.TryGetValue(key, out var s) && s != null ? s : ""; }

	static IEnumerable<string> Items(string value)
	{
		return value.StartsWith("[") ? value.Trim('[', ']').Split(',').Select(x => x.Trim()).Where(x => x != "") : new[] { value };
	}

	JsonNode Fragment(string name, Dictionary<string, string> v)
	{
		string file = Path.Combine(_data, "shared", name + ".json");
		return File.Exists(file) ? Subst(JsonNode.Parse(File.ReadAllText(file)), v) : null;
	}

	JsonNode Subst(JsonNode node, Dictionary<string, string> v)
	{
		if (node is JsonObject o)
		{
			var r = new JsonObject();
			foreach (var p in o) r[Text(Subst(p.Key, v))] = Subst(p.Value, v);
			return r;
		}
		if (node is JsonArray a) return new JsonArray(a.Select(x => Subst(x, v)).ToArray());
		if (node is JsonValue jv && jv.TryGetValue(out string s)) return Subst(s, v);
		return node == null ? null : node.DeepClone();
	}

	// Inner placeholders are evaluated first and their results are not scanned again; a string that is one whole
	// placeholder becomes that placeholder's JSON value.
	JsonNode Subst(string s, Dictionary<string, string> v)
	{
		int i = 0;
		var parts = Parse(s, ref i, v, false);
		if (parts.Count == 1 && parts[0].Item1) return parts[0].Item2;
		return JsonValue.Create(string.Concat(parts.Select(x => Text(x.Item2))));
	}

	List<Tuple<bool, JsonNode>> Parse(string s, ref int i, Dictionary<string, string> v, bool inner)
	{
		var parts = new List<Tuple<bool, JsonNode>>();
		var text = new StringBuilder();
		while (i < s.Length)
		{
			if (string.CompareOrdinal(s, i, "{{", 0, 2) == 0 || inner && string.CompareOrdinal(s, i, "}}", 0, 2) == 0)
			{
				if (text.Length > 0) parts.Add(Tuple.Create(false, (JsonNode)JsonValue.Create(text.ToString())));
				text.Clear();
				i += 2;
				if (s[i - 1] == '}') return parts;
				var expr = Parse(s, ref i, v, true);
				parts.Add(Tuple.Create(true, Value(string.Concat(expr.Select(x => Text(x.Item2))), v)));
			}
			else text.Append(s[i++]);
		}
		if (text.Length > 0) parts.Add(Tuple.Create(false, (JsonNode)JsonValue.Create(text.ToString())));
		return parts;
	}

	JsonNode Value(string e, Dictionary<string, string> v)
	{
		string def = null;
		int bar = e.IndexOf('|');
		if (bar >= 0) { def = e.Substring(bar + 1); e = e.Substring(0, bar); }
		if (e.StartsWith("now")) return JsonValue.Create(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (e.Length > 3 ? long.Parse(e.Substring(3)) : 0));
		if (e.StartsWith("@") || e.StartsWith("$"))
		{
			var n = Resolve(e, null, v).FirstOrDefault();
			return n != null ? n.DeepClone() : def != null ? Literal(def) : null;
		}
		string s = Get(v, e);
		return Literal(s != "" ? s : def ?? "");
	}

	// Paths start at "@name" (data file), "$name" (last value sent) or, without a prefix, at the reply being built.
	IEnumerable<JsonNode> Resolve(string path, JsonNode reply, Dictionary<string, string> v)
	{
		var segs = path.Split('.');
		IEnumerable<JsonNode> cur;
		if (path.StartsWith("@") || path.StartsWith("$"))
		{
			string name = segs[0].Substring(1);
			JsonNode root;
			if (!(path[0] == '$' && _sent.TryGetValue(name, out root))) root = Fragment(name, v);
			cur = new[] { root };
			segs = segs.Skip(1).ToArray();
		}
		else cur = new[] { reply };
		foreach (string seg in segs) cur = cur.Where(n => n != null).SelectMany(n => Step(n, seg)).ToList();
		return cur.Where(n => n != null);
	}

	static IEnumerable<JsonNode> Step(JsonNode n, string seg)
	{
		int eq = seg.IndexOf('=');
		var kids = n is JsonArray a ? a.AsEnumerable() : n is JsonObject o ? o.Select(p => p.Value) : Enumerable.Empty<JsonNode>();
		if (eq < 0) return n is JsonObject obj ? new[] { obj[seg] } : n is JsonArray ? kids.SelectMany(k => Step(k, seg)) : Enumerable.Empty<JsonNode>();
		string key = seg.Substring(0, eq);
		var values = Items(seg.Substring(eq + 1)).ToList();
		return kids.Where(k => k is JsonObject ko && ko[key] != null && values.Contains(Text(ko[key])));
	}

	static JsonNode Literal(string s)
	{
		return Regex.IsMatch(s, @"^-?(0|[1-9][0-9]{0,17})$") ? JsonValue.Create(long.Parse(s)) : JsonValue.Create(s);
	}

	static string Text(JsonNode n)
	{
		return n == null ? "" : n is JsonValue jv && jv.TryGetValue(out string s) ? s : n.ToJsonString();
	}
}
