/*
 * General message popup with title, message, one action label copied to every action text, and an
 * optional image sprite or loaded prefab. With neither, the frame is reshaped to a smaller height.
 * Pressing the action button calls the owner's callback and hides the popup unless told not to.
 */
using UnityEngine;
using TMPro;
using System;
using static KongregateAPI;

public class CallToActionPopup : Popup {

    public tk2dUIItem ActionButton;
    public TextMeshPro Title;
    public TextMeshPro Message;
    public TextMeshPro[] ActionTexts;
    public tk2dSprite ActionImage;
    public AssetPrefab ActionPrefab;
    public tk2dSlicedSprite Panel;
    public tk2dUILayout Frame;

    private Action<CallToActionPopup> _OnAction;
    private bool DontHideOnAction = false;

	public CallToActionPopup Init(string Title, string Message, string Action, string ImageName = null, string PrefabName = null, bool DontHideOnAction = false)
	{
		base.Init();

        this.Title.text = Title;
        this.Message.text = Message;
        foreach (TextMeshPro action in ActionTexts)
            action.text = Action;

        ActionImage.gameObject.SetActive(ImageName != null);
        ActionPrefab.gameObject.SetActive(PrefabName != null);

        // With no image and no prefab, the frame is reshaped between y 0.5 and -0.5 so it fits the
        // text alone.
        if (ImageName == null && PrefabName == null)
        {
            ActionImage.gameObject.SetActive(false);
            Vector3 top = new Vector3(0f, 0.5f, 0);
            Vector3 bottom = new Vector3(0, -0.5f, 0);
            Frame.Reshape(top, bottom);
        }
        else {
            if (ImageName != null)
                ActionImage.SetSprite(ImageName);
            if (PrefabName != null)
                ActionPrefab.LoadAsset(PrefabName, 0);
        }


        // The handler is added on every Init call.
        ActionButton.OnClick += OnAction;

        this.DontHideOnAction = DontHideOnAction;

        return this;
	}

    public void setOnAction(Action<CallToActionPopup> callback)
    {
        _OnAction = callback;
    }

    public void OnAction()
    {
        if (_OnAction != null)
            _OnAction(this);

        // DontHideOnAction lets the callback keep the popup open, for example to change its
        // content.
        if (!DontHideOnAction)
            Hide();
    }
}
