using CardBabies.Utils;
using UnityEngine;

/// <summary>
/// View for the player name entry.
/// </summary>
public class NameInputView : MonoBehaviour
{
    #region Inspector Accessible
    public tk2dUITextInput TextInput;
    #endregion
    
    /// <summary>
    /// Set placeholder text to the player's name from the DB. Blank out the name entry.
    /// </summary>
    private void Awake()
    {
        // The stored name shows as placeholder text only; the field itself starts empty.
        TextInput.emptyDisplayText = Managers.Player.PlayerName;
        TextInput.Text = string.Empty;
    }

    /// <summary>
    /// Shows a simple pop up. This is not the name input, that is a TextMesh in the scene.
    /// </summary>
    public void Show()
    {
        ScreenUtil.SetSortingLayer(gameObject, "TutorialMessage", true);

        GoTweenChain showTween = new GoTweenChain();
        showTween.autoRemoveOnComplete = true;
        // Starts from half scale so the pop matches the 0.5 scale the close tween leaves behind.
        transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        showTween.append(new GoTween(transform, 0.1f, new GoTweenConfig().scale(Vector3.one * 1.1f).setEaseType(GoEaseType.QuadIn)));
        showTween.append(new GoTween(transform, 0.075f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadOut)));
        showTween.play();
    }

    /// <summary>
    /// Closes the view, if player name is valid, otherwise gives an error message.
    /// </summary>
    public void ConfirmAndClose(tk2dUIItem item)
    {
        // Whitespace is trimmed before counting, so "  abc  " counts as 3 and is rejected.
        if (TextInput.Text.Trim().Length < 6)
        {
            MessagePopup popup = Managers.Popup.Message("Name must have at least 6 characters.", null, null, 4f);
            // Moved 20 units toward the camera and put on the tutorial sorting layer so the error
            // draws above this view.
            popup.transform.localPosition += new Vector3(0f, 0f, -20f);
            ScreenUtil.SetSortingLayer(popup.gameObject, "TutorialMessage", true);
            return;
        }
        
        // The trimmed name is stored, the same string that passed the length check.
        Managers.Player.PlayerName = TextInput.Text.Trim();
        // Focus is released before closing so the keyboard does not stay attached to a hidden
        // field.
        TextInput.SetFocus(false);

        // Animated close
        GoTweenChain fadeOutChain = new GoTweenChain();
        fadeOutChain.autoRemoveOnComplete = true;
        
        fadeOutChain.setOnCompleteHandler(a =>
            {
                Managers.Tutorial.EventTriggered("nameEntered");
                gameObject.SetActive(false);
            });
        
        fadeOutChain.append(new GoTween(transform, 0.075f, new GoTweenConfig().scale(Vector3.one * 1.1f).setEaseType(GoEaseType.QuadOut)));
        fadeOutChain.append(new GoTween(transform, 0.1f, new GoTweenConfig().scale(Vector3.one * 0.5f).setEaseType(GoEaseType.QuadIn)));
        fadeOutChain.play();
    }
}
