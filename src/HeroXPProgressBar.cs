/*
 * Drives a commander XP bar whose fill covers only the XP earned inside the current level, with a
 * level label and a "MAX!" state at MaxLevel. Init sets MaxLevel, then Level, then XP, in that
 * order, because the Level setter sizes the bar and XP is measured from that level's base. ValueTo
 * is a coroutine that animates an XP gain across level-ups.
 */
using TMPro;
using System.Collections;
using UnityEngine;

public class HeroXPProgressBar : MonoBehaviour
{
    public tk2dUIProgressBar Progress;
    public TextMeshPro LevelText;

    private int _level;
    private TextMeshPro _progressText;

    void Awake()
    {
        // The bar's own label reference is taken and cleared, and this class writes that label
        // itself from then on.
        _progressText = Progress.progressText;
        Progress.progressText = null;
    }

    public int Level
    {
        get { return _level; }
        set
        {
            _level = value;
            LevelText.text = Level.ToString();

            if (Level == MaxLevel)
            {
                Progress.Percent = 1;
                if(_progressText != null)
                    _progressText.text = "MAX!";
            }
            else
            {
                Progress.MinValue = 0;
                // The bar spans one level's XP: with a base of 200 and a max of 350 the range is 0
                // to 150, and an XP of 260 then shows as "60/150".
                Progress.MaxValue = Managers.Card.CommanderLevelMaxXP(Level) - Managers.Card.CommanderLevelBaseXP(Level);
                if (_progressText != null)
                    _progressText.text = Progress.Value + "/" + Progress.MaxValue;
            }
        }
    }

    public int XP
    {
        set
        {
            if (Level == MaxLevel)
            {
                Progress.Percent = 1;
                if (_progressText != null)
                    _progressText.text = "MAX!";
            }
            else
            {
                Progress.Value = value - Managers.Card.CommanderLevelBaseXP(Level);
                if (_progressText != null)
                    _progressText.text = Progress.Value + "/" + Progress.MaxValue;
            }
        }
    }

    public int MaxLevel { get; private set; }

    public void Init(int Level, int XP, int MaxLevel = 0)
    {
        this.MaxLevel = MaxLevel;

        this.Level = Level;
        this.XP = XP;
    }

    public IEnumerator ValueTo(int Level, int XP)
    {
        // Here Level and XP are the targets, while this.Level is the current level. Each step
        // fills the bar, starts a scale pulse that is not awaited, and advances one level, which
        // resizes the bar through the setter.
        while(Level > this.Level)
        {
            yield return StartCoroutine(Progress.ValueTo(Progress.MaxValue, 1f, 0.1f));
            GoTweenChain pulse = new GoTweenChain();
            pulse.append(new GoTween(transform, 0.2f, new GoTweenConfig().scale(1.1f).setEaseType(GoEaseType.QuadOut)));
            pulse.append(new GoTween(transform, 0.2f, new GoTweenConfig().scale(1).setEaseType(GoEaseType.QuadInOut)));
            pulse.play();
            this.Level++;
            Progress.Percent = (Level == MaxLevel) ? 1 : 0;
        }
        if (Level < MaxLevel)
        {
            yield return StartCoroutine(Progress.ValueTo(XP - Managers.Card.CommanderLevelBaseXP(Level), 1f, 0.1f));
        }
    }
}
