/*
 * Abstract base for a card's on-screen view. It holds the card's identity, stats, status and look,
 * and leaves all drawing to subclasses. Each settable property stores its value and then calls a
 * matching abstract update hook, so subclasses redraw only in response to those hooks. The three
 * public initialize overloads derive stats from a card model or from service data. All of them end
 * in the abstract ten-argument initialize, which a subclass implements to set up the view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CardBabies.Data;

public abstract class CardView : MonoBehaviour {
  public enum CardField {
    level,
    attack,
    health,
    skill1,
    skill2,
    skill3,
  }
  
  public enum CardStatus {
    offScreen,
    onBoard,
    attackingOnBoard,
    activatingEffectOnBoard,
    disabledInHand,
    inHand,
    inSlot,
    selected,
    selectedOnBoard,
    dead,
    ui
  }
  
  public enum Banner {
    none,
    inDeck,
    needsResearch,
    learnedCombo,
    ready,
    noCombo
  }

  /// <summary>
  /// When Unity loads this serialized value it sets the field directly, so updateVersion is not
  /// called for it.
  /// </summary>
  [SerializeField] protected bool _v2;

  public int cardID { get; protected set; }
  public string cardName { get; protected set; }
  public string cardDescription { get; protected set; }
  public string cardTrait { get; protected set; }
  public UnitType cardType { get; protected set; }
  public int maxLevel { get; protected set; }
  public int cardRarity { get; protected set; }
  public bool isCombo { get; protected set; }
  /// <summary>
  /// updateVersion runs only when the value actually changes.
  /// </summary>
  public bool V2 {
    get {
      return _v2;
    }
    set {
      if (_v2 != value) {
        _v2 = value;
        updateVersion();
      }
    }
  }

  /// <summary>
  /// These backing fields are changed through the properties below, so that the matching update
  /// hook runs.
  /// </summary>
  protected int _cardUID;
  protected int _level;
  protected int _health;
  protected int _attack;
  protected List<ServiceSkillData> _skills;
  protected int _index;
  protected CardStatus _status;
  protected bool _isActivated;
  protected Banner _banner;
  protected bool _touchEnabled;
  protected Color _highlightColor = Color.yellow;
  protected Color _color = Color.clear;

  /// <summary>
  /// cardUID, level, health, attack, skills, banner and color call their hook on every assignment,
  /// even when the value is the same.
  /// </summary>
  public int cardUID {
    get { return _cardUID; }
    set {
      _cardUID = value;
      updateCardUID();
    }
  }

  public int level {
    get { return _level; }
    set {
      _level = value;
      updateLevelDisplay();
    }
  }

  public int health {
    get { return _health; }
    set {
      _health = value;
      updateHealthDisplay();
    }
  }

  public int attack {
    get { return _attack; }
    set {
      _attack = value;
      updateAttackDisplay();
    }
  }

  /// <summary>
  /// The list is stored as given, so changing its contents afterwards does not call
  /// updateSkillsDisplay.
  /// </summary>
  public List<ServiceSkillData> skills {
    get { return _skills; }
    set {
      _skills = value;
      updateSkillsDisplay();
    }
  }

  /// <summary>
  /// armor, barrier and poison only store values and call no display hook.
  /// </summary>
  public int armor { get; set; }

  public int barrier { get; set; }

  public int poison { get; set; }

  /// <summary>
  /// index, status, isActivated and touchEnabled call their hook only when the new value differs
  /// from the old one.
  /// </summary>
  public int index {
    get { return _index; }
    set {
      if (_index != value) {
        _index = value;
        updateIndexDisplay();
      }
    }
  }

  public CardStatus status {
    get { return _status; }
    set {
      if (_status != value) {
        _status = value;
        updateCardStatusDisplay();
      }
    }
  }

  public bool isActivated {
    get { return _isActivated; }
    set {
      if (_isActivated != value) {
        _isActivated = value;
        updateActivationDisplay();
      }
    }
  }
  
  public Banner banner {
    get { return _banner; }
    set {
      _banner = value;
      updateBannerDisplay();
    }
  }
	
  public bool touchEnabled {
    get {
      return _touchEnabled;
    }
    set {
      if (_touchEnabled != value) {
        _touchEnabled = value;
        updateTouchEnabled();
      }
    }
  }

  /// <summary>
  /// Setting the highlight color calls no hook. It takes effect only where a subclass reads it.
  /// </summary>
  public Color highlightColor {
    get {
      return _highlightColor;
    }
    set {
      _highlightColor = value;
    }
  }

  public Color color {
    get {
      return _color;
    }
    set {
      _color = value;
      updateColor();
    }
  }

  /// <summary>
  /// Set only by the ServiceCardData overload of initialize. The other overloads leave it
  /// unchanged.
  /// </summary>
  public ServiceCardData CardData { get; protected set; }

  /// <summary>
  /// Health, attack and skills come from the model's stats at cardLevel. The uid and index are 0
  /// and the status is offScreen.
  /// </summary>
  public void initialize(Card model, int cardLevel) {
    var stats = model.getLevel(cardLevel);
    initialize(model, stats.Health, 
               stats.Attack, cardLevel, 
               model.maxLevel, model.Rarity, stats.Skills, 0, CardStatus.offScreen, 0);
  }

  /// <summary>
  /// Health and attack are given by the caller, but skills still come from the model's stats at
  /// cardLevel. Note that this overload takes uid before the level, unlike the abstract one.
  /// </summary>
  public void initialize(Card model, int uid, int cardLevel, int cardHealth, int cardAttack, CardStatus status, int index) {
    var skills = model.getLevel(cardLevel).Skills;
    initialize(model, cardHealth, cardAttack, cardLevel, model.maxLevel,
               model.Rarity, skills, uid, status, index);
  }

  public void initialize(ServiceCardData data, CardStatus status = CardStatus.offScreen, int index = 0) {
    var card = Managers.Card.GetCardByID(data.CardID);
    // A CardUID of zero or less falls back to UnitIndex. For example, CardUID 0 with UnitIndex 3
    // gives a uid of 3.
    int uid = data.CardUID > 0 ? data.CardUID : data.UnitIndex;
    // CardData is assigned before the abstract initialize runs, so a subclass can read it during
    // setup.
    CardData = data;
    initialize(card, data.Stats.Health, data.Stats.Attack,
               data.Stats.Level, data.Stats.MaxLevel,
               data.Stats.Rarity, data.Stats.Skills,
               uid, status, index);
  }

  /// <summary>
  /// All three public overloads end here, so a subclass must apply every value passed.
  /// </summary>
  public abstract void initialize(Card model, int health, 
                                  int attack, int level, int max_level, int rarity,
                                  List<ServiceSkillData> skills, int uid, CardStatus status, int index);

  public abstract void playCardAnimation();

  public abstract void enable();

  public abstract void disable();

  public abstract void fadeOut(float timeScale = 1f, int tweenId = 0);

  public abstract void fadeIn(float timeScale = 1f, int tweenId = 0);

  public abstract void highlightCardField(CardField field);

  public abstract void unhighlightCardField(CardField field);

  public abstract void unhighlightAllCardFields();

  public abstract bool cardFieldIsHighlighted(CardField field);

  public abstract void pulseCardField(CardField field, Action callback = null);

  public abstract void showRarityGlow();

  public abstract void hideRarityGlow();

  public abstract void showEffect(string prefabPath, string animationName, string effectId, bool loop);

  public abstract void stopEffect(string effectId);

  public abstract void showCardFront();

  public abstract void showCardBack();

  public abstract void flipCard(float speed = 1f);

  public abstract void twirlCard(float speed = 1f);

  protected abstract void updateCardUID();

  protected abstract void updateVersion();

  protected abstract void updateLevelDisplay();

  protected abstract void updateHealthDisplay();

  protected abstract void updateAttackDisplay();

  protected abstract void updateSkillsDisplay();

  protected abstract void updateIndexDisplay();

  protected abstract void updateCardStatusDisplay();

  protected abstract void updateActivationDisplay();
  
  protected abstract void updateBannerDisplay();

  protected abstract void updateTouchEnabled();

  protected abstract void updateColor();
}
