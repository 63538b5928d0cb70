/*
 * Draws one node of a campaign map: a frame, a portrait, a mastery progress bar with a star icon,
 * a lock with a dark overlay, and the path segments that link it to the node before it. The
 * Mastery, IsLocked, IsHidden and IsHighlighted setters recolor or swap sprites at once. Locking
 * also switches the previous node's out-path segments, so PreviousNode should be set before
 * IsLocked. The tween builders return Go tweens for the caller to run or nest, and their begin and
 * complete handlers set the same properties, so the node's state matches what is on screen when
 * they finish. Each mastery tween expects its matching SetStateBefore call to have set the
 * starting sprites, and OnAction passes MissionID and CampaignID to the callback given to
 * SetOnAction.
 */
using System.Collections;
using System;
using CardBabies.Utils;
using UnityEngine;

public class MapNodeView : MonoBehaviour
{
    public tk2dSprite Frame;
    public tk2dSprite Portrait;
    public tk2dSprite BossProgressionBar;
    public tk2dSprite BossMasteryIcon;
    public Transform Node;
    public tk2dSprite NodeOverlay;
    public GameObject Lock;
    /// <summary>
    /// Segments of the path arriving from PreviousNode, owned by this node. The matching outgoing
    /// segments belong to the previous node's OutPathSegments.
    /// </summary>
    public tk2dSprite[] InPathSegments;
    public tk2dSprite[] OutPathSegments;
    public SkeletonAnimation NodeAnimation;
    /// <summary>
    /// Holds a mastery level from 0 to 9: 0-2 bronze, 3-5 silver, 6-8 gold and 9 complete. Within a
    /// tier, mastery % 3 picks the progress bar step.
    /// </summary>
    private string _picture = string.Empty;
    private int _mastery;
    private bool _isLocked;
    private bool _IsHighlighted;
    private bool _IsHidden;

    private Action<int, int> _OnAction;
    
    /// <summary>
    /// The node this one's incoming path starts from. When it is null there is no incoming path, so
    /// unlocking leaves InPathSegments inactive.
    /// </summary>
    public MapNodeView PreviousNode { get; set; }
    public bool IsFirstMissionInCampaign { get; set; }
    public int CampaignID { get; set; }
    public int MissionID { get; set; }

    public string Picture
    {
        get { return _picture; }
        set { SetPicture(value); }
    }

    public int Mastery
    {
        get { return _mastery; }
        set { SetMastery(value); }
    }

    public bool IsLocked
    {
        get { return _isLocked; }
        set
        {
            SetLocked(value);
        }
    }

    public bool IsHighlighted
    {
        get { return _IsHighlighted; }
        set
        {
            // Sprites change only when the value actually changes, so setting the same value twice
            // does no work.
            if (_IsHighlighted != value)
            {
                _IsHighlighted = value;
                if (_IsHighlighted)
                {
                    Frame.SetSprite("btn_bossNode_yellow");
                }
                else
                {
                    // A completed node (Mastery 9) keeps the yellow frame that SetMastery gives
                    // it, even when it is no longer highlighted.
                    Frame.SetSprite(Mastery == 9 ? "btn_bossNode_yellow" : "btn_bossNode_blue");
                }
            }
        }
    }

    public bool IsHidden
    {
        get { return _IsHidden; }
        set
        {
            SetHidden(value);
        }
    }

    void Awake()
    {
        // disable all out paths at first
        foreach (var pathSegment in OutPathSegments)
        {
            pathSegment.gameObject.SetActive(false);
        }

        IsHighlighted = false;
    }

    void OnDestroy()
    {
    }

    void SetPicture(string picture)
    {
        _picture = picture;
        ScreenUtil.SetSprite(Portrait, picture, "placeholder_node");
    }

