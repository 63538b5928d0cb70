/*
 * Builds a post-battle dialog that points the player toward one of five actions: shop, arena,
 * upgrade, research or deck editing. Init fills the character line lists. It then takes the action
 * name and picks the message, a random character line, the speaker sprite and the island position.
 * Every action label is set to that name. The action button runs an optional callback and, unless
 * told not to, hides the popup.
 */
using System.Collections.Generic;
using TMPro;

using UnityEngine;


public class PostBattleSuggestionPopup : Popup {
    public tk2dUIItem ActionButton;
    public TextMeshPro CharacterText;
    public TextMeshPro Message;
    public Transform Island;
    public TextMeshPro[] ActionTexts;
    public tk2dSprite Speaker;
    public tk2dSlicedSprite Panel;
    public tk2dUILayout Frame;

    /// <summary>
    /// Five character lines per action, filled by initCharacterText during Init.
    /// </summary>
    List<string> _shop = new List<string>();
    List<string> _arena = new List<string>();
    List<string> _upgrade = new List<string>();
    List<string> _research = new List<string>();
    List<string> _editdeck = new List<string>();

    private System.Action<PostBattleSuggestionPopup> _OnAction;
    /// <summary>
    /// When true, pressing the action button runs the callback but leaves the popup open.
    /// </summary>
    bool DontHideOnAction = false;

    public PostBattleSuggestionPopup Init(string Action,
                                        bool DontHideOnAction = false ) {
        base.Init();
        initCharacterText();
        // The integer overload of Random.Range excludes the upper bound, so the index is 0 to 3
        // and always falls inside the five-line lists.
        int randomText = UnityEngine.Random.Range(0, 4);
        string dialogSpriteName = string.Empty;
        // Default island position; only Shop overrides it, one unit higher at y -4.75.
        Island.localPosition = new UnityEngine.Vector3(-1.6f, -5.75f, -0.1f);
        // Matching is by exact string. An action not listed here leaves the message and character
        // text unchanged and the sprite name empty.
        switch(Action) {
            case "Shop":
                this.Message.text = "You have enough coins to buy a pack of cards. Visit the shop to add to your deck.";
                this.CharacterText.text = _shop[randomText];
                dialogSpriteName = "tina_dialog";
                Island.localPosition = new UnityEngine.Vector3(-1.6f, -4.75f, -0.1f);
                break;
            case "Arena":
                this.Message.text = "You're out of energy, but you can always try your luck in the arena!";
                this.CharacterText.text = _arena[randomText];
                dialogSpriteName = "peter_dialog";
                break;
            case "Upgrade":
                this.Message.text = "You can upgrade your cards to make them more powerful. Give it a try!";
                this.CharacterText.text = _upgrade[randomText];
                dialogSpriteName = "stan_victory_dialog";
                break;
            case "Research":
                this.Message.text = "You have research pods available. Go and research a powerful combo!";
                this.CharacterText.text = _research[randomText];
                dialogSpriteName = "bender_dialog";
                break;
            case "Edit Deck":
                this.Message.text = "Your deck could use a tune up. Stop by and choose which of your cards you would like to play with.";
                this.CharacterText.text = _editdeck[randomText];
                dialogSpriteName = "hank_dialog";
                break;
        }
        // Every action label shows the action string as passed, for example Edit Deck.
        foreach(TextMeshPro actionText in ActionTexts) {
            actionText.text = Action;
        }
        Speaker.SetSprite(dialogSpriteName);
        this.ActionButton.OnClick   += OnAction;
        // Copied from the parameter of the same name; read by OnAction when the button is pressed.
        this.DontHideOnAction       = DontHideOnAction;
        return this;
    }

    /// <summary>
    /// Adds each list's lines in the order written, so index k of a list is the k-th line added.
    /// </summary>
    private void initCharacterText() {
        //Shop Text
        _shop.Add("Hey, why don't you turn around and buy some cards? I promise I won't look at your butt.");
        _shop.Add("Come on and buy some new cards already, I want to see if you get Jimmy Jr.");
        _shop.Add("There's nothing more romantic than buying cards.");
        _shop.Add("While you're buying cards, I'll be down here on the floor dying.");
        _shop.Add("Uuuuuhhhhhh. You could buy some cards or something.");

        //Research Text
        _research.Add("...Or we could kill all humans.");
        _research.Add("Do it, or you're boned.");
        _research.Add("Get to work, skintube. I've got drinking to do.");
        _research.Add("Oh - Your - God!");
        _research.Add("I'll bend, you blend.");

        //Upgrade Text
        _upgrade.Add("I just took a look at your cards along side Hayley's resume and they're both as limp as Steve's wrists. Not gonna get the job done.");
        _upgrade.Add("There comes a time in every card's life when they need to juice. That time for you is now. Upgrade your cards, sissy.");
        _upgrade.Add("You're not packing heat you're packing lukewarm garbage!");
        _upgrade.Add("Sack up, sissyboy!  It's time to become a man!  Now let's see those nuts drop!");
        _upgrade.Add("Get these cards out of my sight until they can bench press their body weight!");

        //Arena Text
        _arena.Add("Are you chicken? Huh? Get it? I fight a chicken all the time. I'm quite famous for it, I really shouldn't have to explain this to you.");
        _arena.Add("Two men enter! One man leaves! Metaphorically.");
        _arena.Add("What we do in the arena echoes in eternity!");
        _arena.Add("I want you to hit me as hard as you can. Just not in the face...or body.");
        _arena.Add("Ready your breakfast and eat hearty! For tonight we fight with cards!");

        //Edit Deck Text
        _editdeck.Add("A strong deck is like propane. Beautiful, efficient, and clean burning.");
        _editdeck.Add("Damn it, this deck just ain't right.");
        _editdeck.Add("Stop being so gol dang immature and clean up your deck!");
        _editdeck.Add("If you're gonna keep talkin' the talk you need to start walkin' the walk.");
        _editdeck.Add("If you're gonna do something wrong, then do it right!");

    }

    /// <summary>
    /// Stores one callback, replacing any earlier one; it receives this popup.
    /// </summary>
    public void setOnAction(System.Action<PostBattleSuggestionPopup> callback) {
        _OnAction = callback;
    }
    
    /// <summary>
    /// The callback runs before Hide, so it acts while the popup is still open.
    /// </summary>
    public void OnAction() {
        if (_OnAction != null) {
            _OnAction(this);
        }
        if (!DontHideOnAction) {
            Hide();
        }
    }
}
