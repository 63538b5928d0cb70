/*
 * Shows a combatant leader's full-size portrait and switches it between default, victory and
 * defeat faces by animation name. Awake records the sprite the object starts with as a fallback.
 * initialize looks up the card, stores its three image names and loads the default face. Every
 * load callback checks that a requested name actually ended up on the sprite and restores the
 * fallback if not. playAnimation restarts one coroutine, so a newer animation cancels the pending
 * return to the default face.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;
using CardBabies.Utils;
using UnityEngine;

public class LeaderPortrait : MonoBehaviour
{
    public Card card { get; private set; }

    public tk2dSprite portrait;

    private string defaultImageName;
    private string victoryImageName;
    private string defeatImageName;

    private tk2dSpriteCollectionData fallbackSpriteCollection;
    private string fallbackImageName;

    private void Awake()
    {
        // Uses the tk2dSprite on this same object when none is assigned.
        if (portrait == null)
        {
            portrait = GetComponent<tk2dSprite>();    
        }
        
        // Captured before any load, so the fallback is always the sprite the object started with.
        fallbackSpriteCollection = portrait.Collection;
        fallbackImageName = portrait.CurrentSprite.name;
    }

    public void playAnimation(string animName, float duration = 0.0f)
    {
        // Stops the previous showAnimation so its timed reset cannot replace the new face.
        StopAllCoroutines();
        StartCoroutine(showAnimation(animName, duration));
    }

    private IEnumerator showAnimation(string animName, float duration)
    {
        List<string> imageNameList = new List<string>();

        // "hurt" and "dead" use the same images, but only "dead" and "happy" play a sound. Any
        // other name loads the default face with no sound.
        switch (animName)
        {
            case "happy":
                imageNameList.Add(victoryImageName);
                imageNameList.Add(defaultImageName);
                ScreenUtil.SetSprite(portrait, imageNameList, card.BundleID, "LeadersBosses", (a) =>
                {
                    // Checks against the whole list, because either candidate may be the one that
                    // loads; any other sprite name restores the fallback.
                    if (!imageNameList.Contains(portrait.CurrentSprite.name))
                    {
                        portrait.SetSprite(fallbackSpriteCollection, fallbackImageName);
                    }
                });

                Managers.Audio.PlaySound(card.LeaderHappySound);
                break;

            case "hurt":
                imageNameList.Add(defeatImageName);
                imageNameList.Add(defaultImageName);
                ScreenUtil.SetSprite(portrait, imageNameList, card.BundleID, "LeadersBosses", (a) =>
                {
                    if (!imageNameList.Contains(portrait.CurrentSprite.name))
                    {
                        portrait.SetSprite(fallbackSpriteCollection, fallbackImageName);
                    }
                });

                break;

            case "dead":
                imageNameList.Add(defeatImageName);
                imageNameList.Add(defaultImageName);
                ScreenUtil.SetSprite(portrait, imageNameList, card.BundleID, "LeadersBosses", (a) =>
                {
                    if (!imageNameList.Contains(portrait.CurrentSprite.name))
                    {
                        portrait.SetSprite(fallbackSpriteCollection, fallbackImageName);
                    }
                });

                Managers.Audio.PlaySound(card.LeaderSadSound);
                break;
            default:
                ScreenUtil.SetSprite(portrait, defaultImageName, card.BundleID, "LeadersBosses", (a) =>
                {
                    if (portrait.CurrentSprite.name != defaultImageName)
                    {
                        portrait.SetSprite(fallbackSpriteCollection, fallbackImageName);
                    }
                });
                break;
        }

        // The default duration of 0 keeps the face until the next call. For example,
        // playAnimation("happy", 1.5f) shows the victory face for 1.5 seconds and then the default
        // face.
        if (duration > 0.0f)
        {
            yield return new WaitForSeconds(duration);
            ScreenUtil.SetSprite(portrait, defaultImageName, card.BundleID, "LeadersBosses", (a) =>
            {
                if (portrait.CurrentSprite.name != defaultImageName)
                {
                    portrait.SetSprite(fallbackSpriteCollection, fallbackImageName);
                }
            });
        }
    }

    /// <summary>
    /// Must run before playAnimation, which reads card and the stored image names.
    /// </summary>
    public void initialize(ServiceCombatCardMapData playerModel)
    {
        card = Managers.Card.GetCardByID(playerModel.CardID);
        defaultImageName    = card.LeaderPictureFull;
        victoryImageName    = card.LeaderPictureVictoryFull;
        defeatImageName     = card.LeaderPictureDefeatFull;

        ScreenUtil.SetSprite(portrait, defaultImageName, card.BundleID, "LeadersBosses", (a) =>
        {
            if (portrait.CurrentSprite.name != defaultImageName)
            {
                portrait.SetSprite(fallbackSpriteCollection, fallbackImageName);
            }
        });
    }

}
