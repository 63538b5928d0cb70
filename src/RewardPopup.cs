/*
 * Builds a scrollable row of rewards (XP, two currencies, salvage points, a leader token, and
 * cards sorted by rarity), each wrapped in a hidden item-drop container. Init also picks and
 * spawns the open effect. On the first OnAfterShow after Init, ShowRoutine plays that effect and
 * then reveals the items one at a time, scrolling to each, playing its drop animation and any
 * reward-specific animation. At the end it shows the title and one button set, chosen by store
 * item and tutorial flag. OnScroll sizes and layers items by their distance from the scroll
 * position. Tapping a card opens a shared CardInfoPopup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardBabies.Utils;
using TMPro;
using UnityEngine;

public class RewardPopup : Popup
{
	public TextMeshPro Title;	
	public tk2dUIScrollableArea ScrollArea;
	public GameObject OpenAnimationContainer;
	public GameObject ContinueContainer;
	public GameObject BuyContinueContainer;
	public GameObject CloseContainer;
	public GameObject OpenBoxPrefab;
	public GameObject SpawnAndOpenBoxPrefab;
	public GameObject ItemDropPrefab;
	public GameObject CardPrefab;
	public GameObject XPPrefab;
	public GameObject InkPrefab;
	public GameObject SoftCurrencyPrefab;
	public GameObject HardCurrencyPrefab;
	public GameObject ArenaRatingPrefab;
	public GameObject LeaderTokenPrefab;
	public GameObject CardInfoPopupPrefab;
	public GameObject[] CardRarityPrefabs;
	
	public bool isTutorialFlow;
	
	private ServiceStoreItemData _storeItem;
	
	private GameObject _openEffectPrefab;
	private ServiceAnimatedPrefabData _openEffect;
	private bool _spawnBox;
	private string _boxOpenSound;
	/// <summary>
	/// Spacing between items along the scroll row, and also the visible length of the scroll area,
	/// so one item fills the view.
	/// </summary>
	private float _itemLength = 3.3f;
	
	/// <summary>
	/// Makes ShowRoutine run only once per Init, even if OnAfterShow is called again.
	/// </summary>
	private bool _isFirstShow = true;
	
	private List<GameObject> _items = new List<GameObject>();
	
	private bool _closeOnContinue;

	private CardInfoPopup _InfoPopup;
	
	/// <summary>
	/// Created on first use and kept across hides, so every card tap reuses the same info popup;
	/// OnDestroy removes it along with this popup.
	/// </summary>
	public CardInfoPopup InfoPopup
	{
		get
		{
			if (_InfoPopup == null)
			{
				_InfoPopup = Managers.Popup.Load<CardInfoPopup>(CardInfoPopupPrefab);
				_InfoPopup.DontDestroyOnHide = true;
			}
			return _InfoPopup;
		}
		private set
		{
			_InfoPopup = value;
		}
	}

	private void OnDestroy()
	{
		if (_InfoPopup != null)
		{
			Destroy(_InfoPopup.gameObject);
		}
	}

	/// <summary>
	/// Wraps a plain card list in reward data that has only cards set.
	/// </summary>
	public RewardPopup Init(List<int> CardIDs, ServiceStoreItemData StoreItem = null, bool SpawnBox = true, string BoxOpenSound = null, string TitleText = "", bool CloseOnContinue = true)
	{
		ServiceRewardData rewardData = new ServiceRewardData();
		rewardData.Cards = CardIDs;
		return Init(rewardData, StoreItem, SpawnBox, BoxOpenSound, TitleText, CloseOnContinue);
	}

	public RewardPopup Init(ServiceRewardData rewardData, ServiceStoreItemData StoreItem = null, bool SpawnBox = true, string BoxOpenSound = null, string TitleText = "", bool CloseOnContinue = true)
	{
		base.Init();
		ShowSound = string.Empty;
		HideSound = string.Empty;
		_storeItem = StoreItem;
		_spawnBox = SpawnBox;
		_boxOpenSound = BoxOpenSound;
		_isFirstShow = true;
		_closeOnContinue = CloseOnContinue;
		Title.text = TitleText;
		_openEffectPrefab = SpawnBox ? SpawnAndOpenBoxPrefab : OpenBoxPrefab;
		// Uses the reward's own open effect first, then the store item's, and otherwise none.
		_openEffect = rewardData.OpenEffect != null ? rewardData.OpenEffect : (_storeItem != null && _storeItem.OpenEffect != null ? _storeItem.OpenEffect : null);
		if (_openEffect != null)
		{
			// If the named prefab cannot be found, falls back to the plain box and clears
			// _openEffect, so ShowRoutine uses its built-in animation names.
			GameObject effectPrefab = Resources.Load<GameObject>("Prefabs/" + _openEffect.PrefabName);
			if (effectPrefab != null)
			{
				_openEffectPrefab = effectPrefab;
			}
			else
			{
				_openEffectPrefab = OpenBoxPrefab;
				_openEffect = null;
			}
		}

		// Clears the items and effects left by an earlier Init before the new ones are added.
		_items = new List<GameObject>();
		foreach (Transform child in ScrollArea.contentContainer.transform)
		{
			Destroy(child.gameObject);
		}
		foreach (Transform child in OpenAnimationContainer.transform)
		{
			Destroy(child.gameObject);
		}

		GameObject rewardObject;
		if (rewardData.XP > 0)
		{
			XPReward xpReward = Instantiate<GameObject>(XPPrefab).GetComponent<XPReward>();
			xpReward.init(rewardData.XP, Managers.Player.UserData);
			AddItem(xpReward.gameObject);
		}
		if (rewardData.SoftCurrency > 0)
		{
			rewardObject = Instantiate<GameObject>(SoftCurrencyPrefab);
			rewardObject.transform.Find("Scale").Find("Text").GetComponent<TextMeshPro>().text = "+" + rewardData.SoftCurrency;
			AddItem(rewardObject);
		}
		if (rewardData.HardCurrency > 0)
		{
			rewardObject = Instantiate<GameObject>(HardCurrencyPrefab);
			rewardObject.transform.Find("Scale").Find("Text").GetComponent<TextMeshPro>().text = "+" + rewardData.HardCurrency;
			AddItem(rewardObject);
		}
		if (rewardData.SalvagePoints > 0)
		{
			rewardObject = Instantiate<GameObject>(InkPrefab);
			rewardObject.transform.Find("Scale").Find("Text").GetComponent<TextMeshPro>().text = "+" + rewardData.SalvagePoints;
			AddItem(rewardObject);
		}
		if (rewardData.LeaderTokenID > 0)
		{
			LeaderTokenReward leaderTokenReward = Instantiate<GameObject>(LeaderTokenPrefab).GetComponent<LeaderTokenReward>();
			leaderTokenReward.init(Managers.Deck.GetCommander(rewardData.LeaderTokenID));
			AddItem(leaderTokenReward.gameObject);
		}
		// Sorted by ascending card rarity, so the rarest cards are revealed last.
		foreach (int cardID in rewardData.Cards.OrderBy(x => Managers.Card.GetCardByID(x).Rarity))
		{
			rewardObject = Instantiate<GameObject>(CardPrefab);
			ServiceCardData cardData = new ServiceCardData(cardID, 1);
			rewardObject.transform.Find("Card").GetComponent<CardViewFull>().initialize(cardData, CardView.CardStatus.offScreen, 0);
			// CardRarityPrefabs is indexed by the card's rarity value. The effect is named
			// "RarityEffect" so that ShowRoutine and OnCardTap can find it, and it stays inactive
			// until the card's drop animation is underway.
			if (CardRarityPrefabs[cardData.Stats.Rarity] != null)
			{
				GameObject rarityEffect = Instantiate<GameObject>(CardRarityPrefabs[cardData.Stats.Rarity]);
				rarityEffect.name = "RarityEffect";
				rarityEffect.transform.SetParent(rewardObject.transform, false);
				rarityEffect.transform.localPosition = new Vector3(0f, 0f, -0.1f);
				rarityEffect.transform.localScale = rewardObject.transform.Find("Card").transform.localScale;
				rarityEffect.SetActive(false);
			}
			AddItem(rewardObject);
		}

		ScrollArea.Value = 0f;
		Title.gameObject.SetActive(false);
		ContinueContainer.SetActive(false);
		BuyContinueContainer.SetActive(false);
		CloseContainer.SetActive(false);
		OpenAnimationContainer.SetActive(false);

		GameObject openEffect = Instantiate<GameObject>(_openEffectPrefab);
		openEffect.transform.SetParent(OpenAnimationContainer.transform, false);
		openEffect.SetActive(true);
		ScreenUtil.SetLayer(openEffect, gameObject.layer, true);
		// Touch stays off until ShowRoutine has revealed every item and shown the buttons.
		IsTouchEnabled = false;
		return this;
	}

	/// <summary>
	/// Places the reward in the first object slot of a new drop container, in front at z -0.1. The
	/// container starts inactive on this popup's layer and is appended to _items in reveal order.
	/// </summary>
	private void AddItem(GameObject item)
	{
		SkeletonObjectContainer container = Instantiate<GameObject>(ItemDropPrefab).GetComponent<SkeletonObjectContainer>();
		item.transform.SetParent(container.Objects[0], false);
		item.SetActive(true);
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		container.gameObject.SetActive(false);
		ScreenUtil.SetLayer(container.gameObject, gameObject.layer, true);
		container.transform.SetParent(ScrollArea.contentContainer.transform, false);
		_items.Add(container.gameObject);
	}

	public override void OnShow()
	{
		base.OnShow();
		// No pop animation for the first show; after that, PopSettle is used.
		PopAnimation = Popup.TPopAnimation.None;
	}

	public override void OnAfterShow()
	{
		base.OnAfterShow();
		PopAnimation = Popup.TPopAnimation.PopSettle;
		if (_isFirstShow)
		{
			_isFirstShow = false;
			StartCoroutine(ShowRoutine());
		}
	}

	private IEnumerator ShowRoutine()
	{
		ScrollArea.ContentLength = _items.Count * _itemLength;
		ScrollArea.VisibleAreaLength = _itemLength;
		ScrollArea.Value = 0f;
		SkeletonAnimation skeleton = null;
		Animator anim = null;
		// The first item waits for the open effect. Each later item first scrolls to position
		// i/(count-1); for example, the third of four items scrolls to 0.667. That division
		// happens only when i is at least 1, so count is at least 2.
		for (int i = 0; i < _items.Count; i++)
		{
			GameObject item = _items[i].GetComponent<SkeletonObjectContainer>().Objects[0].GetChild(0).gameObject;
			if (i == 0)
			{
				if (_boxOpenSound != null)
				{
					Managers.Audio.PlaySound(_boxOpenSound);
				}
				OpenAnimationContainer.SetActive(true);
				skeleton = OpenAnimationContainer.transform.GetComponentInChildren<SkeletonAnimation>();
				anim = OpenAnimationContainer.transform.GetComponentInChildren<Animator>();
				// With a custom effect, waits for its animation to finish. Otherwise it starts the
				// default box animation and waits a fixed 1.7 s (spawned box) or 1 s. An
				// Animator-only effect is triggered without waiting, and an effect with neither
				// waits 1.1 s.
				if (skeleton != null)
				{
					if (_openEffect != null)
					{
						yield return StartCoroutine(ScreenUtil.Play(skeleton, _openEffect.AnimationName, 0));
					}
					else
					{
						StartCoroutine(ScreenUtil.Play(skeleton, _spawnBox ? "Rewards Reveal and Visual Fanfare Reward Box" : "Gift Box_Opening", 0));
						yield return new WaitForSeconds(_spawnBox ? 1.7f : 1f);
					}
				}
				else if (anim != null)
				{
					anim.SetTrigger(_openEffect.AnimationName);
				}
				else
				{
					yield return new WaitForSeconds(1.1f);
				}
			}
			else
			{
				Go.addTween(new GoTween(ScrollArea, 0.3f, new GoTweenConfig().floatProp("Value", i / (_items.Count - 1f), false).setEaseType(GoEaseType.QuadOut)));
				yield return new WaitForSeconds(0.3f);
			}

			_items[i].transform.localPosition = new Vector3(i * _itemLength, -1.5f, -0.5f);
			_items[i].SetActive(true);
			OnScroll();

			string itemDropAnimName = "Card-Reward Animation Light Blue";
			string itemDropSoundName = "Store/cardbabies_reveal_cards";
			CardViewFull cardView = item.GetComponentInChildren<CardViewFull>();
			if (cardView != null)
			{
				// Rarities 1 to 5 choose the colour and sound; other values and non-card items
				// keep the light-blue defaults set above.
				switch (cardView.cardRarity)
				{
					case 1:
						itemDropAnimName = "Card-Reward Animation Light Blue";
						itemDropSoundName = "Store/cardbabies_reveal_cards";
						break;
					case 2:
						itemDropAnimName = "Card-Reward Animation Green";
						itemDropSoundName = "Store/cardbabies_reveal_rarity";
						break;
					case 3:
						itemDropAnimName = "Card-Reward Animation Blue";
						itemDropSoundName = "Store/cardbabies_reveal_rarity";
						break;
					case 4:
						itemDropAnimName = "Card-Reward Animation Purple";
						itemDropSoundName = "Store/cardbabies_reveal_rarity";
						break;
					case 5:
						itemDropAnimName = "Card-Reward Animation Yellow";
						itemDropSoundName = "Store/cardbabies_reveal_rarity";
						break;
				}
			}
			Managers.Audio.PlaySound(itemDropSoundName);
			StartCoroutine(ScreenUtil.Play(_items[i].GetComponent<SkeletonAnimation>(), itemDropAnimName, 0));
			yield return new WaitForSeconds(0.4f);

			Transform rarity = item.transform.FindChild("RarityEffect");
			if (rarity != null)
			{
				rarity.gameObject.SetActive(true);
			}
			// Waits for the drop animation on track 0 to finish before any reward-specific
			// animation and the next item.
			yield return new Spine.WaitForSpineAnimationComplete(_items[i].GetComponent<SkeletonAnimation>().state.GetCurrent(0));

			if (item.GetComponent<RatingReward>() != null)
			{
				yield return StartCoroutine(item.GetComponent<RatingReward>().AnimateRoutine());
			}
			if (item.GetComponent<XPReward>() != null)
			{
				yield return StartCoroutine(item.GetComponent<XPReward>().AnimateRoutine());
			}
			if (item.GetComponent<LeaderTokenReward>() != null)
			{
				yield return StartCoroutine(item.GetComponent<LeaderTokenReward>().AnimateRoutine());
			}
		}

		Title.gameObject.SetActive(true);
		// With no store item, only Continue is shown. A store item shows Close in tutorial flow
		// and the buy-more/continue set otherwise.
		if (_storeItem == null)
		{
			ContinueContainer.SetActive(true);
		}
		else if (isTutorialFlow)
		{
			CloseContainer.SetActive(true);
		}
		else
		{
			BuyContinueContainer.SetActive(true);
		}
		IsTouchEnabled = true;
	}

	/// <summary>
	/// Distance is measured in item slots from the current scroll centre. Scale is clamp(1.3 -
	/// 0.3·d, 0.8, 1.1)·0.7, so d=0 gives 0.77, d=1 gives 0.7 and d≥2 gives 0.56. Depth is -0.5 +
	/// round(d)/10, capped at 0, so nearer items sit in front. Inactive items, not yet revealed,
	/// are skipped.
	/// </summary>
	public void OnScroll()
	{
		for (int i = 0; i < _items.Count; i++)
		{
			if (!_items[i].activeSelf)
			{
				continue;
			}
			float distance = Mathf.Abs(i - ScrollArea.Value * (_items.Count - 1));
			float scale = Mathf.Clamp(1.3f - 0.3f * distance, 0.8f, 1.1f) * 0.7f;
			_items[i].transform.localScale = Vector3.one * scale;
			_items[i].transform.localPosition = new Vector3(_items[i].transform.localPosition.x, _items[i].transform.localPosition.y, Mathf.Min(0f, -0.5f + Mathf.Round(distance) / 10f));
		}
	}

	public void OnCardTap(tk2dUIItem item)
	{
		CardViewFull cardView = item.GetComponent<CardViewFull>();
		// Upgrade-boost cards open no info popup.
		if (!cardView.CardData.IsUpgradeBoost)
		{
			InfoPopup.Init(cardView.CardData, cardView, null, null);
			Transform rarityEffect = item.transform.parent.FindChild("RarityEffect");
			// Hides the card's rarity effect while the info popup is open and restores it when it
			// closes. The handlers are set again on each tap, replacing those of the previous
			// card.
			InfoPopup.setOnShow(popup =>
			{
				if (rarityEffect != null)
				{
					rarityEffect.gameObject.SetActive(false);
				}
			});
			InfoPopup.setOnHide(popup =>
			{
				if (rarityEffect != null)
				{
					rarityEffect.gameObject.SetActive(true);
				}
			});
			InfoPopup.Show();
		}
	}

	public void OnBuyMoreClick()
	{
		IsTouchEnabled = false;
		// Starts the purchase of the same store item with no result callback and hides this popup
		// at once.
		Managers.Store.BuyItem(_storeItem, "buy_more", null);
		Hide();
	}

	public void OnShowCardpoolClick()
	{
		Managers.Popup.Load<CardpoolPopup>(null).Init(_storeItem, string.Empty).Show();
	}

	public void OnContinue()
	{
		if (_closeOnContinue)
		{
			Hide();
		}
		else
		{
			// When the popup is not set to close on Continue, this runs OnHide directly instead of
			// calling Hide.
			OnHide();
		}
	}

	public override void OnHide()
	{
		if (Managers.Tutorial.IsActive)
		{
			Managers.Tutorial.EventTriggered("rewardsScreenClosed", null);
		}
		base.OnHide();
	}
}
