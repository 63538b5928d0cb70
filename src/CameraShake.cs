using UnityEngine;

/// <summary>
/// Causes the camera to shake. To play the full effect, use: GetComponent<CameraShake>().Shake(2.0f);
/// </summary>
public class CameraShake : MonoBehaviour
{
    private Transform camTransform;
    private Vector3 origPos;

    private float shakeDuration;
    private float shakeAmount;

    /// <summary>
    /// Store the original position.
    /// </summary>
    void OnEnable()
    {
        // The rest position is captured on enable; moving the object while enabled is lost on the
        // next shake or disable.
        origPos = transform.localPosition;
    }
    
    /// <summary>
    /// Reset the position.
    /// </summary>
    void OnDisable()
    {
        transform.localPosition = origPos;
    }

    /// <summary>
    /// Shakes our camera while a shake is running.
    /// </summary>
    private void Update()
    {
        // Amount 0 means idle, so the transform is left alone between shakes.
        if (shakeAmount <= 0f)
        {
            return;
        }

        if (shakeDuration > 0f)
        {
            // Each frame the offset is a random point within amount of the rest position: amount
            // 0.2 over 2 seconds.
            transform.localPosition = origPos + Random.insideUnitSphere * shakeAmount;
            shakeDuration -= Time.deltaTime;
        }
        else
        {
            // Once the time runs out the shake ends and the rest position comes back.
            shakeDuration = 0f;
            shakeAmount = 0f;
            transform.localPosition = origPos;
        }
    }

    /// <summary>
    /// Starts a shake by defining a duration and amount (strength).
    /// </summary>
    public void Shake(float duration, float amount = 0.2f)
    {
        // A new call replaces any running shake rather than adding to it.
        shakeDuration = duration;
        shakeAmount = amount;
    }
}
