/*
 * Previews the current deck commander's stats at a chosen level, with changes from its present
 * level marked. UpdateLeader captures the commander and opens on the next level, or on the max
 * level when it is already maxed. The Previous and Next buttons step one level at a time.
 * ShowStatsForLevel redraws health, skills, change highlights and the upgrade cost for moving from
 * the present level to the previewed one.
 */
using CardBabies.Data;
using CardBabies.Utils;
using UnityEngine;
using TMPro;

public class LeaderStatsScroller : MonoBehaviour
{
    public GameObject PreviousButton;
    public GameObject NextButton;
    public TextMeshPro LevelText;
    public TextMeshPro HealthLabelText;
    public TextMeshPro HealthValueText;
    public SkillDisplay[] Skills;
    public GameObject UpgradeButton;
    public TextMeshPro[] UpgradeCostTexts;
    public Transform[] SalvagePointsIcons;

    public ServiceDeckCardData CurrentLeader { get; private set; }
    public int CurrentLevel { get; private set; }
    public int CurrentUpgradeCost { get; private set; }

    // Use this for initialization
    void Start()
    {
        UpdateLeader();
    }

    public void UpdateLeader()
    {
        CurrentLeader = Managers.Deck.CurrentDeckCommander;
        // For example, level 3 of max 10 opens on level 4, and level 10 of max 10 opens on level
        // 10.
        ShowStatsForLevel(CurrentLeader.Level < CurrentLeader.MaxLevel ? CurrentLeader.Level + 1 : CurrentLeader.MaxLevel);
    }

    public void ShowStatsForLevel(int level)
    {
        CurrentLevel = level;

        CardLevelStats stats = Managers.Card.GetCardStats(Managers.Deck.CurrentDeckCommander.CardID, CurrentLevel);
        CardLevelStats oldStats = Managers.Card.GetCardStats(Managers.Deck.CurrentDeckCommander.CardID, CurrentLeader.Level);

        // ShowStatsForLevel does not clamp its input; the range stays between the owned level and
        // MaxLevel only because these buttons are hidden at each end.
        PreviousButton.SetActive(CurrentLevel > CurrentLeader.Level);
        NextButton.SetActive(CurrentLevel < CurrentLeader.MaxLevel);

        // The "Upgraded Stats" title and the upgrade button appear only when previewing above the
        // owned level.
        LevelText.text = CurrentLevel > CurrentLeader.Level ? "Level " + CurrentLevel + " Upgraded Stats" : "Level " + CurrentLevel + " Stats";

        UpgradeButton.SetActive(CurrentLevel > CurrentLeader.Level);

        HealthValueText.text = stats.Health.ToString();
        // Yellow marks health that differs from the owned level's value.
        HealthValueText.color = stats.Health != oldStats.Health ? Color.yellow : Color.white;
        HealthLabelText.color = HealthValueText.color;

        for (int i = 0; i < Skills.Length; i++)
        {
            Skills[i].gameObject.SetActive(false);
        }

        // Skills needs at least as many entries as stats.Skills, because it is indexed by j.
        for (int j = 0; j < stats.Skills.Count; j++)
        {
            Skills[j].gameObject.SetActive(true);
            Skills[j].Init(stats.Skills[j]);

            // Stays -1 for a skill that the owned level lacks, so a newly gained skill is
            // highlighted unless its X is -1.
            int oldX = -1;
            for (int i = 0; i < oldStats.Skills.Count; i++)
            {
                if (oldStats.Skills[i].SkillID == stats.Skills[j].SkillID)
                {
                    oldX = oldStats.Skills[i].X;
                }
            }

            Skills[j].IsHighlighted = oldX != stats.Skills[j].X;
        }

        Card card = Managers.Card.GetCardByID(CurrentLeader.CardID);
        // The cost covers going from the owned level to the previewed level, so stepping further
        // ahead shows the cost for the whole jump.
        CurrentUpgradeCost = Managers.Card.GetCardUpgradeCost(card.Rarity, CurrentLeader.Level, CurrentLevel);
        foreach (TextMeshPro tmp in UpgradeCostTexts)
        {
            tmp.text = CurrentUpgradeCost.ToString();
        }
        foreach (Transform tf in SalvagePointsIcons)
        {
            // Moves the salvage icons left when the cost has two or more digits. For example, a
            // cost of 9 sits at x 1.0 and a cost of 12 at 0.84.
            tf.localPosition = new Vector3(CurrentUpgradeCost < 10 ? 1.0f : 0.84f, tf.localPosition.y, tf.localPosition.z);
        }
    }

    public void ShowStatsForPreviousLevel()
    {
        ShowStatsForLevel(CurrentLevel - 1);
    }

    public void ShowStatsForNextLevel()
    {
        ShowStatsForLevel(CurrentLevel + 1);
    }
}
