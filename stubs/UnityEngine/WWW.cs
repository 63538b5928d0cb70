// Stand-in for the engine (Unity): WWW/WWWForm doing real HTTP with HttpClient, asset bundles (blank) and the download cache.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => _fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
		public void AddField(string name, int value) => AddField(name, value.ToString());
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient _http = new HttpClient();
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;
		bool _bundle;
		int _bundleVersion = -1;
		public string url { get; }
		AssetBundle _ab;
		public WWW(string url) { this.url = url; Begin(null); }
		public WWW(string url, WWWForm form) { this.url = url; Begin(form.data); }
		WWW(string url, int version) { this.url = url; _bundle = true; _bundleVersion = version; Begin(null); }
		void Begin(byte[] postData)
		{
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			Interlocked.Increment(ref EngineLoop.PendingRequests);
			Task.Run(() => Send(req));
		}
		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using var res = await _http.SendAsync(req);
				_bytes = await res.Content.ReadAsByteArrayAsync();
				if (!res.IsSuccessStatusCode) _error = $"{(int)res.StatusCode} {res.ReasonPhrase}";
			}
			catch (Exception e) { _error = e.InnerException?.Message ?? e.Message; }
			finally
			{
				if (_bundleVersion >= 0 && _error == null) lock (Caching._cached) Caching._cached.Add((url, _bundleVersion));
				Interlocked.Decrement(ref EngineLoop.PendingRequests);
				_done = true;
			}
		}
		public bool isDone => _done;
		/// <summary>
		/// Jumps from 0 to 1 when the request ends, while Unity also reports values in between.
		/// </summary>
		public float progress => _done ? 1f : 0f;
		public string error => _done ? _error : null;
		public byte[] bytes => _done ? _bytes : new byte[0];
		public string text => _done ? Encoding.UTF8.GetString(_bytes) : "";
		public AssetBundle assetBundle => _done && _error == null && _bundle ? _ab ??= new AssetBundle() : null;
		/// <summary>
		/// Leaves the texture as it was, unlike Unity, which loads the downloaded image into it.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D t) { }
		public void Dispose() { }
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, version);
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}

	public static class Caching
	{
		internal static readonly HashSet<(string, int)> _cached = new HashSet<(string, int)>();
		public static bool IsVersionCached(string url, int version) { lock (_cached) return _cached.Contains((url, version)); }
	}

	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) { _destroyed = true; }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { _done = true };
	}
	/// <summary>
	/// The asset is always null here, whereas Unity gives the object loaded from the bundle.
	/// </summary>
	public class AssetBundleRequest : AsyncOperation { public Object asset => null; }
}
