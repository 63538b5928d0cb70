/*
 * Shows tutorial dialogue. ShowMessage picks a speaker sprite, parents the island holding speaker
 * and bubble to the lower-left or lower-right camera anchor according to Message.Position, sizes
 * the text container and bubble to the laid-out text, then tweens the island in. HideMessage moves
 * it out or snaps it away and clears Message and IsVisible. HideMessage reads Message, so it needs
 * a preceding ShowMessage that has not yet been hidden. Callbacks run when the tween chain
 * finishes, or immediately when no tween is played.
 */
using System.Collections.Generic;
using CardBabies.Data;
using CardBabies.Utils;
using UnityEngine;
using TMPro;

/// <summary>
/// Tutorial message view.
/// </summary>
public class TutorialMessageView : MonoBehaviour
{
    #region Private Static
    /// <summary>
    /// Island local x used when off-screen: positive under the right anchor, negated under the left
    /// one.
    /// </summary>
    private const float OFFSCREEN_POS_X = 7.0f;
    #endregion

    #region Inspector Accessible
    public Transform Island;
    public TMPro.TextMeshPro Text;
    public tk2dSlicedSprite Bubble;
    public tk2dSprite Speaker;
    public tk2dCameraAnchor LowerLeftCameraAnchor;
    public tk2dCameraAnchor LowerRightCameraAnchor;
    #endregion

    /// <summary>
    /// The message being shown.
    /// </summary>
    public TutorialMessage Message { get; private set; }

    /// <summary>
    /// Whether or not this view is aligned on-screen.
    /// </summary>
    public bool IsVisible { get; private set; }

    #region Unity API
    /// <summary>
    /// Binds both anchors to the first camera carrying a tk2dCamera component; if none is found,
    /// the anchors keep their current camera.
    /// </summary>
    private void Start()
    {
        // reposition the anchors now that we have a camera (doesn't update on its own)
        Camera cam = null;
        foreach (Camera c in Camera.allCameras)
        {
            if (c.GetComponent<tk2dCamera>() != null)
            {
                cam = c;
                break;
            }
        }
        if (cam != null)
        {
            LowerLeftCameraAnchor.AnchorCamera = cam;
            LowerLeftCameraAnchor.ForceUpdateTransform();

            LowerRightCameraAnchor.AnchorCamera = cam;
            LowerRightCameraAnchor.ForceUpdateTransform();
        }

        Message = null;
        IsVisible = false;
    }
    #endregion

