/*
 * Checks deck editing, commanders, upgrades, salvage, fusion and the leader popup against the test
 * server. Most tests boot GameHost, make a DeckManager call through GameHost.Call, then compare
 * the recorded form and the deck state rebuilt from the reply. Popup tests register prefabs built
 * with TestPrefabs helpers and read the texts of MessagePopup objects to see what the player was
 * told. The helpers read live state, so expected values such as salvage totals are computed before
 * the call that changes them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static TestPrefabs;

public class DeckTests
{
	[Fact]
	public void BuildDeck_AddAndRemoveThenSaveSendsTheDeckAndReadsItBack()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		// The booted deck holds units 1 to 5; adding 6 and removing 1 locally gives the
		// [2,3,4,5,6] the save sends as JSON in units.
		Assert.NotNull(deck.AddCardToDeck(deck.CurrentDeckID, 6));
		Assert.NotNull(deck.RemoveCardFromDeck(1));
		var local = deck.GetCard(6);
		var r = GameHost.Call<SetDeckResponse>(cb => deck.SaveDeck(deck.CurrentDeckID, cb));
		Assert.True(r.Response.Result);
		var form = GameHost.Server.LastForm("setDeckUnits");
		Assert.Equal("1", form["deck_id"]);
		Assert.Equal("1001", form["commander_index"]);
		Assert.Equal("[2,3,4,5,6]", form["units"]);
		// After the save, unit 6 is a new object read back from the reply rather than the one
		// edited locally.
		Assert.NotSame(local, deck.GetCard(6));
		Assert.Equal(new[] { 2, 3, 4, 5, 6 }, DeckUnits());
	}

	[Fact]
	public void AutoDeck_GetAutoDeckFillsTheDeckFromTheReply()
	{
		GameHost.Boot();
		// Counted first so the check needs exactly one more getAutoDeck, whatever boot sent.
		int sent = GameHost.Sent("getAutoDeck");
		var r = GameHost.Call<AutoDeckResponse>(cb => Managers.Deck.GetAutoDeck(cb));
		Assert.Equal(sent + 1, GameHost.Sent("getAutoDeck"));
		Assert.True(Managers.Deck.SetDeck(r.AutoDeckId, r.AutoCards));
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, DeckUnits());
	}

	[Fact]
	public void DeckSize_LimitsComeFromTheConfigAndSetDeckRefusesMoreThanTheMax()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		Assert.Equal(3, deck.MinDeckCards);
		Assert.Equal(8, deck.MaxDeckCards);
		// With the configured maximum of 8, nine cards are refused and the deck keeps units 1 to
		// 5; exactly 8 are taken.
		Assert.False(deck.SetDeck(1, Enumerable.Range(1, deck.MaxDeckCards + 1).ToList()));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, DeckUnits());
		Assert.True(deck.SetDeck(1, Enumerable.Range(1, deck.MaxDeckCards).ToList()));
		Assert.Equal(deck.MaxDeckCards, DeckUnits().Length);
	}

	[Fact]
	public void Commander_UnlockSendsBuyHeroAndSaveDeckCommanderSendsTheNewCommander()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		// Commander 1003 starts locked; buying it sends buyHero and marks it unlocked and as the
		// last one unlocked.
		Assert.False(deck.GetCommander(1003).IsUnlocked);
		var unlock = GameHost.Call<UnlockCommanderResponse>(cb => deck.UnlockCommander(1003, cb));
		Assert.True(unlock.Response.Result);
		Assert.Equal("1003", GameHost.Server.LastForm("buyHero")["hero_id"]);
		Assert.True(deck.GetCommander(1003).IsUnlocked);
		Assert.Equal(1003, deck.UnlockedCommanderID);
		// Only the saved commander reaches the server; the old commander 1001 ends with deck id 0.
		Assert.True(deck.SetDeckCommander(deck.CurrentDeckID, 1003));
		var save = GameHost.Call<SetDeckResponse>(cb => deck.SaveDeckCommander(deck.CurrentDeckID, cb));
		Assert.True(save.Response.Result);
		Assert.Equal("1003", GameHost.Server.LastForm("setDeckCommander")["commander_id"]);
		Assert.Equal(1003, deck.CurrentDeckCommander.CardID);
		Assert.Equal(0, deck.GetCommander(1001).DeckID);
	}

	[Fact]
	public void CommanderXP_LevelBaseAndMaxComeFromTheTokenTable()
	{
		GameHost.Boot();
		CardManager cards = Managers.Card;
		ServiceDeckCommanderData hero = Managers.Deck.GetCommander(1001);
		Assert.Equal(hero.BaseXP, cards.CommanderLevelBaseXP(hero.Level));
		Assert.Equal(hero.NextXP, cards.CommanderLevelMaxXP(hero.Level));
		// Levels chain: the top of one level's XP range is the base of the next, and bases grow
		// with level.
		Assert.Equal(cards.CommanderLevelMaxXP(1), cards.CommanderLevelBaseXP(2));
		Assert.Equal(cards.CommanderLevelMaxXP(2), cards.CommanderLevelBaseXP(3));
		Assert.True(cards.CommanderLevelBaseXP(3) > cards.CommanderLevelBaseXP(2));
	}

	[Fact]
	public void UpgradeCard_SendsUnitIndexAndTargetAndChargesTheUpgradeCost()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		int sp = Managers.Player.SalvagePoints;
		// Unit 1 goes from level 1 to 2 and unit 10 from 2 to target level 3; each cost is
		// computed for the card's rarity before the call, and the salvage points fall by exactly
		// that.
		int cost = Managers.Card.GetCardUpgradeCost(deck.GetCard(1).BaseCard.Rarity, 1);
		Assert.True(GameHost.Call<UpgradeCardResponse>(cb => deck.UpgradeCard(1, cb)).Response.Result);
		Assert.Equal("1", GameHost.Server.LastForm("upgradeUnit")["unit_index"]);
		Assert.Equal(2, deck.GetCard(1).Level);
		Assert.Equal(sp - cost, Managers.Player.SalvagePoints);

		sp = Managers.Player.SalvagePoints;
		cost = Managers.Card.GetCardUpgradeCost(deck.GetCard(10).BaseCard.Rarity, 2, 3);
		Assert.True(GameHost.Call<UpgradeCardResponse>(cb => deck.UpgradeCard(10, 3, cb)).Response.Result);
		Assert.Equal("3", GameHost.Server.LastForm("upgradeUnit")["target_level"]);
		Assert.Equal(3, deck.GetCard(10).Level);
		Assert.Equal(sp - cost, Managers.Player.SalvagePoints);
	}

	[Fact]
	public void UpgradeCard_UnknownUnitIndexGivesResultFalseAndKeepsTheDeck()
	{
		GameHost.Boot();
		var inventory = Managers.Deck.Inventory;
		// Unit 99 is not in the inventory: the reply is refused, the inventory object stays the
		// same and one message popup shows the text checked below.
		var r = GameHost.Call<UpgradeCardResponse>(cb => Managers.Deck.UpgradeCard(99, cb));
		Assert.False(r.Response.Result);
		Assert.Same(inventory, Managers.Deck.Inventory);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, DeckUnits());
		Assert.Equal("Unknown unit_index: 99", UnityEngine.Object.FindObjectsOfType<MessagePopup>().Single().Message.text);
	}

	[Fact]
	public void Salvage_RemovesTheCardsAndPaysTheirRecycleValue()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		// The recycle value must be read before the salvage, since RecycleValue looks up the card
		// and it is gone afterwards.
		int sp = Managers.Player.SalvagePoints + RecycleValue(9);
		Assert.True(GameHost.Call<SalvageCardResponse>(cb => deck.SalvageCard(9, cb)).Response.Result);
		Assert.Equal("9", GameHost.Server.LastForm("salvageUnit")["unit_index"]);
		Assert.Null(deck.GetCard(9));
		Assert.Equal(sp, Managers.Player.SalvagePoints);

		sp += RecycleValue(6) + RecycleValue(10);
		Assert.True(GameHost.Call<SalvageCardResponse>(cb => deck.SalvageCards(new[] { 6, 10 }, cb)).Response.Result);
		// Several units go out together as a JSON list in one salvageUnitList request.
		Assert.Equal("[6,10]", GameHost.Server.LastForm("salvageUnitList")["units"]);
		Assert.Null(deck.GetCard(6));
		Assert.Null(deck.GetCard(10));
		Assert.Equal(sp, Managers.Player.SalvagePoints);
	}

	[Fact]
	public void RecyclePopup_ShowsTheSumOfTheUnitsRecycleValues()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		// The prefab gets a salvage-points text and a card scroller; Init with units 6 and 7 shows
		// their recycle values summed with a leading plus.
		ConfirmRecyclePopup popup = Managers.Popup.Load<ConfirmRecyclePopup>(Prefab<ConfirmRecyclePopup>(p =>
		{
			p.SalvagePointsText = Part<TextMeshPro>(p, "SalvagePoints");
			p.CardScroller = Part(p.transform, "CardScroller", typeof(CardScrollerViewNew), typeof(RectTransform)).GetComponent<CardScrollerViewNew>();
		})).Init(new List<ServiceDeckCardData> { deck.GetCard(6), deck.GetCard(7) });
		Assert.Equal("+" + (RecycleValue(6) + RecycleValue(7)), popup.SalvagePointsText.text);
	}

	[Fact]
	public void FuseCard_SendsFusionAndComponentsAndReplacesThemWithTheFusedUnit()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		Assert.True(deck.IsFusionAvailable(deck.GetCard(7)));
		// Fusion 1 takes units 7 and 8, and both are replaced by one unit whose index comes in the
		// reply.
		var r = GameHost.Call<FuseCardResponse>(cb => deck.FuseCard(1, 7, 8, cb));
		Assert.True(r.Response.Result);
		var form = GameHost.Server.LastForm("startFusion");
		Assert.Equal("1", form["fusion_id"]);
		Assert.Equal("[7,8]", form["components"]);
		Assert.Null(deck.GetCard(7));
		Assert.Null(deck.GetCard(8));
		Assert.NotNull(deck.GetCard(r.FusedUnitIndex));
	}

	[Fact]
	public void FuseCardAndWaitForResponse_ResumesTheCallerAfterTheReply()
	{
		GameHost.Boot();
		int sent = GameHost.Sent("startFusion");
		var steps = new List<string>();
		// Steps record the order: the reply callback must run before the caller's coroutine
		// resumes.
		Managers.Deck.StartCoroutine(FuseFromCaller(steps));
		GameHost.RunUntil(() => steps.Contains("resumed"), "caller not resumed");
		Assert.Equal(new[] { "reply", "resumed" }, steps);
		Assert.Equal(sent + 1, GameHost.Sent("startFusion"));
	}

	[Fact]
	public void Fusion_NeedsAFusionReadyCopyOfTheSameCardAndLevelInAnotherUnit()
	{
		GameHost.Boot();
		DeckManager deck = Managers.Deck;
		// Units 7 and 8 form a valid pair; a unit cannot fuse with itself, 7 and 9 do not match,
		// unit 10 is not ready and a commander never qualifies.
		Assert.True(deck.IsValidFusion(deck.GetCard(7), deck.GetCard(8)));
		Assert.False(deck.IsValidFusion(deck.GetCard(7), deck.GetCard(7)));
		Assert.False(deck.IsValidFusion(deck.GetCard(7), deck.GetCard(9)));
		Assert.False(deck.IsFusionAvailable(deck.GetCard(10)));
		Assert.False(deck.IsFusionAvailable(deck.GetCommander(1001)));
	}

	[Fact]
	public void BuyLeader_TapOnAnUnownedLeaderSendsBuyHeroSelectsItAndClosingSavesIt()
	{
		GameHost.Boot();
		LeaderSelectPopup popup = OpenLeaderPopup();
		Leader(popup, 1003).OnClick();
		GameHost.RunUntil(() => Messages().Contains("You got a new hero!"), "no message");
		GameHost.Run(10);
		Assert.Equal("1003", GameHost.Server.LastForm("buyHero")["hero_id"]);
		Assert.Equal(1003, popup.Leaders.SelectedLeader.model.ID);
		Assert.True(popup.IsVisible);
		var bought = Managers.Deck.GetCommander(1003);
		Assert.True(bought.IsUnlocked);
		// Closing the popup saves the commander; the reply replaces the commander object, which is
		// what the wait detects.
		popup.Hide();
		GameHost.RunUntil(() => Managers.Deck.GetCommander(1003) != bought, "no reply to the save");
		Assert.Equal("1003", GameHost.Server.LastForm("setDeckCommander")["commander_id"]);
		Assert.Equal(1003, Managers.Deck.CurrentDeckCommander.CardID);
		Assert.True(Managers.Deck.GetCommander(1003).IsUnlocked);
		// A later deck save keeps 1003 as commander and still unlocked.
		GameHost.Call<SetDeckResponse>(cb => Managers.Deck.SaveDeck(Managers.Deck.CurrentDeckID, cb));
		Assert.Equal(1003, Managers.Deck.CurrentDeckCommander.CardID);
		Assert.True(Managers.Deck.GetCommander(1003).IsUnlocked);
	}

	[Fact]
	public void BuyLeader_AnOwnedLeaderIsOnlySelectedAndTooFewCoinsSendNothing()
	{
		GameHost.Boot();
		LeaderSelectPopup popup = OpenLeaderPopup();
		Leader(popup, 1002).OnClick();
		Assert.Equal(1002, Managers.Deck.CurrentDeckCommander.CardID);
		// The lowered balance goes through UpdateUserData so the purchase check sees 1000 coins.
		Managers.Player.UserData.SoftCurrency = 1000;
		Managers.Player.UpdateUserData(Managers.Player.UserData);
		Leader(popup, 1003).OnClick();
		GameHost.Run(10);
		Assert.Equal(new[] { "Not enough coins to get this hero." }, Messages());
		Assert.Equal(1002, Managers.Deck.CurrentDeckCommander.CardID);
		// Too few coins stop the purchase before any buyHero, and the selection stays on 1002.
		Assert.Equal(0, GameHost.Sent("buyHero"));
	}

	static int[] DeckUnits()
	{
		return Managers.Deck.CurrentDeckCards.Select(c => c.UnitIndex).OrderBy(i => i).ToArray();
	}

	static int RecycleValue(int unitIndex)
	{
		var card = Managers.Deck.GetCard(unitIndex);
		return Managers.Card.GetCardRecycleValue(card.BaseCard.Rarity, card.Level);
	}


	// The leader popup as the deck screen opens it, from its prefab and the leader card prefab its list copies.
	static LeaderSelectPopup OpenLeaderPopup()
	{
		// Both prefabs are registered under their resource paths before the popup is loaded.
		Resources.Provide("Prefabs/LeaderCard", Prefab<LeaderCard>(Fill));
		Resources.Provide("Prefabs/Popups/LeaderSelectPopup", Prefab<LeaderSelectPopup>(p =>
		{
			// Three skill slots, each with an icon, a modifier and title and body texts.
			p.Skills = Enumerable.Range(0, 3).Select(i => Part<Transform>(p, "Skill" + i)).Select(t =>
			{
				Part<tk2dSprite>(t, "Icon"); Part<Transform>(t, "Modifier"); Part<TMPro.TextMeshPro>(t, "TitleText"); Part<TMPro.TextMeshPro>(t, "BodyText");
				return t.gameObject;
			}).ToArray();
			Fill(p);
		}));
		LeaderSelectPopup popup = Managers.Popup.Load<LeaderSelectPopup>().Init();
		popup.DontDestroyOnHide = true;
		popup.Show();
		// Tests go on only once the show has finished and the popup is Visible.
		GameHost.RunUntil(() => popup.State == Popup.TState.Visible, "leader popup not shown");
		return popup;
	}

	static LeaderCard Leader(LeaderSelectPopup popup, int id)
	{
		// Single fails the test unless exactly one card in the list has that id.
		return popup.Leaders.GetComponentsInChildren<LeaderCard>().Single(c => c.model.ID == id);
	}

	static string[] Messages()
	{
		return UnityEngine.Object.FindObjectsOfType<MessagePopup>().Select(m => m.Message.text).ToArray();
	}

	static IEnumerator FuseFromCaller(List<string> steps)
	{
		// Yielding the nested coroutine holds this one until FuseCardAndWaitForResponse ends, so
		// "resumed" can only follow it.
		yield return Managers.Deck.StartCoroutine(Managers.Deck.FuseCardAndWaitForResponse(1, 7, 8, r => steps.Add("reply")));
		steps.Add("resumed");
	}
}
