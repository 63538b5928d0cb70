/*
 * Mission record: enemy name and health text, commander ID and level, energy requirement, and
 * intro and outro speeches.
 */
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class Mission : XmlObject
	{
		public string EnemyName;
		public string EnemyHealth;
		public int CommanderID;
		public int CommanderLevel;
		public int EnergyReq;
		public Speech IntroSpeech;
		public Speech OutroSpeech;
	}
}
