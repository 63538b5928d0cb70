/*
 * Fills a boss mission popup from the unlocked mission data and reacts to its buttons. Init reads
 * the mission, commander, energy cost, rewards and mastery, and draws the mastery star and bar
 * segments. The show and hide hooks play and stop the leader's greeting sound and run a one-time
 * reward-unlock animation. Start, cutscene and reward taps either open other popups or call the
 * callbacks the owner set. The _startClicked flag carries a start request across the recharge
 * popup, so a battle can begin once this popup is shown again with enough energy.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
using CardBabies.Data;
using CardBabies.Utils;

public class BossSelectPopup : Popup
{

	public TextMeshPro[] EnergyCostTexts;
    public Transform[] EnergyIcons;
    public LeaderIsland Portrait;
    public tk2dSprite[] BossProgressionBarFill;
    public tk2dSprite BossMasteryIcon;
    public MissionRewardList Rewards;
    public CampaignTitleFrame CampaignTitleFrame;
    public GameObject LeaderInfoPopupPrefab;
    
    private LeaderInfoPopup _InfoPopup;
    /// <summary>
    /// Loaded on first access and kept after hiding because DontDestroyOnHide is set, so each later
    /// leader tap reuses the same popup.
    /// </summary>
    public LeaderInfoPopup InfoPopup
    {
        get
        {
            if (_InfoPopup == null)
            {
                _InfoPopup = Managers.Popup.Load<LeaderInfoPopup>(LeaderInfoPopupPrefab);
                _InfoPopup.DontDestroyOnHide = true;
            }
            return _InfoPopup;
        }
        private set
        {
            _InfoPopup = value;
        }
    }

	private Card card;
	private int MissionID, EnergyCost, Mastery;
    private Action<int> _OnStartBattle;
    private Action<Mission, bool, bool> _OnPlayCutscene;
	/// <summary>
	/// Set when start is pressed without enough energy; OnShow reads it to finish the start after a
	/// recharge.
	/// </summary>
	private bool _startClicked;

    /// <summary>
    /// Must run before showing, because the lifecycle hooks and handlers use card, MissionID,
    /// EnergyCost and Mastery set here.
    /// </summary>
    public BossSelectPopup Init(int missionID)
	{
        base.Init();
		_startClicked = false;

		MissionID = missionID;
        ServiceMissionData missionData = Managers.Mission.UnlockedMissionData(MissionID);
        EnergyCost = missionData.EnergyReq;
		// Mastery is zero-based, so mission level 1 gives mastery 0.
		Mastery = missionData.Level - 1;
        Campaign campaign = Managers.Mission.GetCampaign(missionData.CampaignID);
        CampaignTitleFrame.Init(campaign, missionID);
		
		card = Managers.Card.GetCardByID(missionData.CommanderID);
        Portrait.Init(card, missionData.CommanderLevel);
        Portrait.SetOnClick(() => ShowLeaderInfoPopup());

		foreach (TextMeshPro tmp in EnergyCostTexts)
            tmp.text = missionData.EnergyReq.ToString();
        foreach (Transform t in EnergyIcons)
            t.localPosition = new Vector3(missionData.EnergyReq < 10 ? 0.84f : 0.68f, t.localPosition.y, t.localPosition.z);
		
        // When this mission has a reward waiting to be unlocked, the list is set up one level
        // behind, and ShowUnlockReward later scrolls to and animates that level.
        Rewards.SetRewards(missionData.Rewards, missionData.Level - (Managers.Mission.UnlockedMissionReward == MissionID ? 1 : 0));
        Rewards.OnRewardClick = (reward, mastery) => OnRewardClick(reward, mastery);

        // The star sprite steps every three mastery points and the bars show the remainder:
        // mastery 4 gives star02 with one bar, and mastery 9 is the only case with all three bars
        // lit. Negative or larger values fall to default, which looks like mastery 0.
        switch(Mastery)
		{
			case 0:
                BossProgressionBarFill[0].gameObject.SetActive(false);
                BossProgressionBarFill[1].gameObject.SetActive(false);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star01");
				break;
			case 1:
                BossProgressionBarFill[0].gameObject.SetActive(true);
                BossProgressionBarFill[1].gameObject.SetActive(false);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star01");
				break;
			case 2:
                BossProgressionBarFill[0].gameObject.SetActive(true);
                BossProgressionBarFill[1].gameObject.SetActive(true);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star01");
				break;
			case 3:
                BossProgressionBarFill[0].gameObject.SetActive(false);
                BossProgressionBarFill[1].gameObject.SetActive(false);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star02");
				break;
			case 4:
                BossProgressionBarFill[0].gameObject.SetActive(true);
                BossProgressionBarFill[1].gameObject.SetActive(false);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star02");
				break;
            case 5:
                BossProgressionBarFill[0].gameObject.SetActive(true);
                BossProgressionBarFill[1].gameObject.SetActive(true);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star02");
                break;
            case 6:
                BossProgressionBarFill[0].gameObject.SetActive(false);
                BossProgressionBarFill[1].gameObject.SetActive(false);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star03");
                break;
            case 7:
                BossProgressionBarFill[0].gameObject.SetActive(true);
                BossProgressionBarFill[1].gameObject.SetActive(false);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star03");
                break;
            case 8:
                BossProgressionBarFill[0].gameObject.SetActive(true);
                BossProgressionBarFill[1].gameObject.SetActive(true);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star03");
                break;
            case 9:
                BossProgressionBarFill[0].gameObject.SetActive(true);
                BossProgressionBarFill[1].gameObject.SetActive(true);
                BossProgressionBarFill[2].gameObject.SetActive(true);
                BossMasteryIcon.SetSprite("icon_star03");
                break;
            default:
                BossProgressionBarFill[0].gameObject.SetActive(false);
                BossProgressionBarFill[1].gameObject.SetActive(false);
                BossProgressionBarFill[2].gameObject.SetActive(false);
                BossMasteryIcon.SetSprite("icon_star01");
                break;
        }
		
		return this;
	}

    public override void OnShow()
    {
        base.OnShow();
        // After a start attempt that opened the recharge popup, a return with enough energy hides
        // this popup and starts the battle; OnStartBattle then takes its callback branch because
        // the flag is still set.
        if (_startClicked && Managers.Player.Energy >= EnergyCost) {
			gameObject.SetActive(false);
			OnStartBattle();
		} else {
			_startClicked = false;
		}
    }

    public override void OnAfterShow()
    {
        base.OnAfterShow();
        Managers.Audio.PlaySound(card.LeaderGreetingSound);
        if (Managers.Mission.UnlockedMissionReward == MissionID) 
        {
            StartCoroutine(ShowUnlockReward());
            // Cleared after starting the coroutine so the unlock animation plays only once per
            // pending reward.
            Managers.Mission.UnlockedMissionReward = 0;
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        Managers.Audio.StopSound(card.LeaderGreetingSound);
    }

    private IEnumerator ShowUnlockReward()
    {
        // Touch stays off until the scroll and the unlock animation have both finished.
        IsTouchEnabled = false;
        yield return StartCoroutine(Rewards.ScrollToReward(Managers.Mission.UnlockedMissionData(MissionID).Level));
        yield return StartCoroutine(Rewards.ShowUnlock(Managers.Mission.UnlockedMissionData(MissionID).Level));
        IsTouchEnabled = true;
    }
    
    public void ShowInfoMessage()
    {
    }

    public void setOnPlayCutscene(Action<Mission, bool, bool> callback)
    {
        _OnPlayCutscene = callback;
    }
    
    public void PlayCutscene()
    {
        if (_OnPlayCutscene != null) 
        {
            // The cutscene callback is told whether the mission outro has already been seen.
            bool watched = !Managers.Mission.IsUnseenMissionOutro(MissionID);            
            _OnPlayCutscene(Managers.Mission.GetMission(MissionID), true, watched);
        }
    }

    public void setOnStartBattle(Action<int> callback)
    {
        _OnStartBattle = callback;
    }
    
    public void OnStartBattle()
    {
		// With too little energy, the first press only sets the flag and opens the recharge popup;
		// once the flag is set, later calls go to the start callback.
		if (!_startClicked && Managers.Player.Energy < EnergyCost) {
		        _startClicked = true;
                Managers.Popup.Load<RechargePopup>()
	                .Init(false)
	                .Show();
        } else if (_OnStartBattle != null) {
            _OnStartBattle(MissionID);
        }
    }

	public void ShowLeaderInfoPopup()
	{
		InfoPopup.ShowLevel = false;
		InfoPopup.Init(new ServiceCardData(Portrait.model, Portrait.level), Portrait).Show();
	}

    private void OnRewardClick(MissionReward reward, int mastery)
    {
        // Rewards at or above the current mastery are not yet earned, so they show a hint instead
        // of card details.
        if (mastery >= Mastery)
            Managers.Popup.Message("Increase your mastery of bosses by fighting them again to add more cards to their prize pool.");
        else
            Managers.Popup.Load<CardInfoPopup>().Init(reward.CardSprite.CardData, reward.CardSprite).Show();
    }
}
