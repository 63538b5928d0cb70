/*
 * Shows a card in a detail popup and lets the viewer step its level up or down, highlighting
 * values that changed. Init stores the card data, sets up the large card view, copies combat
 * statuses from an optional source card, and then calls Refresh. Refresh turns sections on or off
 * from the Show flags and fills only the sections that end up active. With a source card, the
 * pop-in tween flies the large card out from the source card's spot and the pop-out tween flies it
 * back, hiding the source card in between. NextLevel and PreviousLevel rebuild the data for the
 * new level and a one-lower baseline, and Refresh then highlights skills whose value rose against
 * that baseline.
 */
using System.Linq;
using CardBabies.Data;
using TMPro;
using UnityEngine;
using CardBabies.Utils;

public class CardInfoPopup : Popup
{
	public CardViewFull       Card;
	public GameObject         CardContainer;
	public GameObject         Details;
	public TextMeshPro        Description;
	public tk2dSprite         Logo;
	public tk2dUILayoutContainerSizer ItemList;
	public TextMeshPro        Rarity;
	public tk2dSprite         RarityIcon;
	public GameObject         Combos;
	public TextMeshPro        CombosText;
	public GameObject         Level;
	public TextMeshPro        LevelText;
	public GameObject         Trait;
	public tk2dSprite         TraitIcon;
	public TextMeshPro        TraitText;
	public GameObject[]       Skills;
	public CardInfoStatusEffect[]     Effects;
	public GameObject         EffectsContainer;
	public GameObject         ComboMessageContainer;
	public TextMeshPro        ComboMessage;
	public tk2dSprite         ComboMessageBanner;
	public GameObject         Lock;
	
	private CardViewFull      _sourceCard;
	private ServiceCardData      _cardData;
	/// <summary>
	/// Baseline that the current level is compared against for highlighting. Init sets it to the
	/// same data as _cardData, so nothing is highlighted until NextLevel or PreviousLevel replaces
	/// it.
	/// </summary>
	private ServiceCardData      _prevLevelCardData;

	public CardInfoPopup()
	{
		// Every section starts visible. Refresh reads these flags, so a caller that clears one
		// takes effect on the next Refresh.
		ShowLogo = true;
		ShowDescription = true;
		ShowComboCount = true; 
		ShowLevel = true; 
		ShowTrait = true; 
		ShowSkills = true; 
		ShowStatusEffects = true; 
		ShowRarity = true; 
		ShowDetails = true;
	}

	public bool ShowLogo { get; set; }
	public bool ShowDescription { get; set; }
	public bool ShowComboCount { get; set; }
	public bool ShowLevel { get; set; }
	public bool ShowTrait { get; set; }
	public bool ShowSkills { get; set; }
	public bool ShowStatusEffects { get; set; }
	public bool ShowRarity { get; set; }
	public bool ShowDetails { get; set; }
	
	public CardInfoPopup Init(ServiceCardData cardData, CardViewFull SourceCard=null, string ComboMessageText=null, string ComboMessageBannerImageName=null)
	{
		base.Init();
		
		_cardData = cardData;
		_prevLevelCardData = cardData;
		_sourceCard = SourceCard;
		Card.FullSize = true;
		Card.V2 = true;
		Card.initialize(_cardData, CardView.CardStatus.offScreen);

		Card.touchEnabled = false;
		Card.unhighlightAllCardFields();
		// Copies each combat status from the source card so the status-effect icons in Refresh can
		// read them from Card.CombatStatus.
		if (_sourceCard && _sourceCard.CombatStatus != null)
		{
			foreach (var status in _sourceCard.CombatStatus)
			{
				Card.SetCombatStatus(status.Key, status.Value.StatusValue);
			}
		}
		// With no source card the popup uses the standard settle animation and shows the details
		// at rest. Otherwise the card stays hidden and the details wait off to the right at x=7
		// until PopInAnimation places and moves them.
		if (SourceCard == null)
		{
            PopAnimation = TPopAnimation.PopSettle;
			Card.gameObject.SetActive(true);
			Details.transform.localPosition = new Vector3(0f, -0.1f, 0f);
		}
		else
		{
			PopAnimation = TPopAnimation.Custom;
			ShowSound = "UI/cardbabies_swipe";
			HideSound = "UI/cardbabies_swipe";
			Card.gameObject.SetActive(false);
			Details.transform.localPosition = new Vector3(7f, -0.1f, 0f);
		}
		// The effects and combo banner stay hidden during the pop-in. The details chain's
		// completion handler shows them.
		EffectsContainer.SetActive(false);
		ComboMessageContainer.SetActive(false);
		ComboMessage.text = ComboMessageText != null ? ComboMessageText : string.Empty;
		if (ComboMessageBannerImageName != null)
		{
			ComboMessageBanner.SetSprite(ComboMessageBannerImageName);
		}
		Refresh();
		return this;
	}

