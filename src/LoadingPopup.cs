/*
 * Shows a loading message and wheel, appearing at once with no pop animation.
 */
using UnityEngine;

public class LoadingPopup : Popup
{
	public tk2dSprite LoadingWheel;
	public TMPro.TextMeshPro Message;

	public LoadingPopup Init(string Message) {
		base.Init();
		PopAnimation = TPopAnimation.None;
		this.Message.text = Message;
		return this;
	}
}
