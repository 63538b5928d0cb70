/*
 * Presents one campaign island on the map: it swaps in a terrain prefab loaded from an asset
 * bundle, fills the mission nodes, shows a locked or unlocked look and builds the unlock tween
 * sequence. Initialize(Campaign) stores the campaign, starts the terrain load, hides every node
 * and then lets ShowNodes fill them from the campaign's missions. The lock state lives in
 * _isLocked and is applied again once a loaded terrain replaces the old one. UnlockTween returns a
 * flow that the caller has to start.
 */
using UnityEngine;
using CardBabies;
using CardBabies.Data;
using CardBabies.Utils;
using Synodex;

public class MapCampaignView : MonoBehaviour {
    public Campaign campaign {get; private set;}
    /// <summary>
    /// Stays 0 when Initialize gets a null campaign, and ShowNodes then leaves every node hidden.
    /// </summary>
    public int CampaignID {get; private set;}

    public Transform Island;
    public Transform Terrain;
    public MapNodeView[] Nodes;

    public SkeletonAnimation UnlockAnimation;
    /// <summary>
    /// The setter goes through SetLocked, so the shader, color and animation always follow the
    /// flag.
    /// </summary>
    public bool IsLocked {
        get {
            return _isLocked;
        }
        set {
            SetLocked(value);
        }
    }

    private bool _isLocked = false;

    private int _bundleID = 0;
    private string _TerrainImage;

    /// <summary>
    /// Queried again on every access and includes inactive children, so each loop and each tween
    /// handler sees the island's current sprites.
    /// </summary>
    private tk2dSprite[] islandSprites {
        get {
            return Island.GetComponentsInChildren<tk2dSprite>(true);
        }
    }

    private Animator[] islandAnimators {
        get {
            return Island.GetComponentsInChildren<Animator>(true);
        }
    }

    public void Initialize(Campaign c) {
        campaign = c;
        
        CampaignID = c == null ? 0 : campaign.ID;
        // A null campaign clears campaign and ID but leaves the terrain and nodes as they are.
        if(campaign == null) {
            return;
        }

        Initialize(c.TerrainImage, c.BundleID);
        ShowNodes();
    }

    public void Initialize(string TerrainImage, int BundleID = 0) {
        // These fields record the latest request, and the callback compares against them. If a
        // second Initialize changes the name or bundle before the first load returns, the first
        // asset is destroyed and not used.
        _TerrainImage = TerrainImage;
        _bundleID = BundleID;

        // An empty name or a bundle ID of 0 or less skips loading and keeps the current Terrain.
        if(!string.IsNullOrEmpty(TerrainImage) && BundleID > 0) {
            Managers.Assets.loadAsset<GameObject>(TerrainImage, BundleID, new AssetBundleWrapper.CallbackAsset<GameObject>(
                (assetName, asset) => {
                    if (asset != null && Terrain != null && assetName == _TerrainImage && BundleID == _bundleID) {
                        asset.transform.SetParent(Terrain.parent, false);
                        Destroy(Terrain.gameObject);
                        Terrain = asset.transform;
                        // Sprites and animation state are set again for the lock state after the
                        // swap.
                        SetLocked(_isLocked);
                    } else {
                        Destroy(asset);
                    }
                }
            ));
        }

        // Nodes are hidden at once, whether or not a load started.
        HideNodes();
    }

    public void ShowNodes() {
        int i = 0;

        if(CampaignID > 0) {
            // Nodes are filled in mission order and only the first is marked as the first mission.
            // The loop stops when Nodes runs out, so extra missions get no node. With 5 nodes and
            // 3 missions, nodes 0 to 2 are shown and nodes 3 and 4 are hidden by the loop below.
            foreach(Mission mission in Managers.Mission.CampaignMissions(CampaignID)) {
                Nodes[i].gameObject.SetActive(true);
                Nodes[i].CampaignID = CampaignID;
                Nodes[i].MissionID = mission.ID;
                Nodes[i].IsFirstMissionInCampaign = i == 0;

                Card commander = Managers.Card.GetCardByID(mission.CommanderID);
                ScreenUtil.SetSprite(Nodes[i].Portrait, commander.LeaderPictureNode, commander.BundleID, "LeadersBosses");

                i++;

                if(i >= Nodes.Length)
                    break;
            }
        }

        for (int j = i; j < Nodes.Length; j++) {
            Nodes[j].gameObject.SetActive(false);
        }
    }

    public void HideNodes() {
        for(int i = 0; i < Nodes.Length; i++)
            Nodes[i].gameObject.SetActive(false);
    }

