using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DorvaDex;
using DorvaDex.Data;

using System;

/// <summary>
/// Tyrant Mobile Service API definitions
/// </summary>
public class TyrantMobileService : IGameService {
	SynapseServer _server;
	string _serverUrl;
	string _userID;
	string _password;
	
	public TyrantMobileService(string url)
	{
		_serverUrl = url;
		_server = new SynapseServer(url);
	}

	public TyrantMobileService(string url, string userID, string password)
	{
		_serverUrl = url;
		_server = new SynapseServer(url);
		SetCredentials(userID, password);
	}

	/// <summary>
	/// The server receives the credentials before the local fields are set. The single-argument
	/// constructor leaves both unset until this is called.
	/// </summary>
	public void SetCredentials(string userID, string password)
	{
		_server.SetCredentials(userID, password);
		_userID = userID;
		_password = password;
	}
	
	/// <summary>
	/// The transport error is checked before the body, so a failed request broadcasts only
	/// CONNECTION_WWW_ERROR. A request that succeeds but returns an empty body is also treated as a
	/// failure and broadcasts CONNECTION_BAD_RESPONSE.
	/// </summary>
	bool IsResponseValid(WWW www)
	{
		if(www.error != null)
		{
			Messenger<string>.Broadcast("CONNECTION_WWW_ERROR", www.error);
			return false;
		}

		if(string.IsNullOrEmpty(www.text))
		{
			Messenger<string>.Broadcast("CONNECTION_BAD_RESPONSE", www.text);
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Every reply goes through here. It yields until the request finishes, then checks the
	/// transport, then parses the JSON. It hands the JSON to AbstractManagers before the callback
	/// runs, and it does so even when the callback is null. If IsResponseValid fails, neither the
	/// managers nor the callback see anything.
	/// </summary>
	public IEnumerator callAPI<T>(string apiName, Hashtable args, Action<T> callback) where T : GameServiceResponse
	{
		WWW www = _server.CallAPI(apiName, args, true);
		yield return www;

		if(!IsResponseValid(www))
			yield break;
		
		JSONObject json = new JSONObject(www.text);
		AbstractManagers.DispatchAPIResponse(json);
		
		if (callback != null)
		{
			// T is built by reflection, so every response type used here must have a public
			// constructor that takes a single JSONObject, or this line throws at runtime.
			T response = (T)Activator.CreateInstance(typeof(T), json);

			// server will return "false" for "result" response field and the readable error for "result_message"
			if (!response.Response.Result)
			{
				// The popup appears only when the server sent a non-empty message. The warning
				// below is logged for every failed result, even an empty one, and the callback
				// still runs with the failed response.
				if (response.Response.ResultMessage != string.Empty)
					Managers.Popup.Message(response.Response.ResultMessage, null, null, 4f);
				
				// log error
				Debug.LogWarning(response.Response.ResultMessage);
			}

			// The callback gets the response whether Result is true or false, so callers must
			// check Result themselves.
			callback(response);
		}
	}

	// this overload exists since the compiler cannot pick a match based on ss.Action in the signature
	public IEnumerator callAPI(string apiName, Hashtable args, Action<APIResponse> callback = null) { return callAPI<APIResponse> (apiName, args, callback); }
	
	// Act
	/// <summary>
	/// This should be the first API call upon user login/session start. Any instances where a user is not logging into
	/// the game should not use this function, but using the GetUserData instead. This function will return data about the
	/// user's account.
	/// </summary>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	public IEnumerator InitGame(Action<InitResponse> callback)
	{
		// init and update send no arguments and both parse into InitResponse.
		return callAPI<InitResponse>("init", null, callback);
	}
	// end Act
	// Act
	/// <summary>
	/// This is needed to update non-user specific items, such as store items, after an initial login.
	/// Does not perform any login, and instead returns data relevant to the game at large.
	/// </summary>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	public IEnumerator UpdateGame(Action<InitResponse> callback)
	{
		return callAPI<InitResponse>("update", null, callback);
	}
	// end Act
	
	// Act
	// this function is usually used throughout the portion of the game when the user is going through the tutorial
	public IEnumerator SetUserFlag(string flag, int value, Action<SetUserFlagResponse> callback)
	{
		// value is sent as an integer, whatever meaning the flag gives it.
		Hashtable args = new Hashtable();
		args.Add("flag", flag);
		args.Add("value", value);
		return callAPI<SetUserFlagResponse>("setUserFlag", args, callback);
	}
	// end Act
	
	// Act
	/// <summary>
	/// Sets the user name. This function will validate the name for firstname_lastname format, where there are no special
	/// characters besides blank space.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	public IEnumerator SetUserName(string name, Action<SetUserNameResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("name", name);
		return callAPI<SetUserNameResponse>("setUserName", args, callback);
	}
	// end Act
	// Act
	/// <summary>
	/// Sets the user age. Usually used within the tutorial region of the game. Age should be validated and communicated
	/// to the user on the client-side for parental control required by laws.
	/// </summary>
	/// <param name='age'>
	/// Age.
	/// </param>
	public IEnumerator SetUserAge(int age, Action<SetUserAgeResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("age", age);
		return callAPI<SetUserAgeResponse>("setAge", args, callback);
	}
	// end Act
	
	// Act
	/// <summary>
	/// Set the tutorial packs of the user. As of v15, this is the refactored, chosen cards used to start the tutorial event system.
	/// </summary>
	/// <param name='packID'>
	/// Pack ID.
	/// </param>
	public IEnumerator SetTutorialPackSelected(int packID, Action<SetTutorialPackResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("pack_id", packID);
		return callAPI<SetTutorialPackResponse>("selectStarterPack", args, callback);
	}
	// end Act
	// Act
	/// <summary>
	/// Used to skip the tutorial, usually being used on new accounts.
	/// </summary>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	public IEnumerator SkipTutorial(Action<SkipTutorialResponse> callback)
	{
		Hashtable args = new Hashtable();
		// An empty table is passed here, while other calls such as InitGame pass null. Both go
		// through the same callAPI path.
		return callAPI<SkipTutorialResponse>("skipTutorial", args, callback);
	}
	// end Act
	
	// Act
	// Get the user's game state. Usually done once when the user launches a game.
	public IEnumerator GetUserAccount(Action<GetUserAccountResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("device_type", SystemInfo.deviceModel);
		args.Add("os_version", SystemInfo.operatingSystem);
		
		KongregateAPI kAPI = KongregateAPI.GetAPI();
		// kong_vars is added only when the Kongregate API exists, is ready and the player is not a
		// guest. Otherwise the account request goes out without it.
		if(kAPI != null && kAPI.IsReady() && !kAPI.Services.IsGuest())
		{
			args.Add("kong_vars", kAPI.Analytics.GetAutoPropertiesJSON());
		}

		return callAPI<GetUserAccountResponse>("getUserAccount", args, callback);
	}
	
	// get other player's game state
	public IEnumerator GetUserProfile(int UserID, Action<GetUserProfileResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", UserID);
		return callAPI<GetUserProfileResponse>("getUserProfile", args, callback);
	}
	// end Act
	
	// Act
	// Get the latest client version
	public IEnumerator GetVersionNumber(Action<GetVersionResponse> callback)
	{
		return callAPI<GetVersionResponse>("getVersionNumber", null, callback);
	}
	// end Act
	
	// Dragon Hack
	// the rest of the functions are in the hacked-code region of the API, which will be refactored/deprecated in the future
	
	// this is not marked with the Action but various other callers reference the functions below
	public IEnumerator GetUserData(Action<APIResponse> callback)
	{
		return callAPI<APIResponse>("getUserData", null, callback);
	}
	
	// Dragon Hack
	// This is for not having a callback
	public IEnumerator LogEvent(string eventName, string subcat, string item_id)
	{
		Hashtable args = new Hashtable();
		args.Add("category",eventName);
		args.Add("sub_category",subcat);
		args.Add("item_id",item_id);

		// This skips callAPI, so the reply is never parsed, never dispatched to the managers and
		// never shows a popup. Only transport and empty-body failures are broadcast.
		WWW www = _server.CallAPI("recordEvent", args, true);
		yield return www;

		if(!IsResponseValid(www))
			yield break;
	}
	
	// Dragon Hack
	public IEnumerator LogEvent(string eventName, Hashtable args)
	{
		// This writes "category" into the caller's own table, so the table is changed after the
		// call. Hashtable.Add throws if the table already holds a "category" key.
		args.Add("category",eventName);
		
		// As in the other LogEvent, the reply is not parsed or dispatched.
		WWW www = _server.CallAPI("recordEvent", args, true);
		yield return www;

		if(!IsResponseValid(www))
			yield break;
	}
	// End Hack
	
	// Act
	// begin a mission
	public IEnumerator StartMission(int missionID, Action<StartMissionResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("mission_id", missionID);
		return callAPI<StartMissionResponse>("startMission", args, callback);
	}
	// end Act
	
	// Act
	public IEnumerator ForfeitBattle(Action<PlayCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		return callAPI<PlayCardResponse>("forfeitBattle", args, callback);
	}
	
	// Dragon Hack
	public IEnumerator PlayCard(int hostID, long battleID, int cardUID, int cardUID2, Action<PlayCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("host_id", hostID);
		args.Add("battle_id", battleID);
		args.Add("card_uid", cardUID);
		
		// A second card is sent only when cardUID2 is positive. Passing 0 or a negative value
		// plays a single card.
		if(cardUID2 > 0)
		{
			args.Add("card_uid2", cardUID2);
		}
		
		return callAPI<PlayCardResponse>("playCard", args, callback);
	}
	// End Hack
	// Act
	// skip a play card
	public IEnumerator SkipPlayCard(int hostID, long battleID, Action<PlayCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("host_id", hostID);
		args.Add("battle_id", battleID);
		// This uses the same playCard endpoint as PlayCard, but sends the skip flag and no card
		// uid.
		args.Add("skip", true);
		return callAPI<PlayCardResponse>("playCard", args, callback);
	}
	// end Act
	
	// Act
	public IEnumerator GetAutoDeck(Action<AutoDeckResponse> callback)
	{
		Hashtable args = new Hashtable();
		return callAPI<AutoDeckResponse>("getAutoDeck", args, callback);
	}
	
	public IEnumerator SetDeckCards(int deckID, int commanderIndex, List<int> cards, Action<SetDeckResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("deck_id", deckID);
		args.Add("commander_index", commanderIndex);
		
		// The list is built as a bracketed, comma-separated string, so [12, 7, 30] is sent as
		// "[12,7,30]" and an empty list is sent as "[]". The card order is kept.
		string strCards = string.Empty;
		foreach (int card in cards)
		{
			strCards += (strCards == string.Empty ? string.Empty : ",") + card;
		}
		
		strCards = "[" + strCards + "]";
		
		args.Add("units", strCards);
		return callAPI<SetDeckResponse>("setDeckUnits", args, callback);
	}
	
	public IEnumerator SetDeckCommander(int deckID, int commanderID, Action<SetDeckResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("deck_id", deckID);
		args.Add("commander_id", commanderID);
		return callAPI<SetDeckResponse>("setDeckCommander", args, callback);
	}
	
	public IEnumerator UpgradeCard(int unitIndex, int targetLevel, Action<UpgradeCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_index", unitIndex);
		args.Add("target_level", targetLevel);
		return callAPI<UpgradeCardResponse>("upgradeUnit", args, callback);
	}
	
	/// <summary>
	/// This overload leaves out target_level, so the server decides the resulting level.
	/// </summary>
	public IEnumerator UpgradeCard(int unitIndex, Action<UpgradeCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_index", unitIndex);
		return callAPI<UpgradeCardResponse>("upgradeUnit", args, callback);
	}
	
	public IEnumerator SalvageCard(int unitIndex, Action<SalvageCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_index", unitIndex);
		return callAPI<SalvageCardResponse>("salvageUnit", args, callback);
	}
	
	public IEnumerator SalvageCards(int[] unitIndices, Action<SalvageCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		// This uses the same format as SetDeckCards: {3, 8} becomes "[3,8]", and an empty array
		// becomes "[]".
		var indices = string.Join(",", Array.ConvertAll<int, string>(unitIndices, Convert.ToString));
		args.Add("units", "[" + indices + "]");
		return callAPI<SalvageCardResponse>("salvageUnitList", args, callback);
	}
	
	public IEnumerator FuseCard(int fusionId, int unitIndex1, int unitIndex2, Action<FuseCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("fusion_id", fusionId);
		// Exactly two components are sent in argument order, so 4 and 9 become "[4,9]".
		args.Add("components", "[" + unitIndex1 + "," + unitIndex2 + "]");
		return callAPI<FuseCardResponse>("startFusion", args, callback);
	}
	
	public IEnumerator ResearchCombo(int card1Id, int card2Id, int slotIndex, Action<ResearchComboResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("card1", card1Id);
		args.Add("card2", card2Id);
		args.Add("slot_index", slotIndex);
		return callAPI<ResearchComboResponse>("researchCombo", args, callback);
	}
	
	public IEnumerator CompleteResearch(int taskIndex, Action<CompleteResearchResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("task_index", taskIndex);
		return callAPI<CompleteResearchResponse>("completeResearch", args, callback);
	}
	
	public IEnumerator TutorialRushResearch(int taskIndex, Action<RushComboResearchResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("task_index", taskIndex);
		return callAPI<RushComboResearchResponse>("tutorialRushComboResearch", args, callback);
	}
	
	public IEnumerator RushResearch(int taskIndex, Action<RushComboResearchResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("task_index", taskIndex);
		return callAPI<RushComboResearchResponse>("speedUpResearch", args, callback);
	}
	
	public IEnumerator UnlockCommander(int CardID, Action<UnlockCommanderResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("hero_id", CardID);
		return callAPI<UnlockCommanderResponse>("buyHero", args, callback);
	}
	
	public IEnumerator TutorialGiveUpgradeCard(Action<TutorialGiveUpgradeCardResponse> callback)
	{
		Hashtable args = new Hashtable();
		return callAPI<TutorialGiveUpgradeCardResponse>("tutorialGiveUpgradeCard", args, callback);
	}
	// end Act
	
	// Act
	// store functions
	public IEnumerator GetStoreData(Action<GetStoreDataResponse> callback)
	{
		Hashtable args = new Hashtable();
		return callAPI<GetStoreDataResponse>("guyStoreData", args, callback);
	}
	
	public IEnumerator BuyStoreItem(int itemId, int expectedCost, bool isPremium, Action<BuyStoreItemResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("item_id", itemId);
		args.Add("expected_cost", expectedCost);
		// cost_type is 1 when isPremium is true and 2 otherwise. expected_cost is sent along with
		// it.
		args.Add("cost_type", isPremium ? 1 : 2);
		return callAPI<BuyStoreItemResponse>("buyStoreItem", args, callback);
	}
	
	public IEnumerator RechargeEnergy(Action<BuyStoreItemResponse> callback = null)
	{
		Hashtable args = new Hashtable();
		return callAPI<BuyStoreItemResponse>("rechargeEnergy", args, callback);
	}
	
	public IEnumerator RechargeStamina(Action<BuyStoreItemResponse> callback = null)
	{
		Hashtable args = new Hashtable();
		return callAPI<BuyStoreItemResponse>("rechargeStamina", args, callback);
	}
	// end Act
	
	// Act
	public IEnumerator VerifyPurchaseKong(string platform, string receiptData, string authToken, Action<VerifyPurchaseResponse> callback)
	{
	// receiptData must contain at least one comma. The text before the first comma is sent as the
	// receipt and the text after it as the id list, so "abc,1;2" gives receipt "abc" and id_list
	// "1;2". Anything after a second comma is not sent, and input with no comma throws before any
	// request is made.
	string[] splitReceiptData = receiptData.Split(',');
		Hashtable args = new Hashtable();// flag,value
		args.Add("platform", platform);
		args.Add("receipt_data", splitReceiptData[0]);
		args.Add("id_list", splitReceiptData[1]);
		args.Add("kong_auth_token", authToken);
		return callAPI<VerifyPurchaseResponse>("verifyPurchase", args, callback);		
	}
	
	public IEnumerator VerifyPurchase(string platform, string receiptData, Action<VerifyPurchaseResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("platform", platform);
		args.Add("receipt_data", receiptData);
		return callAPI<VerifyPurchaseResponse>("verifyPurchase", args, callback);
	}

	/// <summary>
	/// The signature variant sends the same fields as the overload above, plus signature.
	/// </summary>
	public IEnumerator VerifyPurchase(string platform, string receiptData, string signature, Action<VerifyPurchaseResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("platform", platform);
		args.Add("receipt_data", receiptData);
		args.Add("signature", signature);
		return callAPI<VerifyPurchaseResponse>("verifyPurchase", args, callback);
	}
	// end Act
	// Act
	public IEnumerator CompleteAchievement(int achievementId, Action<CompleteAchievementResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("achievement_id", achievementId);
		return callAPI<CompleteAchievementResponse>("completeAchievement", args, callback);
	}
	// end Act
	
	// Act
	// Refresh's a player's arena opponent
	public IEnumerator RefreshArenaOpponent(Action<RefreshArenaOpponentResponse> callback)
	{
		Hashtable args = new Hashtable();
		return callAPI<RefreshArenaOpponentResponse>("refreshHuntingTargets", args, callback);
	}
	// end Act
	// Act
	// Gets a player's Arena Opponent
	public IEnumerator GetArenaOpponent(Action<GetArenaOpponentResponse> callback)
	{
		Hashtable args = new Hashtable();
		return callAPI<GetArenaOpponentResponse>("getHuntingTargets", args, callback);
	}
	// end Act
	// Act
	public IEnumerator StartArenaBattle(int targetUserID, Action<StartArenaBattleResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", targetUserID);
		return callAPI<StartArenaBattleResponse>("startHuntingBattle", args, callback);
	}
	// end Act
	// Act
	public IEnumerator GetArenaGlobalRankings (Action<GetRankingsResponse> callback)
	{
		Hashtable args = new Hashtable();
		// The three ranking calls share the getRankings endpoint and differ only by ranking_id.
		// Only the event variant also sends ranking_index.
		args.Add("ranking_id", "pvpGlobal");
		return callAPI<GetRankingsResponse>("getRankings", args, callback);
	}
	// end Act
	public IEnumerator GetArenaLocalRankings (Action<GetRankingsResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("ranking_id", "pvpLocal");
		return callAPI<GetRankingsResponse>("getRankings", args, callback);
	}	
	// Act
	public IEnumerator GetEventRankings (int EventID, Action<GetRankingsResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("ranking_id", "event");
		// EventID is sent as ranking_index, not as event_id, unlike the claim calls below.
		args.Add("ranking_index", EventID);
		return callAPI<GetRankingsResponse>("getRankings", args, callback);
	}
	// end Act
	// Act
	public IEnumerator ClaimEventMilestoneRewards (int EventID, Action<ClaimEventRewardsResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("event_id", EventID);
		return callAPI<ClaimEventRewardsResponse>("claimMilestoneRewards", args, callback);
	}
	// end Act
	
	// Act
	public IEnumerator ClaimEventRewards (int EventID, Action<ClaimEventRewardsResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("event_id", EventID);
		return callAPI<ClaimEventRewardsResponse>("claimEventRewards", args, callback);
	}
	// end Act
	// Act
	public IEnumerator UseItem(int ItemID, int Quantity, Action<BuyStoreItemResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("item_id",ItemID);
		args.Add("number",Quantity);
		return callAPI<BuyStoreItemResponse>("useItem", args, callback);
	}
	// end Act
	// Act
	public IEnumerator CreateGuild (string Name, Action<CreateGuildResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("guild_name", Name);
		return callAPI<CreateGuildResponse>("createGuild",args,callback);
	}
	// end Act
	// Act
	public IEnumerator UpdateGuild(Action<UpdateGuildResponse> callback)
	{
		Hashtable	args = new Hashtable();
		return callAPI<UpdateGuildResponse>("updateGuild",args,callback);
	}
	// end Act
	// Act
	public IEnumerator JoinGuild(int GuildID, Action<JoinGuildResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("faction_id",GuildID);
		return callAPI<JoinGuildResponse>("joinGuild",args,callback);
	}
	// end Act
	// Act
	public IEnumerator LeaveGuild(Action<LeaveGuildResponse> callback)
	{
		Hashtable	args = new Hashtable();
		return callAPI<LeaveGuildResponse>("leaveGuild",args,callback);
	}
	// end Act
	// Act
	public IEnumerator SetGuildSettings(string Name, int RecruitmentStatus, int MinRating, string Message, int IconID, Action<SetGuildSettingsResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("name",Name);
		args.Add("recruitment_status",RecruitmentStatus);
		args.Add("min_rating",MinRating);
		args.Add("text",Message);
		args.Add("icon_id",IconID);
		return callAPI<SetGuildSettingsResponse>("setGuildSettings",args,callback);
	}
	// end Act
	// Act
	public IEnumerator AssignGuildLeader (int UserID, Action<AssignGuildLeaderResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("target_user_id",UserID);
		return callAPI<AssignGuildLeaderResponse>("assignGuildLeader",args,callback);
	}
	// end Act
	// Act
	public IEnumerator PromoteGuildMember (int UserID, Action<PromoteGuildMemberResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("target_user_id",UserID);
		return callAPI<PromoteGuildMemberResponse>("promoteMember",args,callback);
	}
	// end Act
	// Act
	public IEnumerator DemoteGuildMember (int UserID, Action<DemoteGuildMemberResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("target_user_id",UserID);
		return callAPI<DemoteGuildMemberResponse>("demoteMember",args,callback);
	}
	// end Act
	// Act
	public IEnumerator KickGuildMember (int UserID, Action<KickGuildMemberResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("target_user_id",UserID);
		return callAPI<KickGuildMemberResponse>("kickGuildMember",args,callback);
	}
	// end Act
	// Act
	public IEnumerator SendGuildInvite (int UserID, Action<SendGuildInviteResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("target_user_id",UserID);
		return callAPI<SendGuildInviteResponse>("sendGuildInvite",args,callback);
	}
	// end Act
	// Act
	public IEnumerator RevokeGuildInvite (int UserID, Action<RevokeGuildInviteResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("target_user_id",UserID);
		return callAPI<RevokeGuildInviteResponse>("revokeGuildInvite",args,callback);
	}
	// end Act	
	// Act
	public IEnumerator RevokeAllGuildInvites (Action<RevokeAllGuildInvitesResponse> callback)
	{
		Hashtable	args = new Hashtable();
		return callAPI<RevokeAllGuildInvitesResponse>("revokeAllGuildInvites",args,callback);
	}
	// end Act	
	// Act
	public IEnumerator AcceptGuildInvite (int GuildID, Action<AcceptGuildInviteResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("faction_id",GuildID);
		return callAPI<AcceptGuildInviteResponse>("acceptGuildInvite",args,callback);
	}
	// end Act
	// Act
	public IEnumerator RejectGuildInvite (int GuildID, Action<RejectGuildInviteResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("faction_id",GuildID);
		return callAPI<RejectGuildInviteResponse>("rejectGuildInvite",args,callback);
	}
	// end Act	
	// Act
	public IEnumerator GetGuildFeed(Action<GetGuildFeedResponse> callback)
	{
		Hashtable	args = new Hashtable();
		return callAPI<GetGuildFeedResponse>("getGuildFeed",args,callback);
	}
	// end Act
	// Act	
	public IEnumerator GetRecruitingGuilds (Action<GetGuildsResponse> callback)
	{
		Hashtable	args = new Hashtable();
		return callAPI<GetGuildsResponse>("getRecruitingGuilds",args,callback);
	}
	// end Act
	// Act
	public IEnumerator SearchGuilds (string search, Action<GetGuildsResponse> callback)
	{
		Hashtable	args = new Hashtable();
		args.Add("name",search);
		return callAPI<GetGuildsResponse>("searchGuildName",args,callback);
	}
	// end Act
	public IEnumerator GetTopGuilds (Action<GetGuildsResponse> callback)
	{
		Hashtable	args = new Hashtable();
		return callAPI<GetGuildsResponse>("getTopGuilds",args,callback);
	}
	public IEnumerator GetNewCharacterToken(Action<GetNewCharacterTokenResponse> callback)
	{
		Hashtable	args = new Hashtable();
		return callAPI<GetNewCharacterTokenResponse>("getNewCharacterToken", args, callback);
	}
	public IEnumerator GetGuildInfo(int GuildID, Action<GetGuildInfoResponse> callback)
	{
		Hashtable args = new Hashtable();
		args.Add("faction_id", GuildID);
		return callAPI<GetGuildInfoResponse>("getGuildInfo", args, callback);
	}
}
