/*
 * Draws one leaderboard row with rank, name and commander portrait, plus either a PvP progress bar
 * or a single stat value. InstantiateView loads the prefab from Resources and fills it from a
 * leaderboard record. initializeForPlayer fills the row from the local player's own data instead
 * and tints it yellow through IsPlayer.
 */
using UnityEngine;
using CardBabies.Data;
using CardBabies.Utils;
using DorvaDex.Data;
using TMPro;

public class LeaderboardEntryView : MonoBehaviour
{
    public ServiceRankLeaderboardData Rank
    {
        get;
        set;
    }

    private bool _isPlayer = false;
    /// <summary>
    /// The setter recolours the name, rank and points texts, yellow for the player and white
    /// otherwise.
    /// </summary>
    public bool IsPlayer
    {
        get { return _isPlayer; }
        set
        {
            _isPlayer = value;
            PlayerNameText.color = _isPlayer ? Color.yellow : Color.white;
            PlayerRankText.color = _isPlayer ? Color.yellow : Color.white;
            BattlePointsText.color = _isPlayer ? Color.yellow : Color.white;
        }
    }

    public TextMeshPro PlayerRankText;
    public TextMeshPro PlayerNameText;
    public TextMeshPro BattlePointsText;

    public PvPXPProgressBar PvPProgress;
    public LeaderCardSmall LeaderPortrait;

    public static LeaderboardEntryView InstantiateView(ServiceRankLeaderboardData data, bool forLTE = false)
    {
        LeaderboardEntryView view = 
                (GameObject.Instantiate(Resources.Load("Prefabs/LeaderboardEntry")) as GameObject)
                .GetComponent<LeaderboardEntryView>();
        view.initialize(data, forLTE);
        return view;
    }

    public void initialize(ServiceRankLeaderboardData data, bool forLTE)
    {
        PlayerRankText.text = data.Rank + ".";
        PlayerNameText.text = data.Name;

        // The portrait is set only when a commander with a nonzero CardID is present; otherwise it
        // keeps whatever it already showed.
        if (data.Commander != null && data.Commander.CardID != 0)
        {
            LeaderPortrait.Init(data.Commander.BaseCard);
        }

        // With forLTE, the row shows the record's Stat value in place of the PvP progress bar.
        if (forLTE)
        {
            PvPProgress.gameObject.SetActive(false);
            BattlePointsText.gameObject.SetActive(true);
            BattlePointsText.text = data.Stat.ToString();
        }
        else
        {
            PvPProgress.gameObject.SetActive(true);
            BattlePointsText.gameObject.SetActive(false);
            PvPProgress.Init(data.Level, data.Points);
        }

        Rank = data;
        // Sets the backing field without going through the setter, so the text colours are left as
        // they were.
        _isPlayer = false;
    }

    public void initializeForPlayer()
    {
        PvPProgress.gameObject.SetActive(true);
        BattlePointsText.gameObject.SetActive(false);
        ServicePVPPlayerData player = Managers.Arena.PlayerPvPData;
        PvPProgress.Init(player.Level, player.Points);

        PlayerRankText.text = player.Rank + ".";
        PlayerNameText.text = Managers.Player.PlayerName;

        // The portrait shows the commander of the player's current deck.
        Card card = Managers.Card.GetCardByID(Managers.Deck.CurrentDeckCommander.CardID);
        LeaderPortrait.Init(card);

        IsPlayer = true;
    }
}
