/*
 * Base record for static data, with ID, Name and Desc, and a non-null test when used as a bool.
 */
namespace DorvaDex.Data
{
	public class XmlObject
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Desc { get; set; }

		public static implicit operator bool(XmlObject o)
		{
			return !ReferenceEquals(o, null);
		}
	}
}