	public override AbstractGoTween PopInAnimation()
	{
		var flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		// Stops any tweens still running on the card, for example from an unfinished pop-out, so
		// they cannot fight the new ones.
		Go.killAllTweensWithTarget(Card.transform);
				
		if (_sourceCard != null)
		{
			_sourceCard.gameObject.SetActive(false);
	
			// Puts the card on the source card's x and y but at the parent's depth. Dividing the
			// source's world scale by the container's x scale gives a local scale that makes the
			// two cards match in size on screen.
			Card.transform.position = new Vector3(_sourceCard.transform.position.x, _sourceCard.transform.position.y, Card.transform.parent.position.z);
				
			Card.transform.localScale = _sourceCard.transform.lossyScale / CardContainer.transform.localScale.x;
		}
		else
		{
			Card.transform.localPosition = Vector3.zero;
			Card.transform.localScale = (Vector3.one * 0.5f);
		}
	
		Card.gameObject.SetActive(true);
		
		var chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;
			
		// Moves the card to the centre while overshooting to 1.1 scale in 0.15s, then settles to 1
		// in 0.1s, for 0.25s in total.
		chain
			.append(new GoTween(
				Card.transform,
				0.15f,
				new GoTweenConfig()
					.scale(1.1f)
					.localPosition(Vector3.zero)
					.setEaseType(GoEaseType.QuadIn)
			))
			.append(new GoTween(
				Card.transform,
				0.1f,
				new GoTweenConfig()
					.scale(1f)
					.localPosition(Vector3.zero)
					.setEaseType(GoEaseType.QuadOut)
			));
				
		// Both chains are inserted at time 0, so the card and the details panel animate in
		// parallel.
		flow.insert(0f, chain);
			
		Go.killAllTweensWithTarget(Details.transform);
			
		var detailsChain = new GoTweenChain();
		detailsChain.autoRemoveOnComplete = true;
			
		// The details slide from their start position (x=7 with a source card) past their rest
		// point to x=-1, then back to x=0, matching the card's 0.15s + 0.1s timing.
		detailsChain.append(new GoTween(
			Details.transform,
			0.15f,
			new GoTweenConfig()
				.localPosition(new Vector3(-1f, -0.1f, 0f))
				.setEaseType(GoEaseType.QuadIn)
		));
		detailsChain.append(new GoTween(
			Details.transform,
			0.1f,
			new GoTweenConfig()
				.localPosition(new Vector3(0f, -0.1f, 0f))
				.setEaseType(GoEaseType.QuadOut)
		));
		detailsChain.setOnCompleteHandler(a => {
			EffectsContainer.SetActive(true);
			// The combo banner appears only when Init received non-empty message text.
			ComboMessageContainer.SetActive(ComboMessage.text != string.Empty);
		});
			
		flow.insert(0f, detailsChain);
		
		return flow;
	}
	
