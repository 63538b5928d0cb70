using CardBabies.Utils;
using UnityEngine;

/// <summary>
/// IP introduction view.
/// </summary>
public class IPIntroView : MonoBehaviour
{
    #region Inspector Accessible
    public tk2dSprite Logo;
    public tk2dSprite Island;
    #endregion
    
    /// <summary>
    /// Init the view's scale and hide it.
    /// </summary>
    private void Awake()
    {
        // Starts at half scale so the first Show tween grows it from the same size Close shrinks
        // it back to.
        transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Set an IP by name. This sets the logo and the island graphic.
    /// </summary>
    public void SetIP(string IP)
    {
        // Sprite names are built from the IP string, so a name with no matching "title_<IP>_lg" or
        // "family_<IP>" sprite in the collection fails here.
        Logo.SetSprite("title_" + IP + "_lg");
        Island.SetSprite("family_" + IP);
    }

    /// <summary>
    /// Show this view with a delay to Close(). Tween animates this view.
    /// </summary>
    public void Show(float duration = 3.0f)
    {
        // Reset to half scale because a view closed earlier is left at 0.5 by the close tween, and
        // a reopened one must pop from the same size.
        transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        gameObject.SetActive(true);
        ScreenUtil.SetSortingLayer(gameObject, "TutorialMessage", true);

        GoTweenChain fadeInChain = new GoTweenChain();
        fadeInChain.autoRemoveOnComplete = true;
        // Overshoot to 1.1 then settle at 1.0, about 0.175 seconds in all.
        fadeInChain.append(new GoTween(transform, 0.1f, new GoTweenConfig().scale(new Vector3(1.1f, 1.1f, 1.1f)).setEaseType(GoEaseType.QuadIn)));
        fadeInChain.append(new GoTween(transform, 0.075f, new GoTweenConfig().scale(new Vector3(1.0f, 1.0f, 1.0f)).setEaseType(GoEaseType.QuadOut)));
        fadeInChain.play();
        
        // Close runs by name after duration seconds, 3 by default; each Show call schedules
        // another Close.
        Invoke("Close", duration);
    }

    /// <summary>
    /// Plays the closing tween and sets active to FALSE.
    /// </summary>
    public void Close()
    {
        GoTweenChain fadeOutChain = new GoTweenChain();
        fadeOutChain.autoRemoveOnComplete = true;
        fadeOutChain.setOnCompleteHandler(a =>
            {
                // The tutorial event fires only after the shrink finishes, so the next step does
                // not start over the closing animation.
                Managers.Tutorial.EventTriggered("IPIntroShown");
                gameObject.SetActive(false);
            });
        fadeOutChain.append(new GoTween(transform, 0.075f, new GoTweenConfig().scale(new Vector3(1.1f, 1.1f, 1.1f)).setEaseType(GoEaseType.QuadOut)));
        fadeOutChain.append(new GoTween(transform, 0.1f, new GoTweenConfig().scale(new Vector3(0.5f, 0.5f, 0.5f)).setEaseType(GoEaseType.QuadIn)));
        fadeOutChain.play();
    }
}
