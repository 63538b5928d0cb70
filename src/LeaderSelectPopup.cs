/*
 * Lets the player choose the current deck's commander from a LeaderList, buy leaders with soft
 * currency and preview stats at higher levels. Selecting or buying writes the choice with
 * SetDeckCommander at once, and OnBeforeHide saves it. UpdateLeader reloads from
 * CurrentDeckCommander, so it runs after the deck's commander has been set. RefreshLeaderStats
 * then fills the panels, marking in yellow what differs from the level below the one shown.
 */
using UnityEngine;
using CardBabies.Data;

public class LeaderSelectPopup : Popup
{
	public LeaderIsland Island;
	public tk2dSprite Logo;
	public TMPro.TextMeshPro LevelText;
	public TMPro.TextMeshPro HealthText;
	public tk2dSprite HealthIcon;
	public GameObject[] Skills;
	public LeaderList Leaders;
	public tk2dUILayoutContainerSizer ItemList;
	public GameObject DefenseCard;
	public HeroXPProgressBar XPProgress;

	private ServiceCardData _cardData;
	private ServiceCardData _prevLevelCardData;

	public LeaderSelectPopup Init() {
		base.Init ();
		// Taps on the leader that is already selected are ignored.
		Leaders.SetOnSelect(index => {
			if(index != Leaders.SelectedIndex) {
				Leaders.SelectedIndex = index;
				Managers.Deck.SetDeckCommander(Managers.Deck.CurrentDeckID, Leaders.SelectedLeader.model.ID);
				UpdateLeader();
			}
		});
		Leaders.SetOnPurchase(index => {
			// Checked locally first: a short balance shows a message and sends no request.
			bool canPurchase = Managers.Player.SoftCurrency >= Leaders.GetLeader(index).unlockData.RegularCost;
			if(!canPurchase) {
				Managers.Popup.Message("Not enough coins to get this hero.");
			}
			else {
						// Touch is off while the unlock request is pending and back on in the
						// callback whatever the result. A failed result changes nothing else.
						IsTouchEnabled = false;
						Managers.Deck.UnlockCommander(Leaders.GetLeader(index).unlockData.CardID, new System.Action<UnlockCommanderResponse>(response => {
							IsTouchEnabled = true;

							if(response.Response.Result) {
								Debug.LogWarning("Purchase Success:");
								Managers.Popup.Message("You got a new hero!");
								// The list is refreshed before the index is selected and the
								// leader is set as the deck's commander.
								Leaders.UpdateLeaders();
								Leaders.SelectedIndex = index;
								Managers.Deck.SetDeckCommander(Managers.Deck.CurrentDeckID, Leaders.SelectedLeader.model.ID);
								UpdateLeader();
							}
						}));
			}
		});
		Island.SetOnClick(() => {
			StartCoroutine(Island.ShowExpression(LeaderIsland.Expression.victory, 2.0f));
		});
		UpdateLeader();
		return this;
	}

	/// <summary>
	/// Reloads the commander and the list each time the popup is shown.
	/// </summary>
	public override void OnShow()
	{
		base.OnShow();
		UpdateLeader();
		Leaders.UpdateLeaders();
	}

	public override void OnBeforeHide()
	{
		base.OnBeforeHide();
		// Persists the commander set by selection or purchase while the popup was open.
		Managers.Deck.SaveDeckCommander(Managers.Deck.CurrentDeckID, null);
	}

	private void UpdateLeader() {
		// Both fields start equal, so nothing is highlighted until the level is stepped.
		_cardData = Managers.Deck.CurrentDeckCommander;
		_prevLevelCardData = _cardData;
		// The island is built only here, at the commander's own level, and Island.level keeps that
		// level while stats are previewed.
		Island.Init(Managers.Card.GetCardByID(_cardData.CardID), _cardData.Level);
		RefreshLeaderStats();
	}

