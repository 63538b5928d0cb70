/*
 * Shows a PvP rating change and animates the XP bar from the level and points before the match to
 * the current ones. init works out the earlier values by subtracting the change from the current
 * data and sets the bar there; AnimateRoutine then tweens to the new level and points.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using CardBabies.Utils;

public class RatingReward : MonoBehaviour
{
    public TextMeshPro Text;
    public PvPXPProgressBar Progress;

    private int _points;

    private int _oldLevel;
    private int _oldPoints;

    private int _newLevel;
    private int _newPoints;

    public void init(int Points, ServicePVPPlayerData playerPvPData)
    {
        _points = Points;

        Text.text = (Points >= 0 ? "+" : string.Empty) + Points;

        _newLevel = playerPvPData.Level;
        _newPoints = playerPvPData.Points;

        // Example: level 5 with 10 points after gaining 30 gives old points -20. The first branch
        // turns that into level 4 with MaxPoints(4) - 20.
        _oldPoints = _newPoints - _points;

        if (_oldPoints < 0) // The points shift us down a level
        {
            _oldLevel = _newLevel - 1;
            _oldPoints = Managers.Arena.GetRankData(_oldLevel).MaxPoints + _oldPoints;
        }
        else if(_oldPoints > playerPvPData.NextLevelPoints)
        {
            // Example: 90 points after losing 40 gives old points 130. With NextLevelPoints 100
            // this becomes level 6 with 30 points.
            _oldLevel = _newLevel + 1;
            _oldPoints = _oldPoints - playerPvPData.NextLevelPoints;
        }
        else
        {
            _oldLevel = _newLevel;
        }

        Progress.Init(_oldLevel, _oldPoints);
    }

    public IEnumerator AnimateRoutine()
    {
        yield return StartCoroutine(Progress.ValueTo(_newLevel, _newPoints));
    }
}
