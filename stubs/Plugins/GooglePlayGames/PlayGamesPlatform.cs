// Stand-in for Google Play Games: Activate makes it the active social platform; the player is never signed in (engine's Local platform behaviour).
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
	}
}
