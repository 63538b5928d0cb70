/*
 * Builds a chapter thumbnail for a campaign from a Resources prefab and tracks whether it is
 * locked or highlighted. Instantiate clones the prefab, then init stores the campaign and its
 * index, loads the thumbnail art and sets the title. OnAction passes the index to the callback
 * from SetOnAction unless the thumbnail is locked, in which case a popup explains why.
 */
using System;
using UnityEngine;
using CardBabies.Data;
using UnityEngine.UI;
using TMPro;

public class CampaignThumbnail : MonoBehaviour
{
	private Action<int> _OnAction;

	public Image ThumbImage;
	public Image LockImage;
	public TextMeshProUGUI TitleText;

	public static CampaignThumbnail Instantiate(Campaign c, int i) {
		GameObject go = Instantiate(Resources.Load("Prefabs/CampaignThumbnail")) as GameObject;
		var ct = go.GetComponent<CampaignThumbnail>();
		ct.init(c, i);

		return ct;
	}

	public Campaign model { get; private set; }
	public int index { get; private set; }

	private bool _isLocked;
	public bool IsLocked {
		get { return _isLocked; }
		set {
			SetLocked(value);
		}
	}
	
	private bool _IsHighlighted = false;
	public bool IsHighlighted {
		get { return _IsHighlighted; }
		set {
			// The frame sprite is reloaded only when the value actually changes, so repeated sets
			// with the same value do no work.
			if(_IsHighlighted != value) {
				_IsHighlighted = value;
				if(_IsHighlighted) {
					GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/9-Sliced/yellowPopupFrame");
				}
				else {
					GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/9-Sliced/bluePopupFrame");
				}
			}
		}
	}

	public void init(Campaign c, int i) {
		this.model = c;
		this.index = i;

		Managers.Sprite.LoadSpriteFromBundle(ThumbImage, model.TerrainImage + "Thumb", model.BundleID, "placeholderIslandThumb");

		// The index is zero-based, so index 0 shows "Chapter 1".
		var chapter = this.index + 1;
		TitleText.text = "Chapter " + chapter;
	}

	public void SetOnAction(Action<int> callback) {
		_OnAction = callback;
	}
	
	public void OnAction() {
		if(IsLocked) {
			Managers.Popup.Message("Complete previous campaigns to unlock this location.");
		} else if(_OnAction != null) {
			_OnAction(index);
		}
	}

	private void SetLocked(bool locked) {
		_isLocked = locked;
		// Locking grays both the frame and the thumbnail and shows the lock icon; unlocking sets
		// both back to white and hides the icon.
		if(locked) {
			GetComponent<Image>().color = Color.gray;
			ThumbImage.color = Color.gray;
		} else {
			GetComponent<Image>().color = Color.white;
			ThumbImage.color = Color.white;
		}
		LockImage.gameObject.SetActive(locked);

	}
}
