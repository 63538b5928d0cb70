/*
 * Loads a small character portrait and passes clicks to a single callback. Image names add
 * "_small" or "_small_flipped" to the character name, and bundle 0 selects the "Characters" asset
 * group while any other bundle selects "LeadersBosses". For example, "knight" with Flipped
 * requests "knight_small_flipped" and then "knight_small".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CardBabies.Data;
using CardBabies.Utils;

public class MainMenuCharacter : MonoBehaviour
{
    public tk2dSprite Portrait;

    Action _OnClick = null;

    public void Init(string CharacterName, int BundleID = 0, bool Flipped = false)
    {
        string portraitImageName = CharacterName + "_small";
        string flippedPortraitImageName = CharacterName + "_small_flipped";
        string assetName = BundleID == 0 ? "Characters" : "LeadersBosses";

        if (Flipped)
        {
            ScreenUtil.SetSprite(Portrait, new List<string>() {flippedPortraitImageName, portraitImageName}, BundleID, assetName , x => {
                // If only the plain image loaded, FlipX mirrors it so it still faces the flipped
                // direction.
                Portrait.FlipX = (x.CurrentSprite.name != flippedPortraitImageName);
            });
        }
        else
        {
            // FlipX is reset up front because this branch passes no callback.
            Portrait.FlipX = false;
            ScreenUtil.SetSprite(Portrait, portraitImageName, BundleID, assetName, null);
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
}