    void SetMastery(int mastery)
    {
        _mastery = mastery;
        // Example: mastery 4 is silver, step 4 % 3 = 1, so it shows prog01 with icon_star02.
        // Values outside 0-9 are stored as they are but are drawn like 0.
        switch (_mastery)
        {
            // bronze
            case 0:
                BossProgressionBar.SetSprite("btn_bossNode_prog00");
                BossMasteryIcon.SetSprite("icon_star01");
                break;
            case 1:
                BossProgressionBar.SetSprite("btn_bossNode_prog01");
                BossMasteryIcon.SetSprite("icon_star01");
                break;
            case 2:
                BossProgressionBar.SetSprite("btn_bossNode_prog02");
                BossMasteryIcon.SetSprite("icon_star01");
                break;
            
            // silver
            case 3:
                BossProgressionBar.SetSprite("btn_bossNode_prog00");
                BossMasteryIcon.SetSprite("icon_star02");
                break;
            case 4:
                BossProgressionBar.SetSprite("btn_bossNode_prog01");
                BossMasteryIcon.SetSprite("icon_star02");
                break;
            case 5:
                BossProgressionBar.SetSprite("btn_bossNode_prog02");
                BossMasteryIcon.SetSprite("icon_star02");
                break;
            
            // gold
            case 6:
                BossProgressionBar.SetSprite("btn_bossNode_prog00");
                BossMasteryIcon.SetSprite("icon_star03");
                break;
            case 7:
                BossProgressionBar.SetSprite("btn_bossNode_prog01");
                BossMasteryIcon.SetSprite("icon_star03");
                break;
            case 8:
                BossProgressionBar.SetSprite("btn_bossNode_prog02");
                BossMasteryIcon.SetSprite("icon_star03");
                break;

            // mastery complete
            case 9:
                // Only the complete level sets the frame. The lower levels leave it unchanged.
                Frame.SetSprite("btn_bossNode_yellow");
                BossProgressionBar.SetSprite("btn_bossNode_prog_complete");
                BossMasteryIcon.SetSprite("icon_star03");
                break;
            default:
                BossProgressionBar.SetSprite("btn_bossNode_prog00");
                BossMasteryIcon.SetSprite("icon_star01");
                break;
        }
    }

    void SetLocked(bool locked)
    {
        _isLocked = locked;
        // While hidden, the overlay and lock keep their clear color. SetHidden(false) reapplies
        // the lock tint from IsLocked later.
        if (locked)
        {
            if (!IsHidden)
            {
                NodeOverlay.color = new Color(0, 0, 0, .6f);
            }

            Lock.SetActive(true);
            if (!IsHidden) Lock.GetComponent<tk2dSprite>().color = Color.gray;

            foreach (var segment in InPathSegments)
            {
                segment.gameObject.SetActive(false);
            }

            // A locked node's incoming path is drawn with two sets of sprites: its own in-segments
            // and the previous node's out-segments. Both sets are turned off together.
            if (PreviousNode != null)
            {
                foreach (var segment in PreviousNode.OutPathSegments)
                {
                    segment.gameObject.SetActive(false);
                }
            }
            
        }
        else
        {
            if (!IsHidden)
            {
                NodeOverlay.color = Color.clear;
            }
            Lock.SetActive(false);
            foreach (var segment in InPathSegments)
            {
                // The first node in a chain has no PreviousNode and so shows no incoming segments.
                segment.gameObject.SetActive(PreviousNode != null);
            }

            if (PreviousNode != null)
            {
                foreach (var segment in PreviousNode.OutPathSegments)
                {
                    segment.gameObject.SetActive(true);
                }
            }
        }
    }

