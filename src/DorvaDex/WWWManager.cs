/*
 * Each request goes through Track, which starts a coroutine that waits for the WWW and then
 * records how long it took. Only URLs with message= count as API calls. Their name and time
 * overwrite the previous ones, so when requests overlap, the one that finishes last wins.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;

namespace DorvaDex
{
	// Starts every request and times the most recent API call (reported with the next request).
	public class WWWManager : AbstractManager
	{
		public bool IsRecentCallValid { get; private set; }
		public string MostRecentCallName { get; private set; }
		public long MostRecentCallMilliseconds { get; private set; }

		public override void Startup() { _status = TManagerStatus.Started; }
		public override void Shutdown() { _status = TManagerStatus.Shutdown; }

		public WWW Begin(string url) { return Track(new WWW(url), url); }
		public WWW Begin(string url, WWWForm form) { return Track(new WWW(url, form), url); }
		public WWW LoadFromCacheOrDownload(string url, int version) { return Track(WWW.LoadFromCacheOrDownload(url, version), url); }

		public void ClearRecentCallStats() { IsRecentCallValid = false; }

		WWW Track(WWW www, string url)
		{
			StartCoroutine(Measure(www, url, Stopwatch.StartNew()));
			return www;
		}

		IEnumerator Measure(WWW www, string url, Stopwatch watch)
		{
			yield return www;
			int i = url.IndexOf("message=");
			if (i < 0) yield break;
			// Skips the eight characters of message= and stops at the next &, so
			// ?message=getUser&v=2 gives getUser.
			MostRecentCallName = url.Substring(i + 8).Split('&')[0];
			MostRecentCallMilliseconds = watch.ElapsedMilliseconds;
			IsRecentCallValid = true;
		}
	}
}
