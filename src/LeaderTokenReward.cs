/*
 * Shows a commander token reward with an XP bar that animates from a rebuilt earlier state to the
 * commander's current level and XP. init works out that earlier state, loads the token picture and
 * HUD icon, and applies the lock view; AnimateRoutine, run after init, plays the bar.
 */
using System.Collections;
using System.Collections.Generic;
using CardBabies.Utils;
using UnityEngine;

public class LeaderTokenReward : MonoBehaviour
{
    public HeroXPProgressBar Progress;
    public tk2dSprite LeaderPicture;
    public tk2dSprite LeaderIcon;
    public GameObject Lock;
    public TMPro.TextMeshPro Text;

    int _xp = 0;

    int _oldLevel;
    int _oldXP;
    int _newLevel;
    int _newXP;

    ServiceDeckCommanderData _leaderData;

    /// <summary>
    /// Start applies this flag again, so the lock view is right whether Start runs before or after
    /// init.
    /// </summary>
    bool isLocked = false;

    void Start()
    {
        Lock.SetActive(isLocked);
        if (isLocked)
        {
            ScreenUtil.SetGreyShader(LeaderIcon.GetComponent<MeshRenderer>());
        }
    }

    public void init(ServiceDeckCommanderData leaderData)
    {
        _leaderData = leaderData;
        _newLevel = _leaderData.Level;
        _newXP = _leaderData.XP;

        // If XP is above the level's base XP, the earlier state is at the same level; otherwise
        // the reward is treated as having just caused a level-up.
        _oldLevel = _newXP > Managers.Card.CommanderLevelBaseXP(_newLevel) ? _newLevel : _newLevel - 1;
        // After a level-up the bar starts one XP short of the previous level's max; otherwise it
        // starts at XP minus one, not below 0. For example, level 5 with XP 40 and base 30 starts
        // at level 5, XP 39.
        _oldXP = _newLevel > _oldLevel ? Managers.Card.CommanderLevelMaxXP(_oldLevel) - 1 : Mathf.Max(0, _newXP - 1);

        Progress.Init(_oldLevel, _oldXP, Managers.Card.GetCardByID(leaderData.CardID).maxLevel);
        ScreenUtil.SetSprite(LeaderPicture, _leaderData.BaseCard.LeaderPictureToken, _leaderData.BaseCard.BundleID, "LeadersBosses", null);
        ScreenUtil.SetSprite(LeaderIcon, _leaderData.BaseCard.LeaderPictureHUD, _leaderData.BaseCard.BundleID, "LeadersBosses", null);

        ServiceCommanderUnlockData unlockData = Managers.Card.GetCommanderUnlockData(leaderData.CardID);
        if (Managers.Arena.PlayerPvPData.Level < unlockData.PVPLevelReq)
        {
            isLocked = true;
            Lock.SetActive(true);
            ScreenUtil.SetGreyShader(LeaderIcon.GetComponent<MeshRenderer>());   
        }
        else
        {
            Lock.SetActive(false);
        }
    }

    public IEnumerator AnimateRoutine()
    {
        yield return StartCoroutine(Progress.ValueTo(_newLevel, _newXP));
    }
}
