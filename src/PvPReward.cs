/*
 * Keeps a commander unlock record and shows its card, looked up by CardID, on the Leader display
 * at level 1.
 */
using CardBabies.Data;
using CardBabies.Utils;
using UnityEngine;

public class PvPReward : MonoBehaviour
{
    public LeaderCard Leader;

	public ServiceCommanderUnlockData model { get; private set; }

    public void initialize(ServiceCommanderUnlockData data)
    {
        this.model = data;
        Leader.Init(Managers.Card.GetCardByID(this.model.CardID), 1);
    }
}
