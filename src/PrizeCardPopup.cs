/*
 * Shows a single prize card. Init creates a full card view for the given card ID, puts it on the
 * popup's layer and centres it in CardContainer. It replaces the title and message only when
 * non-null values are passed.
 */
using TMPro;

using UnityEngine;

using CardBabies.Utils;
using CardBabies.Data;
using CardBabies;

public class PrizeCardPopup : Popup {
	public Transform CardContainer;
	public TextMeshPro TitleText;
	public TextMeshPro MessageText;

	public PrizeCardPopup() {}

	public PrizeCardPopup Init(int cardID, string title = null, string message = null) {
		base.Init();

		GameObject cardView = CardViewFull.instantiateCard(cardID, 1);
		ScreenUtil.SetLayer(cardView, this.gameObject.layer);
		cardView.GetComponent<CardViewFull>().V2 = true;
		cardView.transform.SetParent(this.CardContainer, false);
		cardView.transform.localPosition = Vector3.zero;

		if (title != null) {
			TitleText.text = title;
		}
		if (message != null) {
			MessageText.text = message;
		}

		return this;
	}
}
