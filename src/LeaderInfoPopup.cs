/*
 * Shows a leader card's details next to its island model and lets the player step through levels
 * to compare stats. Init stores the card, builds the island and picks an animation style. With a
 * source island the popup uses Custom, so PopInAnimation and PopOutAnimation fly the island
 * between the source's spot and the popup while Details slides in from the side. Refresh rebuilds
 * every visible section from _cardData and marks in yellow what differs from _prevLevelCardData;
 * NextLevel and PreviousLevel replace both before calling it. Show flags take effect at the next
 * Refresh, so they are set before Init to affect the first display.
 */
using UnityEngine;
using System;
using CardBabies.Data;

public class LeaderInfoPopup : Popup
{
	public LeaderIsland Island;
	public GameObject IslandContainer;
	public GameObject Details;
	public tk2dUILayoutContainerSizer ItemList;
	public tk2dSprite Logo;
	public TMPro.TextMeshPro Description;
	public GameObject Level;
	public TMPro.TextMeshPro LevelText;
	public GameObject[] LevelScrollButtons;
	public TMPro.TextMeshPro HealthText;
	public tk2dSprite HealthIcon;
	public GameObject[] Skills;
	public GameObject DefenseCard;
	public HeroXPProgressBar XPProgress;

	public bool ShowLogo { get; set; }
	public bool ShowDescription { get; set; }
	public bool ShowLevel { get; set; }
	public bool ShowSkills { get; set; }
	public bool ShowProgress { get; set; }
	public bool ShowTaunt { get; set; }
	public bool ShowDefenseCard { get; set; }
	public bool ShowXPProgress { get; set; }
	public bool ShowSourceIslandOnClose { get; set; }

	public LeaderInfoPopup() : base() {
		ShowLogo = true;
		ShowDescription = true;
		ShowLevel = true;
		ShowSkills = true;
		ShowProgress = false;
		ShowTaunt = false;
		ShowDefenseCard = true;
		ShowXPProgress = false;
		ShowSourceIslandOnClose = true;
	}

	private LeaderIsland _sourceIsland;
	private ServiceCardData _cardData;
	/// <summary>
	/// Card data one level below the shown level. Refresh compares against it to decide what to
	/// highlight.
	/// </summary>
	private ServiceCardData _prevLevelCardData;

	public LeaderInfoPopup Init(ServiceCardData cardData, LeaderIsland SourceIsland = null) {
		base.Init();

		this._cardData = cardData;
		// Equal to the current card, so nothing is highlighted on the first display.
		this._prevLevelCardData = cardData;
		this._sourceIsland = SourceIsland;

		Island.Init(Managers.Card.GetCardByID(cardData.CardID), cardData.Level);
		
		// Without a source the island is visible at once and Details sits at its final x of 0.
		// With a source the island stays hidden until PopInAnimation places it over the source,
		// and Details starts at x 7, off to the side, for the slide-in.
		if (SourceIsland == null)
		{
			PopAnimation = TPopAnimation.PopSettle;
			Island.gameObject.SetActive(true);
			Details.transform.localPosition = new Vector3(0, -0.1f, 0);
		}
		else
		{
			PopAnimation = TPopAnimation.Custom;
			ShowSound = "UI/cardbabies_swipe";
			HideSound = "UI/cardbabies_swipe";
			Island.gameObject.SetActive(false);
			Details.transform.localPosition = new Vector3(7, -0.1f, 0);
		}
		// Unity's object test, false for null and for destroyed objects. It copies the lock state
		// so the popup island matches the source island.
		if(SourceIsland) {
			Island.IsLocked = SourceIsland.IsLocked;
		}

		Refresh();

		return this;
	}

	public void OnIslandClick() {
		StartCoroutine(Island.ShowExpression(LeaderIsland.Expression.victory, 2.0f));
	}