	public override AbstractGoTween PopOutAnimation()
	{
		var flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;
				
		Go.killAllTweensWithTarget(Card.transform);
			
		var chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;
			
		var hasSourceCard = _sourceCard != null && _sourceCard.transform != null;
			
		// Without a live source card, the card shrinks in place to half scale. With one, it
		// returns to the source's screen position and size, using the same scale conversion as the
		// pop-in.
		var sourcePosition = hasSourceCard ? 
			new Vector3(_sourceCard.transform.position.x, _sourceCard.transform.position.y, Card.transform.parent.position.z) : 
			Card.transform.position;
			
		var sourceScale = hasSourceCard ?
			_sourceCard.transform.lossyScale :
			Vector3.one * 0.5f;
			
		sourceScale /= CardContainer.transform.localScale.x;
				
		// Runs when the chain ends. It shows the source card again and hides the popup copy, so
		// only one of them is visible at a time.
		chain.setOnCompleteHandler(a => {
			if (_sourceCard != null) _sourceCard.gameObject.SetActive(true);
			Card.gameObject.SetActive(false);
		});
			
		chain.append(new GoTween(
			Card.transform,
			0.1f,
			new GoTweenConfig()
				.scale(1.1f)
				.setEaseType(GoEaseType.QuadOut)
		)).append(new GoTween(
			Card.transform,
			0.15f,
			new GoTweenConfig()
				.scale(sourceScale)
				.position(sourcePosition)
				.setEaseType(GoEaseType.QuadInOut)
		));
		// Hides the effects and combo banner as soon as the exit starts, so they do not float
		// while the card moves away.
		chain.setOnBeginHandler(a => {
			EffectsContainer.SetActive(false);
			ComboMessageContainer.SetActive(false);
		});
					
		flow.insert(0f, chain);
			
		Go.killAllTweensWithTarget(Details.transform);
			
		var detailsChain = new GoTweenChain();
		detailsChain.autoRemoveOnComplete = true;

		detailsChain.append(new GoTween(
			Details.transform,
			0.1f,
			new GoTweenConfig()
				.localPosition(new Vector3(-1f, -0.1f, 0f))
				.setEaseType(GoEaseType.QuadOut)
		));
		// Slides the details back out to x=7, the same off-screen position Init uses when there is
		// a source card.
		detailsChain.append(new GoTween(
			Details.transform,
			0.15f,
			new GoTweenConfig()
				.localPosition(new Vector3(7f, -0.1f, 0f))
				.setEaseType(GoEaseType.QuadIn)
		));
		flow.insert(0f, detailsChain);
		
		return flow;
	}
	
	
	public override void OnShow()
	{
		base.OnShow();
		
		// Refresh runs again on show, so flag changes or new combat statuses made after Init are
		// picked up.
		Refresh();
	}

