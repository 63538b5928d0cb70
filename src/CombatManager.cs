/*
 * Holds the latest battle state from API responses and sends play, skip and forfeit requests for
 * that battle. Each battle_data field replaces CombatData. COMBAT_UPDATED is broadcast when the
 * battle ID is unchanged, and COMBAT_STARTED otherwise. The lookup helpers scan CombatData's card
 * map and combo list, and the request methods read its host and battle IDs, so all of them need a
 * battle response to have arrived first.
 */
using UnityEngine;
using DorvaDex.Data;

public class CombatManager : GameManager 
{
    public ServiceCombatData CombatData { get; private set; }

    public TCombatType CombatType;

	public override void Startup()
    {
		_status = TManagerStatus.Started; 
	}
	
	public override void Shutdown() {
		_status = TManagerStatus.Shutdown; 
	}

    public override void OnAPIResponse(JSONObject json)
    {
        if (json.HasField("battle_data"))
        {
            // With no earlier battle, 0 is used, so a first battle whose ID is 0 would be treated
            // as an update.
            var currentBattleID = (CombatData == null) ? 0 : CombatData.BattleID;

            CombatData = new ServiceCombatData(json.GetField("battle_data"));

            if (CombatData.BattleID == currentBattleID)
            {
                Messenger<ServiceCombatData>.Broadcast("COMBAT_UPDATED", CombatData);
            }
            else
            {
                Messenger<ServiceCombatData>.Broadcast("COMBAT_STARTED", CombatData);
            }
        }
    }

    public ServiceCombatCardMapData GetCombatCardData(int cardUID)
    {
        foreach (ServiceCombatCardMapData data in CombatData.CardMap)
        {
            if (data.CardUID == cardUID)
            {
                return data;
            }
        }

        return null;
    }

    public ServiceComboCardData GetComboResult(int Card1UID, int Card2UID)
    {
        foreach (ServiceComboCardData combo in CombatData.AvailableCombos)
        {
            // Matching ignores order: (a, b) and (b, a) find the same combo.
            if (combo.ComboCard1UID == Card1UID && combo.ComboCard2UID == Card2UID || combo.ComboCard1UID == Card2UID && combo.ComboCard2UID == Card1UID)
            {
                return combo;
            }
        }

        return null;
    }

    public ServiceComboCardData GetBestComboResultForCard(int cardUID)
    {
        ServiceComboCardData combo = null;
        // Starting at 0 means combos with zero or negative power are never picked; ties keep the
        // first combo found.
        int power = 0;
        foreach (var currentCombo in CombatData.AvailableCombos)
        {
            if (currentCombo.ComboCard1UID == cardUID || currentCombo.ComboCard2UID == cardUID)
            {
                if (currentCombo.Stats.Power > power)
                {
                    combo = currentCombo;
                    power = currentCombo.Stats.Power;
                }
            }
        }

        return combo;
    }

    public void PlayCard(int cardUID, int cardUID2, System.Action<PlayCardResponse> callback = null)
    {
        // If only the second slot is filled, that card moves to the first slot, so a single card
        // is always sent first.
        if (cardUID == 0)
        {
            cardUID = cardUID2; 
            cardUID2 = 0;
        }
        StartCoroutine(Service.PlayCard(CombatData.HostID, CombatData.BattleID, cardUID, cardUID2, callback));
    }

    public void SkipPlayCard(System.Action<PlayCardResponse> callback = null)
    {
        StartCoroutine(Service.SkipPlayCard(CombatData.HostID, CombatData.BattleID, callback));
    }

    public void ForfeitBattle(System.Action<PlayCardResponse> callback)
    {
        StartCoroutine(Service.ForfeitBattle(callback));
        // Music changes as soon as the request starts, without waiting for the server's reply.
        Managers.Audio.PlayDefaultMusic();
    }
}
