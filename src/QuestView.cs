/*
 * Fills a quest card prefab from a ServiceAchievementData: icon, lock and checkmark, texts,
 * progress bar, new-quest marker and reward icons placed in the Rewards slots. InstantiateView
 * loads the prefab and calls initialize; the int overload first looks the data up through the
 * achievement manager. The data is kept in _questData so AnimateProgress can later tween the bar
 * from whatever value initialize set to the current progress. ShowInfo records a one-time
 * analytics click and then passes questID to the callback given to SetOnShowInfo.
 */
using CardBabies.Data;
using CardBabies.Utils;
using TMPro;
using UnityEngine;

public class QuestView : MonoBehaviour
{
    public GameObject CardPrefab;
    public GameObject PackPrefab;
    public GameObject XPPrefab;
    public GameObject InkPrefab;
    public GameObject SoftCurrencyPrefab;
    public tk2dSlicedSprite Frame;
    public tk2dSlicedSprite SubQuestIndicator;
    public tk2dSprite Icon;
    public GameObject Lock;
    public GameObject Checkmark;
    public TextMeshPro TitleText;
    public TextMeshPro DescriptionText;
    public tk2dUIProgressBar Progress;
    public GameObject NewQuestIcon;
    public GameObject[] Rewards;

    CardViewFull cardReward = null;
    System.Action<int> _OnShowInfo;
    ServiceAchievementData _questData;

    public int questID { get; private set; }
    public ServiceAchievementData model { get; private set; }
    public bool isNewQuest { get; private set; }

