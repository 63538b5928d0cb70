/*
 * Shows a badge with the number of unseen achievements plus unseen progress, and hides itself when
 * that total is zero.
 */
using UnityEngine;
using TMPro;

public class NewQuestNotificationView : MonoBehaviour
{
    private void Awake()
    {
        Refresh();

        // The listener stays registered while the object is inactive, since it is removed only in
        // OnDestroy, so a later update can make the badge visible again.
        Messenger.AddListener("ACHIEVEMENTS_UPDATED", OnAchievementsUpdated);
    }

	private void OnDestroy()
	{
		Messenger.RemoveListener("ACHIEVEMENTS_UPDATED", OnAchievementsUpdated);
	}

    private void OnAchievementsUpdated()
    {
        Refresh();
    }

    public void Refresh()
    {
        int questCount = Managers.Achievement.UnseenAchievementCount() + Managers.Achievement.UnseenProgressCount();
        if (questCount == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

            // Get our quest count component
            TextMeshPro text = transform.FindChild("Text").GetComponent<TextMeshPro>();

            // If it is attached to this object, show the meter.
            if (text != null)
            {
                text.text = questCount.ToString();
            }
        }
    }
}
