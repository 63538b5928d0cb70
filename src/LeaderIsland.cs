/*
 * Shows one commander as a clickable island with portrait, level, name plate, HUD icon and an
 * optional lock overlay. Init fills every element from a Card and fetches its unlock data, then
 * IsLocked greys the sprites and shows the PvP requirement bar. Sprites load asynchronously, so
 * each load callback checks IsLocked again and reapplies the grey shader; this covers a lock that
 * is set before the image arrives. ShowExpression is a coroutine that swaps the portrait to a
 * victory or defeat face and, after a delay, loads the dialog face again. Clicks go to the single
 * callback given to SetOnClick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CardBabies.Data;
using CardBabies.Utils;

public class LeaderIsland : MonoBehaviour
{
    public enum Expression
    {
        idle,
        victory,
        defeat
    }

    public tk2dSprite Portrait;
    public tk2dSprite Island;
    public TMPro.TextMeshPro LevelText;
    public TMPro.TextMeshPro NameText;
    public tk2dSlicedSprite NameFrame;
    public PVPTierBar LockedReq;
    public tk2dSprite XPIcon;
    public bool Flipped = false;

    /// <summary>
    /// Written only by SetLocked, so the greyed sprites and requirement bar follow every change
    /// made through IsLocked.
    /// </summary>
    private bool _isLocked = false;

    private Action _OnClick = null;

    /// <summary>
    /// After Init this is never null, because a missing record is replaced by a default instance;
    /// SetLocked reads PVPLevelReq from it.
    /// </summary>
    public ServiceCommanderUnlockData unlockData { get; private set; }
    public Card model {get; private set;}
    public int level { get; private set; }
    public int uid { get; private set; }
    public bool IsLocked
    {
        get { return _isLocked; }
        set { SetLocked(value); }
    }

    public void Init(Card c, int l = 1)
    {
        model = c;
        level = l;
        // Stays -1 until UpdateUID is called, so -1 marks an island with no assigned unit index.
        uid = -1;

        LevelText.text = level.ToString();

        NameText.text = model.Name;

        // ForceMeshUpdate is needed so textInfo reflects the new name before its first line length
        // is read.
        if (Island.gameObject.activeSelf)
        {
            NameText.ForceMeshUpdate();
            // Width is the left and right margins plus the first line's length, times 100. For
            // example, margins 0.1 and 0.1 and a line of 1.2 give 140, and Max then widens it to
            // 159, so the frame never gets narrower than 159.
            float w = (NameText.textContainer.margins.x + NameText.textContainer.margins.z + NameText.textInfo.lineInfo[0].lineLength) * 100;
            NameFrame.dimensions = new Vector2(Mathf.Max(w, 159) ,NameFrame.dimensions.y);
        }

        string portraitImageName = model.LeaderPictureDialog;
        string flippedPortraitImageName = model.LeaderPictureDialogFlipped;

        // When Flipped, the flipped image is requested first and the plain image second as a
        // fallback.
        if (Flipped)
        {
            ScreenUtil.SetSprite(Portrait, new List<string>() {flippedPortraitImageName, portraitImageName}, model.BundleID, "LeadersBosses" , x => {
                // The collider is matched to the loaded sprite's bounds so the clickable area
                // follows the image that actually arrived.
                Portrait.GetComponent<BoxCollider>().center = Portrait.GetBounds().center;
                Portrait.GetComponent<BoxCollider>().size = Portrait.GetBounds().size;
                // If only the plain image was found, FlipX mirrors it so it still faces the
                // flipped direction.
                Portrait.FlipX = (x.CurrentSprite.name != flippedPortraitImageName);
                if (IsLocked)
                {
                    ScreenUtil.SetGreyShader(Portrait.GetComponent<MeshRenderer>());
                }
            });
        }
        else
        {
            ScreenUtil.SetSprite(Portrait, portraitImageName, model.BundleID, "LeadersBosses" , x => {
                Portrait.GetComponent<BoxCollider>().center = Portrait.GetBounds().center;
                Portrait.GetComponent<BoxCollider>().size = Portrait.GetBounds().size;
                Portrait.FlipX = false;
                if (IsLocked)
                {
                    ScreenUtil.SetGreyShader(Portrait.GetComponent<MeshRenderer>());
                }
            });
        }

        ScreenUtil.SetSprite(XPIcon, model.LeaderPictureHUD, model.BundleID, "LeadersBosses", x => {
            if (IsLocked)
            {
                ScreenUtil.SetGreyShader(XPIcon.GetComponent<MeshRenderer>());
            }
        });

        unlockData = Managers.Card.GetCommanderUnlockData(model.ID);
        if (unlockData == null)
        {
            unlockData = new ServiceCommanderUnlockData();
        }

        // Stops coroutines started on this component, so a pending delayed reset does not run
        // after the island has been given a new card.
        StopAllCoroutines();
    }

    public void UpdateLevel(int l)
    {
        level = l;
        LevelText.text = level.ToString();
    }

    public void UpdateUID(int id)
    {
        uid = id;
    }

    /// <summary>
    /// Builds an ordered list of candidates: the expression image, then the dialog image, then
    /// "placeholder_dialog". The idle case has only the dialog image and the placeholder.
    /// </summary>
    public IEnumerator ShowExpression(Expression expression, float duration = 2.0f)
    {
        List<string> imageNames = new List<string>();
        switch(expression)
        {
        case(Expression.defeat):
            imageNames.Add(model.LeaderPictureDefeatDialog);
            imageNames.Add(model.LeaderPictureDialog);
            break;
        case(Expression.victory):
            imageNames.Add(model.LeaderPictureVictoryDialog);
            imageNames.Add(model.LeaderPictureDialog);
            break;
        default:
            imageNames.Add(model.LeaderPictureDialog);
            break;
        }
        imageNames.Add("placeholder_dialog");

        // Returns early when the first candidate is already on the portrait, so the delayed reset
        // is not started again.
        if (imageNames[0] == Portrait.CurrentSprite.name)
        {
            yield break;
        }

        // Unlike the load in Init, FlipX and the grey shader are applied right after the call
        // here, not in a callback.
        ScreenUtil.SetSprite(Portrait, imageNames);
        Portrait.FlipX = Flipped;
        if (IsLocked)
        {
            ScreenUtil.SetGreyShader(Portrait.GetComponent<MeshRenderer>());
        }

        // A duration of zero or less leaves the expression on the portrait until something else
        // changes it.
        if (duration > 0.0f)
        {
            yield return new WaitForSeconds(duration);
            // Loads the dialog face back from the bundle, then reapplies the flip and grey state
            // once it arrives.
            ScreenUtil.SetSprite(Portrait, model.LeaderPictureDialog, model.BundleID, "LeadersBosses" , x => {
                Portrait.FlipX = Flipped;
                if (IsLocked)
                {
                    ScreenUtil.SetGreyShader(Portrait.GetComponent<MeshRenderer>());
                }
            });
        }
    }

    public void SetOnClick(Action callback)
    {
        _OnClick = callback;
    }

    public void OnClick()
    {
        if(_OnClick != null)
        {
            _OnClick();
        }
    }

    private void SetLocked(bool locked)
    {
        _isLocked = locked;
        if(IsLocked)
        {
            ScreenUtil.SetGreyShader(Portrait.GetComponent<MeshRenderer>());
            ScreenUtil.SetGreyShader(XPIcon.GetComponent<MeshRenderer>());
            if(LockedReq != null)
            {
                LockedReq.gameObject.SetActive(true);
                // The rank lookup is clamped to at least 1, but the bar still receives the raw
                // requirement. For example, a PVPLevelReq of 0 fetches the rank 1 data and passes
                // 0.
                ServicePVPLevelData rank = Managers.Arena.GetRankData(Mathf.Max(unlockData.PVPLevelReq,1));
                LockedReq.initialize(rank, unlockData.PVPLevelReq);
            }
        }
        else
        {
            if(LockedReq != null)
            {
                LockedReq.gameObject.SetActive(false);
            }
        }
    }
}
