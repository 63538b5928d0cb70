/*
 * Card set record holding an icon name and a visibility flag.
 */
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class CardSet : XmlObject
	{
		public string Icon { get; set; }
		public bool Visible { get; set; }
	}
}
