/*
 * Shows one event reward tier, with its rank or points requirement, a note when there are more
 * items, and the first reward card. The factory loads the prefab and calls init. IsHighlighted
 * swaps between two frames.
 */
using UnityEngine;
using TMPro;
using CardBabies;

public class EventRewardView : MonoBehaviour 
{
    public TextMeshPro RequirementsText;
    public TextMeshPro MoreText;
    public GameObject Frame;
    public GameObject HighlightFrame;
    public ServiceEventRewardData model { get; private set; }

    public CardViewFull Card;

    public static EventRewardView Instantiate(ServiceEventRewardData rewardData)
    {
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/EventReward")) as GameObject;
        go.GetComponent<EventRewardView>().init(rewardData);
        return go.GetComponent<EventRewardView>();
    }

    public bool IsHighlighted {
        get { return HighlightFrame.activeSelf; }
        set {
            Frame.SetActive(!value);
            HighlightFrame.SetActive(value);
        }
    }

    public void init(ServiceEventRewardData rewardData)
    {
        model = rewardData;
        if (model.MinRank > 0)
        {
            // Requirements based on rank win over points. A MinRank of 1 gives "Rank: #1" and 5
            // gives "Rank: #5+".
            RequirementsText.text = model.MinRank == 1 ? "Rank: #1" : "Rank: #" + model.MinRank + "+";
        }
        else
        {
            RequirementsText.text = "Points: " + model.MinPoints;
        }
        
        MoreText.text = model.ItemCount > 1 ? "...and more!" : string.Empty;

        // Only the first card is shown. If its ID is not found, the card view stays active without
        // being initialized.
        if (model.Cards.Count > 0) {
            Card.gameObject.SetActive(true);
            var cardData = model.Cards[0];
            var card = Managers.Card.GetCardByID(cardData.ID);
            if (card != null) {
                Card.initialize(card, cardData.Level);
            }
        } else {
            Card.gameObject.SetActive(false);
        }

    }
}