	/// <summary>
	/// Both chains are inserted at time 0 of one flow, so the island and Details move together over
	/// 0.25 seconds (0.15 in, 0.1 settle). The flow is returned rather than played here.
	/// </summary>
	public override AbstractGoTween PopInAnimation()
	{
		// Animate from source points to end points
		StartCoroutine(Island.ShowExpression(LeaderIsland.Expression.victory, 1f));

		GoTweenFlow flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		// Stops tweens still running on the island, such as an unfinished pop-out, so they do not
		// fight the new ones.
		Go.killAllTweensWithTarget(Island.transform);

		if(_sourceIsland != null) {
			// Start from the source island's position and scale
			_sourceIsland.gameObject.SetActive(false);
			// The source is hidden so only one island is seen. The popup island takes the source's
			// world x and y but its parent's z.
			Island.transform.position = new Vector3(_sourceIsland.transform.position.x, _sourceIsland.transform.position.y, Island.transform.parent.position.z);
			// Converts the source's world scale into a local scale under Island's parent. For
			// example, a source world scale of 0.6 under a parent scaled 2 gives 0.3.
			Island.transform.localScale = new Vector3(
				_sourceIsland.transform.lossyScale.x / Island.transform.parent.localScale.x,
				_sourceIsland.transform.lossyScale.y / Island.transform.parent.localScale.y,
				_sourceIsland.transform.lossyScale.z / Island.transform.parent.localScale.z);
		}
		else {
			// With no source the island grows from the world origin at half size.
			Island.transform.position = Vector3.zero;
			Island.transform.localScale = Vector3.one * 0.5f;
		}
		Island.gameObject.SetActive(true);

		GoTweenChain chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;
		// Overshoots to 1.1 while moving to the parent's origin, then settles to 1 in the next
		// step.
		chain.append(new GoTween (Island.transform, 0.15f, new GoTweenConfig()
			.scale(1.1f)
			.localPosition(new Vector3(0f, 0f, 0f))
			.setEaseType(GoEaseType.QuadIn)));
		chain.append(new GoTween(Island.transform, 0.1f, new GoTweenConfig()
			.scale(1f)
			.localPosition(new Vector3(0f, 0f, 0f))
			.setEaseType(GoEaseType.QuadOut)));
		flow.insert(0, chain);

		Go.killAllTweensWithTarget(Details.transform);

		GoTweenChain detailsChain = new GoTweenChain();
		detailsChain.autoRemoveOnComplete = true;
		// Details overshoots to x -1 before settling at 0, starting from x 7 when a source was
		// given or from 0 otherwise.
		detailsChain.append(new GoTween (Details.transform, 0.15f, new GoTweenConfig()
			.localPosition(new Vector3(-1, -0.1f, 0f))
			.setEaseType(GoEaseType.QuadIn)));
		detailsChain.append(new GoTween(Details.transform, 0.1f, new GoTweenConfig()
			.localPosition(new Vector3(0, -0.1f, 0f))
			.setEaseType(GoEaseType.QuadOut)));
		flow.insert(0, detailsChain);

		return flow;
	}

	/// <summary>
	/// Reverses PopInAnimation. The island bulges to 1.1 for 0.1 seconds, then over 0.15 seconds
	/// shrinks and moves back to the source's position and scale, or to the world origin at half
	/// size if there is no source.
	/// </summary>
	public override AbstractGoTween PopOutAnimation() {
		GoTweenFlow flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		Go.killAllTweensWithTarget(Island.transform);
		
		GoTweenChain chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;

		// Also checks the source's transform before it is read for the target.
		bool hasSource = _sourceIsland != null && _sourceIsland.transform != null;

		Vector3 destPosition = hasSource ? new Vector3(_sourceIsland.transform.position.x, _sourceIsland.transform.position.y, Island.transform.parent.position.z) : Vector3.zero;
		Vector3 destScale = hasSource ? new Vector3(
			_sourceIsland.transform.lossyScale.x / Island.transform.parent.localScale.x,
			_sourceIsland.transform.lossyScale.y / Island.transform.parent.localScale.y,
			_sourceIsland.transform.lossyScale.z / Island.transform.parent.localScale.z) : Vector3.one * 0.5f;

		// Runs when the chain ends, so the source reappears only after the popup island has
		// reached it. ShowSourceIslandOnClose false keeps it hidden.
		chain.setOnCompleteHandler(a => {
			// Restore the source island
			if(_sourceIsland != null) {
				_sourceIsland.gameObject.SetActive(ShowSourceIslandOnClose);
			}
			Island.gameObject.SetActive(false);
		});
		chain.append(new GoTween (Island.transform, 0.1f, new GoTweenConfig()
			.scale(1.1f)
			.setEaseType(GoEaseType.QuadOut)));
		chain.append(new GoTween(Island.transform, 0.15f, new GoTweenConfig()
			.scale(destScale)
			.position(destPosition)
			.setEaseType(GoEaseType.QuadInOut)));
		flow.insert(0, chain);

		Go.killAllTweensWithTarget(Details.transform);

		GoTweenChain detailsChain = new GoTweenChain();
		detailsChain.autoRemoveOnComplete = true;
		// Details overshoots left to x -1, then slides out to x 7, the same place Init starts it
		// when a source is given.
		detailsChain.append(new GoTween (Details.transform, 0.1f, new GoTweenConfig()
			.localPosition(new Vector3(-1, -0.1f, 0))
			.setEaseType(GoEaseType.QuadOut)));
		detailsChain.append(new GoTween(Details.transform, 0.15f, new GoTweenConfig()
			.localPosition(new Vector3(7, -0.1f, 0))
			.setEaseType(GoEaseType.QuadIn)));
		flow.insert(0, detailsChain);

		return flow;
	}

