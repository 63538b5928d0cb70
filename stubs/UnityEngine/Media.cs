// Stand-in for the engine (Unity): audio, animation and particles (hold their values, play nothing).
namespace UnityEngine
{
	public class AudioClip : Object { }
	public class AudioSource : Behaviour
	{
		bool _playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool mute { get; set; }
		/// <summary>
		/// Stays true after Play until Stop or Pause, even past the clip's end, whereas Unity
		/// clears it when playback finishes.
		/// </summary>
		public bool isPlaying => _playing && clip != null;
		public void Play() => _playing = true;
		public void Stop() => _playing = false;
		public void Pause() => _playing = false;
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}
	public class AnimationClip : Object { }
	public struct AnimatorStateInfo
	{
		/// <summary>
		/// Always false here; Unity checks the name of the current state.
		/// </summary>
		public bool IsName(string name) => false;
	}
	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => default;
		public void SetTrigger(string name) { }
		public void Play(string state) { }
	}
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
	public class ParticleSystem : Component
	{
		public float playbackSpeed { get; set; } = 1;
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
		public void Simulate(float t) { }
	}
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public void Emit() { }
	}
}