    void SetHidden(bool hidden)
    {
        _IsHidden = hidden;
        // GetComponentsInChildren skips inactive objects by default. An inactive Lock or path
        // segment is therefore not recolored here.
        foreach (var sprite in GetComponentsInChildren<tk2dSprite>())
        {
            if (sprite == NodeOverlay)
            {
                if (hidden)
                {
                    sprite.color = Color.clear;
                }
                else
                {
                    // When the node is shown again, the overlay returns to 60% black if it is
                    // locked and to clear otherwise, matching SetLocked.
                    sprite.color = IsLocked ? new Color(0, 0, 0, .6f) : Color.clear;
                }
            }
            else if (sprite == Lock.GetComponent<tk2dSprite>())
            {
                if (hidden)
                {
                    sprite.color = Color.clear;
                }
                else
                {
                    sprite.color = IsLocked ? Color.gray : Color.clear;
                }
            }
            else
            {
                sprite.color = hidden ? Color.clear : Color.white;
            }
        }

        // The first loop asks only for tk2dSprite, so sliced and tiled sprites are recolored by
        // these separate loops.
        foreach (var sprite in GetComponentsInChildren<tk2dSlicedSprite>())
        {
            sprite.color = hidden ? Color.clear : Color.white;
        }

        foreach (var sprite in GetComponentsInChildren<tk2dTiledSprite>())
        {
            sprite.color = hidden ? Color.clear : Color.white;
        }
    }

    public AbstractGoTween FadeOutTween()
    {
        var flow = new GoTweenFlow();

        // tk2dBaseSprite covers plain, sliced and tiled sprites in one pass. All of them fade to
        // clear together over 0.1s.
        foreach (var child in GetComponentsInChildren<tk2dBaseSprite>())
        {
            flow.insert(0, new GoTween(child, 0.1f, new GoTweenConfig().colorProp("color", Color.clear)));
        }
        
        // Colliders are turned off as soon as the fade starts, so the node cannot be tapped while
        // it disappears.
        flow.setOnBeginHandler(a =>
        {
            foreach (var collider in GetComponentsInChildren<BoxCollider>())
            {
                collider.enabled = false;
            }
        });
        flow.setOnCompleteHandler(x =>
        {
            // IsHidden is set before the object is deactivated. Once the object is inactive,
            // SetHidden would find no child sprites to clear.
            IsHidden = true;
            gameObject.SetActive(false);
        });

        return flow;
    }

    public AbstractGoTween FadeInTween()
    {
        var flow = new GoTweenFlow();
        // Go removes the flow once it finishes, so each fade-in needs a fresh call.
        flow.autoRemoveOnComplete = true;
        foreach (var child in GetComponentsInChildren<tk2dSprite>())
        {
            if (child == NodeOverlay)
            {
                // The overlay fades to the lock tint instead of white, so a locked node returns
                // still darkened.
                flow.insert(0, new GoTween(child, 0.1f, new GoTweenConfig().colorProp("color", IsLocked ? new Color(0, 0, 0, .6f) : Color.clear)));
            }
            else
            {
                flow.insert(0, new GoTween(child, 0.1f, new GoTweenConfig().colorProp("color", Color.white)));
            }
        }

        foreach (var child in GetComponentsInChildren<tk2dSlicedSprite>())
        {
            flow.insert(0, new GoTween(child, 0.1f, new GoTweenConfig().colorProp("color", Color.white)));
        }

        foreach (var child in GetComponentsInChildren<tk2dTiledSprite>())
        {
            flow.insert(0, new GoTween(child, 0.1f, new GoTweenConfig().colorProp("color", Color.white)));
        }

        flow.setOnBeginHandler(a =>
        {
            foreach (var child in GetComponentsInChildren<tk2dSprite>())
            {
                child.color = Color.clear;
            }

            foreach (var child in GetComponentsInChildren<tk2dSlicedSprite>())
            {
                child.color = Color.clear;
            }

            foreach (var child in GetComponentsInChildren<tk2dTiledSprite>())
            {
                child.color = Color.clear;
            }
            
            // The object is activated in the begin handler, because a fade-out leaves it inactive,
            // and before IsHidden is cleared, so SetHidden finds its sprites.
            // Colliders are enabled only after the fade finishes.
            gameObject.SetActive(true);
            IsHidden = false;
        });
        // Until the fade completes, the colliders stay as FadeOutTween left them.
        flow.setOnCompleteHandler(a =>
        {
            foreach (var collider in GetComponentsInChildren<BoxCollider>())
            {
                collider.enabled = true;
            }
        });

        return flow;
    }

