using CardBabies.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSpeechPopup : Popup {
    public tk2dSprite LeftCharacter;
    public tk2dSlicedSprite LeftSpeechBubble;
    public TMPro.TextMeshPro LeftSpeechText;

    public tk2dSprite RightCharacter;
    public tk2dSlicedSprite RightSpeechBubble;
    public TMPro.TextMeshPro RightSpeechText;

    public tk2dCameraAnchor leftAnchor;
    public tk2dCameraAnchor rightAnchor;
    public tk2dCameraAnchor upperRightAnchor;

    private List<CardBabies.Data.SpeechLine> speechLines;
    private int currentIndex;
    /// <summary>
    /// Length of each half of the entry tweens; after a new line appears, the coroutine waits three
    /// times this, 0.24 s.
    /// </summary>
    private float speechDelay = 0.08f;
    private ServiceAchievementData questData;
    private System.Action _OnAction;
    /// <summary>
    /// Set from Init's parameter, which defaults to true, so by default OnAction leaves the popup
    /// shown.
    /// </summary>
    private bool DontHideOnAction;
    private bool touchEnabled;

    public CharacterSpeechPopup Init(List<CardBabies.Data.SpeechLine> lines, bool DontHideOnAction = true) {
        base.Init();
        PopAnimation = TPopAnimation.None;
        speechLines = lines;
        // -1 means no line is shown yet; the first ShowNextSpeechLine moves to index 0.
        currentIndex = -1;
        this.DontHideOnAction = DontHideOnAction;

        LeftCharacter.gameObject.SetActive(false);
        LeftSpeechBubble.gameObject.SetActive(false);
        RightCharacter.gameObject.SetActive(false);
        RightSpeechBubble.gameObject.SetActive(false);

        leftAnchor.AnchorCamera = Managers.Popup.V2Camera;
        rightAnchor.AnchorCamera = Managers.Popup.V2Camera;
        upperRightAnchor.AnchorCamera = Managers.Popup.V2Camera;

        questData = null;

        return this;
    }

    public override void OnShow() {
        base.OnShow();
        StartCoroutine(ShowNextSpeechLine());
    }

    public void SetQuestData(ServiceAchievementData questData)
    {
        this.questData = questData;
    }

    /// <summary>
    /// Sets the speaker's portrait, places the bubble beside the character, then sizes the text box
    /// and bubble to fit the wrapped text. Callers must set text.text first, since the height comes
    /// from the laid-out lines.
    /// </summary>
    private void FormatCharacterAndSpeech(tk2dSprite character, tk2dSlicedSprite bubble, TMPro.TextMeshPro text, CardBabies.Data.SpeechLine speech) {
        var portraitImageName = speech.Picture + "_dialog";
        var flippedPortraitImageName = portraitImageName + "_flipped";

        if (speech.IsEnemy)
        {
            var loadImageList = new List<string>();
            loadImageList.Add(flippedPortraitImageName);
            loadImageList.Add(portraitImageName);
            loadImageList.Add("placeholder_dialog");
            // Enemy portraits try the pre-flipped art, then the plain art, then the placeholder.
            // The callback mirrors whatever loaded unless it was the flipped art, so enemies face
            // the same way in every case.
            ScreenUtil.SetSprite(character, loadImageList, speech.BundleID, "LeadersBosses", sprite =>
            {
                if (character.GetCurrentSpriteDef().name != flippedPortraitImageName)
                {
                    character.FlipX = true;
                }
                else
                {
                    character.FlipX = false;
                }
            });
        }
        else
        {
            ScreenUtil.SetSprite(character, portraitImageName, speech.BundleID, "LeadersBosses");
            character.FlipX = false;
        }


        float x,y;
        if (speech.IsEnemy) {
            // Margins are left, top, right, bottom: enemy text gets the wider 0.6 margin on the
            // right, and player text gets it on the left.
            text.textContainer.margins = new Vector4(0.2f, 0.2f, 0.6f, 0.2f);

            bubble.anchor = tk2dBaseSprite.Anchor.LowerLeft;
            bubble.FlipX = true;

            // With a lower-left anchor and mirroring, the bubble starts 0.1 left of the
            // character's left edge. Its y is a quarter of the character's height above its
            // center, lowered by 1.1.
            x = character.GetBounds().center.x - character.GetBounds().extents.x - 0.1f;
            y = character.GetBounds().center.y + character.GetBounds().extents.y * 0.5f - 1.1f;
            bubble.transform.localPosition = new Vector3(x, y, 0f);

            text.textContainer.anchorPosition = TMPro.TextContainerAnchors.BottomRight;
            // Refreshes the layout so the textInfo read below reflects the new margins and anchor.
            text.ForceMeshUpdate();
        }
        else {
            text.textContainer.margins = new Vector4(0.6f, 0.2f, 0.2f, 0.2f);

            bubble.anchor = tk2dBaseSprite.Anchor.LowerLeft;
            bubble.FlipX = false;

            x = character.GetBounds().center.x + character.GetBounds().extents.x + 0.1f;
            y = character.GetBounds().center.y + character.GetBounds().extents.y * 0.5f - 1.1f;
            bubble.transform.localPosition = new Vector3(x, y, 0f);

            text.textContainer.anchorPosition = TMPro.TextContainerAnchors.BottomLeft;
            text.ForceMeshUpdate();
        }

        // Height is the top and bottom margins plus each laid-out line's height. Three lines of
        // 0.5 give 0.4 + 1.5 = 1.9, so the text box is 1.9 and the bubble 190; one such line gives
        // 0.9, which is raised to the minimums of 1.6 and 160.
        var h = text.textContainer.margins.y + text.textContainer.margins.w;
        for(int i = 0; i < text.textInfo.lineCount; i++) {
            h += text.textInfo.lineInfo[i].lineExtents.max.y - text.textInfo.lineInfo[i].lineExtents.min.y;
        }

        text.textContainer.height = Mathf.Max(1.6f, h);
        text.ForceMeshUpdate();

        bubble.dimensions = new Vector2(bubble.dimensions.x, Mathf.Max(160, h * 100));

        // make sure bubble doesn't go off the bottom of the screen
        float bottomY = bubble.transform.localPosition.y;
        // With a lower-left anchor the local y is the bubble's bottom, so a negative y is raised
        // by exactly that amount to sit at 0.
        if (bottomY < 0)
        {
            bubble.transform.localPosition -= new Vector3(0, bottomY, 0);
        }
    }

    /// <summary>
    /// Does nothing once both slots are empty: for an empty list, or after the run that followed
    /// the last line, since that run still increments currentIndex past the end. Popup touch stays
    /// off from the first animation until the index has advanced.
    /// </summary>
    public IEnumerator ShowNextSpeechLine() {
        var currentLine = currentIndex >= 0 && currentIndex < speechLines.Count ? speechLines[currentIndex] : null;
        var nextLine = currentIndex + 1 < speechLines.Count ? speechLines[currentIndex + 1] : null;

        if(currentLine == null && nextLine == null)
            yield break;

        Managers.Popup.TouchEnabled = false;

        var CurrentCharacter = currentLine == null ? null : currentLine.IsEnemy ? RightCharacter : LeftCharacter;
        var NextCharacter = nextLine == null ? null : nextLine.IsEnemy ? RightCharacter : LeftCharacter;

        var CurrentSpeechBubble = currentLine == null ? null : currentLine.IsEnemy ? RightSpeechBubble : LeftSpeechBubble;
        var NextSpeechBubble = nextLine == null ? null : nextLine.IsEnemy ? RightSpeechBubble : LeftSpeechBubble;

        var CurrentSpeechText = currentLine == null ? null : currentLine.IsEnemy ? RightSpeechText : LeftSpeechText;
        var NextSpeechText = nextLine == null ? null : nextLine.IsEnemy ? RightSpeechText : LeftSpeechText;

        if(currentLine != null) {
            // The speaker leaves only when no line follows or the next line has a different
            // picture or side. It nudges 0.5 toward the center, then 4 outward, ending 3.5 from
            // where it stood.
            if (nextLine == null
                || currentLine.Picture != nextLine.Picture
                || currentLine.IsEnemy != nextLine.IsEnemy) {
                new GoTweenChain()
                    .append(new GoTween(
                        CurrentCharacter.transform,
                        0.1f,
                        new GoTweenConfig()
                            .localPosition(new Vector3(currentLine.IsEnemy ? -0.5f : 0.5f, 0, 0), true)
                            .setEaseType(GoEaseType.QuadOut)))
                    .append(new GoTween(
                        CurrentCharacter.transform,
                        0.2f,
                        new GoTweenConfig()
                            .localPosition(new Vector3(currentLine.IsEnemy ? 4 : -4, 0, 0), true)
                            .setEaseType(GoEaseType.QuadIn)))
                    .play();
            }

            new GoTweenChain()
                .append(new GoTween(
                    CurrentSpeechBubble,
                    0.1f,
                    new GoTweenConfig()
                        .scale(1.1f)
                        .setEaseType(GoEaseType.QuadOut)))
                .append(new GoTween(
                    CurrentSpeechBubble,
                    0.2f,
                    new GoTweenConfig()
                        .scale(0.1f)
                        .setEaseType(GoEaseType.QuadIn)))
                .play();

            // Waits out the 0.1 + 0.2 s bubble shrink before hiding it.
            yield return new WaitForSeconds(0.3f);
            CurrentSpeechBubble.gameObject.SetActive(false);
        }

        if(nextLine != null) {
            // The text is set before formatting because the layout measures its lines.
            NextSpeechText.text = nextLine.Text;
            FormatCharacterAndSpeech(NextCharacter, NextSpeechBubble, NextSpeechText, nextLine);

            if(currentLine == null
                    || currentLine.Picture != nextLine.Picture
                    || currentLine.IsEnemy != nextLine.IsEnemy) {
                NextCharacter.gameObject.SetActive(true);
                // Picture must be non-empty for Substring. Its first character is lower-cased, so
                // Hero gives hero_dialog, with placeholder_dialog as the fallback.
                var portraitImageName = nextLine.Picture.Substring(0, 1).ToLower() + nextLine.Picture.Substring(1) + "_dialog";
                ScreenUtil.SetSprite(NextCharacter, portraitImageName, defaultSpriteName: "placeholder_dialog");
                // Entry starts at x = ±3 and moves relatively by ∓3.5, then ±0.5: an enemy goes 3
                // → -0.5 → 0, and a player goes -3 → 0.5 → 0.
                NextCharacter.transform.localPosition = new Vector3(nextLine.IsEnemy ? 3 : -3, NextCharacter.transform.localPosition.y, NextCharacter.transform.localPosition.z);
				new GoTweenChain()
                    .append(new GoTween(
                        NextCharacter.transform,
                        speechDelay,
                        new GoTweenConfig()
                            .localPosition(new Vector3(nextLine.IsEnemy ? -3.5f : 3.5f, 0, 0), true)
                            .setEaseType(GoEaseType.QuadIn)))
                    .append(new GoTween(
                        NextCharacter.transform,
                        speechDelay,
                        new GoTweenConfig()
                            .localPosition(new Vector3(nextLine.IsEnemy ? 0.5f : -0.5f, 0, 0), true)
                            .setEaseType(GoEaseType.QuadOut)))
                    .play();
            }

            NextSpeechBubble.gameObject.SetActive(true);

            new GoTweenChain()
                .append(new GoTween(
                    NextSpeechBubble,
                    speechDelay,
                    new GoTweenConfig()
                        .scale(1.1f)
                        .setEaseType(GoEaseType.QuadIn)))
                .append(new GoTween(
                    NextSpeechBubble,
                    speechDelay,
                    new GoTweenConfig()
                        .scale(1f)
                        .setEaseType(GoEaseType.QuadOut)))
                .play();

            yield return new WaitForSeconds(speechDelay * 3);
        }
        else {
            // With no next line the dialogue is finished, so the completion action runs.
            OnAction();
        }

        currentIndex += 1;
        // Touch comes back only after currentIndex has advanced, so it stays off for the whole
        // transition.
        Managers.Popup.TouchEnabled = true;
    }

    public void SkipAll()
    {
        // Ends the dialogue at once without animating further lines; currentIndex is left
        // unchanged.
        OnAction();
    }

    public void setOnAction(System.Action callback)
    {
        _OnAction = callback;
    }

    public void OnAction()
    {
        if (_OnAction != null)
        {
            _OnAction();
        }

        if (!DontHideOnAction)
            Hide();
    }
}
