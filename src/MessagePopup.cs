/*
 * Shows a text message without sounds and with a fully transparent background color.
 */
using UnityEngine;

public class MessagePopup : Popup
{
	public TMPro.TextMeshPro Message;

	public MessagePopup Init(string Message) {
		base.Init();
		Background = Color.clear;
		ShowSound = string.Empty;
		HideSound = string.Empty;
		this.Message.text = Message;
		return this;
	}
}
