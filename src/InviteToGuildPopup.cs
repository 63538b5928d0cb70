/*
 * Collects a numeric player id and sends a guild invite for it. After a successful send it hands
 * the entered text to a callback set by the opener. Init clears the field each time the popup is
 * prepared.
 */
using System;
using UnityEngine;

public class InviteToGuildPopup : Popup
{
    public tk2dUITextInput PlayerIdInputField;

    private Action<string> _OnInviteAction;

    public InviteToGuildPopup()
    {
        
    }

    public InviteToGuildPopup Init()
    {
        base.Init();

        this.PlayerIdInputField.Text = string.Empty;

        return this;
    }

    public void setOnInviteAction(Action<string> callback)
    {
        this._OnInviteAction = callback;
    }

    public void OnInvite()
    {
        int playerId = 0;
        // Input that does not parse as an int, including an out-of-range number, shows an error
        // and sends nothing.
        if(!int.TryParse(this.PlayerIdInputField.Text, out playerId))
        {
            Managers.Popup.Message("Invalid player ID", null, null, 4f);
            return;
        }

        this.IsTouchEnabled = false;
        Managers.Guild.SendInvite(playerId, delegate(SendGuildInviteResponse response)
        {
            this.IsTouchEnabled = true;

            if (response.Response.Result)
            {
                // The invite callback goes to the confirmation message as its callback. It
                // receives the raw field text, not the parsed number.
                Managers.Popup.Message("Invitation sent!", null, delegate (Popup x)
                {
                    if (this._OnInviteAction != null)
                    {
                        this._OnInviteAction(this.PlayerIdInputField.Text);
                    }
                }, 4f);
            }
        });
    }
}