    /// <summary>
    /// Shows a message, with delay, and calls the callback when it's shown.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="callback">A callback to execute on the transition completion.</param>
    public void ShowMessage(TutorialMessage message, System.Action callback = null)
    {
        ScreenUtil.SetSortingLayer(gameObject, "TutorialMessage", true);

        Message = message;
        IsVisible = true;

        // character sprite; on the right side a flipped variant is preferred, otherwise the sprite is mirrored
        string characterSpriteName = Message.Character.Substring(0, 1).ToLower() + Message.Character.Substring(1) + "_dialog";
        string characterSpriteNameFlipped = characterSpriteName + "_flipped";
        if (Message.Position == "right")
        {            
            List<string> spritePreferenceList = new List<string>();
            spritePreferenceList.Add(characterSpriteNameFlipped);
            spritePreferenceList.Add(characterSpriteName);
            // Fallback order for the right side: flipped art, then plain art, then the
            // placeholder. For Character "Bob" this tries "bob_dialog_flipped", then "bob_dialog".
            spritePreferenceList.Add("placeholder_dialog");
            ScreenUtil.SetSprite(Speaker, spritePreferenceList);
            
            // Whenever the dedicated flipped sprite was not the one chosen, the plain or
            // placeholder art is mirrored so it still faces the same way.
            if (Speaker.GetCurrentSpriteDef().name != characterSpriteNameFlipped)
            {
                Speaker.FlipX = true;
            }
            else
            {
                Speaker.FlipX = false;
            }
        }
        else
        {
            ScreenUtil.SetSprite(Speaker, characterSpriteName, "placeholder_dialog");
            // Left-side speakers are never mirrored.
            Speaker.FlipX = false;
        }

        // set text
        Text.text = Managers.Tutorial.FormattedMessage(Message.Text);

        // calculate the current bounding box width
        float onScreenPosX = 0f;
        // offScreenPosX is not off-screen: it is an overshoot point 0.75 past the resting x,
        // toward the screen's centre, used to make the entrance bounce.
        float offScreenPosX = 0f;
        float width = 0f;
        float yOffset = message.OffsetY;
        switch (Message.Position)
        {
            case "right":
                // Margins are left, top, right, bottom; the wide 0.6 margin is on the right here
                // and on the left in the default case, mirroring the layout.
                Text.textContainer.margins = new Vector4(0.2f, 0.2f, 0.6f, 0.2f);

                Island.SetParent(LowerRightCameraAnchor.transform);
                
                onScreenPosX = - Speaker.GetBounds().extents.x - 1f;
                offScreenPosX = onScreenPosX - 0.75f;
                // Starting x: the far off-screen value when the island will slide in, otherwise
                // the resting position at once.
                width = Message.TransitionIn == "enterFromOffscreen" ? OFFSCREEN_POS_X : onScreenPosX;
                Island.transform.localPosition = new Vector3(width, yOffset, 0f);
                
                Bubble.anchor = tk2dBaseSprite.Anchor.LowerLeft;
                Bubble.FlipX = true;
                // Bubble sits 0.1 beyond the speaker's left edge, vertically at the speaker's
                // centre plus a quarter of its height, lowered by 1.1 and shifted by
                // SpeechBubbleOffsetY.
                float bubbleX = Speaker.GetBounds().center.x - Speaker.GetBounds().extents.x - 0.1f;
                float bubbleY = Speaker.GetBounds().center.y + Speaker.GetBounds().extents.y * 0.5f - 1.1f;
                bubbleY += Message.SpeechBubbleOffsetY;
                Bubble.transform.localPosition = new Vector3(bubbleX, bubbleY, 0f);
                
                Text.textContainer.anchorPosition = TextContainerAnchors.BottomRight;
                // Rebuilds the mesh so textInfo reflects the new margins and anchor before the
                // height is measured below.
                Text.ForceMeshUpdate();
                break;
                
            // Handles "left" and any other Position value. Example: speaker extents.x 1.5 gives
            // resting x 2.5, overshoot 3.25, and start -7 when entering from off-screen.
            default:
                Text.textContainer.margins = new Vector4(0.6f, 0.2f, 0.2f, 0.2f);

                Island.SetParent(LowerLeftCameraAnchor.transform);

                // on-screen island pos
                onScreenPosX = Speaker.GetBounds().extents.x + 1f;
                // off-screen island pos to ease past
                offScreenPosX = onScreenPosX + 0.75f;
                // actual off-screen position (this works because the super wide box doesn't bother left or right walls)
                width = Message.TransitionIn == "enterFromOffscreen" ? -OFFSCREEN_POS_X : onScreenPosX;
                Island.transform.localPosition = new Vector3(width, yOffset, 0f);

                // bubble
                Bubble.anchor = tk2dBaseSprite.Anchor.LowerLeft;
                Bubble.FlipX = false;

                // position the bubble next to the speaker's head
                bubbleX = Speaker.GetBounds().center.x + Speaker.GetBounds().extents.x + 0.1f;
                bubbleY = Speaker.GetBounds().center.y + Speaker.GetBounds().extents.y * 0.5f - 1.1f;
                bubbleY += Message.SpeechBubbleOffsetY;
                Bubble.transform.localPosition = new Vector3(bubbleX, bubbleY, 0f);

                // resize box; set positioning (i think it needs re-setting after sprite change)
                Text.textContainer.anchorPosition = TextContainerAnchors.BottomLeft;
                Text.ForceMeshUpdate();
                break;
        }
        
        // calculate text line height
        float height = Text.textContainer.margins.y + Text.textContainer.margins.w;
        // Height is the top and bottom margins plus each line's extent. Example: two lines of 0.5
        // with 0.2 margins give 1.4, so the container becomes 1.6 and the bubble 160.
        for (int idx = 0; idx < Text.textInfo.lineCount; idx++)
        {
            height += (Text.textInfo.lineInfo[idx].lineExtents.max.y - Text.textInfo.lineInfo[idx].lineExtents.min.y);
        }
        Text.textContainer.height = Mathf.Max(1.6f, height);
        // Rebuilds the mesh again to lay the text out in the resized container.
        Text.ForceMeshUpdate();
        
        // resize bubble height
        Bubble.dimensions = new Vector2(Bubble.dimensions.x, Mathf.Max(160f, height*100f));
        
        // stop bubble moving off screen when it gets too tall
        float bubbleTrueY = Bubble.transform.localPosition.y;
        // A negative local y is cancelled so the bubble's bottom never sits below the island
        // origin; y -0.3 becomes 0.
        if (bubbleTrueY < 0f)
        {
            Bubble.transform.localPosition -= new Vector3(0f, bubbleTrueY, 0);
        }
        
        // msg island entrance transition
        GoTweenChain showChain = new GoTweenChain();
        showChain.autoRemoveOnComplete = true;
        // Runs after the whole chain, including any delay and either entrance transition.
        showChain.setOnCompleteHandler(a =>
        {
            if (callback != null)
            {
                callback();
            }
        });

        // optionally delay
        if (Message.Delay > 0f)
        {
            // The delay leads the chain, so both transition kinds wait for it.
            showChain.appendDelay(Message.Delay);
        }

        // "enterFromOffscreen" slides past the resting x and settles back; any other value leaves
        // the island in place and pulses the speaker's scale to 1.15 and back to 1.0.
        switch (Message.TransitionIn)
        {
            case "enterFromOffscreen":
                showChain.append(new GoTween(Island.transform, 0.300f, new GoTweenConfig().localPosition(new Vector3(offScreenPosX, Island.transform.localPosition.y, Island.transform.localPosition.z)).setEaseType(GoEaseType.QuadIn)));
                showChain.append(new GoTween(Island.transform, 0.100f, new GoTweenConfig().localPosition(new Vector3(onScreenPosX, Island.transform.localPosition.y, Island.transform.localPosition.z)).setEaseType(GoEaseType.QuadOut)));
                break;

            default:
                showChain.append(new GoTween(Speaker.transform, 0.100f, new GoTweenConfig().scale(1.15f).setEaseType(GoEaseType.QuadIn)));
                showChain.append(new GoTween(Speaker.transform, 0.150f, new GoTweenConfig().scale(1.0f).setEaseType(GoEaseType.QuadOut)));
                break;
        }

        showChain.play();
    }

