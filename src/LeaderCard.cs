/*
 * A leader card view built from a Card and a level: it shows name, level, portrait and that
 * level's skills, toggles a highlighted frame, and greys itself with an arena-level requirement
 * when locked. Init loads stats and unlock data from Managers.Card and must run before IsLocked is
 * set, because the lock paths read unlockData and the unlocked skill path reads stats. Clicks go
 * to a custom handler when one is set, and otherwise to the lock message, the purchase callback or
 * the select callback.
 */
using UnityEngine;
using System;
using System.Linq;

using DorvaDex.Data;
using CardBabies.Data;
using CardBabies.Utils;

public class LeaderCard : MonoBehaviour
{
    public tk2dSprite Frame;
    public tk2dSprite LevelFrame;
    public tk2dSprite Portrait;
    public TMPro.TextMeshPro LevelText;
    public TMPro.TextMeshPro NameText;
    public SkillDisplay[] Skills;
    public PVPTierBar LockedReq;

    private Action _OnSelect;
    private Action _OnPurchase;

    private bool _isLocked;
    private bool _IsHighlighted;

    private Action _OnClick;

    /// <summary>
    /// Loads the LeaderCard prefab from Resources, instantiates it and initializes it with the card
    /// and level, which defaults to 1.
    /// </summary>
    public static LeaderCard Instantiate(Card c, int l = 1)
    {
        var o = GameObject.Instantiate(Resources.Load("Prefabs/LeaderCard")) as GameObject;
        var lc = o.GetComponent<LeaderCard>();
        lc.Init(c, l);
        return lc;
    }

    public Card model { get; private set; }
    public int level { get; private set; }
    public int uid { get; private set; }
    public CardLevelStats stats { get; private set; }
    public ServiceCommanderUnlockData unlockData { get; private set; }

    public bool IsLocked
    {
        get { return _isLocked; }
        set { SetLocked(value); }
    }

    public bool IsHighlighted
    {
        get { return _IsHighlighted; }
        set
        {
            // Sprites are swapped only when the value changes, so setting the same value again
            // does nothing.
            if (_IsHighlighted != value)
            {
                _IsHighlighted = value;
                if (_IsHighlighted)
                {
                    Frame.SetSprite("leaderCard_hud_frame_yellow");
                    LevelFrame.SetSprite("leaderCard_hud_lvl_yellow");
                }
                else
                {
                    Frame.SetSprite("leaderCard_hud_frame_blue");
                    LevelFrame.SetSprite("leaderCard_hud_lvl_blue");
                }
            }
        }
    }

    public void Init(Card c, int l = 1)
    {
        model = c;
        level = l;
        // uid stays -1 until UpdateUID assigns one.
        uid = -1;
        stats = Managers.Card.GetCardStats(model.ID, level);
        unlockData = Managers.Card.GetCommanderUnlockData(model.ID);
        // A card without unlock data gets an empty record, so the lock message and requirement bar
        // still have an object to read.
        if (unlockData == null) { unlockData = new ServiceCommanderUnlockData(); }
        

        LevelText.text = level.ToString();
        NameText.text = model.Name;

        UpdateSkills();

        var prefix = model.Picture.Substring(0, 1).ToLower() + model.Picture.Substring(1) + "_card";
        
        ScreenUtil.SetSprite(this.Portrait, c.LeaderPicture, c.BundleID, "LeadersBosses");
    }

    /// <summary>
    /// Keeps the same card and refreshes only the level, stats, label and skills.
    /// </summary>
    public void UpdateLevel(int l)
    {
        level = l;
        stats = Managers.Card.GetCardStats(model.ID, level);
        LevelText.text = level.ToString();
        UpdateSkills();
    }

    public void UpdateUID(int id)
    {
        uid = id;
    }

    public void SetOnSelect(Action callback)
    {
        _OnSelect = callback;
    }

    public void SetOnPurchase(Action callback)
    {
        _OnPurchase = callback;
    }

    public void SetOnClick(Action callback)
    {
        _OnClick = callback;
    }

    /// <summary>
    /// A click handler wins; otherwise a locked card shows its requirement, a leader the player
    /// does not own goes to the purchase callback and an owned one selects.
    /// </summary>
    public void OnClick()
    {
        if (_OnClick != null)
        {
            _OnClick();
        }
        else if(IsLocked)
        {
            Managers.Popup.Message("Reach Arena Level " + unlockData.PVPLevelReq + " to unlock this leader.");
        }
        else if (!Managers.Deck.GetUnlockedCommanders().Exists(x => x.CardID == model.ID))
        {
            if (_OnPurchase != null) { _OnPurchase(); }
        }
        else if (_OnSelect != null)
        {
            _OnSelect();
        }
    }

    private void SetLocked(bool locked)
    {
        _isLocked = locked;
        if (IsLocked)
        {
            ScreenUtil.SetGreyShader(Portrait.GetComponent<MeshRenderer>());
            if (LockedReq != null)
            {
                LockedReq.gameObject.SetActive(true);
                // The rank lookup is clamped to at least 1 while the bar still shows the raw
                // requirement, so a requirement of 0 reads rank 1's data.
                var pvpLevel = Managers.Arena.GetRankData(Mathf.Max(unlockData.PVPLevelReq,1));
                LockedReq.initialize(pvpLevel, unlockData.PVPLevelReq);
            }
        }
        else
        {
            if (LockedReq != null) { 
                LockedReq.gameObject.SetActive(false);
            }
        }
        UpdateSkills();
    }

    private void UpdateSkills()
    {
        // Every slot is hidden first, so a locked card, or one with fewer skills than slots, shows
        // no leftover skills.
        for(int i = 0; i < Skills.Length; i++)
        {
            Skills[i].gameObject.SetActive(false);
        }

        if (IsLocked) { return; }

        var svrSkills = stats.Skills.ToList();
        // Reverse works on a copy, so the stats' list keeps its order across calls.
        svrSkills.Reverse();
        // Skills beyond the number of slots are not shown.
        int count = Mathf.Min(svrSkills.Count, Skills.Length);
        for (int i = 0; i < count; i++)
        {
            Skills[i].gameObject.SetActive(true);
            Skills[i].Init(svrSkills[i]);
        }
    }
}
