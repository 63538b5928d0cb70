/*
 * Wraps one asset bundle described by ServiceAssetBundleData, loading it from the cache or by
 * download and then serving individual assets from it. Coroutine_LoadBundle fills the bundle
 * field, and Coroutine_LoadAsset waits on the shared loading flag before it reads from that field.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DorvaDex.AbstractManagers;

namespace Synodex {
	public class AssetBundleWrapper {
		public delegate void CallbackAsset<T>(string assetName, T asset) where T: UnityEngine.Object;
		
		protected AssetBundle assetBundle;
		protected ServiceAssetBundleData data;
		protected bool loading = false;
		protected bool precaching = false;

		public AssetBundleWrapper(ServiceAssetBundleData data) {
			this.data = data;
		}

		/// <summary>
		/// On an Android device only the bundle with that exact name comes from streaming assets;
		/// elsewhere any local copy in streaming assets takes priority over the remote URL, which
		/// gets a dev/ folder in dev mode.
		/// </summary>
		private string _bundleUrl {
			get {
				string url;
				url = AppInfo.DevMode ? Path.Combine(AppInfo.AssetUrl, "dev/") : AppInfo.AssetUrl;
				url = Path.Combine(url, data.name);
				var localUrl = Application.streamingAssetsPath + "/AssetBundles/" + data.name;

				if (!Application.isEditor && Application.platform == RuntimePlatform.Android) {
					if (data.name == "bundle-1_unity5_3_3_android") {
						url = localUrl;
					}
				}
				else if (File.Exists(localUrl)) {
					url = "file://" + localUrl;
				}
				return url;
			}
		}

		public bool isPrecaching() { return precaching; }
		public bool isLoading() { return loading; }
		public bool isLoaded() { return assetBundle != null; }
		public bool isCached() { return Caching.IsVersionCached(_bundleUrl, data.version); }

		public IEnumerator Coroutine_LoadBundle(bool precache=false) {
			// Set before the loading check, so a call made during a load still decides whether
			// that load's result is unloaded as a cache-only precache.
			precaching = precache;
			if (loading) yield break;

			loading = true;
			WWW www = Managers.WWW.LoadFromCacheOrDownload(_bundleUrl, data.version );
			yield return www;
			assetBundle = www.assetBundle;
			if (assetBundle != null) {
				if (precaching) { assetBundle.Unload(true); }
				else {
					Messenger<int>.Broadcast("BUNDLE_LOADED", data.id);
				}
			}
			loading = false;
		}
		public void unload(bool unloadAssets = true) {
			if (assetBundle == null) return;
			assetBundle.Unload(unloadAssets);
			// Cleared so isLoaded reports false afterwards.
			assetBundle = null;
		}

		public IEnumerator Coroutine_LoadAsset<T>(string name, CallbackAsset<T> callback) where T: UnityEngine.Object {
			T asset = null;

			// Waits for a load in progress; with no bundle the callback still runs, with a null asset.
			while (loading) yield return null;
			if (assetBundle != null && !loading) {
				var request = assetBundle.LoadAssetAsync(name, typeof(T));
				yield return new WaitUntil(() => request.isDone);
				try
				{
					// The as cast yields null if the asset is not a T, and the callback then
					// receives null.
					asset = request.asset as T;
				}
				catch (Exception ex) { Debug.Log ("Request: " + request + " Error: " + ex.Message); }
			}
			if (callback != null) callback(name, asset);
		}
	}
}
