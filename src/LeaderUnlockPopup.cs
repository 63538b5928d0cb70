/*
 * Plays the leader unlock animation over a locked island. Spine events drive the reveal: Lock
 * Explosion hides the lock, and Lightning_Beam unlocks the island and plays its victory face.
 * After the animation the continue button appears, and the popup closes itself two seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LeaderUnlockPopup : Popup
{
	public GameObject ContinueButton;
	public LeaderIsland Island;
	public GameObject Lock;
	public SkeletonAnimation UnlockAnimation;

	public LeaderUnlockPopup Init(CardBabies.Data.Card c, int l) {
		base.Init();
		ShowSound = String.Empty;
		HideSound = String.Empty;
		Island.Init(c, l);
		Island.IsLocked = true;
		UnlockAnimation.state.Event += HandleSpineEvent;
		return this;
	}

	public override void OnShow()
	{
		base.OnShow();
		// Hidden until the animation finishes.
		ContinueButton.SetActive(false);
		StartCoroutine(ShowRoutine());
	}

	public IEnumerator ShowRoutine() {
		yield return StartCoroutine(CardBabies.Utils.ScreenUtil.Play(UnlockAnimation, "Fanfare or Alert around the Leader Unlock Moment", 0));
		ContinueButton.SetActive(true);
		yield return new WaitForSeconds(2);
		Hide();
	}

	private void HandleSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		switch(e.Data.Name) {
		case "Lock Explosion":
			Lock.SetActive(false);
			break;
		case "Lightning_Beam":
			Island.IsLocked = false;
			StartCoroutine(Island.ShowExpression(LeaderIsland.Expression.victory, 2.0f));
			break;
		}
	}
}
