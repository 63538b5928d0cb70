/*
 * Shows a level label and a progress bar whose value is the XP earned within the current level.
 * Set Level before XP, because XP subtracts the base XP of the level in the label. ValueTo
 * animates level-ups by filling, pulsing and resetting the bar once per level, then tweens to the
 * final XP.
 */
using System.Collections;
using TMPro;
using UnityEngine;
public class XPProgressBar : MonoBehaviour
{
    public tk2dUIProgressBar Progress;
    public TextMeshPro LevelText;

    public int Level
    {
        // The label text is the only place the current level is stored.
        get { return int.Parse(LevelText.text); }
        set
        {
            LevelText.text = value.ToString();
            Progress.MinValue = 0;
            Progress.MaxValue = Managers.Player.LevelMaxXP(value) - Managers.Player.LevelBaseXP(value);
            // Hides the text when a level's XP range is empty.
            Progress.progressText.gameObject.SetActive(Progress.MaxValue > Progress.MinValue);
        }
    }

    public int XP
    {
        set { Progress.Value = value - Managers.Player.LevelBaseXP(Level); }
    }

    public IEnumerator ValueTo(int Level, int XP)
    {
        while (Level > this.Level)
        {
            yield return StartCoroutine(Progress.ValueTo(Progress.MaxValue, 1, .1f));

            GoTweenChain pulse = new GoTweenChain();
            pulse.append(new GoTween(transform, 0.2f, new GoTweenConfig().scale(1.1f).setEaseType(GoEaseType.QuadOut)));
            pulse.append(new GoTween(transform, .2f, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.QuadInOut)));
            pulse.play();

            this.Level ++;
            Progress.Percent = 0;
        }
        // Level here is the parameter, not the property.
        yield return StartCoroutine(Progress.ValueTo(XP - Managers.Player.LevelBaseXP(Level), 1, .1f));

    }
}
