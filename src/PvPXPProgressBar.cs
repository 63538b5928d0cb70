/*
 * Displays an arena rank and the points within it, and animates moves between ranks. The level is
 * kept only in LevelText, so Level parses it back and XP depends on it; Init therefore sets Level
 * before XP. Setting Level pulls the rank's point range and sprites from the arena manager.
 * ValueTo moves one level at a time toward the target. Each step fills or drains the bar, pulses,
 * and resets the bar to the opposite end; a final tween then animates to the XP.
 */
using System.Collections;
using CardBabies.Utils;
using UnityEngine;

public class PvPXPProgressBar : MonoBehaviour
{
    public tk2dUIProgressBar Progress;
    public tk2dSlicedSprite FrontPlate;
    public tk2dSprite EndPlate;
    public tk2dSprite TrophyIcon;
    public TMPro.TextMeshPro LevelText;
    
    public int Level
    {
        get { return int.Parse(LevelText.text); }
        set
        {
            // Level
            ServicePVPLevelData rankData = Managers.Arena.GetRankData(value);
            LevelText.text = value.ToString();
            
            // XP
            Progress.MinValue = rankData.BasePoints;
            Progress.MaxValue = rankData.MaxPoints;
            // The number text is hidden when the rank's point range is empty, for example when
            // BasePoints and MaxPoints are both 500.
            Progress.progressText.gameObject.SetActive(Progress.MaxValue > Progress.MinValue);
            
            // Sprites
            if (FrontPlate != null)
            {
                FrontPlate.SetSprite("icon_tierPlate_" + rankData.Image);
            }
            if (EndPlate != null)
            {
                EndPlate.SetSprite("icon_tierPlateEnd_" + rankData.Image);
            }
            if (TrophyIcon != null)
            {
                TrophyIcon.SetSprite("icon_tier_" + rankData.Image);
            }
        }
    }

    public int XP
    {
        set
        {
            // Level
            ServicePVPLevelData rankData = Managers.Arena.GetRankData(this.Level);
            // Example: XP 150 in a rank with BasePoints 100 sets Value to 50.
            Progress.Value = value - rankData.BasePoints;
        }
    }

    public void Init(int Level, int XP)
    {
        this.Level = Level;
        this.XP = XP;
    }
    
    public IEnumerator ValueTo(int Level, int XP)
    {
        while (Level != this.Level)
        {
            yield return StartCoroutine(Progress.ValueTo(Level > this.Level ? Progress.MaxValue : Progress.MinValue, 1f, 0.1f));
            
            // Pulse
            GoTweenChain pulse = new GoTweenChain();
            pulse.append(new GoTween(this.transform, 0.1f,
                                    new GoTweenConfig().scale(1.1f).setEaseType(GoEaseType.QuadIn)));
            pulse.append(new GoTween(this.transform, 0.1f,
                                    new GoTweenConfig().scale(1).setEaseType(GoEaseType.QuadOut)));
            pulse.play();
            
            // Level
            bool up = Level > this.Level;
            this.Level += (up ? 1 : -1);
            // Going up from rank 3 to 5 therefore runs: fill, level 4, reset to empty, fill, level
            // 5, reset to empty, then the XP tween.
            Progress.Percent = (up ? 0 : 1);
        }
        
        // XP
        yield return StartCoroutine(Progress.ValueTo(XP, 1f, 0.1f));
    }
}
