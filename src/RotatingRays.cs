/*
 * Keeps its object spinning around z while shown and deactivates it in Awake. Each 15-second tween
 * turns the object to 360 degrees, resets it to 0 and starts again while the object is active.
 */
using UnityEngine;

public class RotatingRays : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        rotateRays();
    }

    public void Hide()
    {
        Go.killAllTweensWithTarget(transform);
        gameObject.SetActive(false);
    }

    void rotateRays()
    {
        // Existing tweens are killed first, so repeated Show calls do not stack rotations.
        Go.killAllTweensWithTarget(transform);
        GoTween tween = new GoTween(transform, 15f, new GoTweenConfig().localEulerAngles((new Vector3(0, 0, 360))).onComplete((tween2) =>
            {
                transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                if (gameObject.activeSelf)
                    rotateRays();
            }));
        Go.addTween(tween);
    }
}
