/*
 * Shows an XP gain and animates the bar from an estimated earlier state to the user's current
 * level and XP. Call init before AnimateRoutine.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;

public class XPReward : MonoBehaviour
{
    public TextMeshPro Text;
    public XPProgressBar Progress;

    int _xp;

    int _oldLevel;
    int _oldXP;

    int _newLevel;
    int _newXP;
    

    ServiceUserData _userData;

    public void init(int XP, ServiceUserData userData)
    {
        _xp = XP;
        _userData = userData;

        _newLevel = userData.Level;
        _newXP = userData.XP;
        
        // A gain larger than XP above base, such as 50 against 120 minus 100, means one level
        // back, never below 1.
        _oldLevel = XP > (userData.XP - userData.BaseXP) ? Mathf.Max(1, _newLevel-1) : _newLevel;
        _oldXP = Mathf.Max(0, userData.XP - _xp);


        Text.text = "+" + XP;

        Progress.Level = _oldLevel;
        Progress.XP = _oldXP;
    }

    public IEnumerator AnimateRoutine()
    {
        yield return StartCoroutine(Progress.ValueTo(_newLevel, _newXP));        
    }
}
