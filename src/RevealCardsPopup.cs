/*
 * Shows a title and message for revealed cards. When the popup is about to hide, it opens a
 * RewardPopup listing the same card IDs and store item. When that reward popup hides, the callback
 * set through setOnAfterRewards is called with this popup. The pop mode is PopSettle while showing
 * and Custom afterwards, which goes with the grow-then-shrink PopOutAnimation defined here.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RevealCardsPopup : Popup
{
	public TextMeshPro TitleText;
	public TextMeshPro MessageText;
	public Transform Contents;
	
	private ServiceStoreItemData _storeItem;
	private List<int> _cardIDs;
	
	private Action<RevealCardsPopup> _onAfterRewards;

	public RevealCardsPopup Init(string title, string message, List<int> cardIDs, ServiceStoreItemData item = null)
	{
		base.Init();
		HideSound = string.Empty;
		TitleText.text = title;
		MessageText.text = message;
		_storeItem = item;
		_cardIDs = cardIDs;
		// Hooks the reward reveal to the start of hiding, so it opens whichever way this popup is
		// closed.
		setOnBeforeHide(x => ShowRewards());
		return this;
	}

	public override AbstractGoTween PopOutAnimation()
	{
		GoTweenChain chain = new GoTweenChain();
		// Scales Contents to 1.1 in 0.075 s and then down to 0.5 in 0.1 s; these scales are
		// absolute targets, not offsets.
		GoTween grow = new GoTween(Contents, 0.075f, new GoTweenConfig().scale(new Vector3(1.1f, 1.1f, 1.1f), false).setEaseType(GoEaseType.QuadOut));
		GoTween shrink = new GoTween(Contents, 0.1f, new GoTweenConfig().scale(new Vector3(0.5f, 0.5f, 0.5f), false).setEaseType(GoEaseType.QuadIn));
		chain.append(grow).append(shrink);
		return chain;
	}

	public override void OnShow()
	{
		base.OnShow();
		PopAnimation = Popup.TPopAnimation.PopSettle;
	}

	public override void OnAfterShow()
	{
		base.OnAfterShow();
		PopAnimation = Popup.TPopAnimation.Custom;
	}

	private void ShowRewards()
	{
		// No box is spawned and Continue closes the reward popup; its hide handler then calls
		// _onAfterRewards.
		RewardPopup rewardPopup = Managers.Popup.Load<RewardPopup>(null).Init(_cardIDs, _storeItem, false, null, string.Empty, true);
		rewardPopup.setOnHide(popup =>
		{
			if (_onAfterRewards != null)
			{
				_onAfterRewards(this);
			}
		});
		rewardPopup.ShowNext();
	}

	public void setOnAfterRewards(Action<RevealCardsPopup> action)
	{
		_onAfterRewards = action;
	}
}