	/// <summary>
	/// Visibility is set first from the Show flags, and each section is filled only if active, so
	/// hidden sections skip their lookups. Every yellow mark compares _cardData with
	/// _prevLevelCardData; after stepping from level 3 to 4, the text reads Level: 4 in yellow.
	/// </summary>
	private void Refresh() {
		Logo.gameObject.SetActive(ShowLogo);
		Description.gameObject.SetActive(ShowDescription);
		Level.gameObject.SetActive(ShowLevel);
		foreach(var skill in Skills) {
			skill.SetActive(ShowSkills);
		}

		if(Logo.gameObject.activeSelf) {
			Logo.SetSprite(Managers.Card.GetUnitTypeByID(_cardData.BaseCard.Type).Logo);
		}

		if(Description.gameObject.activeSelf) {
			Description.text = _cardData.BaseCard.Desc;
		}

		if(Level.gameObject.activeSelf) {
			bool changeLevel = _cardData.Level != _prevLevelCardData.Level;

			string text = "Level: ";
			if(changeLevel) text += "<color=yellow>";
			text += _cardData.Level;
			if(changeLevel) text += "</color>";
			LevelText.text = text;
		}

		{
			// Health is always filled. When it differs from the previous level it turns yellow and
			// its icon pulses.
			bool changeHealth = _cardData.Stats.Health != _prevLevelCardData.Stats.Health;
			string text = "Max Health ";
			if(changeHealth) text += "<color=yellow>";
			text += _cardData.Stats.Health;
			if(changeHealth) text += "</color>";

			HealthText.text = text;
			if(changeHealth) {
				pulseIcon(HealthIcon.transform);
			}
		}


		// Slots beyond the card's skill count are hidden, and the rest get an icon, a modifier
		// marker and text. With 2 skills and 3 slots, slot 2 is hidden.
		if(ShowSkills) {
			for(int i = 0; i < Skills.Length; i ++) {
				if(_cardData.Stats.Skills.Count <= i) {
					Skills[i].SetActive(false);
					continue;
				}

				var data = _cardData.Stats.Skills[i];
				var skill = Managers.Card.GetSkillTypeByID(data.SkillID);

				CardBabies.Utils.ScreenUtil.SetSprite(Skills[i].transform.FindChild("Icon").GetComponent<tk2dSprite>(), skill.Icon, "placeholderSkillIcon");
				Skills[i].transform.FindChild("Modifier").gameObject.SetActive(_cardData.Stats.Skills[i].HasModifier);

				string title = Managers.Card.getCardSkillName(data);
				string titleToUpper = title.ToUpper();
				int value = Managers.Card.getCardSkillValue(_cardData, data.SkillID);
				// A number appears only for a positive value. The name turns yellow if the
				// previous level lacked the skill, and the number turns yellow with a pulsing icon
				// if it grew.
				if(value > 0) {
					bool valueChanged = Managers.Card.getCardSkillValue(_prevLevelCardData, data.SkillID) < value;
					bool newSkill = Managers.Card.getCardSkill(_prevLevelCardData, data.SkillID) == null;

					if(newSkill) {
						title = "<color=yellow>" + title + "</color>";
					}

					if(valueChanged) {
						title += "<color=yellow>";
					}
					title += "  " + value;
					titleToUpper += "  " + value;
					if(valueChanged) {
						title += "</color>";
					}

					if(valueChanged) {
						pulseIcon(Skills[i].transform.FindChild("Icon"));
					}
				}
					
				// Hack to size text properly
				titleToUpper = "<color=#ffffff00>" + titleToUpper + "</color>  <size=2.4><color=black>" + Managers.Card.getSkillDisplay(data, false) + "</size></color>";
				// BodyText starts with a fully transparent copy of the upper-case title, so the
				// black skill description after it begins past the title's width.
				Skills[i].transform.FindChild("TitleText").GetComponent<TMPro.TextMeshPro>().text = title;
				Skills[i].transform.FindChild("BodyText").GetComponent<TMPro.TextMeshPro>().text = titleToUpper;
			}
		}

		// The portrait collider takes clicks only when ShowTaunt is set.
		Island.Portrait.GetComponent<BoxCollider>().enabled = ShowTaunt;
		// Hidden whenever DefenseCardID is 0, even if ShowDefenseCard is set.
		DefenseCard.SetActive(ShowDefenseCard && _cardData.BaseCard.DefenseCardID != 0);
		if(ShowXPProgress) {
			// When GetCommander returns null, the bar is reset to level 1 with no XP and hidden.
			var deckCard = Managers.Deck.GetCommander(_cardData.CardID);
			if(deckCard != null) {
				XPProgress.Init(deckCard.Level, deckCard.XP, Managers.Card.GetCardByID(_cardData.CardID).maxLevel);
			}
			else {
				XPProgress.Init(1, 0, 0);
				XPProgress.gameObject.SetActive(false);
			}
		}
		else {
			XPProgress.gameObject.SetActive(false);
		}

		// Runs last, so the list is laid out after every section's visibility and text are
		// settled.
		ItemList.Refresh();
	}

