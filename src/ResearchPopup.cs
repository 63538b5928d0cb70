/*
 * A research screen where the player drags two cards from a scrolling library into two slots and
 * then starts a combo research. The library holds one card per card ID, taken from the inventory.
 * OnDeckDragEnd decides which slot a dropped card goes to and checks the combo, then runs the
 * MoveCardToSlot coroutine. Pressing a card in a slot and letting go sends it back through
 * MoveCardToLibrary. Whether a slot is filled is known only from whether Card1 or Card2 is active.
 * After each move, UpdateDisplay reorders the library, colours the tubes and shows the research
 * time and buttons, and tutorial actions can limit which card the library offers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using CardBabies.Data;

public class ResearchPopup : Popup {
	public tk2dCameraAnchor CloseButtonAnchor;
	public Transform TopPanel;
	public Transform BottomPanel;
	public GameObject ResearchButton;
	public GameObject DisabledResearchButton;
	public CardScrollerViewNew LibraryNew;
	public GameObject CardSlot1;
	public Animator CardSlotAnimator1;
	public CardViewFull Card1;
	public CardViewFull ReplacedCard1;
	public tk2dSprite[] TubeLiquid1;
	public GameObject CardSlot2;
	public Animator CardSlotAnimator2;
	public CardViewFull Card2;
	public CardViewFull ReplacedCard2;
	public tk2dSprite[] TubeLiquid2;
	public TextMeshPro ResearchTimeText;
	public GameObject TextGlow;
	public GameObject CloseButton;
	public GameObject CardFilterPopupPrefab;

	/// <summary>
	/// Loaded once in Awake and kept alive when hidden. Its chosen filter is written straight back
	/// to LibraryNew.CardFilter.
	/// </summary>
	CardFilterPopup _filterPopup;

	/// <summary>
	/// Stays null outside the tutorial; the tagResearchCards action fills it. While it is set,
	/// UpdateDisplay offers entry 0 when both slots are empty and entry 1 otherwise, so it needs at
	/// least two entries.
	/// </summary>
	private List<int> tutorialResearchCardUnitIndices;

	/// <summary>
	/// StartResearch calls this with the popup, the card IDs in slot 1 and slot 2, and Index.
	/// </summary>
	public Action<ResearchPopup, int, int, int> _OnStartResearch;

	/// <summary>
	/// Slot occupancy has no separate flag: MoveCardToSlot activates the slot card and
	/// MoveCardToLibrary deactivates it.
	/// </summary>
	private CardView cardInSlot1 { get { return Card1.gameObject.activeSelf ? Card1 : null; } }
	private CardView cardInSlot2 { get { return Card2.gameObject.activeSelf ? Card2 : null; } }

	public int Index { get; set; }

	void Awake() {
		// Both slot cards share the same handlers, which tell the slots apart by comparing the
		// pressed item's CardViewFull with Card1 and Card2.
		Card1.GetComponent<tk2dUIItem>().OnDownUIItem += OnSlotCardDown;
		Card2.GetComponent<tk2dUIItem>().OnDownUIItem += OnSlotCardDown;
		Card1.GetComponent<tk2dUIItem>().OnReleaseUIItem += OnSlotCardRelease;
		Card2.GetComponent<tk2dUIItem>().OnReleaseUIItem += OnSlotCardRelease;

		_filterPopup = Managers.Popup.Load<CardFilterPopup>(CardFilterPopupPrefab);
		_filterPopup.DontDestroyOnHide = true;
		_filterPopup.SetOnAction(filter => LibraryNew.CardFilter = filter);

		LibraryNew.OnCardDragEnd = OnDeckDragEnd;

		// Matched by RemoveListener in OnDestroy, so the messenger stops calling a destroyed
		// popup.
		Messenger<TutorialAction>.AddListener("TUTORIAL_ACTION", OnTutorialAction);
	}

	void OnDestroy() {
		Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
	}

	public ResearchPopup Init() {
		base.Init();
		this.PopAnimation = TPopAnimation.Custom;

		this.ShowSound = "UI/cardbabies_swipe";
		this.HideSound = "UI/cardbabies_swipe";

		// Both slots and both ghost cards start hidden, so every Init begins with empty slots.
		this.Card1.gameObject.SetActive(false);
		this.ReplacedCard1.gameObject.SetActive(false);
		this.Card2.gameObject.SetActive(false);
		this.ReplacedCard2.gameObject.SetActive(false);

		// Sorting by level first and then grouping keeps the highest-level copy of each card ID,
		// because GroupBy keeps the source order inside each group. For example, copies of one ID
		// at levels 1 and 3 leave only the level 3 copy.
		List<ServiceDeckCardData> initCards = Managers.Deck.GetCardsInInventory()
			.OrderByDescending(x => x.Level)
			.GroupBy(x => x.CardID)
			.Select(x => x.First())
			.ToList();

        this.LibraryNew.Init(initCards);
		this.LibraryNew.InfoPopup.ShowComboCount = false;
		this.LibraryNew.InfoPopup.ShowLevel = false;

		this.LibraryNew.OnCardDragEnd = OnDeckDragEnd;

		this.UpdateDisplay();
		return this;
	}

	void OnTutorialAction(TutorialAction action) {
		switch(action.Name) {
			case "tagResearchCards":
				tutorialResearchCardUnitIndices = new List<int>();
				
				// The argument is looked up under "Commander" plus the starting commander ID and
				// holds comma-separated card IDs. Each ID must parse as an int and must exist in
				// the inventory, because the result of Find is used directly.
				string[] commanderCards = action.Args["Commander" + Managers.Deck.GetStartingCommanderID()].Split(',');

				foreach(string card in commanderCards) {
					int cardID = int.Parse(card);
					tutorialResearchCardUnitIndices.Add(Managers.Deck.GetCardsInInventory().Find(x => x.CardID == cardID).UnitIndex);
				}

				UpdateDisplay();

				// Highlights the library child named "Card 0", the same child the select
				// coroutines later take.
				Managers.Tutorial.SetHighlightable(LibraryNew.transform.FindChild("Card 0").gameObject);

				Managers.Tutorial.EventTriggered("researchCardsTagged");
				break;
			case "selectResearchCard1":
				StartCoroutine(OnTutorialResearchSelectCard1());
				break;
			case "setResearchCard2Highlightable":
				Managers.Tutorial.SetHighlightable(LibraryNew.transform.FindChild("Card 0").gameObject);
				Managers.Tutorial.EventTriggered("researchCard2Highlightable");
				break;
			case "selectResearchCard2":
				StartCoroutine(OnTutorialResearchSelectCard2());
				break;
		}
	}

	/// <summary>
	/// Activates Card1, then copies library card 0 into slot 1 without replacing anything and
	/// removes it from the library. The 0.125 s wait matches the animation length MoveCardToSlot
	/// uses when not replacing, so the tutorial event fires after the card has landed.
	/// </summary>
	IEnumerator OnTutorialResearchSelectCard1() {
		Card1.gameObject.SetActive(true);

		CardViewFull selectedCard = LibraryNew.transform.FindChild("Card 0").GetComponent<CardViewFull>();

		StartCoroutine(MoveCardToSlot(selectedCard, 1, false));

		LibraryNew.Remove(0);

		yield return new WaitForSeconds(0.125f);

		Managers.Tutorial.EventTriggered("researchCard1Selected");
	}

	IEnumerator OnTutorialResearchSelectCard2() {
		Card2.gameObject.SetActive(true);

		CardViewFull selectedCard = LibraryNew.transform.FindChild("Card 0").GetComponent<CardViewFull>();

		StartCoroutine(MoveCardToSlot(selectedCard, 2, false));

		LibraryNew.Remove(0);

		yield return new WaitForSeconds(0.125f);

		Managers.Tutorial.EventTriggered("researchCard2Selected");
	}

	public override AbstractGoTween PopInAnimation() {
		// The panels start off screen. Over 0.2 s they overshoot to y -0.25 and +0.25, then settle
		// at 0 in the next 0.1 s, for 0.3 s in total.
		TopPanel.localPosition = new Vector3(0, 4.5f, 0);
		BottomPanel.localPosition = new Vector3(0, -3.5f, 0);

		GoTweenFlow flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		GoTween topTween1 = new GoTween(
			TopPanel,
			0.2f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, -0.25f), false)
			.setEaseType(GoEaseType.BackIn)
			);

		GoTween topTween2 = new GoTween(
			TopPanel,
			0.1f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, 0), false)
			.setEaseType(GoEaseType.BackOut)
			);

		flow.insert(0, topTween1).insert(0.2f, topTween2);
		
		GoTween bottomTween1 = new GoTween(
			BottomPanel,
			0.2f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, 0.25f), false)
			.setEaseType(GoEaseType.BackIn)
			);

		GoTween bottomTween2 = new GoTween(
			BottomPanel,
			0.1f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, 0), false)
			.setEaseType(GoEaseType.BackOut)
			);

		flow.insert(0, bottomTween1).insert(0.2f, bottomTween2);

		return flow;
	}

	public override AbstractGoTween PopOutAnimation() {
		// The reverse of PopInAnimation: a 0.1 s nudge inward, then 0.2 s back out to the starting
		// positions used by PopInAnimation.
		GoTweenFlow flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		GoTween topTween1 = new GoTween(
			TopPanel,
			0.1f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, -0.25f), false)
			.setEaseType(GoEaseType.BackOut)
			);

		GoTween topTween2 = new GoTween(
			TopPanel,
			0.2f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, 4.5f), false)
			.setEaseType(GoEaseType.BackIn)
			);

		flow.insert(0, topTween1).insert(0.1f, topTween2);
		
		GoTween bottomTween1 = new GoTween(
			BottomPanel,
			0.1f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, 0.25f), false)
			.setEaseType(GoEaseType.BackOut)
			);

		GoTween bottomTween2 = new GoTween(
			BottomPanel,
			0.2f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, -3.5f), false)
			.setEaseType(GoEaseType.BackIn)
			);

		flow.insert(0, bottomTween1).insert(0.1f, bottomTween2);

		return flow;
	}

	public override void OnShow() {
		base.OnShow();
		// The close button's anchor follows whichever camera the popup manager is currently using.
		CloseButtonAnchor.AnchorCamera = Managers.Popup.CurrentCamera;
	}

	public override void OnHide() {
		base.OnHide();

		// The exit analytics event is sent only when both slots hold a card.
		if (this.cardInSlot1 != null && this.cardInSlot2 != null) {
			trackNavAction(this.cardInSlot1.cardID, this.cardInSlot2.cardID, "exit");
		}
	}

	public void SetOnStartResearch(Action<ResearchPopup, int, int, int> callback) {
		_OnStartResearch = callback;
	}

	public void StartResearch() {
		if (cardInSlot1 == null || cardInSlot2 == null) {
			Managers.Popup.Message("Select two cards to combo.", null, null, 4);
		} else {
			// The popup hides before the callback runs. The start sound plays only when a callback
			// has been set.
			Hide();

			if (_OnStartResearch != null) {
				_OnStartResearch(this, cardInSlot1.cardID, cardInSlot2.cardID, this.Index);
				Managers.Audio.PlaySound("Research/cardbabies_start_research");
			}
		}
	}

	void ShowFilterPopup() {
		_filterPopup.Init(LibraryNew.CardFilter).Show();
	}

	void OnSlotCardDown(tk2dUIItem item) {
		// Pressing a slot card marks its slot as empty right away and turns on dragging. It also
		// lifts the card by 0.5 toward the camera (a relative move) and scales it to 1.1 over 0.05
		// s.
		if (item.GetComponent<CardViewFull>() == Card1) {
			CardSlotAnimator1.Play("Empty");
		}

		if (item.GetComponent<CardViewFull>() == Card2) {
			CardSlotAnimator2.Play("Empty");
		}

		item.GetComponent<tk2dUIDragItem>().enabled = true;

		Go.addTween(new GoTween(
			item.transform,
			0.05f,
			new GoTweenConfig()
			.position(new Vector3(0, 0, -0.5f), true)
			.scale(1.1f, false)
			));
	}

	void OnSlotCardRelease(tk2dUIItem item) {
		// Letting go always returns the card to the library, wherever it was dropped.
		item.GetComponent<tk2dUIDragItem>().enabled = false;
		StartCoroutine(MoveCardToLibrary(item.GetComponent<CardViewFull>()));
	}

	IEnumerator MoveCardToLibrary(CardViewFull card) {
		if (card == Card1) {
			CardSlotAnimator1.Play("Empty");
		}

		if (card == Card2) {
			CardSlotAnimator2.Play("Empty");
		}

		// The research info and the active button are cleared at once, before the card has left,
		// so research can't be started during the move.
		this.ResearchTimeText.text = string.Empty;
		this.TextGlow.SetActive(false);
		this.ResearchButton.SetActive(false);
		this.DisabledResearchButton.SetActive(true);

		this.IsTouchEnabled = false;

		card.transform.localScale = 1.2f * Vector3.one;
		card.transform.localPosition += new Vector3(0, 0, -0.5f);

		Go.addTween(new GoTween(
			card.transform,
			0.25f,
			new GoTweenConfig()
			.scale(1, false)
			.position(LibraryNew.transform.position + new Vector3(0, 0, -0.5f), false)
			.setEaseType(GoEaseType.BackIn)
			));

		// Matches the 0.25 s tween. Only after it ends does the card data go back into the library
		// and touch come back on.
		yield return new WaitForSeconds(0.25f);

		LibraryNew.Add(card.CardData);
		card.gameObject.SetActive(false);
		this.UpdateDisplay();

		this.IsTouchEnabled = true;
	}

	/// <summary>
	/// Returns true when the drop is accepted. A false return with no message means the card was
	/// dropped outside both slots.
	/// </summary>
	bool OnDeckDragEnd(CardScrollerViewNew scroller, int cardIndex, CardViewFull draggedCard) {
		bool bothCardsFilled = this.Card1.gameObject.activeSelf && this.Card2.gameObject.activeSelf;

		CardViewFull targetSlot = null;
		CardViewFull otherCard = null;

		if (this.ObjectIsOver(draggedCard.gameObject, CardSlot1)) {
			// If both slots are full, the slot that was hit is replaced. If only one is full, a
			// drop on the full slot goes to the empty one instead; for example, with Card1 filled,
			// a drop on slot 1 targets Card2. If both are empty, the slot that was hit is used.
			targetSlot = bothCardsFilled ? Card1 : this.Card1.gameObject.activeSelf ? Card2 : Card1;
		}

		else if (this.ObjectIsOver(draggedCard.gameObject, CardSlot2)) {
			targetSlot = bothCardsFilled ? Card2 : this.Card2.gameObject.activeSelf ? Card1 : Card2;
		}

		else {
			return false;
		}

		otherCard = targetSlot == Card1 ? Card2 : Card1;
		int slotNum = targetSlot == Card1 ? 1 : 2;

		// The combo is checked only when the drop would complete a pair. When both slots are full,
		// the drop replaces cards instead, so no check is made.
		if (!bothCardsFilled && otherCard.gameObject.activeSelf) {
			Combo combo = Managers.Combo.GetComboResult(draggedCard.CardData.CardID, otherCard.CardData.CardID);

			if (combo == null) {
				Managers.Popup.Message("No combo available with this card.", null, null, 4);
				return false;
			} else if (Managers.Combo.IsComboInInventory(combo)) {
				Managers.Popup.Message("This combo is already learned.", null, null, 4);
				return false;
			}
		}

		StartCoroutine(MoveCardToSlot(draggedCard, slotNum, bothCardsFilled));
		return true;
	}

	/// <summary>
	/// In replace mode, both cards already in the slots go back to the library. Afterwards only the
	/// new card remains, in slot slotNum, and the other slot is empty. Touch stays off until the
	/// coroutine ends.
	/// </summary>
	IEnumerator MoveCardToSlot(CardViewFull source, int slotNum, bool replace) {
		this.IsTouchEnabled = false;

		// Replacing waits 0.25 s so the return tweens, which are slower, finish before the cleanup
		// below.
		float animDuration = replace ? 0.25f : 0.125f;

		CardViewFull card = slotNum == 1 ? Card1 : Card2;
		CardViewFull otherCard = slotNum == 1 ? Card2 : Card1;
		CardViewFull replacedCard = slotNum == 1 ? ReplacedCard1 : ReplacedCard2;

		if (replace) {
			if (otherCard == Card1) {
				CardSlotAnimator1.Play("Empty");
			}

			if (otherCard == Card2) {
				CardSlotAnimator2.Play("Empty");
			}

			this.ResearchTimeText.text = string.Empty;
			this.TextGlow.SetActive(false);
			this.ResearchButton.SetActive(false);
			this.DisabledResearchButton.SetActive(true);

			replacedCard.initialize(card.CardData, CardView.CardStatus.offScreen);
			replacedCard.gameObject.SetActive(true);
			replacedCard.transform.localScale = Vector3.one * 1.1f;
			replacedCard.transform.localPosition = new Vector3(0, 0, -0.5f);

			Go.addTween(new GoTween(
				replacedCard.transform,
				0.25f,
				new GoTweenConfig()
				.position(LibraryNew.transform.position + new Vector3(0, 0, -0.6f), false)
				.setEaseType(GoEaseType.BackIn)
				.onComplete(a => {
					replacedCard.transform.localScale = Vector3.one;
				})
				));

			otherCard.transform.localScale = Vector3.one * 1.1f;
			// The z offsets -0.5, -0.6 and -0.7 stack the three moving cards at different depths
			// while they fly.
			otherCard.transform.localPosition = new Vector3(0, 0, -0.6f);

			Go.addTween(new GoTween(
				otherCard.transform,
				0.25f,
				new GoTweenConfig()
				.position(LibraryNew.transform.position + new Vector3(0, 0, -0.7f), false)
				.setEaseType(GoEaseType.BackIn)
				.onComplete(a => {
					otherCard.transform.localScale = Vector3.one;
				})
				));
		}

		card.initialize(source.CardData, CardView.CardStatus.offScreen);
		card.gameObject.SetActive(true);
		// The slot card starts exactly where the dragged library card is.
		card.transform.position = source.transform.position;
		card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, -0.5f);
		// Matches the card's world size to the source. For example, if the source's world scale is
		// 0.5 and the card's is 1.0, the local scale is halved before the tween brings it back to
		// 1.
		card.transform.localScale *= source.transform.lossyScale.x / card.transform.lossyScale.x;

		Go.addTween(new GoTween(
			card.transform,
			0.125f,
			new GoTweenConfig()
			.localPosition(new Vector3(0, 0, -0.5f))
			.scale(1)
			.setEaseType(GoEaseType.BackOut)
			));

		yield return new WaitForSeconds(animDuration);

		// Resets the lifted z of -0.5 once the card has landed.
		card.transform.localPosition = new Vector3(0, 0, 0);

		if (replace) {
			replacedCard.transform.localScale = Vector3.one;
			replacedCard.transform.localPosition = Vector3.zero;
			// The returned cards' data goes back into the library only after their tweens end,
			// then the ghost and the other slot card are hidden.
			LibraryNew.Add(replacedCard.CardData);
			replacedCard.gameObject.SetActive(false);

			otherCard.transform.localScale = Vector3.one;
			otherCard.transform.localPosition = Vector3.zero;
			LibraryNew.Add(otherCard.CardData);
			otherCard.gameObject.SetActive(false);
		}

		this.UpdateDisplay();
		this.IsTouchEnabled = true;
	}

	/// <summary>
	/// Checks only obj's pivot point. Expand grows the box's size by 2 along z, so it reaches 1
	/// unit further in front of and behind the slot, and depth differences don't matter. A
	/// container without a BoxCollider is never hit.
	/// </summary>
	bool ObjectIsOver(GameObject obj, GameObject container) {
		var box = container.GetComponent<BoxCollider>();
		if (box == null) {
			return false;
		}

		var b = box.bounds;
		b.Expand(new Vector3(0, 0, 2));

		return b.Contains(obj.transform.position);
	}

	private void UpdateDisplay() {
		// In the tutorial, the library is sorted with a list of one allowed card, chosen by how
		// many slots are filled.
		if (tutorialResearchCardUnitIndices != null) {
			List<int> availableCardUnitIndices = new List<int>();

			if (this.cardInSlot1 == null && this.cardInSlot2 == null) {
				availableCardUnitIndices.Add(tutorialResearchCardUnitIndices[0]);
			} else {
				availableCardUnitIndices.Add(tutorialResearchCardUnitIndices[1]);
			}

			this.LibraryNew.SortCardsByComboAvailability(cardInSlot1, cardInSlot2, availableCardUnitIndices);
		} else {
			this.LibraryNew.SortCardsByComboAvailability(cardInSlot1, cardInSlot2);
		}

		if (this.cardInSlot1 != null) {
			// The tube liquid takes the card's rarity colour, lightened by 0.2 on red, green and
			// blue, with alpha unchanged.
			Color tubeColor = Managers.Card.getRarityColor(this.Card1.cardRarity) + new Color(0.2f, 0.2f, 0.2f, 0);

			foreach(var tube in TubeLiquid1) {
				tube.color = tubeColor;
			}

			CardSlotAnimator1.Play("Filled");
		} else {
			CardSlotAnimator1.Play("Empty");
		}

		if (this.cardInSlot2 != null) {
			Color tubeColor = Managers.Card.getRarityColor(this.Card2.cardRarity) + new Color(0.2f, 0.2f, 0.2f, 0);

			foreach(var tube in TubeLiquid2) {
				tube.color = tubeColor;
			}

			CardSlotAnimator2.Play("Filled");
		} else {
			CardSlotAnimator2.Play("Empty");
		}

		if (this.cardInSlot1 == null || this.cardInSlot2 == null) {
			this.ResearchTimeText.text = string.Empty;
			this.TextGlow.SetActive(false);
			this.ResearchButton.SetActive(false);
			this.DisabledResearchButton.SetActive(true);
		} else {

            // With both slots full, the library is sorted again without the tutorial list.
            this.LibraryNew.SortCardsByComboAvailability(cardInSlot1, cardInSlot2);

			Combo comboResult = Managers.Combo.GetComboResult(this.cardInSlot1.cardID, this.cardInSlot2.cardID);

			TimeSpan ts = TimeSpan.FromSeconds(Managers.Combo.GetResearchTime(comboResult));
			// Days are folded into hours. For example, 90061 seconds is 1 day 1:01:01, shown as
			// "25:01:01". D2 pads to at least two digits.
			this.ResearchTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
			
			this.TextGlow.SetActive(true);
			this.ResearchButton.SetActive(true);
			this.DisabledResearchButton.SetActive(false);

			// Sent on every refresh that ends with both slots filled, not only when research
			// starts.
			trackNavAction(this.cardInSlot1.cardID, this.cardInSlot2.cardID, "research");
		}
	}

	/// <summary>
	/// Sends one "nav_actions" event. Its fields give the research element, the pair of card IDs as
	/// strings, the home screen as origin, and actionStr as the result.
	/// </summary>
	private void trackNavAction(int card1ID,int card2ID, string actionStr) {
		Managers.Analytics.SendBasicEvent("nav_actions", new Dictionary<string, object> {
			{"nav_element_name", "research"},
			{"sub_nav_element_name", new List<string>{card1ID.ToString(), card2ID.ToString()}},
			{"origin", "home_screen"},
			{"result", actionStr}
		});
	}
}
