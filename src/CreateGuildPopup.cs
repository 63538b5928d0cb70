/*
 * Form for founding a guild. Awake builds the badge picker once from the guild manager's icon
 * list, and Init resets the name, type, greeting, badge and minimum rank each time the popup
 * opens. The CreateGuild coroutine checks the name and the coin balance, then creates the guild.
 * If the guild manager then holds a guild, it applies the chosen recruitment type, minimum rank,
 * greeting and badge before hiding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateGuildPopup : Popup
{
    public tk2dUITextInput GuildNameInputField;
    public tk2dUIToggleButtonGroup GuildType;
    public tk2dUITextInput GreetingInputField;
    public PVPTierBar MinRankPanel;
    public tk2dUIItem MinRankLeftButton;
    public tk2dUIItem MinRankRightButton;
    public TMPro.TextMeshPro[] CostTexts;
    public tk2dUIScrollableArea BadgeScrollArea;
    public tk2dUIToggleButtonGroup BadgeToggleGroup;
    public tk2dSprite SelectedBadge;
    public GameObject BadgePrefab;

    private int minRank;

    void Awake() {
        var buttons = new tk2dUIToggleButton[Managers.Guild.GuildIcons.Count];
        for(int i = 0; i < buttons.Length; i++) {
            var data = Managers.Guild.GuildIcons[i];
            var button = GameObject.Instantiate(BadgePrefab).GetComponent<tk2dUIToggleButton>();
            button.gameObject.SetActive(true);

            buttons[i] = button;
            button.transform.SetParent(BadgeScrollArea.contentContainer.transform, true);
            // Badges are laid out seven per row, 0.9 apart: icon 9 is column 2, row 1, at (-0.9,
            // -1.5).
            button.transform.localPosition = new Vector3(-2.7f + 0.9f * (i % 7), -0.6f - ((int)(i / 7)) * 0.9f, 0);

            // Both toggle states show the same badge.
            button.transform.Find("On").Find("Badge").GetComponent<tk2dSprite>().SetSprite(data.Name);
            button.transform.Find("Off").Find("Badge").GetComponent<tk2dSprite>().SetSprite(data.Name);
        }

        // Scroll length grows by 0.9 per full row of seven: 14 icons give 1.2 + 2 × 0.9 = 3.0.
        BadgeScrollArea.ContentLength = 1.2f + ((int)(buttons.Length / 7)) * 0.9f;
        BadgeToggleGroup.AddNewToggleButtons(buttons);
    }

    public CreateGuildPopup Init() {
        base.Init();

        foreach(var text in CostTexts) {
            text.text = Managers.Guild.CreateGuildCost.ToString();
        }

        GuildNameInputField.Text = string.Empty;
        GuildType.SelectedIndex = 0;
        GreetingInputField.Text = string.Empty;
        BadgeToggleGroup.SelectedIndex = 0;
        minRank = 0;

        UpdateMinRankDisplay();

        return this;
    }

    public IEnumerator CreateGuild() {
        // Only an empty name is rejected here.
        if(GuildNameInputField.Text == string.Empty) {
            Managers.Popup.Message("Please enter a guild name.");
            yield break;
        }

        if(Managers.Player.SoftCurrency < Managers.Guild.CreateGuildCost) {
            Managers.Popup.Message("Not enough coins to start a guild.");
            yield break;
        }

        var recruitmentStatus = 0;
        // Recruitment status equals the selected type tab for 0, 1 and 2; any other index stays 0.
        if(GuildType.SelectedIndex == 1) {
            recruitmentStatus = 1;
        }
        else if(GuildType.SelectedIndex == 2) {
            recruitmentStatus = 2;
        }
        
        var message = GreetingInputField.Text;

        var iconId = Managers.Guild.GuildIcons[BadgeToggleGroup.SelectedIndex].IconId;

        // Touch stays off while the requests run and comes back only if creation fails, since
        // success hides the popup.
        IsTouchEnabled = false;

        yield return StartCoroutine(
            Managers.Guild.CreateGuild(
                GuildNameInputField.Text, 
                response => { }));

        // The response callback is empty, so success is judged by the guild manager now holding a
        // guild; the settings are then sent using that guild's name.
        if(Managers.Guild.Guild != null) {
            yield return StartCoroutine(
                Managers.Guild.SetGuildSettings(
                    Managers.Guild.Guild.Name,
                    recruitmentStatus,
                    minRank,
                    message,
                    iconId, null));

            Hide();
        }
        else {
            IsTouchEnabled = true;
        }
    }

    public void DecrementMinRank() {
        if(minRank == 0) {
            return;
        }

        minRank -= 1;

        UpdateMinRankDisplay();
    }

    public void IncrementMinRank() {
        // minRank ranges from 0 to RankData.Count inclusive, so 0 to 5 for five ranks;
        // UpdateMinRankDisplay hides each arrow at its limit.
        if(minRank == Managers.Arena.RankData.Count) {
            return;
        }

        minRank += 1;

        UpdateMinRankDisplay();
    }

    private void UpdateMinRankDisplay() {
        MinRankLeftButton.gameObject.SetActive(minRank > 0);
        MinRankRightButton.gameObject.SetActive(minRank < Managers.Arena.RankData.Count);

        MinRankPanel.initialize(Managers.Arena.GetRankData(minRank), minRank);
    }

    public void OnBadgeSelect() {
        // Copies the sprite of the selected toggle's On badge into the preview.
        SelectedBadge.SetSprite(BadgeToggleGroup.SelectedToggleButton.transform.Find("On").Find("Badge").GetComponent<tk2dSprite>().spriteId);
    }
}
