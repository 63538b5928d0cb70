/*
 * Keeps the player's achievement list from API responses, tracks which achievements and progress
 * changes the player has seen through PlayerPrefs flags, and drives the achievement dialogs and
 * completion popups. OnAPIResponse replaces the list and the lookup dictionary, broadcasts
 * ACHIEVEMENTS_UPDATED and may start ShowCompletedAchievements. The query methods read the list or
 * dictionary built there, so they need a user_achievements response first. Tutorial messages pause
 * the completion loop, and a scene load stops it and resets its flags. Separately, the record
 * methods report percentage progress and leaderboard scores to Unity's Social API for an
 * authenticated local user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Object = UnityEngine.Object;

public class AchievementManager : GameManager
{
    private const string ACHIEVEMENT_CHAPTER_1 = "CgkI9oeataoUEAIQBA";
    private const string ACHIEVEMENT_CHAPTER_5 = "CgkI9oeataoUEAIQBQ";
    private const string ACHIEVEMENT_CHAPTER_10 = "CgkI9oeataoUEAIQBg";
    private const string ACHIEVEMENT_CHAPTER_15 = "CgkI9oeataoUEAIQBw";
    private const string ACHIEVEMENT_CHAPTER_20 = "CgkI9oeataoUEAIQCA";
    private const string ACHIEVEMENT_CHAPTER_25 = "CgkI9oeataoUEAIQCQ";
    private const string ACHIEVEMENT_PVP_RANK_1 = "CgkI9oeataoUEAIQCw";
    private const string ACHIEVEMENT_PVP_RANK_5 = "CgkI9oeataoUEAIQEg";
    private const string ACHIEVEMENT_PVP_RANK_10 = "CgkI9oeataoUEAIQEw";
    private const string ACHIEVEMENT_PVP_RANK_15 = "CgkI9oeataoUEAIQFA";
    private const string ACHIEVEMENT_COMBO_RESEARCH_1 = "CgkI9oeataoUEAIQCg";
    private const string ACHIEVEMENT_COMBO_RESEARCH_100 = "CgkI9oeataoUEAIQEQ";
    private const string ACHIEVEMENT_COMBO_RESEARCH_150 = "CgkI9oeataoUEAIQEA";
    private const string ACHIEVEMENT_UPGRADE = "CgkI9oeataoUEAIQDg";
    private const string ACHIEVEMENT_UPGRADE_LV5 = "CgkI9oeataoUEAIQFw";
    private const string ACHIEVEMENT_FUSION_LV1 = "CgkI9oeataoUEAIQDQ";
    private const string ACHIEVEMENT_FUSION_LV2 = "CgkI9oeataoUEAIQFQ";
    private const string ACHIEVEMENT_LEADER_CHOSEN = "CgkI9oeataoUEAIQAw";
    private const string ACHIEVEMENT_GUILD_JOINED = "CgkI9oeataoUEAIQDA";

    private const string LEADERBOARD_PVE_LEVEL = "CgkI9oeataoUEAIQAQ";
    private const string LEADERBOARD_PVP_WINS = "CgkI9oeataoUEAIQAg";

    /// <summary>
    /// Achievements in display order, replaced wholesale by each user_achievements response; the
    /// same objects are indexed by AchievementID in dict.
    /// </summary>
    private List<ServiceAchievementData> achievements;
    private Dictionary<int, ServiceAchievementData> dict;
    private List<ServiceAchievementData> completed;
    /// <summary>
    /// Achievement ID requested by the server through show_achievement; zero means nothing is
    /// pending, and CheckAchievementToShow consumes it once.
    /// </summary>
    private int achievementToDisplay;
    /// <summary>
    /// _paused is set while a tutorial is active and holds ShowCompletedAchievements before its
    /// first popup; _showing keeps a second copy of that coroutine from running at the same time.
    /// </summary>
    private bool _paused;
    private bool _showing;
    private bool _autoShowCompleted;

    public bool AutoShowCompleted
    {
        get { return _autoShowCompleted; }
        // Turning auto-show on starts the completion loop at once; turning it off only stops
        // future AutoShow calls and does not stop a loop that is already running.
        set {
            _autoShowCompleted = value;
            if (value)
            {
                StartCoroutine(ShowCompletedAchievements());
            }
        }
    }

    public override void Startup()
    {
        Messenger.AddListener("SCENE_READY", OnSceneReady);
        Messenger.AddListener("TUTORIAL_ACTIVATED", Pause);
        Messenger.AddListener("TUTORIAL_DEACTIVATED", Resume);
        // Other code can open the quests popup by broadcasting DISPLAY_ACHIEVEMENTS_POPUP with a
        // quest ID.
        Messenger<int>.AddListener("DISPLAY_ACHIEVEMENTS_POPUP", ShowQuestsPopup);
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        Messenger.RemoveListener("SCENE_READY", OnSceneReady);
        Messenger.RemoveListener("TUTORIAL_ACTIVATED", Pause);
        Messenger.RemoveListener("TUTORIAL_DEACTIVATED", Resume);
        Messenger<int>.RemoveListener("DISPLAY_ACHIEVEMENTS_POPUP", ShowQuestsPopup);
        _status = TManagerStatus.Shutdown;
    }

    void OnLevelWasLoaded() {
        // Stopping the coroutines can leave _showing true mid-loop, so both flags are reset here;
        // otherwise no later ShowCompletedAchievements call would get past its guard.
        StopAllCoroutines();
        _paused = false;
        _showing = false;
        // Sets the field, not the property, so a scene load only enables auto-show for the next
        // AutoShow call without starting the loop itself; the NONE and Intro screens keep it off.
        _autoShowCompleted = Managers.Screen.CurrentScreen != TScreen.NONE && Managers.Screen.CurrentScreen != TScreen.Intro;
    }

    void OnSceneReady() {
        AutoShow();
    }

    void Pause() {
        _paused = true;
    }

    /// <summary>
    /// Leaving a tutorial may immediately show completions that arrived while it was active.
    /// </summary>
    void Resume() {
        _paused = false;
        AutoShow();
    }

    public override void OnAPIResponse(JSONObject json)
    {
        
        if (json.HasField("completed_achievements")) {
            completed = json.ToJSONList<ServiceAchievementData>("completed_achievements");            
        }

        if (json.HasField("user_achievements")) {
            achievements = json.ToJSONList<ServiceAchievementData>("user_achievements");

            //sort for display
            achievements = achievements.OrderBy(x => (x.Order * 10000 + x.ID)).ToList();

            if (dict == null)
            {
                dict = new Dictionary<int, ServiceAchievementData>();
            }
            else
            {
                dict.Clear();
            }
            foreach (ServiceAchievementData item in achievements)
            {
                // Dictionary.Add throws on a repeated AchievementID, which would stop the rest of
                // this response from being processed.
                dict.Add(item.AchievementID, item);
            }

            // Broadcast only after dict is rebuilt, so listeners that call GetAchievement see the
            // new data.
            Messenger.Broadcast("ACHIEVEMENTS_UPDATED");
            DisplayUnseenAchievements();

            AutoShow();
        }
        
        //Check if we need to display an achievement
        if( json.HasField("show_achievement") ) {
            achievementToDisplay = json.ToJSONInt("show_achievement");
        }

    }

    public ServiceAchievementData GetAchievement(int AchievementID)
    {
        ServiceAchievementData data = null;
        // TryGetValue leaves data null for an unknown ID, so callers get null rather than an
        // exception.
        dict.TryGetValue(AchievementID, out data);
        return data;
    }

    public List<ServiceAchievementData> GetAllAchievements()
    {
        // Returns a new list so callers can sort or filter it without changing the display order
        // kept here; the achievement objects themselves are shared.
        return new List<ServiceAchievementData>(achievements);
    }

    public List<ServiceAchievementData> GetFinishedAchievements()
    {
        // Uses exact equality, so an achievement counts as finished only when Progress equals
        // MaxProgress.
        return achievements.FindAll (x => x.Progress == x.MaxProgress);
    }

    public bool IsUnseenAchievement(int AchievementID)
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so an achievement stays unseen until
        // MarkSeenAchievement or MarkSeenAllAchievements stores 1 under its ach_ key.
        return PlayerPrefs.GetInt("ach_" + AchievementID) == 0;
    }

    public void MarkSeenAchievement(int AchievementID)
    {
        PlayerPrefs.SetInt("ach_" + AchievementID, 1);
        Messenger.Broadcast("ACHIEVEMENTS_UPDATED");  
    }

    public void MarkSeenAllAchievements()
    {
        foreach (ServiceAchievementData data in achievements)
        {
            PlayerPrefs.SetInt("ach_" + data.AchievementID, 1);
        }
        Messenger.Broadcast("ACHIEVEMENTS_UPDATED");
    }

    public int UnseenAchievementCount()
    {
        int count = 0;
        foreach (ServiceAchievementData data in achievements)
        {
            count += IsUnseenAchievement(data.AchievementID) ? 1 : 0;
        }
        return count;
    }

    public bool IsNewAchievement(int AchievementID)
    {
        // Uses its own old_ach_ key, independent of the ach_ seen flag, so an achievement can be
        // seen but still new, or the reverse.
        return PlayerPrefs.GetInt("old_ach_" + AchievementID) == 0;
    }

    public void MarkOldAchievement(int AchievementID)
    {
        PlayerPrefs.SetInt("old_ach_" + AchievementID, 1);
        Messenger.Broadcast("ACHIEVEMENTS_UPDATED");
    }

    public void CompleteAchievement(int AchievementID, Action<CompleteAchievementResponse> callback)    
    {
        // The server call runs as a coroutine on this manager; the callback receives its response,
        // and the local list is not changed here.
        StartCoroutine(Service.CompleteAchievement(AchievementID, callback));        
    }

    public void SetProgressCheckpointForAllAchievements()
    {        
        foreach (ServiceAchievementData data in achievements)
        {
            // Stores the current progress as the baseline that GetPreviousProgressForAchievement
            // compares against, which clears every pending progress notification.
            PlayerPrefs.SetInt("ach_progress_" + data.AchievementID, data.Progress);
        }
        Messenger.Broadcast("ACHIEVEMENTS_UPDATED");
    }

    public int GetNextAchievementID() {
        foreach (ServiceAchievementData data in achievements) {
            // Returns the first unfinished achievement in display order, or 0 when all are
            // finished or the list is empty.
            if (data.Progress < data.MaxProgress) {
                return data.AchievementID; 
            }
        }
        return 0;
    }

    public int GetPreviousProgressForAchievement(int AchievementID)
    {
        // -1 marks that no checkpoint was ever saved for this ID.
        int progress = PlayerPrefs.GetInt("ach_progress_" + AchievementID, -1);
        if (progress == -1)
        {
            //current progres is probably OK as the existing checkpoint
            ServiceAchievementData data = GetAchievement(AchievementID);
            if (data != null)
            {
                // Falling back to the current progress means an achievement without a checkpoint
                // never reports unseen progress.
                progress = data.Progress;
            }
            else
            {
                progress = 0;
            }
        }
        return progress;
    }

    public bool IsUnseenProgress(int AchievementID)
    {
        if (IsUnseenAchievement(AchievementID))
        {
            //it's a brand new achievement so we just want the unseen notification, not the progress notification.
            return false;
        }

        ServiceAchievementData data = GetAchievement(AchievementID);
        if (data != null)
        {
            // Example: a checkpoint of 3 and a current Progress of 5 report unseen progress until
            // SetProgressCheckpointForAllAchievements stores 5.
            return GetAchievement(AchievementID).Progress != GetPreviousProgressForAchievement(AchievementID);
        }

        return false;
    }

    public int UnseenProgressCount()
    {
        int count = 0;
        foreach (ServiceAchievementData data in achievements)
        {
            count += IsUnseenProgress(data.AchievementID) ? 1 : 0;
        }
        return count;
    }

    bool HasDisplayedDialog(int achievement_id, string trigger) {
        // Each achievement and trigger pair has its own flag, so a dialog plays only once per
        // device for that trigger.
        return PlayerPrefs.GetInt("questDialog." + achievement_id + "." + trigger, 0) > 0;
    }

    void SetDisplayedDialog(int achievement_id, string trigger) {
        PlayerPrefs.SetInt("questDialog." + achievement_id + "." + trigger, 1);
    }

    public void HandleDialogTrigger(string trigger) {
        foreach (ServiceAchievementData data in achievements) {
           // Stops after the first achievement, in display order, whose dialog is shown or queued,
           // so one trigger shows at most one dialog.
           if (DisplayDialog(data.AchievementID, trigger)) {
               return;
           }
        }
    }

    public bool DisplayDialog(int achievement_id, string trigger, Action postDialogAction = null) {

        ServiceAchievementData achievement = GetAchievement(achievement_id);

        if (achievement == null || achievement.SpeechList == null || achievement.SpeechList.Count <= 0)
        {
            return false;
        }

        if (HasDisplayedDialog(achievement_id, trigger)) {
            return false;
        }

        // Only the first speech entry matching the trigger is used.
        ServiceSpeechData speech = achievement.SpeechList.Find(x => x.Trigger == trigger);
        if (speech == null) {
            return false;
        }

        {
            CharacterSpeechPopup popup = Managers.Popup.Load<CharacterSpeechPopup>().Init(speech.Lines);            

            if (speech.DisplayQuest > 0) {
                popup.SetQuestData(achievement);
            }

            if (postDialogAction != null) {
                popup.setOnHide((Popup) => {
                    postDialogAction();
                });
            }

            // The shown flag is saved when the popup actually appears, not when it is queued, so a
            // queued dialog that never shows can be offered again.
            popup.setOnShow((Popup) => {
                SetDisplayedDialog(achievement_id, trigger);
            });

            popup.ShowOrQueue();
        }
        // True means a popup was shown or queued, not that the player has read it.
        return true;
    }

    public void ShowQuestsPopup(int questID = 0)
    {        
        QuestsPopup popup = Managers.Popup.Load<QuestsPopup>().Init(questID);
        popup.Show();
    }

    void DisplayUnseenAchievements() {
        if (Status != TManagerStatus.Started) {
            return;
        }
    }

    public void CheckAchievementToShow() 
    {
        if( achievementToDisplay > 0 ) {
            Messenger<int>.Broadcast("DISPLAY_ACHIEVEMENT_DETAILS", achievementToDisplay);
            achievementToDisplay = 0;
        }
    }

    

    void AutoShow() {
        if (_autoShowCompleted)
        {
            StartCoroutine(ShowCompletedAchievements());
        }
    }

    public IEnumerator ShowCompletedAchievements() {
        // No completion popups are shown in the BootLoader scene.
        if (SceneManager.GetActiveScene().name == "BootLoader") {
            yield break;
        }

        // A second start while a loop is running ends here; the running loop picks up any new
        // completions on its next pass.
        if (_showing) {
            yield break;
        }

        _showing = true;

        // The pause is checked only before the first popup; a tutorial starting mid-loop does not
        // hold back later popups.
        while (_paused) {
            yield return null;
        }

        ServiceAchievementData completed = null;
        do { 
            // Reads the finished list again on every pass, so completions delivered by later
            // responses are shown too; the loop ends only once no achievement in the current list
            // has Progress equal to MaxProgress.
            completed = Managers.Achievement.GetFinishedAchievements().ElementAtOrDefault(0);

            if (completed != null) {
                bool done = false;
                // The end dialog, if one exists and has not been shown before, is queued ahead of
                // the completion popup.
                DisplayDialog(completed.AchievementID, "end");

                QuestCompletePopup popup = Managers.Popup.Load<QuestCompletePopup>().Init(completed);                                
                popup.setOnAfterRewards((QuestCompletePopup x) => {
                    done = true;
                });
                popup.ShowOrQueue();

                
                // Waits until the popup reports that its rewards are done before picking the next
                // completed achievement.
                while (!done) {
                    // Wait for user input
                    yield return null;
                }

            }
        } while (completed != null);

        _showing = false;
    }

    public void recordChapterComplete(int numCompleted) {
        // Progress is a percentage: with numCompleted 3, chapter 1 gets 300, chapter 5 gets 60 and
        // chapter 10 gets 30; values above 100 are passed on unchanged.
        recordProgress(ACHIEVEMENT_CHAPTER_1, 100f * numCompleted);
        recordProgress(ACHIEVEMENT_CHAPTER_5, 100f * (numCompleted / 5f));
        recordProgress(ACHIEVEMENT_CHAPTER_10, 100f * (numCompleted / 10f));
        recordProgress(ACHIEVEMENT_CHAPTER_15, 100f * (numCompleted / 15f));
        recordProgress(ACHIEVEMENT_CHAPTER_20, 100f * (numCompleted / 20f));
        recordProgress(ACHIEVEMENT_CHAPTER_25, 100f * (numCompleted / 25f));
    }

    public void recordPvPRank(int numCompleted) {
        // Same percentage scheme as the chapter achievements, with thresholds of 1, 5, 10 and 15.
        recordProgress(ACHIEVEMENT_PVP_RANK_1, 100f * numCompleted);
        recordProgress(ACHIEVEMENT_PVP_RANK_5, 100f * (numCompleted / 5f));
        recordProgress(ACHIEVEMENT_PVP_RANK_10, 100f * (numCompleted / 10f));
        recordProgress(ACHIEVEMENT_PVP_RANK_15, 100f * (numCompleted / 15f));
    }
    public void recordComboResearch(int numCompleted) {
        recordProgress(ACHIEVEMENT_COMBO_RESEARCH_1, 100f * numCompleted);
        // With numCompleted 30, the 100 threshold gets 30 and the 150 threshold gets 20.
        recordProgress(ACHIEVEMENT_COMBO_RESEARCH_100, 100f * (numCompleted / 100f));
        recordProgress(ACHIEVEMENT_COMBO_RESEARCH_150, 100f * (numCompleted / 150f));
    }

    public void recordCardUpgrade(int level) {
        recordProgress(ACHIEVEMENT_UPGRADE, 100f);
        // Any upgrade completes the first achievement; level 3 gives 60 percent toward the level 5
        // one.
        recordProgress(ACHIEVEMENT_UPGRADE_LV5, 100f * (level / 5f));
    }

    public void recordFusion(int level) {
        // Only fusion levels 1 and 2 have achievements; other levels report nothing.
        switch (level) {
            case 1:
                recordProgress(ACHIEVEMENT_FUSION_LV1, 100f);
                break;
            case 2:
                recordProgress(ACHIEVEMENT_FUSION_LV2, 100f);
                break;
        }
    }
    public void recordLeaderChosen() {
        recordProgress(ACHIEVEMENT_LEADER_CHOSEN, 100f);
    }

    public void recordGuildJoined() {
        recordProgress(ACHIEVEMENT_GUILD_JOINED, 100f);
    }

    void recordProgress(string id, float progress) {
        Debug.Log("Attempting to record progress id=" + id + " progress=" + progress);
        // Reports only for an authenticated local user with a non-empty ID; otherwise the attempt
        // is logged and dropped, and the callback's result is only logged.
        if (Social.localUser != null && Social.localUser.authenticated && !string.IsNullOrEmpty(id)) {
            Social.ReportProgress(id, (double) progress, (bool success) =>
            {
                Debug.Log("Record progress id=" + id + " progress=" + progress + " success=" + success);
            });
        }
    }
    public void recordPveLeaderboard(int levelsCompleted) {
        recordScore(LEADERBOARD_PVE_LEVEL, levelsCompleted);
    }

    public void recordPvpLeaderboard(int wins) {
        recordScore(LEADERBOARD_PVP_WINS, wins);
    }

    void recordScore(string id, int score) {
        Debug.Log("Attempting to record score id=" + id + " score=" + score);
        // Same conditions as recordProgress; the raw integer is sent as the leaderboard score.
        if (Social.localUser != null && Social.localUser.authenticated && !string.IsNullOrEmpty(id)) {
            Social.ReportScore(score, id, success => {
                Debug.Log("Record score id=" + id + " score=" + score + " success=" + success);
            });
        }
    }
}
