/*
 * Fills a mission card with the commander's portrait, loaded from its bundle with a placeholder
 * name, and with the enemy name, from either mission model. The ServiceMissionData overload also
 * shows mastery pips.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CardBabies.Data;
using CardBabies.Utils;

public class MissionCardView : MonoBehaviour
{
    public Image Portrait;
    public TextMeshProUGUI NameText;
    public Image[] MasteryPips;

    public int MissionID { get; set; }

    public void InitWithMission(Mission mission)
    {
        MissionID = mission.ID;

        Card card = Managers.Card.GetCardByID(mission.CommanderID);
        CardLevelStats stats = Managers.Card.GetCardStats(mission.CommanderID, mission.CommanderLevel);
        Managers.Sprite.LoadSpriteFromBundle(Portrait, card.Picture, card.BundleID, "heroPortraitPlaceholder");
        NameText.text = mission.EnemyName;
    }

    public void InitWithMission(ServiceMissionData mission)
    {
        MissionID = mission.MissionID;

        Card card = Managers.Card.GetCardByID(mission.CommanderID);
        CardLevelStats stats = Managers.Card.GetCardStats(mission.CommanderID, mission.CommanderLevel);
        Managers.Sprite.LoadSpriteFromBundle(Portrait, card.Picture, card.BundleID, "heroPortraitPlaceholder");
        NameText.text = mission.EnemyName;

        // Pip i is filled when i + 1 is below Level, so Level - 1 pips are filled. Level 3 fills
        // pips 0 and 1 and leaves the rest empty; Level 1 or less leaves all of them empty.
        for (int i = 0; i < MasteryPips.Length; i++)
        {
            if (i + 1 >= mission.Level)
            {
                MasteryPips[i].sprite = Managers.Sprite.getSpriteByName("pipEmpty");
            }
            else
            {
                MasteryPips[i].sprite = Managers.Sprite.getSpriteByName("pipFilled");
            }
        }
    }
}
