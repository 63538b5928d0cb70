/*
 * A campaign record from static data: the bundle and image names for its map, plus the IDs of its
 * missions.
 */
using System.Collections.Generic;
using DorvaDex.Data;

namespace CardBabies.Data
{
	public class Campaign : XmlObject
	{
		public int BundleID { get; set; }
		public string TerrainImage { get; set; }
		public string FrameImage { get; set; }
		public string SkyImage { get; set; }
		public string BackgroundImage { get; set; }
		public List<int> Missions { get; set; }
	}
}
