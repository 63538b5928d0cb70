using System.Collections.Generic;
using CardBabies.Data;
using UnityEngine;
using CardBabies.Utils;
using TMPro;

/// <summary>
/// View for selecting which Leader the player will be starting with.
/// </summary>
public class LeaderSelectView : MonoBehaviour
{
    #region Inspector Accessible
    public List<GameObject> Leaders;
    public GameObject OKButton;
    public GameObject SkipButton;
    #endregion
    
    /// <summary>
    /// -1 means nothing is selected yet; the OK button stays hidden until a leader is picked, so
    /// confirm runs with a valid index.
    /// </summary>
    private int selectedLeaderIndex = -1;
    
    /// <summary>
    /// Sets the leader names and images. Hides the OK and skip buttons.
    /// </summary>
    private void Awake()
    {
        // Off screen to the left, we need to give it a smidge of extra distance because camera.
        transform.localPosition = new Vector3(-15, transform.localPosition.y, transform.localPosition.z);

        // Both buttons stay hidden until SelectLeader runs, which keeps ConfirmAndClose from
        // indexing with -1.
        OKButton.SetActive(false);
        SkipButton.SetActive(false);

        // One way to handle loading starter packs from the DB
        for (int idx = 0; idx < Leaders.Count; idx++)
        {
            // Get starter packs based on starter pack id
            ServiceStarterPackData starterPackData = Managers.Initialization.LastResponse.StarterPacks[idx];
            // Leaders are matched to StarterPacks by position, so StarterPacks needs at least as
            // many entries as Leaders or this throws.
            string commanderId = starterPackData.CommanderId;

            // Get card to assign as commander
            Card cardModelCommander = Managers.Card.GetCardByID(commanderId.ToInt());
            
            // The object name is set to the index, and SelectLeader parses it back from the
            // clicked item's name.
            setLeaderPortrait(Leaders[idx], cardModelCommander, idx);
        }
    }
    
    /// <summary>
    /// Set the leader portrait
    /// </summary>
    /// <param name="LeaderImage">Leader image object.</param>
    /// <param name="LeaderModel">Card.  Works for any card type, but should use a card mostly.</param>
    /// <param name="index">Index of the sprite set.</param>
    private void setLeaderPortrait(GameObject LeaderImage, Card LeaderModel, int index)
    {
        // set index and event
        LeaderImage.name = index.ToString();
        
        Transform graphics = LeaderImage.transform.FindChild("Graphics");
        
        tk2dSprite sprite = graphics.FindChild("Portrait").GetComponent<tk2dSprite>();
        ScreenUtil.SetSprite(sprite, LeaderModel.LeaderPicture, LeaderModel.BundleID, "LeadersBosses");
        
        TextMeshPro name = graphics.FindChild("NameFrame").FindChild("Name").GetComponent<TextMeshPro>();
        name.SetText(LeaderModel.Name, 0f);
    }

    /// <summary>
    /// Handler for the player selecting a leader.
    /// </summary>
    public void SelectLeader(tk2dUIItem item)
    {
        // Relies on the name set in setLeaderPortrait; renaming the leader objects in the scene
        // breaks the lookup.
        int index = item.name.ToInt();

        // Reset last selected
        if (selectedLeaderIndex != -1)
        {
            // Only the previous pick is reset to blue, so at most one frame is yellow at a time.
            Leaders[selectedLeaderIndex].transform.FindChild("Graphics").FindChild("Frame").GetComponent<tk2dSprite>().SetSprite("leaderCard_hud_frame_blue");
        }

        // Select new Leader
        selectedLeaderIndex = index;
        Leaders[selectedLeaderIndex].transform.FindChild("Graphics").FindChild("Frame").GetComponent<tk2dSprite>().SetSprite("leaderCard_hud_frame_yellow");

        // Show the OK button
        OKButton.SetActive(true);

        // The skip path exists only in dev builds.
        if (AppInfo.DevMode)
        {
            SkipButton.SetActive(true);
        }
    }

    /// <summary>
    /// This view slides onto the screen.
    /// </summary>
    public void Show()
    {
        ScreenUtil.SetSortingLayer(gameObject, "TutorialMessage", true);

        GoTweenChain fadeInChain = new GoTweenChain();
        fadeInChain.autoRemoveOnComplete = true;
        // Relative moves: +16 brings it in from -15 and overshoots to x = 1, then -1 settles it at
        // 0.
        fadeInChain.append(new GoTween(transform, 0.5f, new GoTweenConfig().localPosition(new Vector3(16f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn)));
        fadeInChain.append(new GoTween(transform, 0.1f, new GoTweenConfig().localPosition(new Vector3(-1f, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
        fadeInChain.play();
    }

    /// <summary>
    /// This closes the view and sets the selected leader as active.
    /// </summary>
    public void ConfirmAndClose(tk2dUIItem item)
    {
        // Set starting pack
        int StarterPackIdSelected = Managers.Initialization.LastResponse.StarterPacks[selectedLeaderIndex].PackID;
        // The server call and the close animation run in parallel; the tutorial advances on the
        // tween, not on the response.
        Managers.Player.SetTutorialStarterPack(StarterPackIdSelected, response =>
        {
            if (response.Response.Result)
            {
                Managers.Achievement.recordLeaderChosen();

                // Update Deck Picker
                Managers.Deck.SetStartingCommander(Managers.Deck.CurrentDeckCommander.CardID);
            }
        });

        // Animated close
        GoTweenChain fadeOutChain = new GoTweenChain();
        fadeOutChain.autoRemoveOnComplete = true;

        fadeOutChain.setOnCompleteHandler(a =>
        {
            // Advances the tutorial after the slide-out, whatever the server answered.
            Managers.Tutorial.EventTriggered("leaderSelected");
            gameObject.SetActive(false);
        });

        // Relative moves: nudge right by 1, then 16 left, off screen on the left.
        fadeOutChain.append(new GoTween(transform, 0.1f, new GoTweenConfig().localPosition(new Vector3(1f, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
        fadeOutChain.append(new GoTween(transform, 0.25f, new GoTweenConfig().localPosition(new Vector3(-16f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn)));
        fadeOutChain.play();
    }
    
    /// <summary>
    /// This closes the view and ends the tutorial. Leaves leader as is.
    /// </summary>
    public void ConfirmAndSkip(tk2dUIItem item)
    {
        // Set starting leader
        int StarterPackIdSelected = Managers.Initialization.LastResponse.StarterPacks[selectedLeaderIndex].PackID;
        Managers.Player.SetTutorialStarterPack(StarterPackIdSelected, response =>
        {
            if (response.Response.Result)
            {
                Managers.Achievement.recordLeaderChosen();
            }
        });

        // Skip
        Managers.Player.TutorialSetting = 1;
        Managers.Player.SkipTutorial(null);

        // Animated close
        GoTweenChain fadeOutChain = new GoTweenChain();
        fadeOutChain.autoRemoveOnComplete = true;
        
        fadeOutChain.setOnCompleteHandler(a =>
        {
            gameObject.SetActive(false);
            Managers.Popup.Message("Tutorial disabled. Please restart the client.", null, null, 0f);
        });
        
        fadeOutChain.append(new GoTween(transform, 0.1f, new GoTweenConfig().localPosition(new Vector3(1f, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
        fadeOutChain.append(new GoTween(transform, 0.25f, new GoTweenConfig().localPosition(new Vector3(-16f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn)));
        fadeOutChain.play();
    }
}
