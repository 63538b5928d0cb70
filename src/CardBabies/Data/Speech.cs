/*
 * A speech is an ordered list of lines. Each SpeechLine is filled from one JSON object with a
 * portrait name, asset bundle, enemy flag and text.
 */
using System;
using DorvaDex.Data;
using System.Collections.Generic;

namespace CardBabies.Data
{
	public class Speech : XmlObject
	{
        public Speech()
        {
            // Lines starts empty, so a speech with no lines can be iterated without null checks.
            Lines = new List<SpeechLine>();
        }

		public List<SpeechLine> Lines { get; set; }
	}

	public class SpeechLine : ServiceData
	{
        public SpeechLine() { }
        public SpeechLine(JSONObject json) { Map(json); }

		public string Picture { get; set; }
		public int BundleID { get; set; }
		public bool IsEnemy { get; set; }
		public string Text { get; set; }

        public override void Map(JSONObject json)
        {
            // Base mapping runs first, then this class reads its own keys.
            base.Map(json);

            // Missing keys fall back to an empty string or 0. Any positive enemy value sets
            // IsEnemy, and 0 or negative clears it.
            Picture = json.ToJSONString("commander", String.Empty);
            BundleID = json.ToJSONInt("asset_bundle", 0);
            Text = json.ToJSONString("text", String.Empty);
            IsEnemy = json.ToJSONInt("enemy", 0) > 0;
        }
	}
}