	private void RefreshLeaderStats() {
		Logo.SetSprite(Managers.Card.GetUnitTypeByID(_cardData.BaseCard.Type).Logo);

		{
			bool changeLevel = _cardData.Level != _prevLevelCardData.Level;

			string levelText = "Level " + _cardData.Level;
			// The commander's own level reads Level 3 Stats, while stepping to 4 reads Level 4
			// Upgraded Stats.
			if(_cardData.Level != Island.level) {
				levelText += " Upgraded";
			}
			levelText += " Stats";

			LevelText.text = levelText;
		}
		{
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

		for(int i = 0; i < Skills.Length; i ++) {
			if(_cardData.Stats.Skills.Count <= i) {
				Skills[i].SetActive(false);
				continue;
			}
			// Each used slot is switched on explicitly, since an earlier leader with fewer skills
			// may have left it hidden.
			Skills[i].SetActive(true);

			var data = _cardData.Stats.Skills[i];
			var skill = Managers.Card.GetSkillTypeByID(data.SkillID);

			CardBabies.Utils.ScreenUtil.SetSprite(Skills[i].transform.FindChild("Icon").GetComponent<tk2dSprite>(), skill.Icon, "placeholderSkillIcon");
			Skills[i].transform.FindChild("Modifier").gameObject.SetActive(_cardData.Stats.Skills[i].HasModifier);

			string title = Managers.Card.getCardSkillName(data);
			string titleToUpper = title.ToUpper();
			int value = Managers.Card.getCardSkillValue(_cardData, data.SkillID);
			// A number appears only for a positive value. The name turns yellow for a skill absent
			// one level down, and the number turns yellow with a pulsing icon when it grew.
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
            // The transparent upper-case title in BodyText takes up the title's width, so the
            // black description starts after it.
            Skills[i].transform.FindChild("TitleText").GetComponent<TMPro.TextMeshPro>().text = title;
			Skills[i].transform.FindChild("BodyText").GetComponent<TMPro.TextMeshPro>().text = titleToUpper;
		}

		// With no entry from GetCommander, the bar is reset and hidden.
		var deckCard = Managers.Deck.GetCommander(_cardData.CardID);
		if(deckCard != null) {
			XPProgress.Init(deckCard.Level, deckCard.XP, Managers.Card.GetCardByID(_cardData.CardID).maxLevel);
		}
		else {
			XPProgress.Init(1, 0, 0);
			XPProgress.gameObject.SetActive(false);
		}

		ItemList.Refresh();
	}

	/// <summary>
	/// Stops at MaxLevel. Only the stats are recomputed; the island model stays at the commander's
	/// level.
	/// </summary>
	public void NextLevel() {
		if(_cardData.Level == _cardData.Stats.MaxLevel) return;

		_cardData = new ServiceCardData(_cardData.CardID, Mathf.Min(_cardData.Level + 1, _cardData.Stats.MaxLevel));
		_prevLevelCardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		RefreshLeaderStats();
	}

	/// <summary>
	/// The floor is Island.level, so previews never go below the commander's current level.
	/// </summary>
	public void PreviousLevel() {
		if(_cardData.Level == Island.level) return;

		_cardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		_prevLevelCardData = new ServiceCardData(_cardData.CardID, Mathf.Max(1, _cardData.Level - 1));
		RefreshLeaderStats();
	}

	void pulseIcon(Transform icon) {
		GoTweenFlow flow = new GoTweenFlow ();
		flow.autoRemoveOnComplete = true;

		Go.killAllTweensWithTarget (icon);

		flow.insert (0f, new GoTween (icon, 0.1f, new GoTweenConfig ().scale (1.5f).setEaseType (GoEaseType.QuadOut)));
		flow.insert (0.2f, new GoTween (icon, 0.1f, new GoTweenConfig ().scale (1f).setEaseType (GoEaseType.QuadInOut)));

		flow.play ();
	}

	public void OnDefenseCardClick() {
		// The defense card is shown at the player's PvP defense card level, with 0 treated as 1.
		int levelToShow = Managers.Arena.PlayerPvPLevelData.DefenseCardLevel;
		if(levelToShow == 0) levelToShow = 1;
		var popup = Managers.Popup.Load<CardInfoPopup>().Init(new ServiceCardData(_cardData.BaseCard.DefenseCardID, levelToShow));
		popup.ShowComboCount = false;
		popup.ShowLevel = true;

		// This popup hides with PopSettle when the card popup shows, reappears when it hides, and
		// gets its first animation back after the re-show.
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