    public void HighlightMission(int missionID) {
        foreach (var node in Nodes) {
            // Every node whose MissionID differs is unhighlighted, hidden ones included.
            node.IsHighlighted = node.MissionID == missionID;
        }
    }

    public void UnhighlightAllMissions() {
        foreach (var node in Nodes) {
            node.IsHighlighted = false;
        }
    }

    public void PlayAnimation() {
        foreach (Animator animator in islandAnimators) {
            animator.enabled = true;
        }

        // Only sprites that have a tk2dSpriteAnimator with a default clip are played.
        foreach (tk2dSprite sprite in islandSprites) {
            if(sprite.GetComponent<tk2dSpriteAnimator>() == null)
                continue;

            if(sprite.GetComponent<tk2dSpriteAnimator>().DefaultClip == null)
                continue;

            sprite.GetComponent<tk2dSpriteAnimator>().Play();
        }
    }

    public void StopAnimation() {
        foreach (Animator animator in islandAnimators) {
            animator.enabled = false;
        }

        foreach (tk2dSprite sprite in islandSprites) {
            if(sprite.GetComponent<tk2dSpriteAnimator>() == null)
                continue;

            sprite.GetComponent<tk2dSpriteAnimator>().Stop();
        }
    }

    public AbstractGoTween UnlockTween() {
        // Before the flow runs, the sprites turn gray, the nodes are hidden and the animation
        // stops. Timeline: the island animation plays at the start, an additive flash begins at
        // 0.3s, a camera shake and a 0.2s fade to clear begin at 1.3s, and the nodes pop in from
        // 1.6s.
        GoTweenFlow flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;

        foreach(tk2dSprite sprite in islandSprites) {
            sprite.color = Color.gray;
            ScreenUtil.SetBlendShader(sprite.GetComponent<MeshRenderer>());
        }
        foreach(MapNodeView node in Nodes) {
            node.IsHidden = true;
        }

        StopAnimation();
        flow.setOnBeginHandler(delegate(AbstractGoTween a) {
            if(UnlockAnimation != null) {
                StartCoroutine(ScreenUtil.Play(UnlockAnimation, "Campaign Anlock Animation Island Only"));
            }
        });

        GoTweenFlow fadeIn = new GoTweenFlow();
        fadeIn.autoRemoveOnComplete = true;
        fadeIn.setOnBeginHandler(delegate(AbstractGoTween a) {
            foreach(tk2dSprite sprite in islandSprites) {
                sprite.color = Color.clear;
                ScreenUtil.SetAdditiveShader(sprite.GetComponent<MeshRenderer>());
            }
        });
        foreach(tk2dSprite sprite in islandSprites) {
            fadeIn.insert(0f, new GoTween(sprite, 0.15f, new GoTweenConfig()
                .colorProp("color", new Color(1f, 1f, 1f, 0f), false)
            ));
        }
        flow.insert(0.3f, fadeIn);

        GoTweenFlow fadeOut = new GoTweenFlow();
        fadeOut.autoRemoveOnComplete = true;
        fadeOut.setOnBeginHandler(delegate(AbstractGoTween a) {
            // Needs Camera.main to exist and to carry a CameraShake component.
            Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.3f);
        });
        foreach(tk2dSprite sprite in islandSprites) {
            fadeOut.insert(0f, new GoTween(sprite, 0.2f, new GoTweenConfig()
                .colorProp("color", Color.clear, false)
            ));
        }
        flow.insert(1.3f, fadeOut);

        // Insert node tweens
        for(int i = 0; i < Nodes.Length; i++) {
            float delay = 0;
            // Nodes 0, 1 and 2 pop in at 1.8s, 1.6s and 1.7s. Any later node gets no delay and
            // pops in at 1.6s.
            switch(i) {
                case 0:
                    delay = 0.2f;
                    break;
                case 1:
                    delay = 0;
                    break;
                case 2:
                    delay = 0.1f;
                    break;
            }

            flow.insert(1.6f + delay, Nodes[i].PopInTween());
        }

        return flow;
    }

    private void SetLocked(bool locked) {
        _isLocked = locked;

        // Both branches restore the blend shader, which undoes the additive shader set by
        // UnlockTween. Locked means gray and stopped, unlocked means white and playing.
        if(locked) {
            foreach(tk2dSprite sprite in islandSprites) {
                ScreenUtil.SetBlendShader(sprite.GetComponent<MeshRenderer>());
                sprite.color = Color.gray;
            }

            StopAnimation();
        } else {
            foreach(tk2dSprite sprite in islandSprites) {
                ScreenUtil.SetBlendShader(sprite.GetComponent<MeshRenderer>());
                sprite.color = Color.white;
            }

            PlayAnimation();
        }
    }
}
