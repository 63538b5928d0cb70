/*
 * Shows the player's salvage points through Counter. The count is set at Start, and on each
 * currency-updated message it animates to the new total when AutoUpdate is set. It also provides
 * an icon pulse tween.
 */
using UnityEngine;

public class SalvagePointsBar : Counter
{
	/// <summary>
	/// When false, currency messages leave the displayed count unchanged.
	/// </summary>
	public bool AutoUpdate = true;

    // Sprites for use by tween:
    public tk2dSprite Icon;
    public tk2dSprite IconOverlay;

    void Awake()
    {
        Messenger.AddListener("PLAYER_CURRENCY_UPDATED", updateCurrencyDisplay);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("PLAYER_CURRENCY_UPDATED", updateCurrencyDisplay);
    }

    void Start()
    {
        this.count = Managers.Player.SalvagePoints;
    }

    public void updateCurrencyDisplay()
    {
		if ( AutoUpdate )
        	this.AnimateCount(Managers.Player.SalvagePoints, 0.1f);
    }

    /// <summary>
    /// The default duration here is 0.15, while PulseTween alone defaults to 0.2.
    /// </summary>
    public void Pulse(float duration = 0.15f)
    {
        AbstractGoTween tween = PulseTween(duration);
        tween.play();
    }

    /// <summary>
    /// Returns the flow unplayed, so callers can combine it with other tweens or play it
    /// themselves.
    /// </summary>
    public AbstractGoTween PulseTween(float duration = 0.2f)
    {
        GoTweenFlow tween = new GoTweenFlow();
        tween.autoRemoveOnComplete = true;
        // The icon snaps to 1.7 scale with a white overlay; both then ease back to scale 1 and
        // clear over the duration.
        tween.setOnBeginHandler(a =>
        {
            Icon.transform.localScale = Vector3.one * 1.7f;
            IconOverlay.color = Color.white;
        });
        tween.insert(0, new GoTween(Icon.transform, duration, new GoTweenConfig()
            .scale(1f)
            .setEaseType(GoEaseType.QuadInOut)));
        tween.insert(0, new GoTween(IconOverlay, duration, new GoTweenConfig()
            .colorProp("color", Color.clear)
            .setEaseType(GoEaseType.QuadInOut)));
        return tween;
    }
}
