/*
 * Tutorial data model: a tutorial is a list of steps. Each step links a trigger (scene, event,
 * value) to an optional message, arrows, highlights, unhighlight tags, an action with string
 * arguments, and tracking fields.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class Tutorial : XmlObject
	{
		public Tutorial()
		{
			// Steps is created here and its setter is private, so callers add to this list rather
			// than replace it.
			Steps = new List<TutorialStep>();
		}

		public List<TutorialStep> Steps { get; private set; }
	}

	//Triggers
	public class TutorialTrigger : XmlObject
	{
		/// <summary>
		/// A trigger is three strings, all null until set.
		/// </summary>
		public string Scene { get; set; }
		public string Event { get; set; }
		public string Value { get; set; }
	}

	//messages
	public class TutorialMessage : XmlObject
	{
		public string Text { get; set; }
		public string Character { get; set; }
		public string Position { get; set; }
		/// <summary>
		/// Offsets and delay are floats. Unset values are 0.
		/// </summary>
		public float OffsetY { get; set; }
		public float SpeechBubbleOffsetY { get; set; }
		public string TransitionIn { get; set; }
		public string TransitionOut { get; set; }
		public float Delay { get; set; }
	}

	//actions
	public class TutorialAction : XmlObject
	{
		/// <summary>
		/// Action arguments as string key-value pairs. The dictionary is null until assigned.
		/// </summary>
		public Dictionary<string, string> Args { get; set; }
	}

	//arrows
	public class TutorialArrow : XmlObject
	{
		/// <summary>
		/// ObjectID and Position are free-form strings.
		/// </summary>
		public string ObjectID { get; set; }
		public string Position { get; set; }
		public float Delay { get; set; }
		public float OffsetX { get; set; }
		public float OffsetY { get; set; }
		public bool ShowHighlight { get; set; }
	}

	public class TutorialHighlight : XmlObject
	{
		/// <summary>
		/// A highlight carries its own Order, tap and drag handlers, drag target and delay,
		/// independent of arrows.
		/// </summary>
		public string Tag { get; set; }
		public int Order { get; set; }
		public string OnTap { get; set; }
		public string OnDrag { get; set; }
		public string DragTarget { get; set; }
		public float Delay { get; set; }
		public bool ShowHighlight { get; set; }
	}

	public class TutorialStep : XmlObject
	{
		
		/// <summary>
		/// Unlike Tutorial, this constructor creates nothing, so Arrows, Highlights and
		/// Unhighlights stay null until assigned.
		/// </summary>
		public TutorialStep()
		{
		}

		public TutorialTrigger Trigger { get; set; }

		public TutorialMessage Message { get; set; }

		public List<TutorialArrow> Arrows { get; set; }

		public List<TutorialHighlight> Highlights { get; set; }
		public List<string> Unhighlights { get; set; }

		public TutorialAction Action { get; set; }

		/// <summary>
		/// Tracking fields are plain data. TrackingFinal defaults to false.
		/// </summary>
		public string TrackingDescription { get; set; }
		public string TrackingStep { get; set; }
		public bool TrackingFinal { get; set; }		
	}

}