    public static QuestView InstantiateView(ServiceAchievementData data)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Quest")) as GameObject;
        QuestView questView =  go.GetComponent<QuestView>();
        questView.initialize(data, false);
        return questView;
    }

    public void initialize(int QuestID)
    {
        this.initialize(Managers.Achievement.GetAchievement(QuestID), false);
    }

    public void initialize(ServiceAchievementData data, bool showPreviousProgress = false)
    {
        _questData = data;
        // set icon
        ScreenUtil.SetSprite(Icon, data.Icon, data.BundleID, "Icons");

        // Locked quests tint the icon gray, and the lock object is shown only when it is assigned.
        Icon.color = data.IsLocked ? Color.gray : Color.white;

        // lock
        if (Lock != null)
            Lock.SetActive(data.IsLocked);

        // checkmark
        if (Checkmark != null)
            Checkmark.SetActive(data.Progress == data.MaxProgress);

        // set titles
        TitleText.text = data.Name;
        DescriptionText.text = data.Desc;

        // set progress bar
        Progress.MaxValue = data.MaxProgress;
        // With showPreviousProgress the bar starts at the stored previous value, leaving
        // AnimateProgress to tween it up to data.Progress.
        Progress.Value = showPreviousProgress ? Managers.Achievement.GetPreviousProgressForAchievement(data.AchievementID) : data.Progress;
        // The numeric progress text is hidden when MaxProgress is 1 and shown for every other
        // maximum.
        if (data.MaxProgress == 1)
        {
            if (Progress.progressText != null)
                Progress.progressText.gameObject.SetActive(false);
        }
        else
        {
            if (Progress.progressText != null)
                Progress.progressText.gameObject.SetActive(true);
        }

        // set new quest status
        isNewQuest = Managers.Achievement.IsUnseenAchievement(data.AchievementID) || Managers.Achievement.IsUnseenProgress(data.AchievementID);
        // Status 2 overrides both unseen checks and never counts as new.
        if (data.Status == 2) isNewQuest = false;

        if (NewQuestIcon != null)
            NewQuestIcon.SetActive(isNewQuest);

        questID = data.ID;
        model = data;

        // i is the next free reward slot. Rewards are placed in a fixed order (XP, pack, soft
        // currency, salvage points, cards), and any reward type that finds no free slot is not
        // shown. With two slots and XP, pack and card rewards, XP takes slot 0, the pack takes
        // slot 1 and the cards are dropped.
        int i = 0;
        if (data.Reward.XP > 0 && i < Rewards.Length)
        {
            GameObject xp = Instantiate(XPPrefab) as GameObject;
            xp.transform.SetParent(Rewards[i].transform, false);
            xp.GetComponentInChildren<TextMeshPro>().text = "+" + data.Reward.XP;
            i++;
        }

        if (data.Reward.Pack > 0 && i < Rewards.Length)
        {
            string iconName = "icon_pack1"; // default icon name for packs

            // override the icon to use the pre-determined one
            ServiceStoreItemData packData = Managers.Store.GetStoreItemByID(data.Reward.Pack);
            // The default pack icon is kept when the store item is not found or its Icon is empty.
            if (packData != null && packData.Icon != string.Empty) {
                iconName = packData.Icon;
            }

            GameObject pack = Instantiate(PackPrefab) as GameObject;
            pack.transform.SetParent(Rewards[i].transform, false);
            pack.GetComponentInChildren<tk2dSprite>().SetSprite(iconName);
            i++;
        }
            

        if (data.Reward.SoftCurrency > 0 && i < Rewards.Length)
        {
            GameObject soft = Instantiate(SoftCurrencyPrefab) as GameObject;
            soft.transform.SetParent(Rewards[i].transform, false);
            soft.GetComponentInChildren<TextMeshPro>().text = "+" + data.Reward.SoftCurrency;
            i++;
        }

        if (data.Reward.SalvagePoints > 0 && i < Rewards.Length)
        {
            GameObject ink = Instantiate(InkPrefab) as GameObject;
            ink.transform.SetParent(Rewards[i].transform, false);
            ink.GetComponentInChildren<TextMeshPro>().text = "+" + data.Reward.SalvagePoints;
            i++;
        }

        if (data.Reward.Cards.Count > 0 && i < Rewards.Length)
        {
            string iconName = "icon_card_001"; // default icon name in case the card id is wrong or missing

            // determine correct icon to show for the card
            int id = data.Reward.Cards[0];
            // Only the first card id picks the icon, using its rarity as a suffix: rarity 3 gives
            // "icon_card_003". An unknown id keeps the default icon.
            Card card = Managers.Card.GetCardByID(id);
            if (card != null)
            {
                iconName = "icon_card_00" + card.Rarity;
            }

            GameObject c = Instantiate(CardPrefab) as GameObject;
            c.transform.SetParent(Rewards[i].transform, false);
            c.GetComponentInChildren<tk2dSprite>().SetSprite(iconName);
            // A count label appears only for multiple cards, for example "x3" for three; a single
            // card shows no label.
            c.GetComponentInChildren<TextMeshPro>().text = (data.Reward.Cards.Count > 1) ? "x" + data.Reward.Cards.Count : string.Empty;
            i++;
        }
    }

    public void AnimateProgress()
    {
        // Depends on initialize having run first, because _questData is only assigned there.
        StartCoroutine(Progress.ValueTo(_questData.Progress));
    }

    public void SetOnShowInfo(System.Action<int> onShowInfo) {
		_OnShowInfo = onShowInfo;
	}

    public void ShowInfo()
    {
        TrackFirstClick("quest_toast");
		if(_OnShowInfo!=null) {
			_OnShowInfo(questID);
		}
    }

    protected void TrackFirstClick(string clickTarget)
    {
        // The flag is written only when the event is sent. Calls made while the tutorial is
        // active, or while TutorialSetting is 1, leave it unset, so a later click can still count
        // as the first.
        bool clicked = PlayerPrefs.GetInt("tutorial_click", 0) == 1;
        if( clicked || Managers.Tutorial.IsActive || Managers.Player.TutorialSetting == 1 ) {
            return;
        }
        PlayerPrefs.SetInt("tutorial_click", 1);
        Managers.Analytics.SendBasicEvent("nav_actions", new System.Collections.Generic.Dictionary<string,object>(){ {"nav_element_name", clickTarget }, {"origin", "tutorial_end" }, {"result", "navigation"} } );
    }
}
