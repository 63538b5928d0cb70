/*
 * Cycles an animator through numbered screen states, showing each for a randomized time and, when
 * more than one exists, never the same screen twice in a row. Each ShowRandomScreen run starts the
 * next run and stores it in showRandomScreenCoroutine, so the field names the pending link of the
 * chain. When the animator reaches ScreenOff, Update stops that link and restarts the cycle.
 */
using UnityEngine;
using System.Collections;

public class CardPackScreen : MonoBehaviour
{
    public Animator ScreenAnimator;
    public int NumScreenImages;
    public float Duration;
    public float DurationRandomRange;

    private int currentScreenIndex;
    private IEnumerator showRandomScreenCoroutine;

    private void Update()
    {
        if (ScreenAnimator.GetCurrentAnimatorStateInfo(0).IsName("ScreenOff"))
        {
            if (showRandomScreenCoroutine != null)
            {
                StopCoroutine(showRandomScreenCoroutine);
            }
            ScreenAnimator.Play("Screen" + currentScreenIndex);
            showRandomScreenCoroutine = ShowRandomScreen();
            StartCoroutine(showRandomScreenCoroutine);
        }
    }

    void OnDestroy()
    {
        if (showRandomScreenCoroutine != null)
        {
            StopCoroutine(showRandomScreenCoroutine);
        }
    }

    IEnumerator ShowRandomScreen()
    {
        // Random.Range with ints excludes the max, giving 0 to NumScreenImages-1. With
        // NumScreenImages at 1 or less there is only one choice, so the loop is skipped.
        int randomScreenIndex = Mathf.FloorToInt(Random.Range(0, NumScreenImages));
        while (NumScreenImages > 1 && randomScreenIndex == currentScreenIndex)
        {
            randomScreenIndex = Mathf.FloorToInt(Random.Range(0, NumScreenImages));
        }
        currentScreenIndex = randomScreenIndex;
        ScreenAnimator.Play("Screen" + currentScreenIndex);
        // Spreads the time evenly around Duration: with Duration 4 and DurationRandomRange 2 this
        // is 4 - 1 + (0 to 2), so 3 to 5 seconds.
        float duration = Duration - DurationRandomRange * 0.5f + Random.Range(0, DurationRandomRange);
        yield return new WaitForSeconds(duration);
        showRandomScreenCoroutine = ShowRandomScreen();
        StartCoroutine(showRandomScreenCoroutine);
    }
}
