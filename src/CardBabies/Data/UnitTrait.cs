/*
 * Unit trait record holding a trait ID and an icon name.
 */
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class UnitTrait: XmlObject
	{
		public string TraitID;
		public string Icon;
    }
}