    /// <summary>
    /// Hides a message and calls the callback when it's hidden.
    /// </summary>
    public void HideMessage(System.Action callback = null)
    {
        // Exit direction follows the side the message was shown on: right exits to +7, everything
        // else to -7.
        float xOffscreen = Message.Position == "right" ? OFFSCREEN_POS_X : -OFFSCREEN_POS_X;
        float xOffset = Message.Position == "right" ? -1f : 1f;
        
        switch (Message.TransitionOut)
        {
            case "moveOffscreen":
                GoTweenChain hideChain = new GoTweenChain();
                hideChain.autoRemoveOnComplete = true;
                hideChain.setOnCompleteHandler(a =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
 
                // The first tween is relative and nudges the island one unit inward as a wind-up;
                // the second uses y and z read when the chain is built, which the x-only nudge
                // does not change.
                hideChain.append(new GoTween(Island.transform, 0.1f, new GoTweenConfig().localPosition(new Vector3(xOffset, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
                hideChain.append(new GoTween(Island.transform, 0.300f, new GoTweenConfig().localPosition(new Vector3(xOffscreen, Island.transform.localPosition.y, Island.transform.localPosition.z)).setEaseType(GoEaseType.QuadIn)));
                hideChain.play();
                break;

            case "hide":
                // Snaps off-screen with y reset to 0 and reports completion immediately.
                Island.transform.localPosition = new Vector3(xOffscreen, 0f, 0f);
                if (callback != null)
                {
                    callback();
                }
                break;

            // Any other TransitionOut leaves the island where it is and calls back at once.
            default:
                if (callback != null)
                {
                    callback();
                }
                break;
        }

        // Cleared right away, so during a "moveOffscreen" tween Message is already null and
        // IsVisible already false.
        Message = null;
        IsVisible = false;
    }
}
