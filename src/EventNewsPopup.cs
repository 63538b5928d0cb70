/*
 * Shows up to three unlocked news events in top, left and right slots, each with a downloaded
 * picture and a countdown. Init resets every slot, fills one slot per event in list order and
 * starts an image download for each non-empty picture URL; slots without an event stay hidden.
 * Every frame the countdowns are refreshed from the stored end times. Tapping a slot calls back
 * with its event ID when it has one, otherwise with its store item ID, through the actions set by
 * SetOnGoToEvent and SetOnGoToShop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static DorvaDex.AbstractManagers;
using TMPro;
using UnityEngine;

public class EventNewsPopup : Popup {
  public TextMeshPro Title;

  public SpriteRenderer TopImage;
  public SpriteRenderer LeftImage;
  public SpriteRenderer RightImage;
  public Transform TopPanel;
  public TextMeshPro TopTimeText;
  public Transform LeftPanel;
  public TextMeshPro LeftTimeText;
  public Transform RightPanel;
  public TextMeshPro RightTimeText;

  /// <summary>
  /// End times are in the same seconds as GameTime.seconds; each matching TimeLeft field holds the
  /// value last shown, so the text is rebuilt only when it changes.
  /// </summary>
  private long topEndTime;
  private long topTimeLeft;
  private long leftEndTime;
  private long leftTimeLeft;
  private long rightEndTime;
  private long rightTimeLeft;
  private string topImageUrl;
  private string leftImageUrl;
  private string rightImageUrl;
  private int topEventId;
  private int topShopItemId;
  private int leftEventId;
  private int leftShopItemId;
  private int rightEventId;
  private int rightShopItemId;
  /// <summary>
  /// Navigation callbacks supplied by the opener; while they are null, taps on a slot do nothing.
  /// </summary>
  private Action<int> _OnGoToEvent;
  private Action<int> _OnGoToShop;

  public EventNewsPopup() {
  }

  public EventNewsPopup Init() {
    base.Init();
    topEndTime = 0;
    leftEndTime = 0;
    rightEndTime = 0;
    topImageUrl = string.Empty;
    leftImageUrl = string.Empty;
    rightImageUrl = string.Empty;
    topEventId = 0;
    topShopItemId = 0;
    leftEventId = 0;
    leftShopItemId = 0;
    rightEventId = 0;
    rightShopItemId = 0;
    Title.text = "Special Events";
    TopPanel.gameObject.SetActive(false);
    LeftPanel.gameObject.SetActive(false);
    RightPanel.gameObject.SetActive(false);
    List<ServiceEventData> events = Managers.Events.GetUnlockedNewsEvents();
    // Events beyond the third are ignored; the first goes to the top slot, the second to the left
    // and the third to the right.
    int count = Mathf.Min(3, events.Count);
    for (int i = 0; i < count; i++) {
      ServiceEventData eventData = events[i];
      switch (i) {
      case 0:
        topImageUrl = eventData.WebPicture;
        // Only the first campaign is used as the event to open; no campaigns gives 0, which means
        // the slot has no event link.
        topEventId = eventData.Campaigns.Count > 0 ? eventData.Campaigns[0] : 0;
        topShopItemId = eventData.StoreItem;
        // A store item's end time takes precedence over the event's; with neither a store item nor
        // a campaign the end time stays 0.
        if (topShopItemId != 0)
          topEndTime = Managers.Store.GetStoreItemByID(topShopItemId).EndTime;
        else if (topEventId != 0)
          topEndTime = events[i].EndTime;
        TopPanel.gameObject.SetActive(true);
        break;
      case 1:
        leftImageUrl = eventData.WebPicture;
        leftEventId = eventData.Campaigns.Count > 0 ? eventData.Campaigns[0] : 0;
        leftShopItemId = eventData.StoreItem;
        if (leftShopItemId != 0)
          leftEndTime = Managers.Store.GetStoreItemByID(leftShopItemId).EndTime;
        else if (leftEventId != 0)
          leftEndTime = events[i].EndTime;
        LeftPanel.gameObject.SetActive(true);
        break;
      case 2:
        rightImageUrl = eventData.WebPicture;
        rightEventId = eventData.Campaigns.Count > 0 ? eventData.Campaigns[0] : 0;
        rightShopItemId = eventData.StoreItem;
        if (rightShopItemId != 0)
          rightEndTime = Managers.Store.GetStoreItemByID(rightShopItemId).EndTime;
        else if (rightEventId != 0)
          rightEndTime = events[i].EndTime;
        RightPanel.gameObject.SetActive(true);
        break;
      }
    }
    // Pictures start transparent and are revealed by downloadImage once loaded, so a slot with an
    // empty URL keeps an invisible picture.
    TopImage.color = Color.clear;
    LeftImage.color = Color.clear;
    RightImage.color = Color.clear;
    if (topImageUrl != string.Empty)
      Managers.Popup.StartCoroutine(downloadImage(TopImage, topImageUrl));
    if (leftImageUrl != string.Empty)
      Managers.Popup.StartCoroutine(downloadImage(LeftImage, leftImageUrl));
    if (rightImageUrl != string.Empty)
      Managers.Popup.StartCoroutine(downloadImage(RightImage, rightImageUrl));
    return this;
  }

  public override void OnShow() {
    base.OnShow();
    // Fills the countdowns immediately instead of waiting for the first Update.
    showTimeRemaining();
  }

  private void Update() {
    showTimeRemaining();
  }

  private void showTimeRemaining() {
    long time = GameTime.seconds;
    // A slot is updated only while its end time has not passed and its remaining seconds differ
    // from what is shown; after the end time the last text stays.
    if (time <= topEndTime && (topEndTime - time) != topTimeLeft) {
      topTimeLeft = topEndTime - time;
      TopTimeText.text = getTimeString(topTimeLeft);
    }
    if (time <= leftEndTime && (leftEndTime - time) != leftTimeLeft) {
      leftTimeLeft = leftEndTime - time;
      LeftTimeText.text = getTimeString(leftTimeLeft);
    }
    if (time <= rightEndTime && (rightEndTime - time) != rightTimeLeft) {
      rightTimeLeft = rightEndTime - time;
      RightTimeText.text = getTimeString(rightTimeLeft);
    }
  }
		
		public void SetOnGoToEvent(Action<int> onGoToEvent) {
			_OnGoToEvent = onGoToEvent;
		}
		
		public void SetOnGoToShop(Action<int> onGoToShop) {
			_OnGoToShop = onGoToShop;
		}

  public void OnTapTop() {
    // An event ID takes priority over a store item ID; a slot with neither ignores the tap.
    if (topEventId != 0) {
      if (_OnGoToEvent != null)
        _OnGoToEvent(topEventId);
    } else if (topShopItemId != 0) {
      if (_OnGoToShop != null)
        _OnGoToShop(topShopItemId);
    }
  }

  public void OnTapLeft() {
    if (leftEventId != 0) {
      if (_OnGoToEvent != null)
        _OnGoToEvent(leftEventId);
    } else if (leftShopItemId != 0) {
      if (_OnGoToShop != null)
        _OnGoToShop(leftShopItemId);
    }
  }

  public void OnTapRight() {
    if (rightEventId != 0) {
      if (_OnGoToEvent != null)
        _OnGoToEvent(rightEventId);
    } else if (rightShopItemId != 0) {
      if (_OnGoToShop != null)
        _OnGoToShop(rightShopItemId);
    }
  }

  private string getTimeString(long time) {
    string remaining = string.Empty;
    // More than one day shows whole days only, e.g. 90000 seconds gives 1 and reads "1 Day Left";
    // otherwise 3725 seconds reads "01:02:05".
    if (time > 24 * 60 * 60) {
      int days = Mathf.FloorToInt(time / (24 * 60 * 60));
      remaining = string.Format("{0} Day{1} Left", days, days == 1 ? string.Empty : "s");
    } else {
      TimeSpan t = TimeSpan.FromSeconds(time);
      remaining = remaining + string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
    }
    return remaining;
  }

  private IEnumerator downloadImage(SpriteRenderer image, string url, Action callback = null) {
    // LoadImageIntoTexture resizes this 1x1 texture to the downloaded image.
    Texture2D texture = new Texture2D(1,1);
    WWW www = new WWW(url);
    yield return www;

    www.LoadImageIntoTexture(texture);
    // The sprite covers the whole texture, with its pivot at the centre.
    Sprite sprite = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), new Vector2(0.5f, 0.5f));
    image.sprite = sprite;
    // White makes the sprite visible after Init set the renderer to transparent; the optional
    // callback runs only after this.
    image.color = Color.white;
    if (callback != null)
      callback();
  }
}
