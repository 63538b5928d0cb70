/*
 * Asks the player to confirm a fusion that would leave their deck below the minimum card count. It
 * shows a different set of buttons and message depending on the hasLibraryCards flag. Fuse and
 * autofill run actions the caller supplies through SetOnFuse and SetOnAutofill, while edit deck
 * navigates straight to the deck editor.
 */
using System;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;

public class FusionConfirmPopup : Popup {
  public GameObject EditDeckButton;
  public GameObject AutofillButton;
  public GameObject FuseButton;
  public TextMeshPro Title;
  public TextMeshPro Message;

  private bool _hasLibraryCards;
  private Action _onFuse;
  private Action _onAutofill;

  public FusionConfirmPopup() {
  }

  public FusionConfirmPopup Init(bool hasLibraryCards) {
    base.Init();
    _hasLibraryCards = hasLibraryCards;
    // With library cards the player gets edit deck and autofill but no fuse button; without them
    // only fuse is offered.
    EditDeckButton.SetActive(_hasLibraryCards);
    AutofillButton.SetActive(_hasLibraryCards);
    FuseButton.SetActive(!_hasLibraryCards);
    if (_hasLibraryCards) {
      Message.text = "Fusing will bring you under the required minimum limit of " + Managers.Deck.MinDeckCards + " cards for your deck.";
    }
    else {
      Message.text = "Fusing will cause your deck to have less than " + Managers.Deck.MinDeckCards + " cards. We will replace it with a free common card.";
    }
    return this;
  }

  public void SetOnFuse(Action action) {
    _onFuse = action;
  }

  public void SetOnAutofill(Action action) {
    _onAutofill = action;
  }

  public void OnFuseClick() {
    if (_onFuse != null)
      _onFuse();
  }

  public void OnEditDeckClick() {
    Managers.Screen.NavigateTo(TScreen.EditDeck);
  }

  public void OnAutofillClick() {
    if (_onAutofill != null)
      _onAutofill();
  }
}