    /// <summary>
    /// The in-path appears one segment after another. Each segment pops from quarter scale up to
    /// scale 1 over 0.1s, with BackOut overshoot, and the next starts 0.2s later. Three segments
    /// take 0.6s.
    /// </summary>
    public IEnumerator ShowInPathRoutine()
    {
        foreach (var segment in InPathSegments)
        {
            segment.gameObject.SetActive(false);
        }

        foreach (var pathSegment in InPathSegments)
        {
            pathSegment.gameObject.SetActive(true);
            pathSegment.transform.localScale = 0.25f * Vector2.one;
            Go.addTween(new GoTween(pathSegment.transform, 0.1f,
                new GoTweenConfig().scale(1).setEaseType(GoEaseType.BackOut)));
            yield return new WaitForSeconds(0.2f);
        }
    }

    public IEnumerator ShowOutPathRoutine()
    {
        foreach (var segment in OutPathSegments)
        {
            segment.gameObject.SetActive(false);
        }

        foreach (var pathSegment in OutPathSegments)
        {
            pathSegment.gameObject.SetActive(true);
            pathSegment.transform.localScale = 0.25f*Vector2.one;
            Go.addTween(new GoTween(pathSegment.transform, 0.1f,
                new GoTweenConfig().scale(1).setEaseType(GoEaseType.BackOut)));
            yield return new WaitForSeconds(0.2f);
        }
    }
    /// <summary>
    /// Timeline: the lock disappears and the break animation starts, the overlay flashes to white
    /// over 0.3s, and at 0.7s it fades back to clear with a camera shake. At 1.0s IsLocked is
    /// cleared, which brings back the paths.
    /// </summary>
    public IEnumerator UnlockRoutine()
    {
        Lock.SetActive(false);
        StartCoroutine(NodeAnimation.Play("Lock Breaking Center"));
        
        Go.addTween(new GoTween(NodeOverlay, 0.3f, new GoTweenConfig().colorProp("color", Color.white)));
        yield return new WaitForSeconds(0.7f);
        Go.addTween(new GoTween(NodeOverlay, 0.3f, new GoTweenConfig().colorProp("color", Color.clear)));
        
        Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.3f);

