/*
 * Animates a stack of card backs for a deck. Awake records each card's starting local position,
 * Initialize sets how many cards are shown and their art, and the two tween builders return flows
 * for the caller to play. The flows reset cards to, and slide them from, those stored positions.
 * The visible and remaining counts are shared, and DrawCardsTween lowers them as it draws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using DorvaDex;
using DorvaDex.Data;
using CardBabies;
using CardBabies.Data;

public class DeckDisplay : MonoBehaviour
{
	#region unity
	public Transform[] TopCards;
	public Transform[] Cards;

	List<Vector3> originalCardPositions;

	int numCardsRemaining;
	int numVisibleCards;

	/// <summary>
	/// The positions stored here are the home positions for every later tween, so they must be
	/// captured before any animation moves the cards.
	/// </summary>
	private void Awake()
	{
		numVisibleCards = Cards.Length;

		originalCardPositions = new List<Vector3>();
		for (int i = 0; i < Cards.Length; ++i)
		{
			originalCardPositions.Add(Cards[i].localPosition);
		}
	}

	public void Initialize(int numCards, int commanderTypeID)
	{
		numCardsRemaining = numCards;
		numVisibleCards = System.Math.Min(numCardsRemaining, Cards.Length);

		UnitType type = Managers.Card.GetUnitTypeByID(commanderTypeID);
		for (int i = 0; i < Cards.Length; ++i)
		{
            // Cards are shown from the end of the array. With 5 slots and 3 visible, indices 2, 3
            // and 4 are active.
            Cards[i].gameObject.SetActive(Cards.Length - i <= numVisibleCards);
			Cards[i].GetComponent<tk2dSprite>().SetSprite(type.CardBackAsset + "1");
		}
		for (int i = 0; i < TopCards.Length; ++i)
		{
            TopCards[i].gameObject.SetActive(false);
			TopCards[i].GetComponent<tk2dSprite>().SetSprite(type.CardBackAsset + "1");
		}
	}

	/// TWEENS
    public AbstractGoTween DeckDropInTween()
    {
        // For each active card, the flow tweens out to a rightward offset of delay plus jitter
        // with a random tilt, pulls to 0.1 left of home and untilts, then returns home.
        GoTweenFlow flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
        float time = 0.3f;
        float delay = 2f;
        float delta = 0.2f;
		const float TIME_DELTA = 0.04f;
        for (int i = 0; i < Cards.Length; ++i)
        {
            if (Cards[i].gameObject.activeSelf)
            {
                Cards[i].localPosition = originalCardPositions[i];
                Vector3 offPos = originalCardPositions[i] + new Vector3(delay + UnityEngine.Random.Range(-0.15f, 0.15f), 0f, 0f);
                Vector3 offRot = new Vector3(0f, 0f, UnityEngine.Random.Range(-15f, 15f));
                GoTween dropTween = new GoTween(Cards[i], time, new GoTweenConfig()
                                                               .localPosition(offPos)
                                                               .localRotation(offRot)
                                                               .setEaseType(GoEaseType.QuadOut));

                Vector3 pullPos = originalCardPositions[i] + new Vector3(-0.1f, 0f, 0f);
                GoTween pullTween = new GoTween(Cards[i], delta, new GoTweenConfig()
                                                                 .localPosition(pullPos)
                                                                 .localRotation(Vector3.zero)
                                                                 .setEaseType(GoEaseType.QuadIn));

                GoTween returnTween = new GoTween(Cards[i], 0.1f, new GoTweenConfig()
                                                                 .localPosition(originalCardPositions[i])
                                                                 .setEaseType(GoEaseType.QuadOut));

                // Tween durations are also used as start offsets. The first card moves out over 0
                // to 0.3, pulls over 0.3 to 0.5 and returns over 0.5 to 0.6. The second moves out
                // over 0 to 0.34, pulls over 0.34 to 0.6 and returns over 0.6 to 0.7.
                flow.insert(0f, dropTween)
                    .insert(time, pullTween)
                    .insert(time + delta, returnTween);
                time += TIME_DELTA;
                delay += 1.0f;
                delta += 0.06f;
            }
        }

        return flow;
    }

    public AbstractGoTween DrawCardsTween(int numCardsToDraw, bool forOpponent)
    {
        GoTweenFlow flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
		// The flow's time scale follows the player's combat speed setting.
		flow.timeScale = (float) Managers.Player.CombatSpeedSetting;
		

		// The visible count is raised to at least the draw count, but never above the number of
		// slots.
		numVisibleCards = Mathf.Min(Cards.Length, Mathf.Max(numVisibleCards, numCardsToDraw));
        
        float delay = 0f;
        for (int i = 0; i < numCardsToDraw; ++i)
        {
            Transform card = null;
            Vector3 pos = Vector3.zero;
            if (numCardsRemaining > numVisibleCards)
            {
                int index = i % TopCards.Length;
                card = TopCards[index];
                pos = originalCardPositions[0];
            }
            else
            {
                int index = Cards.Length - numVisibleCards;
                card = Cards[index];
                pos = originalCardPositions[index];

                numVisibleCards--;
            }

            // The opponent's cards slide down and tilt positive, and the player's slide up and
            // tilt negative.
            Vector3 slidePos = pos + new Vector3(UnityEngine.Random.Range(0.4f, 0.5f), forOpponent ? -0.25f : 0.25f, 0f);
            Vector3 slideRot = new Vector3(0f, 0f, forOpponent ? UnityEngine.Random.Range(10f, 20f) : UnityEngine.Random.Range(-10f, -20f));
            GoTween slideTween = new GoTween(card, 0.2f, new GoTweenConfig()
                                                     .localPosition(slidePos)
                                                     .localRotation(slideRot)
                                                     .setEaseType(GoEaseType.QuadInOut));

            Vector3 pullPos = pos + new Vector3(-0.7f, 0f, 0f);
            GoTween pullTween = new GoTween(card, 0.2f, new GoTweenConfig()
                                                      .localPosition(pullPos)
                                                      .setEaseType(GoEaseType.QuadIn));
            
            GoTweenChain tweenChain = new GoTweenChain();
            tweenChain.autoRemoveOnComplete = true;
            tweenChain.append(slideTween).append(pullTween);
            // Each drawn card is shown when its chain starts and hidden when it ends. A stack card
            // therefore disappears once it is drawn.
            tweenChain.setOnBeginHandler((AbstractGoTween a) => {
                card.gameObject.SetActive(true);
            });
            tweenChain.setOnCompleteHandler((AbstractGoTween a) => {
                card.gameObject.SetActive(false);
            });

            // Draws start 0.2 seconds apart and each chain lasts 0.4 seconds, so neighbouring
            // draws overlap.
            flow.insert(delay, tweenChain);
            delay += 0.2f;

			numCardsRemaining--;
        }

        return flow;
    }
    #endregion
}