	private void Refresh()
	{
		// The logo needs its flag, a non-upgrade-boost card and a non-empty logo name on the unit
		// type. Combos, level and trait are also hidden for upgrade boosts.
		Logo.gameObject.SetActive(ShowLogo && !_cardData.IsUpgradeBoost && Managers.Card.GetUnitTypeByID(_cardData.BaseCard.Type).Logo != string.Empty);
		Description.gameObject.SetActive(ShowDescription);
		Rarity.gameObject.SetActive(ShowRarity);
		RarityIcon.gameObject.SetActive(ShowRarity);
		Details.gameObject.SetActive(ShowDetails);
		Combos.gameObject.SetActive(ShowComboCount && !_cardData.IsUpgradeBoost);
		Level.gameObject.SetActive(ShowLevel && !_cardData.IsUpgradeBoost);
		Trait.gameObject.SetActive(ShowTrait && !_cardData.IsUpgradeBoost);
		foreach (var item in Skills)
		{
			item.SetActive(ShowSkills);
		}
		foreach (var item in Effects)
		{
			item.gameObject.SetActive(ShowStatusEffects);
		}
		
		// Each section below is filled only if its object is active, so hidden sections never read
		// their data.
		if (Logo.gameObject.activeSelf)
		{
			Logo.SetSprite(Managers.Card.GetUnitTypeByID(_cardData.BaseCard.Type).Logo);
		}
		if (Description.gameObject.activeSelf)
		{
			Description.text = _cardData.BaseCard.Desc;
		}
		if (Rarity.gameObject.activeSelf)
		{
			Rarity.text = _cardData.BaseCard.RarityDescriptionCamelCase;
			Rarity.color = Managers.Card.getRarityColor(_cardData.Stats.Rarity);
			// Builds the sprite name from the rarity, for example rarity 3 gives "icon_rare_03".
			RarityIcon.SetSprite("icon_rare_0" + _cardData.Stats.Rarity, "icon_rare_01");
		}
		if (Combos.gameObject.activeSelf)
		{
			CombosText.text = "Combos Available: " + Managers.Combo.GetCombosByComboCardID(_cardData.CardID).Count;
		}
		if (Level.gameObject.activeSelf)
		{
			// The level is drawn in yellow only when it differs from the baseline. Fusion level
			// adds one star per point, for example display level 4 with fusion 2 gives "Level:
			// 4**".
			bool highlightableLevel = _cardData.Level != _prevLevelCardData.Level;
			var text = "Level: ";
			if (highlightableLevel) text += "<color=yellow>";
			text += _cardData.Stats.DisplayLevel;
			text += new string('*', _cardData.Stats.FusionLevel);
			if (highlightableLevel) text += "</color>";
			LevelText.text = text;
		}
		if (Trait.gameObject.activeSelf)
		{
			var traitType = Managers.Card.GetTraitByID(_cardData.BaseCard.Trait);
			if (traitType == null)
			{
				// A trait ID that does not resolve hides the whole trait row, even when ShowTrait
				// is set.
				Trait.SetActive(false);
			}
			else
			{
				TraitIcon.SetSprite(traitType.Icon, "placeholderSkillIcon");
				TraitText.text = traitType.Name + " Trait";
			}
		}
		if (ShowSkills)
		{
			// Skill slot i shows the card's i-th skill. Slots beyond the card's skill count, or
			// every slot for an upgrade boost, are hidden.
			for (var i=0; i<Skills.Length; i++)
			{
				if (_cardData.IsUpgradeBoost || _cardData.Stats.Skills.Count <= i)
				{
					Skills[i].SetActive(false);
				}
				else
				{
					CardView.CardField cardField;
					// Maps the slot index to the matching skill field on the big card, so that
					// field can be highlighted or pulsed.
					switch (i)
					{
						case 0: cardField = CardView.CardField.skill1; break;
						case 1: cardField = CardView.CardField.skill2; break;
						case 2: cardField = CardView.CardField.skill3; break;
						default: cardField = CardView.CardField.skill1; break;
					}
					
					var skill = _cardData.Stats.Skills[i];
					var skillType = Managers.Card.GetSkillTypeByID(skill.SkillID);
					Skills[i].transform.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite(skillType.Icon,"placeholderSkillIcon");
					Skills[i].transform.FindChild("Modifier").gameObject.SetActive(skill.HasModifier);
				
					var name = Managers.Card.getCardSkillName(skill);
					var display = name.ToUpper();

					var value = Managers.Card.getCardSkillValue(_cardData, skill.SkillID);
					
					// A value is appended only when it is positive. It is highlighted, and its
					// icon and card field pulse, when the baseline level's value for the same
					// skill is lower.
					if (value > 0)
					{
						var highlightableSkill = Managers.Card.getCardSkillValue(_prevLevelCardData, skill.SkillID) < value;
						
						if (highlightableSkill)
						{
							name += "<color=yellow>";
						}
						name += "  " + value;
						display += "  " + value;

						if (highlightableSkill)
						{
							name += "</color>";
						}
						
						if (highlightableSkill)
						{
							Card.highlightCardField(cardField);
							Card.pulseCardField(cardField);
							pulseIcon(Skills[i].transform.FindChild("Icon"));
						}
						else
						{
							Card.unhighlightCardField(cardField);
						}
					}
					else
					{
						Card.unhighlightCardField(cardField);
					}

					// The body repeats the title text with zero alpha, so it takes up the same
					// width invisibly, and then shows the skill's display text in smaller black
					// type after it.
					display = "<color=#ffffff00>" + display + "</color>" + "  " + "<size=2.4><color=black>" + Managers.Card.getSkillDisplay(skill) + "</size></color>";
				
					Skills[i].transform.FindChild("TitleText").GetComponent<TextMeshPro>().text = name;
					Skills[i].transform.FindChild("BodyText").GetComponent<TextMeshPro>().text = display;
				}
			}
		}
		if (ShowStatusEffects)
		{
			// Every effect slot is cleared first, then filled in order from index 0 for each
			// qualifying status.
			for (var i=0; i<Effects.Length; i++)
			{
				Effects[i].gameObject.SetActive(false);
			}
			var idx = 0;
			if (Card.CombatStatus != null)
			{
				foreach (var pair in Card.CombatStatus)
				{
					// Skips health, statuses with no originating skill and zero values.
					if (pair.Key != "health" && pair.Value.OriginatingSkill != null && pair.Value.StatusValue != 0)
					{
						Effects[idx].gameObject.SetActive(true);
				
						var text = Effects[idx].transform.FindChild("Text").GetComponent<TextMeshPro>();
						text.text = pair.Value.StatusValue.ToString();
					
						var icon = Managers.Card.getSkillIcon(pair.Value.OriginatingSkill);
						Effects[idx].transform.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite(icon, "placeholderSkillIcon");

						// Capitalises the first letter of the originating skill and appends the
						// value, for example "stun" with value 2 gives the tap message "Stun 2".
						var skillId = pair.Value.OriginatingSkill.Substring(0, 1).ToUpper()
									  + pair.Value.OriginatingSkill.Substring(1, pair.Value.OriginatingSkill.Count() - 1) + " " + pair.Value.StatusValue;
						Effects[idx].SetOnTap(() =>
						{
							Managers.Popup.Message(skillId);
						});
					
						idx++;
					}
				}
			}
		}

		// A defense card shows a lock and an unlock message in place of its description while the
		// player's defense-card level is 0.
		if (_cardData.IsDefenseCard)
		{
			if (Managers.Arena.PlayerPvPLevelData.DefenseCardLevel == 0)
			{
				Description.text = "Unlock defense cards\n at Arena Level 6";
				Lock.SetActive(true);
			}
			else
			{
				Lock.SetActive(false);
			}
		}
		else
		{
			Lock.SetActive(false);
		}
		

		
		// Runs last so the layout is measured after every child has been shown or hidden.
		ItemList.Refresh();
	}
	
