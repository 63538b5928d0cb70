/*
 * Routes the global FingerGestures tap, drag and swipe events to callbacks registered for
 * individual GameObjects. Each public OnObject method calls Init first. Init creates the five
 * object-to-callback maps and subscribes the static handlers once. Tap, drag-begin and swipe
 * raycast through the scene's cameras to find the touched object. Drag-begin remembers that object
 * in draggedObject, so drag-move and drag-end go to the same object wherever the finger moves.
 * Drag-end then forgets it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FingerGesturesHelper {

	static Dictionary<GameObject, FingerGestures.TapEventHandler> OnTapObjects;
	static Dictionary<GameObject, FingerGestures.DragBeginEventHandler> OnDragBeginObjects;
	static Dictionary<GameObject, FingerGestures.DragMoveEventHandler> OnDragMoveObjects;
	static Dictionary<GameObject, FingerGestures.DragEndEventHandler> OnDragEndObjects;
	static Dictionary<GameObject, FingerGestures.SwipeEventHandler> OnSwipeObjects;

	static GameObject draggedObject;
	static float dragDistance;
	static Camera dragCamera;
	static Vector2 lastDragPos;

	/// <summary>
	/// Guards Init so the handlers are added to the FingerGestures events only once. Repeated
	/// registration calls would otherwise fire each handler several times.
	/// </summary>
	static bool didInit = false;

	static void Init() {
		if ( didInit ) {
			return;
		}

		// Initialize object -> callback maps
		OnTapObjects = new Dictionary<GameObject, FingerGestures.TapEventHandler>();
		OnDragBeginObjects = new Dictionary<GameObject, FingerGestures.DragBeginEventHandler>();
		OnDragMoveObjects = new Dictionary<GameObject, FingerGestures.DragMoveEventHandler>();
		OnDragEndObjects = new Dictionary<GameObject, FingerGestures.DragEndEventHandler>();
		OnSwipeObjects = new Dictionary<GameObject, FingerGestures.SwipeEventHandler>();

		// Register FingerGestures event handling
		FingerGestures.OnTap += OnTap;
		FingerGestures.OnDragBegin += OnDragBegin;
		FingerGestures.OnDragMove += OnDragMove;
		FingerGestures.OnDragEnd += OnDragEnd;
		FingerGestures.OnSwipe += OnSwipe;

		didInit = true;
	}

    /// <summary>
    /// Cameras are sorted by ascending local z and then reversed, so the camera with the largest
    /// local z is tried first. The first camera whose ray hits any collider wins, and that camera
    /// is returned with the hit. At least one enabled camera is expected, because cameras[0] is
    /// read before the count is compared.
    /// </summary>
    static bool ObjectHit(Vector2 fingerPos, out RaycastHit hit, out Camera camera)
    {
        int i = 0;
        var cameras = Camera.allCameras.ToList();

        cameras.Sort(delegate(Camera a, Camera b)
        {
            var p1 = a.transform.localPosition;
            return p1.z.CompareTo(b.transform.localPosition.z);
        });

        cameras.Reverse();

        while (true)
        {
            camera = cameras[i];
            Ray ray = camera.ScreenPointToRay(fingerPos);

            if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
            {
                return true;
            }

            if (++i >= cameras.Count)
            {
                break;
            }
        }
        return false;
    }

	/// <summary>
	/// Converts the world-space hit point into the local space of the GameObject that owns the hit
	/// collider.
	/// </summary>
	static Vector3 HitToLocalPos( RaycastHit hit ) {
		// NOTE: assumes the collider is directly on the object :(
		return hit.collider.gameObject.transform.InverseTransformPoint( hit.point );
	}

	/// <summary>
	/// Takes the point at the given distance along the camera's ray through screenPos, converts it
	/// into obj's local space and drops z.
	/// </summary>
	static Vector2 ScreenToLocalPos( Vector2 screenPos, float distance, Transform obj, Camera camera ) {
		var worldPos = camera.ScreenPointToRay( screenPos ).GetPoint( distance );
		var objPos = obj.InverseTransformPoint( worldPos );
		return new Vector2( objPos.x, objPos.y );
	}

    static void OnTap(Vector2 fingerPos)
    {
        RaycastHit hit;
        Camera camera;
        if (!ObjectHit(fingerPos, out hit, out camera))
        {
            return;
        }

        // The lookup uses the collider's own GameObject. A callback registered on a parent of the
        // collider's object is not found.
        var obj = hit.collider.gameObject;

        FingerGestures.TapEventHandler callback;
        if (obj != null && OnTapObjects.TryGetValue(obj, out callback))
        {
            callback(fingerPos);
            return;
        }
    }

	static void OnDragBegin( Vector2 fingerPos, Vector2 startPos ) {
        RaycastHit hit;
        Camera camera;
        if (!ObjectHit(fingerPos, out hit, out camera))
        {
            return;
        }

		GameObject obj = hit.collider.gameObject;
		// Stored even when no drag-begin callback exists for the object, so move and end callbacks
		// registered alone still fire.
		draggedObject = obj;

		FingerGestures.DragBeginEventHandler callback;
		if( obj != null && OnDragBeginObjects.TryGetValue( obj, out callback ) ) {
			callback( fingerPos, startPos );
		}
	}

	/// <summary>
	/// No raycast happens here. The move goes to the object stored at drag-begin, or nowhere if
	/// that was missed.
	/// </summary>
	static void OnDragMove( Vector2 fingerPos, Vector2 delta ) {
		// received when finger is moved after dragBegin - send to drag object
		GameObject obj = draggedObject;
		FingerGestures.DragMoveEventHandler callback;
		if( obj != null && OnDragMoveObjects.TryGetValue( obj, out callback ) ) {
			callback( fingerPos, delta );
		}
	}

	static void OnDragEnd( Vector2 fingerPos ) {
		// received when finger is released after dragging an object
		GameObject obj = draggedObject;
		FingerGestures.DragEndEventHandler callback;
		if( obj != null && OnDragEndObjects.TryGetValue( obj, out callback ) ) {
			callback( fingerPos );
		}
		// Cleared after every drag end, so a later move without a new begin reaches no object.
		draggedObject = null;
	}

	static void OnSwipe( Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity ) {
        RaycastHit hit;
        Camera camera;
        // The swipe is matched by where it started, not where it ended.
        if (!ObjectHit(startPos, out hit, out camera))
		{
			return;
		}

		GameObject obj = hit.collider.gameObject;
		FingerGestures.SwipeEventHandler callback;
		if( obj != null && OnSwipeObjects.TryGetValue( obj, out callback ) ) {
			callback( startPos, direction, velocity );
		}
	}

	//
	// Public API
	//

	public static void OnObjectTap( GameObject obj, FingerGestures.TapEventHandler callback ) {

		Init();

		if( callback == null ) {
			OnTapObjects.Remove( obj );
		}
		else {
			// Dictionary.Add throws if the object already has a tap callback. Pass null first to
			// remove the old one before replacing it.
			OnTapObjects.Add( obj, callback );
		}
	}

	/// <summary>
	/// Each of the three handlers is set or removed on its own: a null argument removes only that
	/// phase. As with taps, adding a phase that is already registered throws.
	/// </summary>
	public static void OnObjectDrag( GameObject obj, FingerGestures.DragBeginEventHandler onBegin, FingerGestures.DragMoveEventHandler onMove, FingerGestures.DragEndEventHandler onEnd ) {

		Init();

		if( onBegin == null ) {
			OnDragBeginObjects.Remove( obj );
		}
		else {
			OnDragBeginObjects.Add( obj, onBegin );
		}

		if( onMove == null ) {
			OnDragMoveObjects.Remove( obj );
		}
		else {
			OnDragMoveObjects.Add( obj, onMove );
		}

		if( onEnd == null ) {
			OnDragEndObjects.Remove( obj );
		}
		else {
			OnDragEndObjects.Add( obj, onEnd );
		}
	}

	public static void OnObjectSwipe( GameObject obj, FingerGestures.SwipeEventHandler callback ) {
		
		Init();

		if( callback == null ) {
			OnSwipeObjects.Remove( obj );
		}
		else {
			OnSwipeObjects.Add( obj, callback );
		}
	}
}
