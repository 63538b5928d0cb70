/*
 * Unit type record holding a card back asset name and a logo.
 */
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class UnitType: XmlObject
	{	
		public string CardBackAsset;
		public string Logo;
	}
}
