/*
 * Multiplies the local scale by each ancestor's local scale component-wise; parent (2,2,2) and
 * child (1,3,1) give (2,6,2).
 */
using UnityEngine;


public class TransformUtils
{
    public static Vector3 GetWorldScale(Transform transform)
    {
        Vector3 worldScale = transform.localScale;

        for (Transform current = transform.parent; current != null; current = current.parent)
            worldScale = Vector3.Scale(worldScale, current.localScale);

        return worldScale;
    }
}
