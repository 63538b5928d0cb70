/*
 * Holds the player's card inventory and commander list and edits deck membership locally by
 * setting each card's DeckID, where 0 means no deck, and clearing SlotID to -1 on removal. Startup
 * creates the inventory and rarity counts, loads cards from the last initialization response and
 * deck size limits from config, then selects deck 1, the only deck the editing methods accept.
 * OnAPIResponse replaces the inventory or commanders when a response carries them, and changes are
 * announced through the DECK_UPDATED and CARD_INVENTORY_UPDATED events. Local deck edits reach the
 * server only through SaveDeck or SaveDeckCommander; the other service methods just start
 * coroutines that hand the callbacks on.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

[AddComponentMenu("Tyrant/Managers/Deck Manager")]
public class DeckManager : GameManager {
	/// <summary>
	/// Set by UpdateCommanders to a commander that became unlocked since the previous list; never
	/// cleared here.
	/// </summary>
	public int UnlockedCommanderID;
	public int MinDeckCards { get; private set; }
	public int MaxDeckCards { get; private set; }
	public int MaxDecks { get; private set; }
	public List<ServiceDeckCardData> Inventory { get; private set; }
	public List<ServiceDeckCommanderData> Commanders { get; private set; }
	public int CurrentDeckID { get; private set; }
	/// <summary>
	/// Recomputed on every access by scanning the whole inventory.
	/// </summary>
	public List<ServiceDeckCardData> CurrentDeckCards {
		get { return GetCardsInDeck(CurrentDeckID); }
	}
	public ServiceDeckCommanderData CurrentDeckCommander {
		get { return GetDeckCommander(CurrentDeckID); }
	}
	public int UniqueCardCount { get; private set; }
	/// <summary>
	/// Index i holds the count for rarity i + 1, so five entries cover rarities 1 to 5.
	/// </summary>
	public List<int> CardCountsByRarity { get; private set; }

	public override void Startup() {
		Inventory = new List<ServiceDeckCardData>();
		// Must exist before OnInitialDataUpdated, since UpdateInventory fills the counts only when
		// the list is not null.
		CardCountsByRarity = new List<int>() {0, 0, 0, 0, 0};
		// Reads the initialization response and player config, so those managers need their data
		// before Startup.
		OnInitialDataUpdated();
		_status = TManagerStatus.Started;
		CurrentDeckID = 1; // default
	}

	/// <summary>
	/// Conform to the new TManager abstract
	/// </summary>
	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}
	#region API interface
	/// <summary>
	/// Processes API JSON response and update player data
	/// </summary>
	public override void OnAPIResponse(JSONObject response) {
		if (response.HasField("user_units")) {
			UpdateInventory(response.ToJSONList<ServiceDeckCardData>("user_units"));
		}

		if (response.HasField("user_heroes")) {
			UpdateCommanders(response.ToJSONList<ServiceDeckCommanderData>("user_heroes"));
		}
	}

	private void OnInitialDataUpdated() {
		var initData = Managers.Initialization.LastResponse;
		UpdateInventory(initData.Cards);

		MinDeckCards = Managers.Player.ConfigData.MinimumDeckSizeRequirement;
		MaxDeckCards = Managers.Player.ConfigData.MaximumDeckSizeRequirement;
	}
	#endregion

	#region Inventory
	public List<ServiceDeckCardData> GetCardsWithoutDeck() {
		// Unassigned regular cards: DeckID 0, excluding commanders and upgrade boosts.
		return Inventory.Where(x => x.DeckID == 0 && !x.IsCommander && !x.IsUpgradeBoost).ToList();
	}

	public List<ServiceDeckCommanderData> GetCommanders() {
		return Commanders;
	}

	public ServiceDeckCommanderData GetCommander(int CardID) {
		// Needs Commanders to have been set by UpdateCommanders; gives null when no commander has
		// that CardID.
		return Commanders.FirstOrDefault(x => x.CardID == CardID);
	}

	public List<ServiceDeckCommanderData> GetUnlockedCommanders() {
		return Commanders.Where(x => x.IsUnlocked).ToList();
	}

	public List<ServiceDeckCardData> GetCardsInInventory() {
		return new List<ServiceDeckCardData>(Inventory.Where(x => !x.IsCommander && !x.IsUpgradeBoost));
	}

	public List<ServiceDeckCardData> GetUpgradeBoostsInInventory() {
		return new List<ServiceDeckCardData>(Inventory.Where(x => x.IsUpgradeBoost));
	}

	public bool IsCardInDeck(int unit_index) {
		ServiceDeckCardData card = GetCard(unit_index);
		return card.DeckID != 0;
	}

	public bool IsCardInDeck(ServiceDeckCardData data) {
		return data.DeckID != 0;
	}
	
	/// <summary>
	/// Needs a second inventory unit with the same CardID and Level but a different UnitIndex: two
	/// level-2 copies of card 40 at unit indexes 7 and 8 qualify.
	/// </summary>
	public bool IsFusionAvailable(ServiceCardData card) {
		if (card.IsCommander || !Managers.Card.IsFusionReady(card))
			return false;

		return Inventory.Exists(x => x.CardID == card.CardID &&
			x.Level == card.Level &&
			x.UnitIndex != card.UnitIndex);
	}

	/// <summary>
	/// Only card1 is checked for commander status and fusion readiness; the pair must share card
	/// and level but be different units.
	/// </summary>
	public bool IsValidFusion(ServiceCardData card1, ServiceCardData card2) {
		if (card1.IsCommander || !Managers.Card.IsFusionReady(card1))
			return false;

		return card1.CardID == card2.CardID &&
			card1.Level == card2.Level &&
			card1.UnitIndex != card2.UnitIndex;
	}

	public int getNumDeckCards(int deckID) {
		// Unlike the two counts below, upgrade boosts assigned to the deck are included.
		return Inventory.Count(x => x.DeckID == deckID && !x.IsCommander);
	}

	public int getNumCardsWithoutDeck() {
		return Inventory.Count(x => x.DeckID == 0 && !x.IsCommander && !x.IsUpgradeBoost);
	}

	public int getNumInventoryCards() {
		return Inventory.Count(x => !x.IsCommander && !x.IsUpgradeBoost);
	}

	public ServiceDeckCardData AddCardToDeck(int deckID, int unit_index) {
		return AddCardToDeck(deckID, GetCard(unit_index));
	}

	/// <summary>
	/// Only deck 1 is accepted and commanders are rejected; the change is local until SaveDeck.
	/// </summary>
	public ServiceDeckCardData AddCardToDeck(int deckID, ServiceDeckCardData cardData) {
		if (deckID != 1) {
			Debug.LogError("invalid deck id: " + deckID);
			return null;
		}

		if (cardData.IsCommander) {
			Debug.LogError("Can't add Commander card. Use SetDeckCommander instead");
			return null;
		}

		cardData.DeckID = deckID;
		Messenger.Broadcast("DECK_UPDATED");
		return cardData;
	}
	
	/// <summary>
	/// The list holds unit indexes, looked up with GetCard. Every card currently in the deck is
	/// cleared before the listed units are assigned, and an over-long list is refused with an
	/// on-screen message before anything changes.
	/// </summary>
	public bool SetDeck(int deckID, List<int> cardIDs) {
		if (deckID != 1) {
			Debug.LogError("invalid deck id: " + deckID);
			return false;
		}

		// ensures not more than max cards were provided
		int numCards = cardIDs.Count();
		if (numCards > MaxDeckCards) {
			Managers.Screen.Say("You can have at most " + MaxDeckCards + " units in your squad.");
			return false;
		}

		// removes cards from deck
		foreach (ServiceDeckCardData cardData in CurrentDeckCards) {
			if (cardData.IsCommander) {
				Debug.LogError("Can't add Commander card. Use SetDeckCommander instead");
				return false;
			}
			cardData.DeckID = 0;
			cardData.SlotID = -1;
		}

		// assign cards to deck
		foreach (int unit_index in cardIDs) {
			var cardData = GetCard(unit_index);
			if (cardData.IsCommander) {
				Debug.LogError("Can't add Commander card. Use SetDeckCommander instead");
				return false;
			}

			cardData.DeckID = deckID;
		}
		Messenger.Broadcast("DECK_UPDATED");
		return true;
	}

	/// <summary>
	/// Choosing the current commander again only logs a warning and still returns true without
	/// raising DECK_UPDATED.
	/// </summary>
	public bool SetDeckCommander(int deckID, int CardID) {
		var newCommanderData = GetCommander(CardID);
		if (newCommanderData == null) {
			Debug.LogError("Invalid cardID: " + CardID);
			return false;
		}
		if (!newCommanderData.IsCommander) {
			Debug.LogError("Not a Commander card: " + newCommanderData);
			return false;
		}

		// remove the old Commander card
		var oldCommanderData = GetDeckCommander(deckID);
		if (oldCommanderData != null && (oldCommanderData == newCommanderData)) {
			Debug.LogWarning("New Commander is the same as old Commander");
		}
		else {
			if (oldCommanderData) {
				oldCommanderData.DeckID = 0;
				newCommanderData.SlotID = -1;
			}

			newCommanderData.DeckID = deckID;
			Messenger.Broadcast("DECK_UPDATED");
		}
		return true;
	}

	/// <summary>
	/// Returns null without changes for an unknown index, a commander or a card in no deck;
	/// otherwise clears the deck fields and returns the card.
	/// </summary>
	public ServiceDeckCardData RemoveCardFromDeck(int unitIndex) {
		var cardData = GetCard(unitIndex);
		if (cardData == null) {
			Debug.LogError("Invalid unitIndex: " + unitIndex);
			return null;
		}
		if (cardData.IsCommander) {
			Debug.LogError("Can't remove. Deck must have a Commander card");
			return null;
		}

		int deck_id = cardData.DeckID;
		if (deck_id == 0) {
			return null;
		}

		cardData.DeckID = 0;
		cardData.SlotID = -1;
		
		Messenger.Broadcast("DECK_UPDATED");

		return cardData;
	}

	/// <summary>
	/// Clears deck membership before dropping the unit from the inventory, so both deck and
	/// inventory listeners are notified.
	/// </summary>
	public void RemoveCard(int unit_index) {
		var card = GetCard(unit_index);

		if (card == null)
			return;
		if (card.DeckID > 0) {
			RemoveCardFromDeck(unit_index);
			Messenger.Broadcast("DECK_UPDATED");
		}
		if (Inventory.Contains(card)) {
			Inventory.Remove(card);
			Messenger.Broadcast("CARD_INVENTORY_UPDATED");
		}
	}

	public ServiceDeckCardData GetCard(int unit_index) {
		// First unit with that UnitIndex, or null.
		var card = Inventory.FirstOrDefault(c => c.UnitIndex == unit_index);
		return card;
	}

	public List<ServiceDeckCardData> GetCardsInDeck(int deck_id) {
		var cards = new List<ServiceDeckCardData>();
		foreach (ServiceDeckCardData c in Inventory) {
			if (c.DeckID == deck_id) {
				cards.Add(c);
			}
		}
		return cards;
	}

	public ServiceDeckCommanderData GetDeckCommander(int deck_id) {
		foreach (ServiceDeckCommanderData c in Commanders) {
			if (c.DeckID == deck_id)
				return c;
		}
		return null;
	}

	public List<ServiceDeckCardData> GetNewCards() {
		return Inventory.Where(c => c.IsNew).ToList();
	}

	/// <summary>
	/// Matches by CardID, so when several units share a card only the first is returned.
	/// </summary>
	public ServiceDeckCardData GetCardInInventory(int CardID) {
		foreach (var card in Inventory) {
			if (card.CardID == CardID)
				return card;
		}
		return null;
	}
	#endregion

	#region Inventory Update
	public void UpdateInventory(List<ServiceDeckCardData> cards) {
		// Stores the given list itself, so later changes to it show up in Inventory.
		Inventory = cards;
		// Counts distinct cards: three units of card 40 and one of card 41 give 2.
		UniqueCardCount = Inventory.Select(x => x.CardID).Distinct().Count();

		if (CardCountsByRarity != null) {
			for (int i = 0; i < 5; ++i) {
				// Rarities outside 1 to 5 are not counted in any slot.
				CardCountsByRarity[i] = Inventory.Where(x => x.BaseCard.Rarity == i + 1).Count();
			}
		}

		Messenger.Broadcast("CARD_INVENTORY_UPDATED");
	}

	public void UpdateCommanders(List<ServiceDeckCommanderData> commanders) {
		if (Commanders != null) {
			// Compares against the old list before it is replaced; the first commander unlocked
			// now but not unlocked before becomes UnlockedCommanderID. Skipped on the first call,
			// when Commanders is still null.
			var unlockedCommanders = commanders.FindAll(x => x.IsUnlocked);
			foreach (var commander in unlockedCommanders) {
				if (!Commanders.Exists(x => (x.CardID == commander.CardID && x.IsUnlocked))) {
					UnlockedCommanderID = commander.CardID;
					break;
				}
			}
		}
		Commanders = commanders;
		Messenger.Broadcast("CARD_INVENTORY_UPDATED");
	}
	#endregion

	#region API Service Calls
	public void GetAutoDeck(Action<AutoDeckResponse> callback) {
		StartCoroutine(Service.GetAutoDeck(callback));
	}

	public void SaveDeck(int deckID, Action<SetDeckResponse> callback) {

		// Sends the unit indexes of the cards in CurrentDeckID with the deck commander's CardID,
		// so a commander must be assigned first.
		List<int> unitIndicies = new List<int>(CurrentDeckCards.Select(x => x.UnitIndex));
		StartCoroutine(Service.SetDeckCards(deckID, CurrentDeckCommander.CardID, unitIndicies, callback));
	}

	public void SaveDeckCommander(int deckID, Action<SetDeckResponse> callback = null) {
		StartCoroutine(Service.SetDeckCommander(deckID, CurrentDeckCommander.CardID, callback));
	}

	public void UpgradeCard(int cardIndex, Action<UpgradeCardResponse> callback) {
		StartCoroutine(Service.UpgradeCard(cardIndex, callback));
	}

	public void UpgradeCard(int cardIndex, int targetLevel, Action<UpgradeCardResponse> callback) {
		StartCoroutine(Service.UpgradeCard(cardIndex, targetLevel, callback));
	}

	public void SalvageCard(int cardIndex, Action<SalvageCardResponse> callback) {
		StartCoroutine(Service.SalvageCard(cardIndex, callback));
	}

	public void SalvageCards(int[] cardIndices, Action<SalvageCardResponse> callback) {
		StartCoroutine(Service.SalvageCards(cardIndices, callback));
	}

	public void FuseCard(int fusionID, int cardIndex1, int cardIndex2, Action<FuseCardResponse> callback) {
		StartCoroutine(Service.FuseCard(fusionID, cardIndex1, cardIndex2, callback));
	}

	/// <summary>
	/// Yields on the service coroutine so a caller can wait until the request has finished.
	/// </summary>
	public IEnumerator FuseCardAndWaitForResponse(int fusionID, int cardIndex1, int cardIndex2, Action<FuseCardResponse> callback) {
		yield return StartCoroutine(Service.FuseCard(fusionID, cardIndex1, cardIndex2, callback));
	}

	public void UnlockCommander(int CardID, Action<UnlockCommanderResponse> callback) {
		StartCoroutine(Service.UnlockCommander(CardID, callback));
	}

	public void TutorialGiveUpgradeCard(Action<TutorialGiveUpgradeCardResponse> callback) {
		StartCoroutine(Service.TutorialGiveUpgradeCard(callback));
	}

	public void SetStartingCommander(int cardID) {
		// Kept only in local PlayerPrefs; GetStartingCommanderID returns 0 when it was never set.
		PlayerPrefs.SetInt("starting_commander", cardID);
	}

	public int GetStartingCommanderID() {
		return PlayerPrefs.GetInt("starting_commander", 0);
	}
	#endregion
}
