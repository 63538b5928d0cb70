/*
 * Draws one campaign as a map button. It shows the terrain thumbnail, a star icon per mission and
 * a 1-based chapter title. It also holds the locked and highlighted looks, and forwards taps to a
 * callback with its index. The factory loads the prefab and calls init. The owner then sets
 * IsLocked and the callback, and locked buttons block that callback.
 */
using UnityEngine;
using TMPro;
using System;

public class ChapterButton : MonoBehaviour 
{
    public CardBabies.Data.Campaign model { get; private set; }

    public int index { get; private set; }

    public tk2dSprite Frame;

    public tk2dSprite Thumbnail;

    public GameObject Lock;

    public TextMeshPro TitleText;

	public tk2dSprite[] MasteryIcons;

    private Action<int> _OnAction;

    public static ChapterButton Instantiate(CardBabies.Data.Campaign c, int i)
    {
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/ChapterButton")) as GameObject;
        ChapterButton cb = go.GetComponent<ChapterButton> ();
        cb.init (c, i);
        return cb;
    }

	public void init(CardBabies.Data.Campaign c, int campaignIndex) 
	{
		model = c;
        index = campaignIndex;

		// The first letter is lowercased and "_icon" is appended, so "Forest" becomes
		// "forest_icon". TerrainImage must have at least one character.
		string terrainIcon = c.TerrainImage.Substring (0, 1).ToLower () + c.TerrainImage.Substring (1) + "_icon";
		CardBabies.Utils.ScreenUtil.SetSprite (Thumbnail, terrainIcon, c.BundleID, "Islands");
        
        var missions = Managers.Mission.CampaignMissions(c.ID);
        // Each icon slot maps to the mission at the same position. Slots past the mission count,
        // and missions with no unlocked data, are hidden.
        for (int i = 0; i < MasteryIcons.Length; i++)
        {
            if (missions.Count > i)
            {
                var status = Managers.Mission.UnlockedMissionData(missions[i].ID);
                if (status == null)
                {
                    MasteryIcons[i].gameObject.SetActive(false);
                    continue;
                }
                else
                {
                    MasteryIcons[i].gameObject.SetActive(true);
                    // Level sets the star tier. Levels 1 to 3 give icon_star01, 4 to 6 give
                    // icon_star02, and 7 or more give icon_star03.
                    int starType = status.Level - 1;
                    if (starType > 5)
                    {
                        MasteryIcons[i].SetSprite("icon_star03");
                    }
                    else if (starType > 2)
                    {
                        MasteryIcons[i].SetSprite("icon_star02");
                    }
                    else
                    {
                        MasteryIcons[i].SetSprite("icon_star01");
                    }
                }
            }
            else
            {
                MasteryIcons[i].gameObject.SetActive(false);
            }
        }
        
		TitleText.text = "Chapter " + (index + 1);
	}

    bool _isLocked;
    public bool IsLocked { 
        get { return _isLocked; }
        // The setter goes through SetLocked, which also updates the frame, tint and lock icon.
        set { SetLocked(value); }
    }

    bool _IsHighlighted;
    public bool IsHighlighted {
        get { return _IsHighlighted; }
        set {
            // The frame is not changed back to the disabled sprite here, so setting this on a
            // locked button replaces the disabled look.
            Frame.SetSprite (value ? "btn_mapChapter_yellow" : "btn_mapChapter_blue");
            _IsHighlighted = value;
        }
    }

    public void SetOnAction(Action<int> callback)
    {
        _OnAction = callback;
    }

    public void OnAction()
    {
        // A locked button shows a four-second message and never calls the callback.
        if (IsLocked) {
            Managers.Popup.Message ("Complete previous campaigns to unlock this location.",
 null, null, 4.0f);
        } else if (_OnAction != null) {
            _OnAction (index);
        }
    }

    private void SetLocked(bool locked)
    {
        _isLocked = locked;
        if (locked) {
            Frame.SetSprite ("btn_mapChapter_dis");
            Thumbnail.color = Color.gray;
        } else {
            Frame.SetSprite ("btn_mapChapter_blue");
            Thumbnail.color = Color.white;
        }
        Lock.SetActive (locked);
    }

}
