// Stand-in for the Kongregate SDK: the API exists but is not ready unless a test sets Ready; the player is a guest; calls do nothing but keep the chat's character token.
using System.Collections.Generic;
using UnityEngine;

public class KongregateAPI
{
	static readonly global::KongregateAPI api = new global::KongregateAPI();
	public static global::KongregateAPI GetAPI() { return api; }
	public bool Ready;
	public bool IsReady() { return Ready; }
	public readonly KongServices Services = new KongServices();
	public readonly KongMobile Mobile = new KongMobile();
	public readonly KongAnalytics Analytics = new KongAnalytics();
	public readonly KongStats Stats = new KongStats();

	public class KongServices
	{
		public bool IsGuest() { return true; }
		public long GetUserId() { return 0; }
		public string GetGameAuthToken() { return ""; }
		public string GetUsername() { return "Guest"; }
		public bool HasUnreadGuildMessages() { return false; }
		public string CharacterToken;
		public void SetCharacterToken(string token) { CharacterToken = token; }
	}

	public class KongMobile
	{
		public void ButtonHide() { }
		public void OpenKongregateWindow(string target = null) { }
	}

	public class KongAnalytics
	{
		public string GetAutoPropertiesJSON() { return "{}"; }
		public void StartPurchase(string productId, int quantity, Dictionary<string, object> props) { }
		public void FinishPurchase(string result, string transactionId, Dictionary<string, object> props) { }
		public void FinishPurchaseWithProductId(string result, string productId, string receipt, Dictionary<string, object> props) { }
		public void AddEvent(string name, Dictionary<string, object> props) { }
	}

	public class KongStats
	{
		public void Submit(string name, long value) { }
	}
}

public class KongJSGameObject
{
	public static bool IsKongAvailable { get; private set; }
	public static bool HasCheckedForKong { get; private set; }
	public static void KongAvailableCheck(GameObject receiver, string callback) { receiver.SendMessage(callback, false); }
	public static void SetIsKongAvailable(object value) { IsKongAvailable = value is bool b && b; HasCheckedForKong = true; }
}
