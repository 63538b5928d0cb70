/*
 * Animates a looping arrow hint that travels along a curved path from one tutorial highlight to
 * another, until a tutorial action with a matching name arrives. Show stores both local positions
 * and the closing action name, builds and plays the tween chain, then subscribes to the tutorial
 * action message. Each finished chain builds and plays a new one and stores it in anim, so the
 * handler can destroy whichever cycle is running. The subscription is removed both when the
 * matching action arrives and in OnDestroy.
 */
using CardBabies.Data;
using CardBabies.Utils;
using UnityEngine;

public class DragHintView : MonoBehaviour
{
    public Transform ArrowContainer;
    public tk2dSprite ArrowSprite;

    private Vector3 startPos;
    private Vector3 targetPos;
    private string closeOnAction;

    /// <summary>
    /// The chain currently playing; it is replaced at the end of every cycle, so it always points
    /// at the live one.
    /// </summary>
    private GoTweenChain anim;

    public void Show(TutorialHighlightView dragObject, TutorialHighlightView destinationObject, string action)
    {
        startPos = dragObject.transform.localPosition;
        targetPos = destinationObject.transform.localPosition;
        closeOnAction = action;

        ArrowContainer.gameObject.SetSortingLayer("TutorialMessage");
        ArrowContainer.localPosition = startPos;

        anim = dragHintAnim();
        anim.play();

        Messenger<TutorialAction>.AddListener("TUTORIAL_ACTION", OnTutorialAction);
    }

    void OnDestroy()
    {
        Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
    }

    private GoTweenChain dragHintAnim()
    {
        GoTweenChain chain = new GoTweenChain();
        chain.autoRemoveOnComplete = true;
        GoTweenFlow flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;

        // The curve has a single control point. It sits halfway along the dominant axis and is
        // pushed sideways by a quarter of the distance, but never by less than 0.5.
        float distance = (targetPos - startPos).magnitude;

        float xDist = (targetPos.x - startPos.x);
        float yDist = (targetPos.y - startPos.y);
        float xBias;
        float yBias;

        // Example: start (0,0) and target (4,1) give a dominant x axis, distance of about 4.12,
        // xBias 2, and yBias -1.03 because the start y is not above the target y. The control
        // point is (2,-1.03), so the arrow bows below the straight line.
        if (Mathf.Abs(xDist) > Mathf.Abs(yDist))
        {
            xBias = (targetPos.x - startPos.x) / 2f;
            yBias = startPos.y > targetPos.y ? Mathf.Max(distance * 0.25f, 0.5f) : -Mathf.Max(distance * 0.25f, 0.5f);
        }
        else
        {
            xBias = startPos.x > targetPos.x ? Mathf.Max(distance * 0.25f, 0.5f) : -Mathf.Max(distance * 0.25f, 0.5f);
            yBias = (targetPos.y - startPos.y) / 2f;
        }

        Vector3 controlPoint = new Vector3(startPos.x + xBias, startPos.y + yBias, startPos.z);
        Vector3[] pathPoints = { startPos, controlPoint, targetPos };

        PositionPathTweenProperty property = new PositionPathTweenProperty(new GoSpline(pathPoints), false, true, GoLookAtType.NextPathNode);

        // The move takes 1s. Scale rises to 1.2 over 0.0–0.3s and returns to 1.0 over 0.7–1.0s, so
        // the pulse ends as the arrow arrives. The 0.25s fade and 0.5s delay make each cycle 1.75s
        // long.
        flow.insert(0f, new GoTween(ArrowContainer, 1f, new GoTweenConfig()
                .addTweenProperty(property)
                .setEaseType(GoEaseType.QuadInOut)));
        flow.insert(0f, new GoTween(ArrowContainer, 0.3f, new GoTweenConfig()
                .scale(1.2f)
                .setEaseType(GoEaseType.QuadIn)));
        flow.insert(0.7f, new GoTween(ArrowContainer, 0.3f, new GoTweenConfig()
                .scale(1.0f)
                .setEaseType(GoEaseType.QuadOut)));

        GoTween fadeOut = new GoTween(ArrowSprite, 0.25f, new GoTweenConfig()
            .colorProp("color", Color.clear));

        // Append flow and fade tweens to a chain, add a delay between cycles, then add an onComplete
        // to make the chain loop.
        chain.append(flow).append(fadeOut).appendDelay(0.5f);
        // The previous cycle left the sprite faded to clear and the arrow at the target, so each
        // new cycle resets both first.
        chain.setOnBeginHandler(x =>
        {
            ArrowSprite.color = Color.white;
            ArrowContainer.localPosition = startPos;
        });
        // The finished chain is flagged to auto-remove, so looping works by building a fresh chain
        // and storing it in anim.
        chain.setOnCompleteHandler(x =>
        {
            anim = dragHintAnim();
            anim.play();
        });

        return chain;
    }

    /// <summary>
    /// Only an action whose Name equals the one passed to Show closes the hint; anything else
    /// leaves the loop running.
    /// </summary>
    void OnTutorialAction(TutorialAction action)
    {
        if (action.Name == closeOnAction)
        {
            Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
            // The chain is destroyed before the object, so no completion handler starts another
            // cycle on a destroyed transform.
            anim.destroy();

            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
