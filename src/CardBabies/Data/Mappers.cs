/*
 * Turns elements of the static-data XML into the game's record objects. Each mapper fills its
 * object from the element's own attributes in an object initializer, then chains Base to add the
 * ID, Name and Desc that every XmlObject shares. Nested lists go through Each, and optional single
 * children go through One, which yields null when the child is absent. Campaigns hold their
 * missions only as a list of IDs, so the two are joined later by lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DorvaDex.Data;
using CardBabies.Utils;

namespace CardBabies.Data
{
	// Fields are attributes named after them; lists are a child element named after the field holding one element per item.
	static class XmlMap
	{
		/// <summary>
		/// Sets the shared fields on the object already built and returns that same object, which
		/// lets a mapper chain it after an initializer. Because it runs last, it would overwrite
		/// any ID, Name or Desc the initializer had set. def is passed as the default for Name and
		/// Desc, and tutorial highlights pass null.
		/// </summary>
		public static T Base<T>(this T o, XmlNode n, string def = "") where T : XmlObject
		{
			o.ID = n.OwnAttributeToInt("ID");
			o.Name = n.OwnAttributeToString("Name", def);
			o.Desc = n.OwnAttributeToString("Desc", def);
			return o;
		}

		/// <summary>
		/// Parses with the invariant culture, so 1.5 reads the same under any locale. "0" is passed
		/// as the default text, and text that is present but not numeric makes float.Parse throw.
		/// </summary>
		public static float OwnAttributeToFloat(this XmlNode n, string a)
		{
			return float.Parse(n.OwnAttributeToString(a, "0"), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Maps only XmlElement children, so text, whitespace and comment nodes between items are
		/// skipped. Items keep document order, and a node list with no elements gives an empty list
		/// rather than null.
		/// </summary>
		public static List<T> Each<T>(this XmlNodeList nodes, Func<XmlNode, T> map)
		{
			var list = new List<T>();
			foreach (XmlNode c in nodes) if (c is XmlElement) list.Add(map(c));
			return list;
		}

		/// <summary>
		/// Searches direct children only and maps the first one whose name matches. Later children
		/// with the same name are ignored, and null comes back when none matches.
		/// </summary>
		public static T One<T>(this XmlNode n, string name, Func<XmlNode, T> map) where T : class
		{
			foreach (XmlNode c in n.ChildNodes) if (c.Name == name) return map(c);
			return null;
		}
	}

	public class CardLevelMapper : IXmlMapper<CardLevel>
	{
		public CardLevel Map(XmlNode n) => new CardLevel {
			Level = n.OwnAttributeToInt("Level"), Rarity = n.OwnAttributeToInt("Rarity"), Salvage = n.OwnAttributeToInt("Salvage"),
			SPCost = n.OwnAttributeToInt("SPCost"), FusionLevel = n.OwnAttributeToInt("FusionLevel")
		}.Base(n);
	}

	public class SkillTypeMapper : IXmlMapper<SkillType>
	{
		public SkillType Map(XmlNode n) => new SkillType {
			SkillTypeID = n.OwnAttributeToString("SkillTypeID"), Anim = n.OwnAttributeToString("Anim"), Icon = n.OwnAttributeToString("Icon"),
			Order = n.OwnAttributeToInt("Order"), Sound = n.OwnAttributeToString("Sound"), ShortDesc = n.OwnAttributeToString("ShortDesc"),
			TargetAnim = n.OwnAttributeToString("TargetAnim"), ActorAnim = n.OwnAttributeToString("ActorAnim"), Projectile = n.OwnAttributeToString("Projectile")
		}.Base(n);
	}

	public class CardMapper : IXmlMapper<Card>
	{
		/// <summary>
		/// stats holds one CardLevelStats per element child of the stats element, and each of those
		/// has its own Skills list read the same way, so levels and skills keep their XML order.
		/// </summary>
		public Card Map(XmlNode n) => new Card {
			BundleID = n.OwnAttributeToInt("BundleID"), Picture = n.OwnAttributeToString("Picture"), Video = n.OwnAttributeToString("Video"),
			Rarity = n.OwnAttributeToInt("Rarity"), Type = n.OwnAttributeToInt("Type"), CardSet = n.OwnAttributeToInt("CardSet"),
			maxLevel = n.OwnAttributeToInt("maxLevel"), IsCommander = n.OwnAttributeToBool("IsCommander"), IsCombo = n.OwnAttributeToBool("IsCombo"),
			IsUpgradeBoost = n.OwnAttributeToBool("IsUpgradeBoost"), Salvage_Amount = n.OwnAttributeToInt("Salvage_Amount"),
			Trait = n.OwnAttributeToString("Trait"), DefenseCardID = n.OwnAttributeToInt("DefenseCardID"),
			LeaderGreetingSound = n.OwnAttributeToString("LeaderGreetingSound"), LeaderHappySound = n.OwnAttributeToString("LeaderHappySound"),
			LeaderSadSound = n.OwnAttributeToString("LeaderSadSound"),
			stats = n.NodeToChildren("stats").Each(s => new CardLevelStats {
				Level = s.OwnAttributeToInt("Level"), Attack = s.OwnAttributeToInt("Attack"), Health = s.OwnAttributeToInt("Health"),
				Skills = s.NodeToChildren("Skills").Each(k => new ServiceSkillData {
					SkillID = k.OwnAttributeToString("SkillID"), X = k.OwnAttributeToInt("X"), S = k.OwnAttributeToString("S"), Y = k.OwnAttributeToString("Y")
				})
			}.Base(s))
		}.Base(n);
	}

	public class CardSetMapper : IXmlMapper<CardSet>
	{
		public CardSet Map(XmlNode n) => new CardSet { Icon = n.OwnAttributeToString("Icon"), Visible = n.OwnAttributeToBool("Visible") }.Base(n);
	}

	public class UnitTypeMapper : IXmlMapper<UnitType>
	{
		public UnitType Map(XmlNode n) => new UnitType { CardBackAsset = n.OwnAttributeToString("CardBackAsset"), Logo = n.OwnAttributeToString("Logo") }.Base(n);
	}

	public class UnitTraitMapper : IXmlMapper<UnitTrait>
	{
		public UnitTrait Map(XmlNode n) => new UnitTrait { TraitID = n.OwnAttributeToString("TraitID"), Icon = n.OwnAttributeToString("Icon") }.Base(n);
	}

	public class ComboMapper : IXmlMapper<Combo>
	{
		public Combo Map(XmlNode n) => new Combo {
			resultCardID = n.OwnAttributeToInt("resultCardID"), comboCard1ID = n.OwnAttributeToInt("comboCard1ID"), comboCard2ID = n.OwnAttributeToInt("comboCard2ID")
		}.Base(n);
	}

	// Trigger, Message, Action, Arrows, Highlights and Unhighlights stay null when the step leaves them out.
	public class TutorialMapper : IXmlMapper<Tutorial>
	{
		/// <summary>
		/// Steps are appended to the list the new Tutorial already holds. Arrows, Highlights and
		/// Unhighlights are each a wrapper element whose element children become the list, and
		/// Unhighlights keeps only each child's Name. Trigger and Highlight strings pass null as
		/// their default, unlike the Message strings.
		/// </summary>
		public Tutorial Map(XmlNode n)
		{
			var t = new Tutorial().Base(n);
			t.Steps.AddRange(n.NodeToChildren("Steps").Each(s => new TutorialStep {
				Trigger = s.One("Trigger", x => new TutorialTrigger {
					Scene = x.OwnAttributeToString("Scene", null), Event = x.OwnAttributeToString("Event", null), Value = x.OwnAttributeToString("Value", null)
				}.Base(x)),
				Message = s.One("Message", x => new TutorialMessage {
					Text = x.OwnAttributeToString("Text"), Character = x.OwnAttributeToString("Character"), Position = x.OwnAttributeToString("Position"),
					OffsetY = x.OwnAttributeToFloat("OffsetY"), SpeechBubbleOffsetY = x.OwnAttributeToFloat("SpeechBubbleOffsetY"),
					TransitionIn = x.OwnAttributeToString("TransitionIn"), TransitionOut = x.OwnAttributeToString("TransitionOut"), Delay = x.OwnAttributeToFloat("Delay")
				}.Base(x)),
				Arrows = s.One("Arrows", l => l.ChildNodes.Each(x => new TutorialArrow {
					ObjectID = x.OwnAttributeToString("ObjectID"), Position = x.OwnAttributeToString("Position"), Delay = x.OwnAttributeToFloat("Delay"),
					OffsetX = x.OwnAttributeToFloat("OffsetX"), OffsetY = x.OwnAttributeToFloat("OffsetY"), ShowHighlight = x.OwnAttributeToBool("ShowHighlight")
				}.Base(x))),
				Highlights = s.One("Highlights", l => l.ChildNodes.Each(x => new TutorialHighlight {
					Tag = x.OwnAttributeToString("Tag", null), Order = x.OwnAttributeToInt("Order"), OnTap = x.OwnAttributeToString("OnTap", null),
					OnDrag = x.OwnAttributeToString("OnDrag", null), DragTarget = x.OwnAttributeToString("DragTarget", null),
					Delay = x.OwnAttributeToFloat("Delay"), ShowHighlight = x.OwnAttributeToBool("ShowHighlight")
				}.Base(x, null))),
				Unhighlights = s.One("Unhighlights", l => l.ChildNodes.Each(x => x.OwnAttributeToString("Name"))),
				Action = s.One("Action", x => new TutorialAction { Args = Args(x.One("Args", a => a)) }.Base(x)),
				TrackingDescription = s.OwnAttributeToString("TrackingDescription"), TrackingStep = s.OwnAttributeToString("TrackingStep"),
				TrackingFinal = s.OwnAttributeToBool("TrackingFinal")
			}.Base(s)));
			return t;
		}

		/// <summary>
		/// Copies every attribute of the Args element into the dictionary under its own name. A
		/// missing Args child still gives an empty dictionary, so an Action that exists always has
		/// non-null Args.
		/// </summary>
		static Dictionary<string, string> Args(XmlNode a)
		{
			var args = new Dictionary<string, string>();
			if (a != null) foreach (XmlAttribute x in a.Attributes) args[x.Name] = x.Value;
			return args;
		}
	}

	public class MissionMapper : IXmlMapper<Mission>
	{
		/// <summary>
		/// IntroSpeech and OutroSpeech stay null when the mission has no child of that name.
		/// </summary>
		public Mission Map(XmlNode n) => new Mission {
			EnemyName = n.OwnAttributeToString("EnemyName"), EnemyHealth = n.OwnAttributeToString("EnemyHealth"),
			CommanderID = n.OwnAttributeToInt("CommanderID"), CommanderLevel = n.OwnAttributeToInt("CommanderLevel"), EnergyReq = n.OwnAttributeToInt("EnergyReq"),
			IntroSpeech = n.One("IntroSpeech", MapSpeech), OutroSpeech = n.One("OutroSpeech", MapSpeech)
		}.Base(n);

		/// <summary>
		/// A speech gets its own ID, Name and Desc through Base, and its lines come from the
		/// element children of Lines, in order.
		/// </summary>
		static Speech MapSpeech(XmlNode n) => new Speech {
			Lines = n.NodeToChildren("Lines").Each(l => new SpeechLine {
				Picture = l.OwnAttributeToString("Picture"), BundleID = l.OwnAttributeToInt("BundleID"), IsEnemy = l.OwnAttributeToBool("IsEnemy"), Text = l.OwnAttributeToString("Text")
			})
		}.Base(n);
	}

	public class CampaignMapper : IXmlMapper<Campaign>
	{
		/// <summary>
		/// Missions keeps only each child's ID attribute, in document order. IsEventMission in
		/// EventManager tests membership through this list.
		/// </summary>
		public Campaign Map(XmlNode n) => new Campaign {
			BundleID = n.OwnAttributeToInt("BundleID"), TerrainImage = n.OwnAttributeToString("TerrainImage"), FrameImage = n.OwnAttributeToString("FrameImage"),
			SkyImage = n.OwnAttributeToString("SkyImage"), BackgroundImage = n.OwnAttributeToString("BackgroundImage"),
			Missions = n.NodeToChildren("Missions").Each(m => m.OwnAttributeToInt("ID"))
		}.Base(n);
	}
}
