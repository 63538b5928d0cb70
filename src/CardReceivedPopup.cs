/*
 * Shows a newly received card in a popup that scales the whole popup in, then flies the card back
 * to an optional source card when it closes. Init sets up the card view and sets a custom pop
 * animation, so the two overrides drive the show and hide motion.
 */
using CardBabies.Data;
using UnityEngine;

public class CardReceivedPopup : Popup
{
	public CardViewFull      Card;

	private CardViewFull     _sourceCard;
	private ServiceCardData  _cardData;
	
	public CardReceivedPopup Init(ServiceCardData cardData, CardViewFull SourceCard=null)
	{
		base.Init();
		
		_cardData = cardData;
		_sourceCard = SourceCard;
		Card.initialize(_cardData, CardView.CardStatus.offScreen);
		Card.V2 = true;
		Card.touchEnabled = false;
		Card.unhighlightAllCardFields();
        PopAnimation = TPopAnimation.Custom;
		HideSound = "UI/cardbabies_swipe";
		return this;
	}
	
	public override AbstractGoTween PopInAnimation()
	{
		var chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;

		// Starts the whole popup at half scale, overshoots to 1.1 in 0.1s, then settles to 1 in
		// 0.075s.
		transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

		var tween1 = new GoTween(transform, 0.1f, new GoTweenConfig().scale(new Vector3(1.1f,1.1f,1.1f)).setEaseType(GoEaseType.QuadIn));
		var tween2 = new GoTween(transform, 0.075f, new GoTweenConfig().scale(new Vector3(1f,1f,1f)).setEaseType(GoEaseType.QuadOut));

		chain.append(tween1).append(tween2);

		return chain;
	}
	
	public override AbstractGoTween PopOutAnimation()
	{
		var flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;
				
		Go.killAllTweensWithTarget(Card.transform);
			
		var chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;
			
		var hasSourceCard = _sourceCard != null && _sourceCard.transform != null;
			
		// Without a live source card, the card shrinks in place to half scale. Otherwise it moves
		// to the source's x and y at the parent's depth and takes the source's world scale.
		var sourcePosition = hasSourceCard ? 
			new Vector3(_sourceCard.transform.position.x, _sourceCard.transform.position.y, Card.transform.parent.position.z) : 
			Card.transform.position;
			
		var sourceScale = hasSourceCard ?
			_sourceCard.transform.lossyScale :
			Vector3.one * 0.5f;
				
		// When the exit ends, the source card is shown again and the popup's card is hidden.
		chain.setOnCompleteHandler(a => {
			if (_sourceCard != null) _sourceCard.gameObject.SetActive(true);
			Card.gameObject.SetActive(false);
		});
			
		chain.append(new GoTween(
			Card.transform,
			0.1f,
			new GoTweenConfig()
				.scale(1.1f)
				.setEaseType(GoEaseType.QuadOut)
		)).append(new GoTween(
			Card.transform,
			0.15f,
			new GoTweenConfig()
				.scale(sourceScale)
				.position(sourcePosition)
				.setEaseType(GoEaseType.QuadInOut)
		));
					
		flow.insert(0f, chain);
		
		return flow;
	}
	
	public override void OnShow()
	{
		base.OnShow();

		// While a tutorial is active, touch on this popup is turned off when it appears.
		if (Managers.Tutorial.IsActive)
		{
			IsTouchEnabled = false;
		}
	}
}
