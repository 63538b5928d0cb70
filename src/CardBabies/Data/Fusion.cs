/*
 * Record pairing the two card IDs that make a fusion.
 */
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class Fusion : XmlObject
	{
		public int fuseCard1ID { get; set; }
		public int fuseCard2ID { get; set; }
	}

}
