/*
 * Relays taps to the callback from SetOnTap, and does nothing while none is set.
 */
using System;
using UnityEngine;
using CardBabies.Data;
using UnityEngine.UI;

public class CardInfoStatusEffect : MonoBehaviour
{
	private Action _OnTap;

	public void SetOnTap(Action onTap) {
		_OnTap = onTap;
	}

	public void OnTap() {
		if(_OnTap != null) {
			_OnTap();
		}
	}
}
