/*
 * Shows a float count as rounded TextMeshPro text; AnimateCount tweens the count property by name,
 * so each tween step runs the setter and refreshes the text.
 */
using UnityEngine;
using TMPro;
 
public class Counter : MonoBehaviour
{
    public TextMeshPro CountText;
    float _count;
    public float count 
	    {
	    set
	    {
	    updateCount( value );
	    }
	    get
	    {
	    return _count;
	    }
    }

    void Awake ()
    {
    CountText.text = "0";
    }
    
    public float AnimateCount( float newCount, float minDuration = 0.1f, float maxDuration = 1 )
    {
    
    // Gap over 50, clamped: 0 to 30 gives 0.6 seconds, 0 to 200 gives 1.
    float duration = Mathf.Max(minDuration, (Mathf.Min(maxDuration, ((Mathf.Abs(newCount - count) / 50)))));

    //remove existing ( and potentially conflicting ) count tweens
    Go.killAllTweensWithTarget(this);
    Go.addTween(new GoTween(this, duration, new GoTweenConfig().floatProp( "count", newCount ).setEaseType(GoEaseType.QuadInOut ) ));
    return duration;
    }
    

    void updateCount( float newCount )
    {
	    _count = newCount;
	    CountText.text = Mathf.RoundToInt( _count ).ToString();
    }
}
