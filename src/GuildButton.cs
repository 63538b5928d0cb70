/*
 * Shows the player's guild flag, or a starter flag when they have no guild, and updates it when
 * the guild changes. A tap goes to one of two callbacks, depending on whether the player has a
 * guild.
 */
using UnityEngine;
using System;

public class GuildButton : MonoBehaviour 
{
    public tk2dSprite[] GuildIcons;

    Action _OnAction;
    Action _OnNoGuildAction;

    void Start()
    {
        UpdateDisplay ();
        Messenger.AddListener ("MY_GUILD_UPDATED", UpdateDisplay);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener ("MY_GUILD_UPDATED", UpdateDisplay);
    }

    public void UpdateDisplay()
    {
		// Nothing is drawn until the managers are ready. The next guild update message draws it.
		if (!DorvaDex.AbstractManagers.IsReady)
			return;
		string iconName = Managers.Guild.PlayerHasGuild ? Managers.Guild.GetIcon (Managers.Guild.Guild.Icon).Name : "flag_starter";
        foreach (var icon in GuildIcons) {
            icon.SetSprite (iconName);
        }
    }

    public void SetOnAction(Action callback)
    {
        _OnAction = callback;
    }

    public void SetOnNoGuildAction(Action callback)
    {
        _OnNoGuildAction = callback;
    }

    public void OnTap()
    {
        if (Managers.Guild.PlayerHasGuild) {
            if (_OnAction != null) {
                _OnAction ();
            }
        } else {
            if (_OnNoGuildAction != null) {
                _OnNoGuildAction ();
            }
        }
    }
}