	public void NextLevel()
	{
		// Does nothing at max level. Otherwise it builds data for one level higher, and the
		// baseline one level below that, for example 3 of 5 becomes 4 with baseline 3.
		if (_cardData.Level == _cardData.Stats.MaxLevel)
		{
			return;
		}
		_cardData = new ServiceCardData(_cardData.CardID, Mathf.Min(_cardData.Level + 1, _cardData.Stats.MaxLevel));
		Card.initialize(_cardData, CardView.CardStatus.offScreen);
		_prevLevelCardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		
		// Level, attack and health fields on the big card pulse when they differ from the
		// baseline. Skill highlights are set later by Refresh.
		if (_cardData.Level != _prevLevelCardData.Level)
		{
			Card.highlightCardField(CardView.CardField.level);
			Card.pulseCardField(CardView.CardField.level);
		}
		else
		{
			Card.unhighlightCardField(CardView.CardField.level);
		}
		
		if (_cardData.Stats.Attack != _prevLevelCardData.Stats.Attack)
		{
			Card.highlightCardField(CardView.CardField.attack);
			Card.pulseCardField(CardView.CardField.attack);
		}
		else
		{
			Card.unhighlightCardField(CardView.CardField.attack);
		}
		
		if (_cardData.Stats.Health != _prevLevelCardData.Stats.Health)
		{
			Card.highlightCardField(CardView.CardField.health);
			Card.pulseCardField(CardView.CardField.health);
		}
		else
		{
			Card.unhighlightCardField(CardView.CardField.health);
		}
		
		Refresh();
	}
	
	public void PreviousLevel()
	{
		// Does nothing at level 1. Stepping from 2 to 1 gives a baseline of Max(1, 0) = 1, so the
		// level equals the baseline and nothing is highlighted.
		if (_cardData.Level == 1)
		{
			return;
		}
		_cardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		Card.initialize(_cardData, CardView.CardStatus.offScreen);
		_prevLevelCardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		
		if (_cardData.Level != _prevLevelCardData.Level)
		{
			Card.highlightCardField(CardView.CardField.level);
			Card.pulseCardField(CardView.CardField.level);
		}
		else
		{
			Card.unhighlightCardField(CardView.CardField.level);
		}
		
		if (_cardData.Stats.Attack != _prevLevelCardData.Stats.Attack)
		{
			Card.highlightCardField(CardView.CardField.attack);
			Card.pulseCardField(CardView.CardField.attack);
		}
		else
		{
			Card.unhighlightCardField(CardView.CardField.attack);
		}
		
		if (_cardData.Stats.Health != _prevLevelCardData.Stats.Health)
		{
			Card.highlightCardField(CardView.CardField.health);
			Card.pulseCardField(CardView.CardField.health);
		}
		else
		{
			Card.unhighlightCardField(CardView.CardField.health);
		}
		
		Refresh();
	}

	void pulseIcon(Transform icon)
	{
		var flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		Go.killAllTweensWithTarget(icon);

		// Grows the icon to 1.5 over 0.1s, holds it until 0.2s, then shrinks it back to 1 over
		// 0.1s. Earlier tweens on the icon are killed first so repeated pulses do not overlap.
		flow.insert(0f, new GoTween(icon, 0.1f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.QuadOut)));
		flow.insert(0.2f, new GoTween(icon, 0.1f, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.QuadInOut)));

		flow.play();
	}
	
	public void SetCardSkillHighlightableForTutorial(int skillIndex)
	{
		var icon = Card.GetSkillIcon(skillIndex);
		// Returns silently when the card has no skill icon at that index. Otherwise it registers
		// the icon with the tutorial and renames it.
		if (icon == null)
		{
			return;
		}
		Managers.Tutorial.SetHighlightable(icon);
		icon.name = "TutorialSkillIcon";
	}
}
