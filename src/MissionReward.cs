/*
 * Shows one mission reward card behind a lock whose animation tier follows the reward's minimum
 * level. initialize sets the card, picks the idle and explode animation names and applies the lock
 * state. SetLocked, reached through IsLocked, shows or hides the lock and flips the card.
 * UnlockTween builds a timeline that explodes the lock, bounces the container scale, fades the
 * card and finally clears the lock.
 */
using UnityEngine;
using CardBabies.Data;

public class MissionReward : MonoBehaviour {

    public Transform RewardContainer;
    public tk2dSpriteAnimator LockSprite;
    public CardViewFull CardSprite;

    private bool _locked = false;
    public bool IsLocked 
    { 
        get { return _locked; }  
        set { SetLocked(value); }
    }

	ServiceMissionRewardData model;
	string lockAnimName;
	string unlockAnimName;

	public void initialize(ServiceMissionRewardData data, bool locked){
		model = data;
		CardSprite.initialize(new ServiceCardData(data.Value, 1), CardView.CardStatus.offScreen, 0);
		// MinLevel 0 to 3 selects bronze, 4 to 6 silver and 7 to 9 gold; any other value falls
		// back to bronze.
		switch (model.MinLevel)
		{
		case 0:
		case 1:
		case 2:
		case 3:
			lockAnimName = "bronze_lock_idle";
			unlockAnimName = "bronze_lock_explode";
			break;
		case 4:
		case 5:
		case 6:
			lockAnimName = "silver_lock_idle";
			unlockAnimName = "silver_lock_explode";
			break;
		case 7:
		case 8:
		case 9:
			lockAnimName = "gold_lock_idle";
			unlockAnimName = "gold_lock_explode";
			break;
		default:
			lockAnimName = "bronze_lock_idle";
			unlockAnimName = "bronze_lock_explode";
			break;
		}

        // Set last, because SetLocked plays the lockAnimName chosen above.
        IsLocked = locked;
	}

    private void Start()
    {
        LockSprite.Play(lockAnimName);
    }

    public AbstractGoTween UnlockTween()
    {
        // Two chains start together at time 0. The scale bounce lasts 1.15 s in total and the fade
        // 0.8 s, so the flow ends with the scale chain.
        GoTweenFlow tween = new GoTweenFlow();
        tween.autoRemoveOnComplete = true;

        // Lock Animation
	       	GoTween scaleUpTween = new GoTween(RewardContainer,
	                                   0.65f,
	                                   new GoTweenConfig()
	                                   .scale(0.39749998f, false)
	                                   .setEaseType(GoEaseType.Linear));
    	// Turns the card face-on once the first scale step ends, undoing the 180-degree flip
    	// applied while locked.
    	scaleUpTween.setOnCompleteHandler((a) =>
    	{
    		CardSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
    	});

	        // Alternating ease-in and ease-out steps of shrinking length give a settling bounce
	        // before the final scale.
	        GoTween scaleUpAgainTween = new GoTween(RewardContainer,
	                                    0.15f,
	                                    new GoTweenConfig()
	                                    .scale(0.3f, false)
	                                    .setEaseType(GoEaseType.QuadIn));
	        GoTween scaleDownAgainTween = new GoTween(RewardContainer,
	                                      0.1f,
	                                      new GoTweenConfig()
	                                      .scale(0.41250002f, false)
	                                      .setEaseType(GoEaseType.QuadOut));

	        GoTween scaleUpAgain2Tween = new GoTween(RewardContainer,
	                                     0.075f,
	                                     new GoTweenConfig()
	                                     .scale(0.33749998f, false)
	                                     .setEaseType(GoEaseType.QuadIn));
	        GoTween scaleDownAgain2Tween = new GoTween(RewardContainer,
	                                       0.075f,
	                                       new GoTweenConfig()
	                                       .scale(0.38625f, false)
	                                       .setEaseType(GoEaseType.QuadOut));

	        GoTween scaleDownFinalTween = new GoTween(RewardContainer,
	                                      0.1f,
	                                      new GoTweenConfig()
	                                      .scale(0.375f, false)
	                                      .setEaseType(GoEaseType.QuadInOut));

	        // Compile into a chain
	        GoTweenChain chain = new GoTweenChain();
	        chain.autoRemoveOnComplete = true;
	        chain.append(scaleUpTween)
	            .append(scaleUpAgainTween)
	            .append(scaleDownAgainTween)
	            .append(scaleUpAgain2Tween)
	            .append(scaleDownAgain2Tween)
	            .append(scaleDownFinalTween);

        tween.insert(0, chain);

        // The card colour tweens to white and then to clear over 0.8 s in total.
        GoTween fadeInTween = new GoTween(CardSprite,
                                          0.65f,
                                          new GoTweenConfig()
                                          .colorProp("color", Color.white)
                                          .setEaseType(GoEaseType.Linear));

        GoTween fadeOutTween = new GoTween(CardSprite,
                                           0.15f,
                                           new GoTweenConfig()
                                           .colorProp("color", Color.clear)
                                           .setEaseType(GoEaseType.Linear));

        GoTweenChain chain2 = new GoTweenChain();
        chain2.autoRemoveOnComplete = true;
        chain2.append(fadeInTween).append(fadeOutTween);

        tween.insert(0, chain2);

	    // IsLocked is set before Play so the explode animation replaces the idle animation that
	    // SetLocked starts.
	    tween.setOnBeginHandler((a) =>
	    {
	        IsLocked = true;
	        LockSprite.Play(unlockAnimName);
	    });

	    // Clearing the lock at the end deactivates the lock object and leaves the card unrotated.
	    tween.setOnCompleteHandler((a) =>
	    {
	        IsLocked = false;
	    });

        return tween;
    }

    /// <summary>
    /// Every call restarts the idle lock animation, even when the lock is being hidden. The card is
    /// rotated 180 degrees about y while locked.
    /// </summary>
    private void SetLocked(bool locked)
    {
        _locked = locked;
        LockSprite.gameObject.SetActive(_locked);
    	LockSprite.Play(lockAnimName);
        CardSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, _locked ? 180f : 0, 0));
    }
}
