/*
 * Age gate popup: reads an age from a text field, accepts 1 to 150, stores it in PlayerPrefs and
 * on the player, sends an analytics event and hands the age to the owner's callback before hiding.
 * The legal-link buttons open pages or in-app windows, log which link was tapped and pass the link
 * type to a second callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CardBabies.Data;
using static KongregateAPI;

public class COPPACompliancePopup : Popup 
{

	public tk2dUITextInput AgeInputField;

	/// <summary>
	/// Sent as the analytics origin for every event from this popup; Init defaults it to
	/// "game_load".
	/// </summary>
	private string trackOrigin;
	private Action<int> _OnAcceptAction;
	private Action<string> _OnLinkAction;
	
	
    public COPPACompliancePopup Init(string trackOrigin = "game_load")
    {
        base.Init();
		
		this.trackOrigin = trackOrigin;
        
        return this;
    }

    public void setOnAcceptAction(Action<int> callback)
    {
        _OnAcceptAction = callback;
    }
    
    public void OnAcceptAction()
    {
		int age;
		bool valid = int.TryParse(AgeInputField.Text, out age);
		// A failed parse leaves age at 0, so this range check also rejects text that is not a
		// number.
		if (age <= 0 || age > 150)
			valid = false;
		if (!valid)
            Managers.Popup.Message("Invalid Age.");
		else 
		{
            PlayerPrefs.SetInt("user_age", age);
			Managers.Player.SetPlayerAge(age);

            Managers.Analytics.SendBasicEvent("nav_actions", new Dictionary<string, object> {
				{ "nav_element_name", "age_prompt" },
				{ "sub_nav_element_name", "accept" },
				{ "origin", trackOrigin },
				{ "result", "tap" }
			});

            // The callback runs before Hide, so the owner sees the age while the popup is still
            // up.
            if (_OnAcceptAction != null)
                _OnAcceptAction(age);
            
            Hide();
		}
    }

    public void setOnLinkAction(Action<string> callback)
    {
        _OnLinkAction = callback;
    }
    
    public void OnEULAClick()
    {
        OnLinkAction("eula");
    }

    public void OnPrivacyClick()
    {
        OnLinkAction("privacy");
    }

    public void OnTermsClick()
    {
        OnLinkAction("terms");
    }

    public void OnLinkAction(string type)
    {
		string legalURL = "http://www.kongregate.com";
		// Each link type maps to the analytics name sent below; other type strings open nothing
		// but still send the event and call the callback.
		string key = string.Empty;
		switch(type)
		{
			case "eula":
				key = "eula_link";
				Application.OpenURL(legalURL + "/pages/conduct");
			break;
			case "privacy":
				KongregateAPI.GetAPI().Mobile.OpenKongregateWindow("privacy");
				key = "privacy_policy_link";
			break;
			case "terms":
				KongregateAPI.GetAPI().Mobile.OpenKongregateWindow("terms");
				key = "tos_link";
			break;
		}

        Managers.Analytics.SendBasicEvent("nav_actions", new Dictionary<string, object> {
			{ "nav_element_name", "age_prompt" },
			{ "sub_nav_element_name", key },
			{ "origin", trackOrigin },
			{ "result", "tap" }
		});
		
        if (_OnLinkAction != null)
            _OnLinkAction(type);
    }

    public void OnOutsideClick()
    {
        // Drops keyboard focus from the age field when the player taps outside it.
        AgeInputField.SetFocus(false);
    }
}
