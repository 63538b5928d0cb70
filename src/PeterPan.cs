/*
 * Fires the "peterpan" trigger on an Animator assigned in the inspector.
 */
using UnityEngine;

public class PeterPan : MonoBehaviour
{

    [SerializeField]
    private Animator animator = null;

    public void TriggerAnimation()
    {
        animator.SetTrigger("peterpan");  
    }
}
