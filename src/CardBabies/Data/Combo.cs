using DorvaDex.Data;

namespace CardBabies.Data
{
	public class Combo : XmlObject
	{
		public int resultCardID { get; set; }
		public int comboCard1ID { get; set; }
		public int comboCard2ID { get; set; }

		public override string ToString ()
		{
			return string.Format("[Combo: Card1={0}, Card2={1}, Result={2}]", comboCard1ID, comboCard2ID, resultCardID);
		}

		// Equality comparison, to check whether lists contain
		// combos with the same cards, but (possibly) flipped
		// around.
		public bool Equals(Combo other)
		{
			// This overload does not override object.Equals, so List.Contains uses reference
			// equality unless a Combo is passed to it typed as Combo; a null argument throws.
			return (resultCardID == other.resultCardID) &&
				(
					((comboCard1ID == other.comboCard1ID && comboCard2ID == other.comboCard2ID) ||
					(comboCard2ID == other.comboCard1ID && comboCard1ID == other.comboCard2ID)));
		}
	}

}
