using UnityEngine;
using CardBabies.Utils;

/// <summary>
/// Highlight view for tutorial. Draws an arrow and enables input for buttons.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TutorialHighlightView : MonoBehaviour
{
    #region Inspector Accessible
    public GameObject Arrow;
    #endregion

    /// <summary>
    /// Original layer and sorting layer, kept so OnDestroy can restore the target after it was
    /// pulled onto the tutorial layers.
    /// </summary>
    private int TargetLayer;
    private string TargetSortingLayer;

    private GameObject _target;
    private string _onTapEvent;
    private string _onDragEvent;
    private string _dragTarget;
    private bool isDragging;
    private bool isAutoMovingTarget;
    private Vector3 targetInitialPos;
    private Vector3 targetInitialScale;
    private BoxCollider dragTargetCollider;
    /// <summary>
    /// Z depths are captured once at Init; later moves keep each object at its own depth.
    /// </summary>
    private float highlightPosZ;
    private float targetPosZ;

    /// <summary>
    /// Name of the target it is highlighting.
    /// </summary>
    public string TargetName { get; private set; }

    /// <summary>
    /// The actual target GameObject.
    /// </summary>
    public GameObject Target
    {
        get { return this._target; }
    }

    #region Initializers

    /// <summary>
    /// Initialize with a GameObject. Set parent, sort layer, and collider.
    /// </summary>
    public void Init(GameObject target, Transform tutorialContainer, string OnTapEvent = null, string OnDragEvent = null, string DragTarget = null, int order = 0, bool show = true)
    {
        _target = target;
        TargetName = target.name;

        TargetLayer = target.layer;
        TargetSortingLayer = ScreenUtil.GetSortingLayer(target, "Default");

        // false keeps local values, so the world position can change with the new parent; it is
        // read only afterwards.
        transform.SetParent(tutorialContainer, false);

        highlightPosZ = transform.position.z;
        targetPosZ = _target.transform.position.z;

        Init(OnTapEvent, OnDragEvent, DragTarget, order, show);
    }

    /// <summary>
    /// Inits the collider, drag target.
    /// </summary>
    public void Init(string OnTapEvent = null, string OnDragEvent = null, string DragTarget = null, int order = 0, bool show = true)
    {
        if (show)
        {
            ScreenUtil.SetLayer(_target, "Tutorial", true);
            // Only orders 1 to 6 choose a numbered layer, "Tutorial1".."Tutorial6"; any other
            // value uses plain "Tutorial".
            ScreenUtil.SetSortingLayer(_target, "Tutorial" + (order > 0 && order < 7 ? order.ToString() : string.Empty), true);
        }

        _onTapEvent = OnTapEvent;
        _onDragEvent = OnDragEvent;
        _dragTarget = DragTarget;
        isDragging = false;
        isAutoMovingTarget = false;
        targetInitialPos = _target.transform.localPosition;
        targetInitialScale = _target.transform.localScale;

        // Without a tap or drag event the collider is off, so clicks pass through to whatever lies
        // beneath.
        GetComponent<BoxCollider>().enabled = _onTapEvent != null || _onDragEvent != null;
        GetComponent<tk2dUIDragItem>().enabled = _onDragEvent != null;

        // The drag destination is found by target name among live highlights and its collider is
        // turned on so it can be tested in OnDragEnd.
        if (DragTarget != null)
        {
            foreach (TutorialHighlightView thv in GameObject.FindObjectsOfType(typeof(TutorialHighlightView)))
            {
                if (thv.TargetName == DragTarget)
                {
                    thv.GetComponent<BoxCollider>().enabled = true;
                    dragTargetCollider = thv.GetComponent<BoxCollider>();
                    break;
                }
            }
        }
        else
        {
            dragTargetCollider = null;
        }

        // The arrow is hidden on every Init; ShowArrow has to be called again for each step.
        Arrow.gameObject.SetActive(false);
        UpdateCollider();
    }

    /// <summary>
    /// Restore the GameObject target's layer and sorting layer.
    /// </summary>
    private void OnDestroy()
    {
        if (_target != null)
        {
            // Restored only while the target still exists; a destroyed target is skipped.
            ScreenUtil.SetLayer(_target, TargetLayer, true);
            ScreenUtil.SetSortingLayer(_target, TargetSortingLayer, true);
        }
    }

    #endregion

    /// <summary>
    /// Move the target along with the highlight if we are dragging.
    /// </summary>
    private void Update()
    {
        if (isDragging)
        {
            // The collider centre is flattened and then forced to the target's own Z, so the
            // dragged object follows in X and Y only.
            Vector3 normal = new Vector3(0, 0, targetPosZ);
            _target.transform.position = Vector3.ProjectOnPlane(GetComponent<BoxCollider>().bounds.center, normal);
            _target.transform.position = new Vector3(_target.transform.position.x, _target.transform.position.y, targetPosZ);
        }
    }

    /// <summary>
    /// Sends a TAP event to the Tutorial Manager. Does nothing if there is no TAP event or the target is auto-moving.
    /// </summary>
    public void OnClick()
    {
        // Taps are ignored while a failed drag is snapping back.
        if (isAutoMovingTarget)
        {
            return;
        }

        if (_onTapEvent != null)
        {
            Managers.Tutorial.EventTriggered(_onTapEvent);
        }
    }

    /// <summary>
    /// Sets the target as Pressed.
    /// </summary>
    public void OnDown(tk2dUIItem uiItem)
    {
        // simulate a real button press
        if (_target.GetComponentInChildren<tk2dUIItem>() != null && _target.GetComponentInChildren<tk2dUIDragItem>() == null)
        {
            // Forwarded only to plain buttons; drag items inside the target are left alone so they
            // do not react twice.
            _target.GetComponentInChildren<tk2dUIItem>().Press(uiItem.Touch);
        }

        // scale up so you know you can drag it (this isn't shown till after animations by default)
        if (GetComponent<tk2dUIDragItem>().enabled && !isAutoMovingTarget)
        {
            // Enlarged by 25% as a sign it can be dragged; reset on a drop or after the return
            // tween.
            _target.transform.localScale = targetInitialScale * 1.25f;
            isDragging = true;
        }
    }

    /// <summary>
    /// Handler for the drag-item type components when mouse released.
    /// </summary>
    public void OnUp(tk2dUIItem uiItem)
    {
        // While dragging, the release is left to OnDragEnd, so the button is not released twice.
        if (isDragging)
        {
            return;
        }

        // simulate a real button release
        if (_target.GetComponentInChildren<tk2dUIItem>() != null && _target.GetComponentInChildren<tk2dUIDragItem>() == null)
        {
            _target.GetComponentInChildren<tk2dUIItem>().Exit();
            _target.GetComponentInChildren<tk2dUIItem>().Release();
        }
    }

    /// <summary>
    /// Handler for drag-item type components when drag ends.
    /// </summary>
    public void OnDragEnd()
    {
        if (GetComponent<tk2dUIDragItem>().enabled && !isAutoMovingTarget)
        {
            isDragging = false;

            // send drag message if dragged onto the correct spot, otherwise move it back
            if (dragTargetCollider != null && dragTargetCollider.bounds.Contains(new Vector3(_target.transform.position.x, _target.transform.position.y, dragTargetCollider.transform.position.z)))
            {
                _target.transform.localScale = targetInitialScale;
                if (_onDragEvent != null)
                {
                    Managers.Tutorial.EventTriggered(_onDragEvent);
                }
            }
            else
            {
                isAutoMovingTarget = true;
                // Earlier tweens on the target are killed so they do not fight the return tween.
                Go.killAllTweensWithTarget(_target.transform);
                GoTween returnTween = new GoTween(_target.transform, 0.25f, new GoTweenConfig().localPosition(targetInitialPos).setEaseType(GoEaseType.QuadInOut));
                returnTween.setOnCompleteHandler(a =>
                    {
                        isAutoMovingTarget = false;
                        _target.transform.localScale = targetInitialScale;
                        // The highlight is moved back over the target's restored position.
                        UpdateCollider();
                    });
                Go.addTween(returnTween);
            }
        }
    }

    /// <summary>
    /// Update all of the colliders.
    /// </summary>
    public void UpdateCollider()
    {
        BoxCollider collider = GetComponent<BoxCollider>();
        if (_target.GetComponentInChildren<BoxCollider>() != null)
        {
            Vector3 normal = new Vector3(0, 0, highlightPosZ);
            // The highlight follows the target's collider centre at its own Z and takes the
            // collider's world size.
            transform.position = Vector3.ProjectOnPlane(_target.GetComponentInChildren<BoxCollider>().bounds.center, normal);
            transform.position = new Vector3(transform.position.x, transform.position.y, highlightPosZ);
            collider.center = Vector3.zero;
            collider.size = _target.GetComponentInChildren<BoxCollider>().bounds.size;
        }
        else
        {
            // A target with no collider gets a zero-size collider, which cannot be tapped.
            transform.localPosition = Vector3.zero;
            collider.center = Vector3.zero;
            collider.size = Vector3.zero;
        }
    }

    /// <summary>
    /// Shows the arrow with a given position and offset.
    /// </summary>
    /// <param name="position">Position - top, bottom, left, or right.</param>
    public void ShowArrow(string position, float offsetX, float offsetY)
    {
        UpdateCollider();

        BoxCollider collider = GetComponent<BoxCollider>();

        // calculate offsets
        float x = collider.center.x;
        float y = collider.center.y;
        // Pulled 0.01 toward the camera so the arrow draws in front of the highlight.
        float z = collider.center.z - 0.01f;
        // An unknown position string leaves the arrow at the centre with its previous rotation.
        switch (position)
        {
            case "top":
                y = y + (collider.size.y / 2f);
                Arrow.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                break;
            case "bottom":
                y = y - (collider.size.y / 2f);
                Arrow.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                break;
            case "left":
                x = x - (collider.size.x / 2f);
                Arrow.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                break;
            case "right":
                x = x + (collider.size.x / 2f);
                Arrow.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
                break;
        }

        // add the custom offsets
        x = x + offsetX;
        y = y + offsetY;

        Arrow.transform.localPosition = new Vector3(x, y, z);
        Arrow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the arrow.
    /// </summary>
    public void HideArrow()
    {
        Arrow.gameObject.SetActive(false);
    }
}