        yield return new WaitForSeconds(0.3f);
        // This runs last, so SetLocked(false) clears the overlay and turns on the path segments
        // only after the flash is over.
        IsLocked = false;
    }
    public AbstractGoTween UnlockTween()
    {
        // All path segments are hidden first so that each one can grow in during the chain below.
        if (PreviousNode != null)
        {
            foreach (var pathSegment in PreviousNode.OutPathSegments)
            {
                pathSegment.gameObject.SetActive(false);
            }
        }
        foreach (var pathSegment in InPathSegments)
        {
            pathSegment.gameObject.SetActive(false);
        }

        var chain = new GoTweenChain();
        chain.autoRemoveOnComplete = true;

        if (PreviousNode != null)
        {
            for (int i = 0; i < PreviousNode.OutPathSegments.Length; i++)
            {
                var pathSegment = PreviousNode.OutPathSegments[i];
                // The target scale is the segment's current localScale, read now while the chain
                // is built. The begin handler then shrinks it to a quarter, so the tween grows it
                // back to its own size rather than to 1.
                var tween = new GoTween(pathSegment.transform, 0.1f,
                    new GoTweenConfig().scale(pathSegment.transform.localScale).setEaseType(GoEaseType.BackOut));
                // pathSegment is declared inside the loop body, so each handler captures its own
                // segment and not the last one.
                tween.setOnBeginHandler(a =>
                {
                    pathSegment.transform.localScale *= 0.25f;
                    pathSegment.gameObject.SetActive(true);
                });
                // Each segment takes a 0.1s tween plus a 0.1s delay. With two out-segments and
                // three in-segments, the paths take 1.0s before the lock-break flow begins.
                chain.append(tween).appendDelay(0.1f);
            }
        }

        // The previous node's out-segments were appended first, so the path grows from the
        // previous node toward this one.
        for (int i = 0; i < InPathSegments.Length; i++)
        {
            var pathSegment = InPathSegments[i];
            var tween = new GoTween(pathSegment.transform, 0.1f,
                new GoTweenConfig().scale(pathSegment.transform.localScale).setEaseType(GoEaseType.BackOut));
            tween.setOnBeginHandler(a =>
            {
                pathSegment.transform.localScale *= 0.25f;
                pathSegment.gameObject.SetActive(true);
            });
            chain.append(tween).appendDelay(0.1f);
        }
        
        var flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
        flow.setOnBeginHandler(a =>
        {
            Lock.SetActive(false);
            StartCoroutine(NodeAnimation.Play("Lock Breaking Center"));
        });
        var fadeIn = new GoTween(NodeOverlay, 0.3f,
            new GoTweenConfig().colorProp("color", Color.white));
        var fadeOut = new GoTween(NodeOverlay, 0.3f,
            new GoTweenConfig().colorProp("color", Color.clear));
        fadeOut.setOnBeginHandler(a => 
            Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.3f));
        // The overlay turns white over 0.3s, and at 0.7s it fades to clear with a camera shake,
        // the same timing as UnlockRoutine.
        flow.insert(0, fadeIn)
            .insert(0.7f, fadeOut);

        chain.setOnBeginHandler(a =>
        {
            // Re-locking at the start deactivates the paths again. This keeps them hidden until
            // each segment's own begin handler turns it on.
            IsLocked = true;
        });
        chain.setOnCompleteHandler(a =>
        {
            IsLocked = false;
            // When the parent carries a MapCampaignView, that campaign is unlocked along with this
            // node.
            if (transform.parent.GetComponent<MapCampaignView>() != null)
            {
                transform.parent.GetComponent<MapCampaignView>().IsLocked = false;
            }
        });

        chain.append(flow);
        return chain;
    }

    public AbstractGoTween PopInTween()
    {
        var flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
        flow.setOnBeginHandler(a =>
        {
            // Hiding first makes every sprite clear, so the nested FadeInTween starts from an
            // invisible node.
            IsHidden = true;
            Lock.SetActive(false);
            StartCoroutine(NodeAnimation.Play("Nodes Pop Up"));
        });

        var fadeIn = new GoTween(NodeOverlay, 0.2f,
            new GoTweenConfig().colorProp("color", Color.white));
        var fadeOut = new GoTween(NodeOverlay, 0.3f,
            new GoTweenConfig().colorProp("color", Color.clear));
        fadeOut.setOnBeginHandler(
            a => Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.2f));
        // Timeline: the node fades in from 0s, the overlay flashes white from 0.1s, and from 0.5s
        // it fades to clear with a shake. At 0.8s lockFlow shows the lock.
        flow.insert(0, FadeInTween())
            .insert(0.1f, fadeIn)
            .insert(0.5f, fadeOut);

        var lockFlow = new GoTweenFlow();
        lockFlow.autoRemoveOnComplete = true;
        lockFlow.setOnBeginHandler(a =>
        {
            Lock.SetActive(true);
            StartCoroutine(NodeAnimation.Play("1 Node Unlocked Center"));
        });
        
        // Gray and 60% black match the colors SetLocked uses, so setting IsLocked at completion
        // causes no visible jump.
        lockFlow.insert(0f, new GoTween(Lock.GetComponent<tk2dSprite>(), .1f,
            new GoTweenConfig().colorProp("color", Color.gray)));
        lockFlow.insert(0f, new GoTween(NodeOverlay, .1f,
            new GoTweenConfig().colorProp("color", new Color(0, 0, 0, .6f))));
        flow.insert(0.8f, lockFlow);
        
        // The popped-in node ends locked. Its path segments are therefore turned off, along with
        // the previous node's out-segments.
        flow.setOnCompleteHandler(a => IsLocked = true);
        
        return flow;
    }

    public void SetStateBeforeMasteryBronzeToSilver()
    {
        // The full prog03 bar with the bronze star is the starting frame for the bronze-to-silver
        // tween.
        BossProgressionBar.SetSprite("btn_bossNode_prog03");
        BossMasteryIcon.SetSprite("icon_star01");
    }

    public AbstractGoTween MasteryBronzeToSilverTween()
    {
        var flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
        flow.setOnBeginHandler(a => StartCoroutine(NodeAnimation.Play("1-Bronze to Silver")));
        var fadeOut = new GoTween(NodeOverlay, 0.1f,
            new GoTweenConfig().colorProp("color", Color.clear));
        fadeOut.setOnBeginHandler(a => { Mastery = 3; });
        var fadeIn = new GoTween(NodeOverlay, 0.5f,
            new GoTweenConfig().colorProp("color", Color.clear));
        fadeIn.setOnBeginHandler(a => Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.2f));
        // Both overlay tweens end at clear and serve as timed hooks. At 0.55s Mastery becomes 3,
        // which swaps to prog00 with the silver star, and at 1.0s the camera shakes.
        flow.insert(0.55f, fadeOut)
            .insert(1.0f, fadeIn);

        return flow;
    }

    public void SetStateBeforeMasterySilverToGold()
    {
        // The full bar with the silver star is the starting frame for the silver-to-gold tween.
        BossProgressionBar.SetSprite("btn_bossNode_prog03");
        BossMasteryIcon.SetSprite("icon_star02");
    }
    
    public AbstractGoTween MasterySilverToGoldTween()
    {
        var flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
        flow.setOnBeginHandler(a => StartCoroutine(NodeAnimation.Play("2-Silver To Gold")));
        var fadeOut = new GoTween(NodeOverlay, 0.1f,
            new GoTweenConfig().colorProp("color", Color.clear));
        fadeOut.setOnBeginHandler(a => { Mastery = 6; });
        var fadeIn = new GoTween(NodeOverlay, 0.5f, new GoTweenConfig().colorProp("color", Color.clear));
        fadeIn.setOnBeginHandler(a => Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.2f));
        // At 0.55s Mastery becomes 6, giving prog00 with the gold star, and at 1.0s the camera
        // shakes.
        flow.insert(0.55f, fadeOut)
            .insert(1.0f, fadeIn);

        return flow;
    }
    public void SetStateBeforeMasteryGoldComplete()
    {
        // Unlike the other two starting states, this one shows prog02 rather than the full bar,
        // with the gold star.
        BossProgressionBar.SetSprite("btn_bossNode_prog02");
        BossMasteryIcon.SetSprite("icon_star03");
    }
    
    public AbstractGoTween MasteryGoldCompleteTween()
    {
        var flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
        flow.setOnBeginHandler(a =>
        {
            StartCoroutine(NodeAnimation.Play("3-Gold completed"));
        }
            );
        var fadeOut = new GoTween(NodeOverlay, 0.1f, new GoTweenConfig().colorProp("color", Color.clear));
        fadeOut.setOnBeginHandler(a =>
        {
        });
        var fadeIn = new GoTween(NodeOverlay, 0.5f, new GoTweenConfig().colorProp("color", Color.clear));
        fadeIn.setOnBeginHandler(a =>
        {
            Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.2f);
        });
        var complete = new GoTween(NodeOverlay, 0.1f, new GoTweenConfig().colorProp("color", Color.clear));
        complete.setOnBeginHandler(a =>
        {
            Mastery = 9;
        });
        // At 1.0s the camera shakes, and at 1.45s Mastery becomes 9, which brings the complete bar
        // and the yellow frame.
        flow.insert(0.55f, fadeOut).insert(1.0f, fadeIn).insert(1.45f, complete);

        return flow;
    }

    /// <summary>
    /// Only one callback is kept, so a new call replaces the previous one. Passing null makes
    /// OnAction do nothing.
    /// </summary>
    public void SetOnAction(Action<int, int> callback)
    {
        _OnAction = callback;
    }

    public void OnAction()
    {
        if (_OnAction != null)
        {
            // The callback receives the mission ID first and the campaign ID second.
            _OnAction(MissionID, CampaignID);
        }
    }
}
