/*
 * Shows the arena matchup before a PvP battle: the player's name, commander island and rank beside
 * the current opponent's, the opponent's rewards, and the cost of swapping to another opponent.
 * Init fills in the player's rank and pulls the opponent. OnShow fills the player side each time
 * the popup appears. OnOpponentUpdate redraws the opponent side from Managers.Arena.PVPOpponent
 * whenever HUNTING_RIVALS_UPDATED fires. Fight and refresh each send an arena request and keep
 * touch disabled until the reply arrives, and _startClicked carries a fight attempt across a
 * stamina recharge popup.
 */
using CardBabies.Data;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TMPro;

public class PvPOpponentPopup : Popup
{
    public tk2dCameraAnchor CloseButtonAnchor;
    public GameObject Rays;

    // Player Data
    public TextMeshPro PlayerNameText;
    public PVPTierBar PlayerRankIcons;

    // Opponent Data
    public TextMeshPro OpponentNameText;
    public PVPTierBar OppRankIcons;

    // Reward Data
    public TextMeshPro CoinRewardText;
    public TextMeshPro BattlePointsRewardText;

    // Commands
    public TextMeshPro[] RefreshCostTexts;
    public tk2dSprite TokenRewardSprite;

    public LeaderIsland PlayerIsland;
    public LeaderIsland OppIsland;

    private System.Action _OnFight;
    private System.Action _OnRefresh;

    private ServiceOpponentData Opponent;
    /// <summary>
    /// Set when a fight was blocked by zero stamina and a recharge popup was opened. OnShow uses it
    /// to start the fight automatically once this popup reappears with stamina above zero.
    /// </summary>
    private bool _startClicked;

    public GameObject LeaderInfoPopupPrefab;
    private LeaderInfoPopup _InfoPopup;
    /// <summary>
    /// Loaded on first access and marked DontDestroyOnHide, so taps on either island reuse one
    /// leader info popup instead of loading a new one each time.
    /// </summary>
    public LeaderInfoPopup InfoPopup
    {
        get
        {
            if (_InfoPopup == null)
            {
                _InfoPopup = Managers.Popup.Load<LeaderInfoPopup>(LeaderInfoPopupPrefab);
                _InfoPopup.DontDestroyOnHide = true;
            }
            return _InfoPopup;
        }
        private set
        {
            _InfoPopup = value;
        }
    }

    void Awake()
    {
        // Paired with the removal in OnDestroy so a destroyed popup no longer receives opponent
        // updates.
        Messenger.AddListener("HUNTING_RIVALS_UPDATED", OnOpponentUpdate);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("HUNTING_RIVALS_UPDATED", OnOpponentUpdate);
    }

    new public PvPOpponentPopup Init()
    {
        base.Init();

        Background = new Color(0.6f, 0.6f, 0.6f, 1.0f);
        BackgroundPattern = "blocks_pattern";


        _startClicked = false;

        ServicePVPPlayerData data = Managers.Arena.PlayerPvPData;

        // Rank data is looked up for at least level 1 while the icons still get the raw level, so
        // a level 0 player is shown with level 1's rank data.
        ServicePVPLevelData pvpData = Managers.Arena.GetRankData(Mathf.Max(data.Level, 1));

        PlayerRankIcons.initialize(pvpData, data.Level);

        Opponent = Managers.Arena.PVPOpponent;

        OnOpponentUpdate();

        return this;
    }

    public override void OnShow()
    {
        base.OnShow();

        CloseButtonAnchor.AnchorCamera = Managers.Popup.CurrentCamera;

        string name = Managers.Player.PlayerName;
        // Names longer than nine characters become their first eight characters plus "...". A
        // ten-letter name shows eight letters and the dots, while a nine-letter name is shown
        // whole.
        if (name.Length > 9)
        {
            name = Managers.Player.PlayerName.Substring(0, 8) + "...";
        }
        PlayerNameText.text = name;

        PlayerIsland.Init(Managers.Card.GetCardByID(Managers.Deck.CurrentDeckCommander.CardID), Managers.Deck.CurrentDeckCommander.Level);
        PlayerIsland.SetOnClick(() => { ShowLeaderInfoPopup(); });

        // Returning from the recharge popup with stamina restored hides this popup and starts the
        // fight. Any other show clears the flag, so after a cancelled recharge the player must
        // click fight again.
        if (_startClicked && Managers.Player.Stamina > 0)
        {
            gameObject.SetActive(false);
            OnFight();
        }
        else
        {
            _startClicked = false;
        }
    }

    public void setOnFight(System.Action callback)
    {
        _OnFight = callback;
    }

    public void OnFight()
    {
        // Only a zero-stamina click made without the flag opens the recharge popup. When OnShow
        // resumes the fight, the flag is already set and stamina is above zero, so the battle
        // request goes out.
        if (!_startClicked && Managers.Player.Stamina == 0)
        {
            _startClicked = true;
            Managers.Popup.Load<RechargePopup>(null).Init(true).Show();

            return;
        }

		IsTouchEnabled = false;
        Managers.Arena.StartArenaBattle(res =>
        {
            // On success with a fight callback, touch stays disabled and the callback takes over;
            // every other outcome gives touch back.
            if (res.Response.Result)
            {
                if (_OnFight != null)
                {
                    _OnFight();
                }
                else
                {
                    IsTouchEnabled = true;
                }
            }
            else
            {
                IsTouchEnabled = true;
            }
        });
    }