	/// <summary>
	/// Stops at MaxLevel. The island is rebuilt at the new level and the comparison data is one
	/// level lower, so stepping from 3 to 4 compares against 3.
	/// </summary>
	public void NextLevel() {
		if(_cardData.Level == _cardData.Stats.MaxLevel) return;

		_cardData = new ServiceCardData(_cardData.CardID, Mathf.Min(_cardData.Level + 1, _cardData.Stats.MaxLevel));
		Island.Init(Managers.Card.GetCardByID(_cardData.CardID), _cardData.Level);
		_prevLevelCardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		Refresh();
	}

	/// <summary>
	/// Stops at level 1. Stepping from 2 to 1 gives comparison data at Max(1, 0) = 1, so nothing is
	/// highlighted at level 1.
	/// </summary>
	public void PreviousLevel() {
		if(_cardData.Level == 1) return;

		_cardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		Island.Init(Managers.Card.GetCardByID(_cardData.CardID), _cardData.Level);
		_prevLevelCardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		Refresh();
	}

	/// <summary>
	/// Scales the icon to 1.5 in 0.1 seconds, holds it there, then returns it to 1 between 0.2 and
	/// 0.3 seconds. Unlike the pop animations, it plays its flow itself.
	/// </summary>
	void pulseIcon(Transform icon) {
		GoTweenFlow flow = new GoTweenFlow ();
		flow.autoRemoveOnComplete = true;

		// Killing earlier tweens keeps two quick pulses from stacking.
		Go.killAllTweensWithTarget (icon);

		flow.insert (0f, new GoTween (icon, 0.1f, new GoTweenConfig ().scale (1.5f).setEaseType (GoEaseType.QuadOut)));
		flow.insert (0.2f, new GoTween (icon, 0.1f, new GoTweenConfig ().scale (1f).setEaseType (GoEaseType.QuadInOut)));

		flow.play ();
	}

	/// <summary>
	/// Opens the defense card at level 1 with this popup's visibility flags. When the card popup
	/// shows, this popup switches to PopSettle and hides. When the card popup hides, this one shows
	/// again and restores its original animation after that show.
	/// </summary>
	public void OnDefenseCardClick() {
		var popup = Managers.Popup.Load<CardInfoPopup>().Init(new ServiceCardData(_cardData.BaseCard.DefenseCardID, 1));
		popup.ShowComboCount = false;
		popup.ShowLevel = ShowLevel;
		popup.ShowLogo = ShowLogo;
		popup.ShowDescription = ShowDescription;

		var origPopAnimation = this.PopAnimation;
		popup.setOnShow(a => {
			this.PopAnimation = TPopAnimation.PopSettle;
			this.Hide();
		});
		popup.setOnHide(a => {
			setOnAfterShow(b => {
				this.PopAnimation = origPopAnimation;
			});
			this.Show();
		});
		popup.Show();
	}

}
