using UnityEngine;

public class SimpleGestureDetector : MonoBehaviour
{
    /// <summary>
    /// Tap and velocity limits read these adjustable fields, while the swipe distance checks use
    /// the constants.
    /// </summary>
    public static float TapMaxDuration = TAP_MAX_DURATION;
    public static float TapMaxDistance = TAP_MAX_DISTANCE;
    public static float SwipeThresholdVelocity = SWIPE_THRESHOLD_VELOCITY;
    public static float HorizontalSwipeDistanceThreshold = HORIZONTAL_SWIPE_THRESHOLD_DISTANCE;
    public static float VerticalSwipeDistanceThreshold = VERTICAL_SWIPE_THRESHOLD_DISTANCE;
        
	const float TAP_MAX_DURATION = 0.25f;
	const float  TAP_MAX_DISTANCE = 8.0f;
	const float SWIPE_THRESHOLD_VELOCITY = 300.0f;
	const float HORIZONTAL_SWIPE_THRESHOLD_DISTANCE = 50.0f;
	const float VERTICAL_SWIPE_THRESHOLD_DISTANCE = 50.0f;

	public enum Gesture
	{
		tap, // More of a "quick touch" gesture...
		swipeUp,
		swipeDown,
		swipeLeft,
		swipeRight,
		unknown
	}


    public static Gesture GetGesture(
			Vector2 startPos,
			Vector2 endPos,
			float duration
	)
    {
		float distance = Vector2.Distance(endPos, startPos);
        // A zero duration gives an infinite velocity, or NaN if the distance is also zero; only a
        // tap check can catch that case.
        float velocity = distance/duration;
        
        // The tap check comes first, so a short, quick touch is never treated as a swipe.
        if( duration <= TapMaxDuration && distance < TapMaxDistance )
        {
            return Gesture.tap;
        }
        if( velocity > SwipeThresholdVelocity )  
        {
            // One of the two thresholds must also be matched for this to be a swipe
            float deltaX = endPos.x - startPos.x;
            float deltaY = endPos.y - startPos.y;
            // When the two deltas are equal the movement counts as vertical.
            if( Mathf.Abs(deltaX) > Mathf.Abs(deltaY) ) // Movement was horizontal if true, vertical if false
            {    
                if( Mathf.Abs(deltaX) > HORIZONTAL_SWIPE_THRESHOLD_DISTANCE )
                {
                    return (deltaX < 0 ? Gesture.swipeLeft : Gesture.swipeRight);
                }
            }
            else if( Mathf.Abs(deltaY) > VERTICAL_SWIPE_THRESHOLD_DISTANCE ) // Movement is vertical.
            {
                return (deltaY < 0 ? Gesture.swipeDown : Gesture.swipeUp);
            }
       }
       // No matches above, therefore this is unknown
       return Gesture.unknown;
    }
}
