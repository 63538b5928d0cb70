// Stand-in for the engine (Unity): Social API (not signed in; reports answer false).
using System;
using UnityEngine.SocialPlatforms;
namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform _active;
		public static ISocialPlatform Active { get => _active ??= new Local(); set => _active = value; }
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string id, double progress, Action<bool> callback) => Active.ReportProgress(id, progress, callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	}
}
namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
	}
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
	}
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
			public bool authenticated => false;
			public string id => "0";
			public string userName => "";
		}
		public ILocalUser localUser { get; } = new User();
		public void ReportProgress(string id, double progress, Action<bool> callback) => callback?.Invoke(false);
		public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
		public void ShowAchievementsUI() { }
	}
}
