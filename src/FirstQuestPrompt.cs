/*
 * Shows the first-quest arrow while the stored preference equals 1, and checks again each time the
 * player settings update.
 */
using UnityEngine;

public class FirstQuestPrompt : MonoBehaviour {
	public const string SHOW_FIRST_QUEST_PROMPT = "showFirstQuestPrompt";

	public GameObject Arrow;

	void Awake() {
		Refresh();
		Messenger.AddListener("PLAYER_SETTING_UPDATED", OnUpdate);
	}

	void OnDestroy() {
		Messenger.RemoveListener("PLAYER_SETTING_UPDATED", OnUpdate);
	}

	void OnUpdate() {
		Refresh();
	}

	public void Refresh() {
		bool show = PlayerPrefs.GetInt(SHOW_FIRST_QUEST_PROMPT, 0) == 1;
		Arrow.SetActive(show);
	}
}
