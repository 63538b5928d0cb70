/*
 * Shows a frame rate and a texture memory report in a TextMeshPro label while AppInfo.DevMode is
 * set, and otherwise hides its own object. Update gathers frames and time, and once more than
 * MinUpdateTime seconds pass it writes the rate, resets both counters, and then appends bundle,
 * texture and memory lines.
 */
using System;
using TMPro;
using UnityEngine;

public class FPSCounter : MonoBehaviour {

	public TextMeshPro Text;
	public float MinUpdateTime = .5f;
	private float lastUpdateDelta;
	private int framesSinceLastUpdate;
	
	void Start() {
		if (!AppInfo.DevMode) gameObject.SetActive(false);
	}
	
	void Update() {
		if (gameObject.activeSelf) {
			lastUpdateDelta += Time.deltaTime;
			framesSinceLastUpdate++;
			if (lastUpdateDelta > MinUpdateTime)
			{
				// Average rate over the window, e.g. 31 frames in 0.52 s gives 59; this assignment
				// replaces the label before the lines below are appended.
				Text.text = Mathf.FloorToInt((float)framesSinceLastUpdate / (float)lastUpdateDelta).ToString();
				lastUpdateDelta = 0;
				framesSinceLastUpdate = 0;

				Texture2D[] textures = UnityEngine.Resources.FindObjectsOfTypeAll<Texture2D>();
				int memory = 0;
				int textureCount = 0;
				int higherThan128 = 0;
				var hideFlags1 = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
				var hideFlags2 = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable | HideFlags.DontUnloadUnusedAsset;
				string all = "\n<size=-0.5>";
				
				// sort list of textures by size
				Array.Sort(textures, delegate(Texture2D x, Texture2D y) {
					// Largest area first, so the listing starts with the biggest textures.
					return (int)Mathf.Sign(y.width*y.height - x.width*x.height);
				});
				
				foreach (Texture2D texture in textures)				
				{
					// Only exact matches of these three flag combinations are skipped; a texture
					// with any other mix of flags is listed.
					if (texture.hideFlags == HideFlags.HideAndDontSave || texture.hideFlags == hideFlags1 || texture.hideFlags == hideFlags2) continue;
					if (texture.width < 128 || texture.height < 128) continue; // Filter out textures below this size to make list easier to read

					higherThan128 ++;

					int textureMemory = 0;
					if (Profiler.enabled) textureMemory = Profiler.GetRuntimeMemorySize(texture);
					else {
						float divisor;
						switch (texture.format) {
						case TextureFormat.Alpha8: divisor = 1; break;
						case TextureFormat.ETC2_RGBA8: divisor = 2.5f; break;
						case TextureFormat.ETC2_RGB: divisor = 2; break;
						case TextureFormat.PVRTC_RGBA4: divisor = 2.5f; break;
						case TextureFormat.PVRTC_RGB4: divisor = 2; break;
						default: divisor = 4; break;
						}
						// Without the Profiler the size is estimated: a 256x256 texture in a
						// default-case format gives 262144 bytes, which the listing shows as 0 MB.
						textureMemory = Mathf.RoundToInt(texture.height * texture.width * (divisor));
					}

					all += texture.name + " " + texture.format.ToString().ToLower() + " " + (textureMemory/1024/1024).ToString() + "\n";
					memory += textureMemory;
				}

				all += "</size>";
				Text.text += "\n\n Asset Bundles: " + (Managers.IsReady ? Managers.Assets.loadedBundlesCount : 0);
				Text.text += "\n Textures: " + higherThan128 + " / " + memory/1024/1024 + "MB" + (Profiler.enabled ? "" : "*");
				Text.text += "\n Memory: " + SystemInfo.graphicsMemorySize + "MB / " + SystemInfo.systemMemorySize + "MB";
				Text.text += all;
			}
		}
	}

}
