// Stand-in for Spine (spine-unity): SkeletonAnimation records the animations it is told to play; they end at once and fire no events.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public string AnimationName;
	public readonly Spine.AnimationState state = new Spine.AnimationState();
}

namespace Spine
{
	public class TrackEntry
	{
		public string AnimationName;
	}

	public class EventData { public string Name; }
	public class Event { public EventData Data; }

	public class AnimationState
	{
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public event EventDelegate Event;
		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return tracks[trackIndex] = new TrackEntry { AnimationName = animationName }; }
		public TrackEntry GetCurrent(int trackIndex) { return tracks.TryGetValue(trackIndex, out var t) ? t : null; }
		public void ClearTrack(int trackIndex) { tracks.Remove(trackIndex); }
	}

	public class WaitForSpineAnimationComplete : IEnumerator
	{
		public WaitForSpineAnimationComplete(TrackEntry trackEntry) { }
		public object Current { get { return null; } }
		public bool MoveNext() { return false; }
		public void Reset() { }
	}
}
