using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;


//a "general purpose" touch handler that works for NGUI or any conventional sprite / mesh object with 3d collision
public class TouchHandler : MonoBehaviour
{
    // Tap gesture is only considered to be over if position delta and time delta are within their respective thresholds
    const float TAP_GESTURE_POS_DELTA_THRESHOLD = 0.1f;
    /// <summary>
    /// Positions are measured in world units at the object's depth, not in pixels.
    /// </summary>
    const float TAP_GESTURE_DURATION_THRESHOLD = 0.15f;

    public bool useEventSystem = false;

    // Currently touched object or null
    private GameObject _selectedGameObject;
    /// <summary>
    /// Set when a touch begins and cleared when it ends, after the gesture has been worked out.
    /// </summary>
    public GameObject selectedGameObject { get { return _selectedGameObject; } }

    // Touch position
    private Vector3 lastTouchPos;
    private Vector3 _touchPos;
    public Vector3 touchPos { get { return _touchPos; } }

    // Touch phase
    private TouchPhase _touchPhase;
    public TouchPhase touchPhase { get { return _touchPhase; } }

    //touch delta
    private Vector3 _touchDelta;
    public Vector3 touchDelta { get { return _touchDelta; } }

    // Enumeration of implemented gestures
    public enum TouchGesture
    {
        none,
        tap
    }

    // Touch start position and time, for detecting various gesture types
    Vector3 touchStartPos;
    private float touchStartTime;

    // Last gesture detected
    TouchGesture _gesture;
    public TouchGesture gesture { get { return _gesture; } }
	
	void Awake()
	{
	_selectedGameObject = null;
	lastTouchPos = new Vector3();
	_touchPos = new Vector3();
	_touchPhase = TouchPhase.Ended;
	_touchDelta = new Vector3();
	touchStartPos = new Vector3();
	touchStartTime = 0f;
	}

	void Update()
	{
	// Preserve the last touch position for delta calculations
	lastTouchPos = touchPos;

	// Input check
	if(Input.touchCount > 0)
		{
		// touch
		_touchPos = (Vector3)Input.touches[0].position;
		_touchPhase = Input.touches[0].phase;
		}
	else
		{
		//mouse??
		_touchPos = Input.mousePosition;

		// With no touches, mouse button 0 stands in for a touch, and any change in position counts
		// as a move.
		if (Input.GetMouseButtonDown(0))
			_touchPhase = TouchPhase.Began;
		else if(Input.GetMouseButtonUp(0))
			_touchPhase = TouchPhase.Ended;
		else if( _touchPos != lastTouchPos)
			_touchPhase = TouchPhase.Moved;
		else
			_touchPhase = TouchPhase.Stationary;
		}

	/// Process phases
	if(_touchPhase == TouchPhase.Began)
		{
		// Remember where and when the touch started
		touchStartPos = _touchPos;
		touchStartTime = Time.time;

		if ( useEventSystem )
			{
			// Ray cast through the Event system
			bool isTouchingUI;
			if ( Input.touchCount > 0) {
                // With a touch, the finger id is needed to test the pointer; the call without it
                // only checks the mouse.
                isTouchingUI = EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId);
            } else {
                isTouchingUI = EventSystem.current.IsPointerOverGameObject();
            }
            if( isTouchingUI )
				{
				List<RaycastResult> candidates = new List<RaycastResult>();
				PointerEventData ped = new PointerEventData(EventSystem.current);
				ped.position = _touchPos;
				EventSystem.current.RaycastAll(ped, candidates);

				for (int i = 0; i < candidates.Count; ++i)
					{
					// Takes the first raycast result that has a Touchable ancestor; results come
					// in the EventSystem's order.
					GameObject newGo = getTouchableRootGameObject( candidates[i].gameObject );
					if ( newGo != null)
						{
						_selectedGameObject = newGo;
						break;
						}
					}
				}
			}
		else
			{
			///raycast hit test
			//generate a mouse ray
			Ray ray = Camera.main.ScreenPointToRay(_touchPos);
			RaycastHit info;
			// The hit object itself must carry the Touchable tag; parents are not searched here,
			// unlike the EventSystem path.
			if (Physics.Raycast(ray, out info)
				&& GameObject.FindGameObjectsWithTag("Touchable").Contains(info.transform.gameObject))
				{
				// Set new selected object to hit.
				_selectedGameObject = info.transform.gameObject;
				}
			}
		}
	else if(_touchPhase == TouchPhase.Moved)
		{
		// Calculate the touch delta for NGUI window moving functionality
		if (_selectedGameObject != null)
			{
	
			//get z-distance of selected object from camera
			float dist = -Camera.main.transform.position.z + (_selectedGameObject.transform.localPosition.z *
															  (_selectedGameObject.transform.parent != null ? _selectedGameObject.transform.parent.transform.localScale.z : 1f));

			//assume z axis of touched gameObject is same depth as parent
			Vector3 currTouchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(_touchPos.x, _touchPos.y, dist));
			Vector3 lastTouchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(lastTouchPos.x, lastTouchPos.y, dist));
			_touchDelta = currTouchWorldPos - lastTouchWorldPos;
			}
		}
	else if(_touchPhase == TouchPhase.Ended)
		{
		// Tap gesture will also cause a TouchPhase.Ended event. Perform a check to see if this was a real touch or part of a tap.
		_gesture = getGestureForLastTouch(); // because these conditions get reset after Ended event. (=
		_selectedGameObject = null;
		}
	}

    private TouchGesture getGestureForLastTouch()
    {
        if ( _selectedGameObject == null )
        {
            // this isn't a touchable object -- don't care about this behavior
            return TouchGesture.none;
        }
        
        float dist = -Camera.main.transform.position.z + (_selectedGameObject.transform.localPosition.z *
                                                            (_selectedGameObject.transform.parent != null ? _selectedGameObject.transform.parent.transform.localScale.z : 1f));

        //assume z axis of touched gameObject is same depth as parent
        Vector3 startTouchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(touchStartPos.x, touchStartPos.y, dist));
        Vector3 currTouchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(_touchPos.x, _touchPos.y, dist));
        Vector3 vec = currTouchWorldPos - startTouchWorldPos;
    
        // Time since the touch began; a tap needs 0.15 seconds or less and 0.1 world units or less
        // of movement.
        float touchDuration = (Time.time - touchStartTime);
        if ( touchDuration <= TAP_GESTURE_DURATION_THRESHOLD && vec.magnitude <= TAP_GESTURE_POS_DELTA_THRESHOLD )
        {
            return TouchGesture.tap;
        }
    
        return TouchGesture.none;
    }
	

	/// NGUI has similar functionality, but we need something we can use from a controller rather than on the actual objects.
    /// This is essentially a public implenentation of what NGUI does under the hood, but for immediate access to the world touch position
	GameObject getTouchableRootGameObject( GameObject obj )
    {
        GameObject result = null;
        bool keepLooking = true;

        GameObject go = obj;
        // Walks up from the hit object to the first ancestor tagged Touchable, or to the root.
        while ( keepLooking )
        {
            if ( go.tag == "Touchable" )
            {
                result = go; // this is should be the displayed GameObject
                keepLooking = false;
            }
            else if ( go.transform.parent == null )
            {
                keepLooking = false;
            }
            else
            {
                go = go.transform.parent.gameObject;
            }
        }

        return result; // null if not found. Possibly hit collider of physical boundary that was not tagged as "Touchable"
    }
	
}
