/*
 * Builds and drives the full-size card view: it fills a prefab's text, sprites and particle glow
 * from a card model and server stats, then keeps them in step as the card's state changes.
 * initialize copies the model into the base CardView fields, picks rarity-based art with fallbacks
 * and runs the update*Display methods. Combat status overrides change the health and attack shown,
 * and the text turns yellow or red against the base values. Skills are drawn in reverse slot
 * order, and skillIndexMap converts a skill's position into its slot. A field counts as
 * highlighted only while its text carries highlightColor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using CardBabies.Utils;
using CardBabies.Data;

public class CardViewFull : CardView
{
	private const float CARD_ART_WIDTH = 3.75f;
	private const float CARD_ART_HEIGHT = 5.38f;

	/// <summary>
	/// Plays the animator states "Front", "Back", "Flip" and "Twirl"; flipCard and twirlCard also
	/// change its speed.
	/// </summary>
	public Animator CardFlipAnimator;

	/// <summary>
	/// Element i gets the back sprite for rarity i + 1, built from the unit type's CardBackAsset,
	/// with "cardBack" + (i + 1) as fallback.
	/// </summary>
	public tk2dSprite[]			CardBacks;
	public TextMeshPro			NameText;
	public TextMeshPro			LevelText;
	public TextMeshPro			DefenseText;
	public TextMeshPro			AttackText;
	public tk2dSprite			Picture;
	public tk2dSprite			Frame;
	public tk2dSprite			FusionFrame;
	public GameObject			DustFrame;
	public tk2dSprite			AttackIcon;
	public tk2dSprite			DefenseIcon;
	public tk2dSprite			ComboIcon;
	public tk2dSprite			NameFrame;
	public tk2dSprite			LevelFrame;
	public tk2dSprite			TraitFrame;
	public tk2dSprite			StatsFrame;
	public tk2dSprite			TraitIcon;
	/// <summary>
	/// SkillFrames, SkillIcons, SkillModifierIcons and SkillTexts are parallel per-slot arrays;
	/// updateSkillsDisplay indexes all four with the same slot, so the others must be at least as
	/// long as SkillFrames.
	/// </summary>
	public tk2dSprite[]			SkillFrames;
	public tk2dSprite[]			SkillIcons;
	public tk2dSprite[]			SkillModifierIcons;
	public TextMeshPro[]		SkillTexts;
	/// <summary>
	/// Pips are lit from the right-hand end of the array, so the last pip always matches the top
	/// display level.
	/// </summary>
	public tk2dSprite[]			LevelPips;
	public GameObject			Overlay;
	public Transform			EffectsContainer;
	public Transform 			RarityGlowContainer;
	public GameObject			InDeckBanner;
	public GameObject			NeedsResearchBanner;
	public GameObject			LearnedComboBanner;
	public GameObject			NoComboBanner;

	private int					maxHealth;
	/// <summary>
	/// Maps a skill's position in the skills list (0 = first) to the display slot that shows it; it
	/// is rebuilt by updateSkillsDisplay and is empty when no skill is shown.
	/// </summary>
	private List<int>			skillIndexMap = new List<int>();
	private ParticleSystem		rarityGlow;
	/// <summary>
	/// Records whether the glow should be on; fadeOut stops the particles without clearing it, so
	/// fadeIn can restart them.
	/// </summary>
	private bool 				rarityGlowVisible;
	/// <summary>
	/// The prefab's own picture sprite, captured on the first non-dust initialize and restored on
	/// each later one.
	/// </summary>
	private tk2dSpriteCollectionData placeholderCollection;
	private int placeholderSprite;

	/// <summary>
	/// Keyed by status flag; null means there are no overrides, and GetCombatStatus then falls back
	/// to base values.
	/// </summary>
	public Dictionary<string, ServiceCombatStatusData> CombatStatus { get; private set; }
	public bool FullSize { get; set; }

	/// <summary>
	/// Loads the card prefab without initializing it.
	/// </summary>
	public static GameObject instantiateCard()
	{
		return Instantiate(Resources.Load("Prefabs/Card")) as GameObject;
	}

	public static GameObject instantiateCard(int CardID, int Level)
	{
		return instantiateCard(new ServiceCardData(CardID, Level));
	}

	/// <summary>
	/// Creates the prefab and initializes it in one step, defaulting to an in-hand card at index 0.
	/// </summary>
	public static GameObject instantiateCard(ServiceCardData cardData
		, CardStatus cardStatus = CardStatus.inHand
		, int cardIndex = 0)
	{
		GameObject card = instantiateCard();
		card.GetComponent<CardViewFull>().initialize(cardData, cardStatus, cardIndex);

		return card;
	}

	/// <summary>
	/// Resets every per-card field so a pooled or reused view can be initialized again.
	/// Upgrade-boost cards only get the dust frame. All others get art, frames, stats, trait, pips
	/// and skills before the layering is applied.
	/// </summary>
	public override void initialize(Card model
		, int health
		, int attack
		, int level
		, int max_level
		, int rarity
		, List<ServiceSkillData> skills
		, int uid
		, CardStatus status
		, int index)
	{
		cardID = model.ID;
		cardUID = uid;
		cardName = model.Name;
		cardDescription = model.Desc;
		cardTrait = model.Trait;
		cardType = Managers.Card.GetUnitTypeByID(model.Type);
		this.maxLevel = max_level;
		cardRarity = rarity;
		isCombo = model.IsCombo;
		_level = level;
		_health = health;
		maxHealth = health;
		_attack = attack;

		// The given rarity is stored on the model before its RarityDescription is read for the
		// glow lookup below.
		model.Rarity = cardRarity;
		CombatStatus = null;

		// Hides the previous card's glow before its reference is dropped, so it cannot keep
		// playing.
		hideRarityGlow();
		rarityGlow = null;
		rarityGlowVisible = false;
		// The glow is a child named after the rarity description plus "_idle". When no child
		// matches, rarityGlow stays null and showRarityGlow and hideRarityGlow do nothing.
		Transform rarityGlowObject = RarityGlowContainer.Find(model.RarityDescription + "_idle");
		if (rarityGlowObject != null)
		{
			rarityGlow = rarityGlowObject.GetComponent<ParticleSystem>();
			hideRarityGlow();
		}

		NameText.text = model.Name;

		// For dust cards, stats, skills, trait and level pips are not refreshed here, and the
		// picture and frame are hidden.
		if (model.IsUpgradeBoost)
		{
			DustFrame.SetActive(true);
			tk2dSprite dustSprite = DustFrame.GetComponent<tk2dSprite>();
			// Rarity 3 asks for "dustCard_03"; if that sprite cannot be set, "dustCard_01" is
			// used.
			ScreenUtil.SetSprite(dustSprite, "dustCard_0" + cardRarity, "dustCard_01");
			Picture.gameObject.SetActive(false);
			Frame.gameObject.SetActive(false);
		}
		else
		{
			DustFrame.SetActive(false);
			Picture.gameObject.SetActive(true);
			Frame.gameObject.SetActive(true);

			// The first call records the prefab sprite. Later calls put that sprite and unit scale
			// back before the new art is requested, so a reused view does not keep the last card's
			// picture.
			if (placeholderCollection == null)
			{
				placeholderCollection = Picture.Collection;
				placeholderSprite = Picture.spriteId;
			}
			else
			{
				Picture.SetSprite(placeholderCollection, placeholderSprite);
				Picture.transform.localScale = Vector3.one;
			}

			ScreenUtil.SetSprite(Picture, model.Picture, model.BundleID, "Cards",
				(x) =>
				{
					// Scales up by 1.56 only when bundle art was requested and the sprite now
					// shown actually has that picture's name; otherwise, for example when the
					// placeholder remains, it resets to unit scale.
					if (model.BundleID > 0 && x.GetCurrentSpriteDef().name == model.Picture)
					{
						x.transform.localScale = 1.56f * Vector3.one;
					}
					else
					{
						x.transform.localScale = Vector3.one;
					}
				}
			);

			updateHealthDisplay();
			updateAttackDisplay();

			// Frame names embed the rarity after "card_00": rarity 2 gives "card_002_frame". Each
			// falls back to the rarity-1 asset.
			ScreenUtil.SetSprite(Frame, "card_00" + cardRarity + "_frame", "card_001_frame");
			ScreenUtil.SetSprite(NameFrame, "card_00" + cardRarity + "_name", "card_001_name");
			ScreenUtil.SetSprite(LevelFrame, "card_00" + cardRarity + "_level", "card_001_level");
			ScreenUtil.SetSprite(StatsFrame, "card_00" + cardRarity + "_stats", "card_001_stats");

			for (int i = 0; i < CardBacks.Length; i++)
			{
				int cardrarity = i + 1;
				string name = cardType.CardBackAsset + cardrarity;
				ScreenUtil.SetSprite(CardBacks[i], name, "cardBack" + cardrarity);
			}

			// An empty trait hides both the trait frame and the icon. Otherwise the icon comes
			// from the trait looked up by ID.
			if (cardTrait != string.Empty)
			{
				TraitFrame.gameObject.SetActive(true);
				TraitIcon.gameObject.SetActive(true);
				ScreenUtil.SetSprite(TraitFrame, "card_00" + cardRarity + "_effect", "card_001_effect");
				string traitIcon = Managers.Card.GetTraitByID(cardTrait).Icon;
				TraitIcon.SetSprite(traitIcon);
			}
			else
			{
				TraitFrame.gameObject.SetActive(false);
				TraitIcon.gameObject.SetActive(false);
			}

			updateLevelDisplay();

			// skills must be assigned before updateSkillsDisplay, which reads them.
			_skills = skills;
			updateSkillsDisplay();

			// Combo cards show the combo icon in place of the level frame.
			ComboIcon.gameObject.SetActive(isCombo);
			LevelFrame.gameObject.SetActive(!isCombo);
		}

		this.index = index;
		this.status = status;
		this.isActivated = false;
		this.touchEnabled = true;
		updateCardLayering();
		this.isActivated = true;
		banner = Banner.none;
	}

	/// <summary>
	/// Replaces the whole override set without refreshing the display; null clears it. ToDictionary
	/// throws if two entries share a StatusFlag.
	/// </summary>
	public void SetCombatStatus(List<ServiceCombatStatusData> status)
	{
		if (status == null)
		{
			CombatStatus = null;
		}
		else
		{
			CombatStatus =
			status
				.ToDictionary(x => x.StatusFlag, y => y);
		}

	}

	/// <summary>
	/// Adds or overwrites one flag, creating the dictionary on first use, then refreshes both stat
	/// texts so the new value and its colour show.
	/// </summary>
	public void SetCombatStatus(string StatusFlag, int StatusValue)
	{
		if (CombatStatus == null)
		{
			CombatStatus = new Dictionary<string, ServiceCombatStatusData>();
		}
		CombatStatus[StatusFlag] = new ServiceCombatStatusData(cardUID, StatusFlag, StatusValue);

		updateHealthDisplay();
		updateAttackDisplay();
	}

	/// <summary>
	/// A flag with no entry falls back to the base value for "health" or "attack" and to 0 for
	/// anything else. A stored value is truncated to int.
	/// </summary>
	public int GetCombatStatus(string StatusFlag)
	{
		if (CombatStatus == null ||
			!CombatStatus.ContainsKey(StatusFlag))
		{
			if (StatusFlag == "health")
			{
				return _health;
			}
			else if (StatusFlag == "attack")
			{
				return _attack;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return (int)CombatStatus[StatusFlag].StatusValue;
		}
	}

	/// <summary>
	/// Setting V2 switches updateCardLayering to the flat Default sorting, but layering is not
	/// reapplied here. The view takes the parent's layer, sits at its origin and uses a uniform
	/// scale.
	/// </summary>
	public void SetCardParent(Transform parent, float scale = 1.0f)
	{
		V2 = true;

		ScreenUtil.SetLayer(gameObject, parent.gameObject.layer, true);
		transform.SetParent(parent, false);
		transform.localPosition = new Vector3(0f, 0f, 0f);
		transform.localScale = scale * Vector3.one;
	}

	/// <summary>
	/// skillIndex is a skill's list position. It returns null when no mapping exists (for example,
	/// when no skills are shown) or when the mapped slot is past the end of SkillIcons.
	/// </summary>
	public GameObject GetSkillIcon(int skillIndex)
	{
		if (skillIndexMap.Count < skillIndex + 1)
		{
			return null;
		}

		if (SkillIcons.Length < skillIndexMap[skillIndex] + 1)
		{
			return null;
		}

		return SkillIcons[skillIndexMap[skillIndex]].gameObject;
	}

	public override void playCardAnimation()
	{

	}

	/// <summary>
	/// A clear colour removes the overlay tint, and the banners return to white.
	/// </summary>
	public override void enable()
	{
		color = Color.clear;
		InDeckBanner.GetComponent<tk2dSprite>().color = Color.white;
		NeedsResearchBanner.GetComponent<tk2dSprite>().color = Color.white;
		LearnedComboBanner.GetComponent<tk2dSprite>().color = Color.white;
		NoComboBanner.GetComponent<tk2dSprite>().color = Color.white;
	}

	/// <summary>
	/// Half-transparent black dims the overlay, and the banners are greyed to match.
	/// </summary>
	public override void disable()
	{
		color = new Color(0, 0, 0, 0.5f);
		InDeckBanner.GetComponent<tk2dSprite>().color = Color.grey;
		NeedsResearchBanner.GetComponent<tk2dSprite>().color = Color.grey;
		LearnedComboBanner.GetComponent<tk2dSprite>().color = Color.grey;
		NoComboBanner.GetComponent<tk2dSprite>().color = Color.grey;
	}

	/// <summary>
	/// The glow is stopped and cleared, but rarityGlowVisible is left as it was so fadeIn can
	/// restore it. Existing Fader tweens are killed first so opposing fades do not run together.
	/// </summary>
	public override void fadeOut(float timeScale = 1f, int tweenId = 0)
	{
		if (rarityGlow != null)
		{
			rarityGlow.Stop();
			rarityGlow.Clear();
		}

		Go.killAllTweensWithTarget(GetComponent<Fader>());
		// A 0.1 s tween on the Fader's alpha; timeScale stretches it and the id lets callers
		// identify it.
		GoTween tween = new GoTween(GetComponent<Fader>(), 0.1f, new GoTweenConfig().floatProp("alpha", 0));
		tween.timeScale = timeScale;
		tween.id = tweenId;
		Go.addTween(tween);
	}

	public override void fadeIn(float timeScale = 1f, int tweenId = 0)
	{
		if (rarityGlow != null && rarityGlowVisible)
		{
			showRarityGlow();
		}

		Go.killAllTweensWithTarget(GetComponent<Fader>());
		GoTween tween = new GoTween(GetComponent<Fader>(), 0.1f, new GoTweenConfig().floatProp("alpha", 1));
		tween.timeScale = timeScale;
		tween.id = tweenId;
		Go.addTween(tween);
	}

	/// <summary>
	/// The only record of a highlight is the text colour. Level re-runs updateLevelDisplay so the
	/// top pip takes the highlight too. Skill fields go through skillIndexMap and do nothing when
	/// that skill is not shown.
	/// </summary>
	public override void highlightCardField(CardField field)
	{
		switch (field)
		{
			case CardField.level:
				LevelText.color = highlightColor;
				updateLevelDisplay();
				break;
			case CardField.attack:
				AttackText.color = highlightColor;
				break;
			case CardField.health:
				DefenseText.color = highlightColor;
				break;
			case CardField.skill1:
				if (skillIndexMap.Count > 0)
				{
					SkillTexts[skillIndexMap[0]].color = highlightColor;
				}
				break;
			case CardField.skill2:
				if (skillIndexMap.Count > 1)
				{
					SkillTexts[skillIndexMap[1]].color = highlightColor;
				}
				break;
			case CardField.skill3:
				if (skillIndexMap.Count > 2)
				{
					SkillTexts[skillIndexMap[2]].color = highlightColor;
				}
				break;
		}
	}

	/// <summary>
	/// Restores white text. Level re-runs updateLevelDisplay so the top pip loses its highlight
	/// sprite.
	/// </summary>
	public override void unhighlightCardField(CardField field)
	{
		switch (field)
		{
			case CardField.level:
				LevelText.color = Color.white;
				updateLevelDisplay();
				break;
			case CardField.attack:
				AttackText.color = Color.white;
				break;
			case CardField.health:
				DefenseText.color = Color.white;
				break;
			case CardField.skill1:
				if (skillIndexMap.Count > 0)
				{
					SkillTexts[skillIndexMap[0]].color = Color.white;
				}
				break;
			case CardField.skill2:
				if (skillIndexMap.Count > 1)
				{
					SkillTexts[skillIndexMap[1]].color = Color.white;
				}
				break;
			case CardField.skill3:
				if (skillIndexMap.Count > 2)
				{
					SkillTexts[skillIndexMap[2]].color = Color.white;
				}
				break;
		}
	}

	public override void unhighlightAllCardFields()
	{
		unhighlightCardField(CardField.level);
		unhighlightCardField(CardField.attack);
		unhighlightCardField(CardField.health);
		unhighlightCardField(CardField.skill1);
		unhighlightCardField(CardField.skill2);
		unhighlightCardField(CardField.skill3);
	}

	/// <summary>
	/// Compares the text colour with highlightColor. A stat text tinted yellow or red by a combat
	/// change therefore reads as not highlighted.
	/// </summary>
	public override bool cardFieldIsHighlighted(CardField field)
	{
		switch (field)
		{
			case CardField.level:
				return LevelText.color == highlightColor;
			case CardField.attack:
				return AttackText.color == highlightColor;
			case CardField.health:
				return DefenseText.color == highlightColor;
			case CardField.skill1:
				return skillIndexMap.Count > 0 ? SkillTexts[skillIndexMap[0]].color == highlightColor : false;
			case CardField.skill2:
				return skillIndexMap.Count > 1 ? SkillTexts[skillIndexMap[1]].color == highlightColor : false;
			case CardField.skill3:
				return skillIndexMap.Count > 2 ? SkillTexts[skillIndexMap[2]].color == highlightColor : false;
		}

		return false;
	}

	/// <summary>
	/// Each pulse grows the target to 1.5x over 0.1 s, holds it, then shrinks it back to 1x from
	/// 0.2 s to 0.3 s. Earlier tweens on the same transforms are killed first. A skill field with
	/// no skill plays an empty flow, and the callback fires when the flow completes.
	/// </summary>
	public override void pulseCardField(CardField field, System.Action callback = null)
	{
		GoTweenFlow tweenSequence = new GoTweenFlow();
		tweenSequence.autoRemoveOnComplete = true;
		tweenSequence.setOnCompleteHandler((a) =>
		{
			if (callback != null)
			{
				callback();
			}
		});

		switch (field)
		{
			case CardField.level:
				Go.killAllTweensWithTarget(LevelText.transform);
				tweenSequence.insert(0, new GoTween(LevelText.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
				tweenSequence.insert(0.2f, new GoTween(LevelText.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
				break;
			case CardField.attack:
				Go.killAllTweensWithTarget(AttackText.transform);
				tweenSequence.insert(0, new GoTween(AttackText.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
				tweenSequence.insert(0.2f, new GoTween(AttackText.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
				break;
			case CardField.health:
				Go.killAllTweensWithTarget(DefenseText.transform);
				tweenSequence.insert(0, new GoTween(DefenseText.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
				tweenSequence.insert(0.2f, new GoTween(DefenseText.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
				break;
			case CardField.skill1:
				if (skillIndexMap.Count > 0)
				{
					TextMeshPro text = SkillTexts[skillIndexMap[0]];
					tk2dSprite icon = SkillIcons[skillIndexMap[0]];
					Go.killAllTweensWithTarget(text.transform);
					tweenSequence.insert(0, new GoTween(text.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
					tweenSequence.insert(0.2f, new GoTween(text.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
					Go.killAllTweensWithTarget(icon.transform);
					tweenSequence.insert(0, new GoTween(icon.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
					tweenSequence.insert(0.2f, new GoTween(icon.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
				}
				break;
			case CardField.skill2:
				if (skillIndexMap.Count > 1)
				{
					TextMeshPro text = SkillTexts[skillIndexMap[1]];
					tk2dSprite icon = SkillIcons[skillIndexMap[1]];
					Go.killAllTweensWithTarget(text.transform);
					tweenSequence.insert(0, new GoTween(text.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
					tweenSequence.insert(0.2f, new GoTween(text.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
					Go.killAllTweensWithTarget(icon.transform);
					tweenSequence.insert(0, new GoTween(icon.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
					tweenSequence.insert(0.2f, new GoTween(icon.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
				}
				break;
			case CardField.skill3:
				if (skillIndexMap.Count > 2)
				{
					TextMeshPro text = SkillTexts[skillIndexMap[2]];
					tk2dSprite icon = SkillIcons[skillIndexMap[2]];
					Go.killAllTweensWithTarget(text.transform);
					tweenSequence.insert(0, new GoTween(text.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
					tweenSequence.insert(0.2f, new GoTween(text.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
					Go.killAllTweensWithTarget(icon.transform);
					tweenSequence.insert(0, new GoTween(icon.transform, 0.1f,   new GoTweenConfig().scale(1.50f).setEaseType(GoEaseType.CubicOut)));
					tweenSequence.insert(0.2f, new GoTween(icon.transform, 0.1f, new GoTweenConfig().scale(1.00f).setEaseType(GoEaseType.CubicIn)));
				}
				break;
		}

		tweenSequence.play();
	}

	/// <summary>
	/// Simulate(10f) advances the particles ten seconds before Play, so the glow appears already
	/// built up instead of starting empty.
	/// </summary>
	public override void showRarityGlow()
	{
		if (rarityGlow == null)
		{
			return;
		}

		rarityGlowVisible = true;
		rarityGlow.Simulate(10f);
		rarityGlow.Play();
		rarityGlow.gameObject.SetActive(true);
	}

	public override void hideRarityGlow()
	{
		if (rarityGlow == null)
		{
			return;
		}

		rarityGlowVisible = false;
		rarityGlow.Stop();
		rarityGlow.Clear();
		rarityGlow.gameObject.SetActive(false);
	}

	/// <summary>
	/// The instance is named effectId so stopEffect can find it under EffectsContainer. Looping
	/// effects stay until stopEffect; one-shot effects are destroyed once their animation state
	/// ends.
	/// </summary>
	public override void showEffect(string prefabPath, string animationName, string effectId, bool loop)
	{
		GameObject fx = Instantiate(Resources.Load(prefabPath)) as GameObject;
		fx.name = effectId;
		fx.transform.SetParent(EffectsContainer);
		fx.transform.localPosition = Vector3.zero;
		Animator fxAnimator = fx.GetComponent<Animator>();

		if (loop)
		{
			StartCoroutine(playAnimation(fxAnimator, animationName));
		}
		else
		{
			StartCoroutine(playAnimation(fxAnimator, animationName, () =>
			{
				// Unparenting first takes the effect out of the container at once, because Destroy
				// only completes at the end of the frame.
				fx.transform.parent = null;
				Destroy(fx);
			}));
		}
	}

	/// <summary>
	/// Waits one frame so the animator has entered the requested state, then polls each frame while
	/// the base-layer state still has that name. It calls the callback once the state changes.
	/// </summary>
	IEnumerator playAnimation(Animator animator, string animationName, System.Action callback = null)
	{
		animator.Play(animationName);
		yield return null;

		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		while (stateInfo.IsName("Base." + animationName))
		{
			yield return null;
			stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		}

		if (callback != null)
		{
			callback();
		}
	}

	public override void stopEffect(string effectId)
	{
		// Finds a direct child by name; if two effects share an id, only the first one found is
		// removed.
		Transform effect = EffectsContainer.FindChild(effectId);
		if (effect == null)
		{
			return;
		}

		effect.parent = null;
		Destroy(effect.gameObject);
	}

	public override void showCardFront()
	{
		CardFlipAnimator.Play("Front");
	}

	public override void showCardBack()
	{
		CardFlipAnimator.Play("Back");
	}

	/// <summary>
	/// The speed stays on the animator and also applies to later states it plays.
	/// </summary>
	public override void flipCard(float speed = 1f)
	{
		CardFlipAnimator.speed = speed;
		CardFlipAnimator.Play("Flip");
	}

	public override void twirlCard(float speed = 1f)
	{
		CardFlipAnimator.speed = speed;
		CardFlipAnimator.Play("Twirl");
	}

	protected override void updateCardUID()
	{

	}

	/// <summary>
	/// Draws display-level pips right-aligned. For example, 7 pips with a display max of 5 and a
	/// level of 3 give startPip 2, so pips 2 to 4 light with sprite numbers 3 to 5. Fused cards use
	/// "card_fuse_0" + fusion level sprites.
	/// </summary>
	protected override void updateLevelDisplay()
	{
		int level = Managers.Card.GetDisplayLevel(cardRarity, this.level);
		int maxLevel = Managers.Card.GetDisplayMaxLevel(cardRarity, this.level, this.maxLevel);
		int fusionLevel = Managers.Card.GetFusionLevel(cardRarity, this.level);

		foreach (tk2dSprite sprite in LevelPips)
		{
			sprite.gameObject.SetActive(false);
		}

		int startPip = LevelPips.Length - maxLevel;
		for (int i = startPip; i < startPip + level; i++)
		{
			int lvl = i + 1;
			string name = (fusionLevel == 0) ? "card_00" + cardRarity + "_lvl_" + lvl : "card_fuse_0" + fusionLevel + "_lvl_0" + lvl;

			string defaultName = "card_001_lvl_" + lvl; 

			// While the level is highlighted, only the top lit pip switches to its white sprite
			// variant and takes highlightColor.
			if (cardFieldIsHighlighted(CardField.level) && i == (startPip + level) - 1)
			{
				name = name == "card_fuse_02_lvl_07" ? "card_fuse_02_lvl_07_white" : "card_000_lvl_" + lvl;
				LevelPips[i].color = highlightColor;
			}
			else
			{
				LevelPips[i].color = Color.white;
			}

			ScreenUtil.SetSprite(LevelPips[i], name, defaultName);
			LevelPips[i].gameObject.SetActive(true);
		}

		LevelText.text = level.ToString();

		// The fusion frame shows only for fusion level 1 or higher, with a sprite named from
		// rarity and fusion level.
		FusionFrame.gameObject.SetActive(fusionLevel > 0);
		if (fusionLevel > 0)
		{
			string frame = "card_00" + cardRarity + "_fuse_0" + fusionLevel;
			FusionFrame.SetSprite(frame);
		}
	}

	/// <summary>
	/// Compares the current health, including any override, with base _health. Higher shows yellow,
	/// lower shows red, and equal shows highlightColor or white. The text's existing alpha is kept
	/// so only the hue changes.
	/// </summary>
	protected override void updateHealthDisplay()
	{

		int health = GetCombatStatus("health");
		var a = DefenseText.color.a;

		DefenseText.text = health.ToString();

		Color c = cardFieldIsHighlighted(CardField.health) ? highlightColor : Color.white;
		if (health > _health)
		{
			c = Color.yellow;
		}
		else if (health < _health)
		{
			c = Color.red;
		}

		DefenseText.color = new Color(c.r, c.g, c.b, a);
	}

	/// <summary>
	/// Follows the same rules as the health text, using _attack as the base; the alpha is read
	/// before the override is looked up.
	/// </summary>
	protected override void updateAttackDisplay()
	{
		var a = AttackText.color.a;

		int attack = GetCombatStatus("attack");
		AttackText.text = attack.ToString();

		Color c = cardFieldIsHighlighted(CardField.attack) ? highlightColor : Color.white;
		if (attack > _attack)
		{
			c = Color.yellow;
		}
		else if (attack < _attack)
		{
			c = Color.red;
		}

		AttackText.color = new Color(c.r, c.g, c.b, a);
	}

	protected override void updateIndexDisplay()
	{
		updateCardLayering();
	}

	protected override void updateVersion()
	{
		updateCardLayering();
	}

	/// <summary>
	/// Shows at most SkillFrames.Length skills, and hides every slot first so no leftover skill
	/// stays visible. The lists are reversed so the last skill sits in slot 0. With two skills A
	/// and B, slot 0 shows B and slot 1 shows A, so the map is [1, 0, 0].
	/// </summary>
	protected override void updateSkillsDisplay()
	{
		int currentCount = Mathf.Min(skills.Count, SkillFrames.Length);

		foreach (tk2dSprite sprite in SkillFrames)
		{
			sprite.gameObject.SetActive(false);
		}
		foreach (tk2dSprite sprite in SkillIcons)
		{
			sprite.gameObject.SetActive(false);
		}
		foreach (tk2dSprite sprite in SkillModifierIcons)
		{
			sprite.gameObject.SetActive(false);
		}
		foreach (TextMeshPro text in SkillTexts)
		{
			text.gameObject.SetActive(false);
		}

		List<string> displayTexts = new List<string>();
		List<string> displayIcons = new List<string>();
		List<bool> displayModifiers = new List<bool>();
		for (int i = 0; i < currentCount; i++)
		{
			displayTexts.Add(skills[i].X.ToString());
			displayIcons.Add(Managers.Card.getSkillIcon(skills[i].SkillID));
			displayModifiers.Add(skills[i].HasModifier);
		}

		displayTexts.Reverse();
		displayIcons.Reverse();
		displayModifiers.Reverse();

		for (int i = 0; i < currentCount; i++)
		{
			// Holds the 1-based slot number used in the frame sprite name, e.g. slot 0 of a
			// rarity-2 card gives "card_002_skill_1".
			int cardrarity = i + 1;
			SkillTexts[i].gameObject.SetActive(true);
			SkillTexts[i].text = displayTexts[i];
			SkillIcons[i].gameObject.SetActive(true);
			ScreenUtil.SetSprite(SkillIcons[i], displayIcons[i], "placeholderSkillIcon");
			SkillModifierIcons[i].gameObject.SetActive(displayModifiers[i]);
			SkillFrames[i].gameObject.SetActive(true);
			ScreenUtil.SetSprite(SkillFrames[i], "card_00" + cardRarity + "_skill_" + cardrarity, "card_001_skill_" + cardrarity);
		}

		skillIndexMap = new List<int>();
		// Positions past the number of shown skills map to slot 0. A count of 0 leaves the map
		// empty, so the skill lookups above return early.
		switch (currentCount)
		{
			case 1:
				skillIndexMap.Add(0);
				skillIndexMap.Add(0);
				skillIndexMap.Add(0);
				break;
			case 2:
				skillIndexMap.Add(1);
				skillIndexMap.Add(0);
				skillIndexMap.Add(0);
				break;
			case 3:
				skillIndexMap.Add(2);
				skillIndexMap.Add(1);
				skillIndexMap.Add(0);
				break;
		}
	}

	/// <summary>
	/// Board and dead statuses hide the name frame and text; any other status shows them. A dead
	/// card also loses its glow.
	/// </summary>
	protected override void updateCardStatusDisplay()
	{
		updateCardLayering();
		switch (_status)
		{
			case CardStatus.onBoard:
			case CardStatus.attackingOnBoard:
			case CardStatus.activatingEffectOnBoard:
			case CardStatus.dead:
				NameFrame.gameObject.SetActive(false);
				NameText.gameObject.SetActive(false);
				break;
			default:
				NameFrame.gameObject.SetActive(true);
				NameText.gameObject.SetActive(true);
				break;
		}

		if (_status == CardStatus.dead)
		{
			hideRarityGlow();
		}
	}

	protected override void updateActivationDisplay()
	{
		if (_isActivated)
		{
			enable();
		}
		else
		{
			disable();
		}
	}

	/// <summary>
	/// Each banner value shows exactly one banner, and none hides all four.
	/// </summary>
	protected override void updateBannerDisplay()
	{
		switch (banner)
		{
			case Banner.none:
				InDeckBanner.SetActive(false);
				NeedsResearchBanner.SetActive(false);
				LearnedComboBanner.SetActive(false);
				NoComboBanner.SetActive(false);
				break;
			case Banner.inDeck:
				InDeckBanner.SetActive(true);
				NeedsResearchBanner.SetActive(false);
				LearnedComboBanner.SetActive(false);
				NoComboBanner.SetActive(false);
				break;
			case Banner.needsResearch:
				InDeckBanner.SetActive(false);
				NeedsResearchBanner.SetActive(true);
				LearnedComboBanner.SetActive(false);
				NoComboBanner.SetActive(false);
				break;
			case Banner.learnedCombo:
				InDeckBanner.SetActive(false);
				NeedsResearchBanner.SetActive(false);
				LearnedComboBanner.SetActive(true);
				NoComboBanner.SetActive(false);
				break;
			case Banner.noCombo:
				InDeckBanner.SetActive(false);
				NeedsResearchBanner.SetActive(false);
				LearnedComboBanner.SetActive(false);
				NoComboBanner.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// The collider is optional; without one this does nothing.
	/// </summary>
	protected override void updateTouchEnabled()
	{
		if (GetComponent<BoxCollider>() != null)
		{
			GetComponent<BoxCollider>().enabled = _touchEnabled;
		}
	}

	/// <summary>
	/// Includes inactive children, so hidden overlay sprites also keep the current colour when they
	/// are shown later.
	/// </summary>
	protected override void updateColor()
	{
		foreach (tk2dSprite sprite in Overlay.transform.GetComponentsInChildren<tk2dSprite>(true))
		{
			sprite.color = color;
		}
	}

	/// <summary>
	/// V2 cards use Default sorting with order 0. Other cards pick a layer by status, and hand
	/// cards add their index, so index 2 in hand gives "CardInHand2". Selected cards are enabled,
	/// and board or dead cards reapply their activation look. Any unlisted status stays on Default.
	/// </summary>
	private void updateCardLayering()
	{
		if (V2)
		{
			ScreenUtil.SetSortingLayer(gameObject, "Default", true);
			ScreenUtil.SetSortingOrder(gameObject, 0, true, false);
		}
		else
		{
			string layerName = "Default";
			switch (_status)
			{
				case CardStatus.disabledInHand:
					layerName = "DisabledCardInHand" + _index;
					break;
				case CardStatus.inHand:
					layerName = "CardInHand" + _index;
					break;
				case CardStatus.inSlot:
					layerName = "CardInSlot";
					break;
				case CardStatus.selected:
				case CardStatus.selectedOnBoard:
					enable();
					layerName = "SelectedCard";
					break;
				case CardStatus.onBoard:
				case CardStatus.dead:
					updateActivationDisplay();
					layerName = "OnBoard";
					break;
				case CardStatus.attackingOnBoard:
				case CardStatus.activatingEffectOnBoard:
					layerName = "CurrentlyActingOnBoard";
					break;
			}

			ScreenUtil.SetSortingLayer(gameObject, layerName, true);
			ScreenUtil.SetSortingOrder(gameObject, 1, true, true);
		}
	}
}
