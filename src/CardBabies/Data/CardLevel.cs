/*
 * Per-level card record: level, rarity, salvage, SP cost and fusion level.
 */
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class CardLevel : XmlObject
	{
		public int Level { get; set; }
		public int Rarity { get; set; }
		public int Salvage { get; set; }
		public int SPCost { get; set; }
		public int FusionLevel { get; set; }
	}
}
