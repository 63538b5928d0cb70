using System;
using UnityEngine;

public class EffectsManager : GameManager
{
	/// <summary>
	/// The quality levels rank upward from low to high. GetDeviceQuality returns one of them, and
	/// the minQuality arguments are compared against it.
	/// </summary>
	public const int QUALITY_LOW = 1;

	public const int QUALITY_MED = 2;

	public const int QUALITY_HIGH = 3;

	public Transform[] SkillEffects;

	public override void Startup()
	{
		this._status = TManagerStatus.Started;
	}

	public override void Shutdown()
	{
		this._status = TManagerStatus.Shutdown;
	}

	/// <summary>
	/// Silences an effect's particles, including those on its children, when the device ranks below
	/// minQuality, but keeps the object alive. A null effect is skipped. The default minQuality of
	/// 1 never strips anything, because GetDeviceQuality returns at least 1.
	/// </summary>
	public void EnsureQuality(Transform effect, int minQuality = 1)
	{
		if (effect && this.GetDeviceQuality() < minQuality)
		{
			ParticleSystem[] componentsInChildren = effect.gameObject.GetComponentsInChildren<ParticleSystem>();
			ParticleSystem[] array = componentsInChildren;
			for (int i = 0; i < array.Length; i++)
			{
				ParticleSystem particleSystem = array[i];
				particleSystem.Stop();
				particleSystem.Clear();
			}
			// Legacy emitters are switched off by disabling the component rather than by stopping
			// and clearing them.
			ParticleEmitter[] componentsInChildren2 = effect.gameObject.GetComponentsInChildren<ParticleEmitter>();
			ParticleEmitter[] array2 = componentsInChildren2;
			for (int j = 0; j < array2.Length; j++)
			{
				ParticleEmitter particleEmitter = array2[j];
				particleEmitter.enabled = false;
			}
		}
	}

	public Transform GetInstance(TEffect effectType, string name, int minQuality = 1)
	{
		Transform transform;
		// Only Skills produces an instance. Any other type yields null, which EnsureQuality then
		// ignores.
		switch (effectType)
		{
		default:
			transform = null;
			break;
		case TEffect.Skills:
			transform = this.InstanceByName(this.SkillEffects, name);
			break;
		}
		this.EnsureQuality(transform, minQuality);
		return transform;
	}

	public Transform GetRandomInstance(TEffect effectType, int minQuality = 1)
	{
		string text;
		// For a type other than Skills, this falls through to GetInstance with an empty name and
		// returns null.
		switch (effectType)
		{
		default:
			text = string.Empty;
			break;
		case TEffect.Skills:
			// The upper bound of Random.Range with int arguments is exclusive, so the pick spans
			// indices 0 to Length - 1.
			return UnityEngine.Object.Instantiate(this.SkillEffects[global::UnityEngine.Random.Range(0, this.SkillEffects.Length)]) as Transform;
		}
		return this.GetInstance(effectType, text, minQuality);
	}

	private Transform InstanceByName(Transform[] source, string name)
	{
		// Loads the named prefab from Resources under BattleFX/ and returns a new clone on each
		// call.
		return UnityEngine.Object.Instantiate(global::UnityEngine.Resources.Load("BattleFX/" + name, typeof(Transform))) as Transform;
	}

	public int GetDeviceQuality()
	{
		if (Application.isEditor)
		{
			// Runs inside the editor always report the highest level.
			return 3;
		}
		string graphicsDeviceName = SystemInfo.graphicsDeviceName;
		// A GPU name starting with one of these prefixes ranks high, lowered to medium on Amazon
		// builds. Every other device ranks low.
		if (graphicsDeviceName.StartsWith("PowerVR SGX 54") || graphicsDeviceName.StartsWith("Adreno (TM) 3") || graphicsDeviceName.StartsWith("NVIDIA Tegra 3") || graphicsDeviceName.StartsWith("Mali-4") || graphicsDeviceName.StartsWith("Mali-T6"))
		{
			if (AppInfo.IsAmazonBuild)
			{
				return 2;
			}
			return 3;
		}
		else
		{
			return 1;
		}
	}

	public void setQualityFlag(string key, int value)
	{
		// Both accessors prefix keys with "QualitySettings." so that they share the same
		// PlayerPrefs entries. getQualityFlag returns def for a key that was never set.
		global::UnityEngine.PlayerPrefs.SetInt("QualitySettings." + key, value);
	}

	public int getQualityFlag(string key, int def = 0)
	{
		return global::UnityEngine.PlayerPrefs.GetInt("QualitySettings." + key, def);
	}
}
