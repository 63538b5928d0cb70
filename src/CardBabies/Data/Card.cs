/*
 * Card definition record: asset names, rarity, type, set, per-level stats and leader sounds, with
 * derived asset names, rarity labels, level lookup and skill listing.
 */
using System.Collections.Generic;
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class Card : XmlObject
	{
		public int BundleID { get; set; }
		/// <summary>
		/// Offsets the bundle ID by 10000, e.g. BundleID 7 gives 17 → no, 10007; zero or negative
		/// gives 0.
		/// </summary>
		public int FullSizeBundleID { get { return BundleID > 0 ? (10000 + BundleID) : 0; } }
		public string Picture { get; set; }
		public string Video { get; set; }
		public int Rarity { get; set; }
		public int Type { get; set; }
		public int CardSet { get; set; }
		public List<CardLevelStats> stats { get; set; }
		public int maxLevel { get; set; }
		public bool IsCommander { get; set; }
		public bool IsCombo { get; set; }
		public bool IsUpgradeBoost { get; set; }
		public int Salvage_Amount { get; set; }
		public string Trait { get; set; }
		public int DefenseCardID { get; set; }

		public string LeaderGreetingSound { get; set; }
		public string LeaderHappySound { get; set; }
		public string LeaderSadSound { get; set; }

		/// <summary>
		/// Lower-cases only the first character of Picture, e.g. "Hero" becomes "hero". Picture
		/// must be non-null and non-empty, or Substring throws.
		/// </summary>
		private string LeaderPictureLowFirst { get { return Picture.Substring(0, 1).ToLower() + Picture.Substring(1); } }

		/// <summary>
		/// Each leader asset name adds a fixed suffix to that lowered name, e.g. "Hero" gives
		/// "hero_card" here and "hero_hud" below.
		/// </summary>
		public string LeaderPicture { get { return LeaderPictureLowFirst + "_card"; } }
		public string LeaderPictureHUD { get { return LeaderPictureLowFirst + "_hud"; } }
		public string LeaderPictureNode { get { return LeaderPictureLowFirst + "_node"; } }
		public string LeaderPictureFull { get { return LeaderPictureLowFirst + "_full"; } }
		public string LeaderPictureVictoryFull { get { return LeaderPictureLowFirst + "_victory_full"; } }
		public string LeaderPictureDefeatFull { get { return LeaderPictureLowFirst + "_defeat_full"; } }
		public string LeaderPictureDialog { get { return LeaderPictureLowFirst + "_dialog"; } }
		public string LeaderPictureDialogFlipped { get { return LeaderPictureLowFirst + "_dialog_flipped"; } }
		public string LeaderPictureVictoryDialog { get { return LeaderPictureLowFirst + "_victory_dialog"; } }
		public string LeaderPictureDefeatDialog { get { return LeaderPictureLowFirst + "_defeat_dialog"; } }
		public string LeaderPictureToken { get { return LeaderPictureLowFirst + "_token"; } }

		/// <summary>
		/// Maps Rarity 1 to 5 to lowercase labels, e.g. 3 gives "epic". Any other value, including
		/// 0, gives "???".
		/// </summary>
		public string RarityDescription
		{
			get
			{
				switch (Rarity)
				{
					case 1:
						return "common";
					case 2:
						return "rare";
					case 3:
						return "epic";
					case 4:
						return "legendary";
					case 5:
						return "mythic";
					default:
						return "???";
				}
			}
		}

		/// <summary>
		/// Same mapping as RarityDescription, but with a capital first letter.
		/// </summary>
		public string RarityDescriptionCamelCase
		{
			get
			{
				switch (Rarity)
				{
					case 1:
						return "Common";
					case 2:
						return "Rare";
					case 3:
						return "Epic";
					case 4:
						return "Legendary";
					case 5:
						return "Mythic";
					default:
						return "???";
				}
			}
		}

		public override string ToString()
		{
			// ID is inherited from XmlObject. It is concatenated to an empty string before
			// formatting.
			return base.ToString() + string.Format("[Card: ID={0}, Picture={1}]", string.Empty + ID, Picture);
		}

		/// <summary>
		/// Linear scan returning the first stats entry whose Level equals the argument, or null if
		/// none does. stats must not be null.
		/// </summary>
		public CardLevelStats getLevel(int level)
		{
			foreach (var stat in this.stats)
			{
				if (stat.Level == level)
				{
					return stat;
				}
			}
			return null;
		}

		// Returns a List<string> of the skill IDs
		// If no level is specified, will return a list of all distinct skills
		// across every entry in stats.
		public List<string> GetSkills(int? level = null)
		{
			List<string> skillNames = new List<string>();
			// With no level given, collects skill IDs from every level. Repeats are dropped and
			// first-seen order is kept.
			if (level == null)
			{
				foreach (var l in stats)
				{
					foreach (var sk in l.Skills)
					{
						// Empty skill IDs are skipped in both branches.
						if (sk.SkillID == string.Empty)
						{
							continue;
						}
						if (skillNames.Contains(sk.SkillID) == false)
						{
							skillNames.Add(sk.SkillID);
						}
					}
				}
			}
			else
			{
				// Here level is a zero-based index into stats, not a Level value. It must be in
				// range, and duplicate IDs within that entry are kept.
				foreach (var sk in stats[(int)level].Skills)
				{
					if (sk.SkillID == string.Empty)
					{
						continue;
					}

					skillNames.Add(sk.SkillID);
				}
			}
			return skillNames;
		}
	}
}
