/*
 * Shows one guild gold-bonus perk and a progress bar of how close the player's guild is to the
 * active-member count that unlocks it.
 */
using UnityEngine;

public class GuildPerkEntry : MonoBehaviour
{
    public TMPro.TextMeshPro DescriptionText;
    public TMPro.TextMeshPro RequirementsText;
    public tk2dUIProgressBar PerkProgress;

    private ServiceGuildBonusData model;

    public void init(ServiceGuildBonusData bonusData)
    {
        model = bonusData;
        // GoldBonus is a fraction, so 0.25 becomes "25%".
        int percent = Mathf.RoundToInt(bonusData.GoldBonus * 100.0f);
        DescriptionText.text = "Earn " + percent + "% More Coins";
        RequirementsText.text = "Have " + bonusData.ActiveMembers + " or more active members";

        // MaxValue is the required active-member count, and the guild's active count is then
        // measured against it; with no guild the bar sits empty and its label is hidden.
        PerkProgress.MaxValue = bonusData.ActiveMembers;

        if (Managers.Guild.Guild == null)
        {
            PerkProgress.Percent = 0;
            PerkProgress.progressText.gameObject.SetActive(false);
        }
        else
        {
            PerkProgress.Value = Managers.Guild.Guild.ActiveMemberCount;
            PerkProgress.progressText.gameObject.SetActive(true);
        }
    }
}
