/*
 * Shows a PvP tier by setting the plate, plate end and trophy sprites from the tier's image name
 * and writing the level number; each part is optional and skipped when not assigned.
 */
using TMPro;
using UnityEngine;

public class PVPTierBar : MonoBehaviour {

    public tk2dSlicedSprite FrontPlate;
    public tk2dSprite EndPlate;
    public tk2dSprite TrophyIcon;
    public TextMeshPro TierText;

    void Start ()
    {

    }

    void Update ()
    {

    }

    public void initialize(ServicePVPLevelData data, int pvpLevel)
    {
        if (FrontPlate != null)
        {
            // Sprite names are built as a prefix plus data.Image, so all three sprites for a tier
            // share one image name.
            FrontPlate.SetSprite("icon_tierPlate_" + data.Image);
        }

        if (EndPlate != null)
        {
            EndPlate.SetSprite("icon_tierPlateEnd_" + data.Image);
        }

        if (TrophyIcon != null)
        {
            TrophyIcon.SetSprite("icon_tier_" + data.Image);
        }

        if (TierText != null)
            TierText.text = pvpLevel.ToString();

    }
}