    public void setOnRefresh(System.Action callback)
    {
        _OnRefresh = callback;
    }

    public void OnRefresh()
    {
		IsTouchEnabled = false;
        // Touch was disabled just above, so this early return re-enables it.
        if (Managers.Player.SoftCurrency < Opponent.RefreshCost)
        {
            // Affordability is judged against the refresh cost of the opponent currently shown,
            // before any request is sent.
            Managers.Popup.Message("Not enough coins to get new opponent.", null, null, 4.0f);
            IsTouchEnabled = true;
            return;
        }

        Managers.Audio.PlaySound("PvP/cardbabies_refresh_opponent");

        IsTouchEnabled = false;
        Managers.Arena.RefreshArenaOpponent(res =>
        {
            IsTouchEnabled = true;
            // A failed refresh leaves the current opponent on screen, with touch already restored
            // above.
            if (res.Response.Result)
            {
                Opponent = res.Opponent;
                // The reply's HUNTING_RIVALS_UPDATED has already shown the new opponent; the
                // animation slides the island out and in and redraws it midway.
                StartCoroutine(AnimateOpponentUpdate());
                if (_OnRefresh != null)
                {
                    _OnRefresh();
                }
            }
        });
    }

    /// <summary>
    /// Moves are relative: left 1, right 7, back left 7, right 1, a net of zero. The redraw happens
    /// 0.6 s in, while the island sits 6 units right of its place, and touch stays off for the
    /// whole 0.95 s.
    /// </summary>
    IEnumerator AnimateOpponentUpdate()
    {
        IsTouchEnabled = false;
        Go.addTween(new GoTween(OppIsland.transform, 0.1f, new GoTweenConfig().position(new Vector3(-1f, 0, 0), true).setEaseType(GoEaseType.QuadOut)));
        yield return new WaitForSeconds(0.1f);
        Go.addTween(new GoTween(OppIsland.transform, 0.25f, new GoTweenConfig().position(new Vector3(7f, 0, 0), true).setEaseType(GoEaseType.QuadIn)));
        yield return new WaitForSeconds(0.5f);
        OnOpponentUpdate();
        Go.addTween(new GoTween(OppIsland.transform, 0.25f, new GoTweenConfig().position(new Vector3(-7f, 0, 0), true).setEaseType(GoEaseType.QuadIn)));
        yield return new WaitForSeconds(0.25f);
        Go.addTween(new GoTween(OppIsland.transform, 0.1f, new GoTweenConfig().position(new Vector3(1f, 0, 0), true).setEaseType(GoEaseType.QuadOut)));
        yield return new WaitForSeconds(0.1f);
        IsTouchEnabled = true;
    }

    void OnOpponentUpdate()
    {
        // Always reads the arena manager's current opponent, replacing whatever Opponent held
        // before.
        Opponent = Managers.Arena.PVPOpponent;
        string name = Opponent.Name;
        if (name.Length > 9)
        {
            name = Opponent.Name.Substring(0, 8) + "...";
        }
        OpponentNameText.text = name;
        OppIsland.Init(Managers.Card.GetCardByID(Opponent.Commander.CardID), Opponent.Commander.Level);
        OppIsland.SetOnClick(() => { ShowOppLeaderInfoPopup(); });

        CoinRewardText.text = "+" + Opponent.GoldReward;
        BattlePointsRewardText.text = "+" + Opponent.PointsReward;

        foreach (var text in RefreshCostTexts)
        {
            text.text = Opponent.RefreshCost.ToString();
        }

        // With no token reward, the sprite keeps whatever it last showed.
        if (Opponent.LeaderTokenIDReward > 0)
        {
            Card card = Managers.Card.GetCardByID(Opponent.LeaderTokenIDReward);
            CardBabies.Utils.ScreenUtil.SetSprite(TokenRewardSprite, card.LeaderPictureToken, card.BundleID, "LeadersBosses");
        }

        ServicePVPLevelData pvpData = Managers.Arena.GetRankData(Mathf.Max(Opponent.Level, 1));
        OppRankIcons.initialize(pvpData, Opponent.Level);
    }

    public void ShowLeaderInfoPopup()
    {
        // ShowLevel is cleared before every Init because the player's and the opponent's islands
        // share one info popup.
        InfoPopup.ShowLevel = false;
        InfoPopup.Init(new ServiceCardData(PlayerIsland.model, PlayerIsland.level), PlayerIsland).Show();
    }

    public void ShowOppLeaderInfoPopup()
    {
        InfoPopup.ShowLevel = false;
        InfoPopup.Init(new ServiceCardData(OppIsland.model, OppIsland.level), OppIsland).Show();
    }
}
