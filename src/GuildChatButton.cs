/*
 * Shows the guild chat button only when the age rule is met and the player has a guild with a
 * non-empty character token. An unread badge is shown from the Kongregate service, and the button
 * is refreshed on guild and activity messages.
 */
using UnityEngine;
using System;

public class GuildChatButton : MonoBehaviour 
{
    public GameObject NotificationIcon;
    public TMPro.TextMeshPro NotificationText;

    Action _OnAction;

    void Start() 
    {
        UpdateDisplay();
        Messenger.AddListener("MY_GUILD_UPDATED", UpdateDisplay);
        Messenger.AddListener("NEW_GUILD_ACTIVITY", UpdateDisplay);
    }

    void OnDestroy() 
    {
        Messenger.RemoveListener("MY_GUILD_UPDATED", UpdateDisplay);
        Messenger.RemoveListener("NEW_GUILD_ACTIVITY", UpdateDisplay);
    }

    public void UpdateDisplay() 
    {
        int age = PlayerPrefs.GetInt("user_age", 0);
        // The stored age must be above 13, so 13 itself fails, unless the config does not require
        // this check. With no stored age the value is 0, which fails.
        bool coppaSatisfied = age > 13 || !Managers.Player.ConfigData.GuildChatRequiresCoppa;

        // SetActive(false) here hides this object. The listeners stay registered, so a later
        // message can show it again.
        bool isVisible = coppaSatisfied && Managers.Guild.PlayerHasGuild && Managers.Guild.CharacterToken != null && Managers.Guild.CharacterToken != string.Empty;
        this.gameObject.SetActive(isVisible);

        if (isVisible) 
        {
			KongregateAPI api = KongregateAPI.GetAPI ();
            int count = 0;
			if (api != null && api.IsReady ()) {
				// The count is only ever 0 or 1, and it stays 0 when the API is missing or not
				// ready.
				count = api.Services.HasUnreadGuildMessages() ? 1 : 0;
			}

            NotificationIcon.SetActive(count > 0);
            NotificationText.text = count < 10 ? count.ToString() : "9+";
        }
    }

    public void SetOnAction(Action callback) 
    {
        _OnAction = callback;
    }

    public void OnTap() 
    {
        if (_OnAction != null) 
        {
            _OnAction();
        }
    }
}
