/*
 * Plays the reveal of a newly discovered combo card. Init prepares the two component cards, the
 * combo card, the rarity effect and a left or right Spine animation, keeping all but the combo
 * card hidden. OnAfterShow then runs the timed ShowCombo sequence, which reveals them and closes
 * the popup on its own.
 */
using UnityEngine;
using System.Collections;

public class ResearchCompletePopup : Popup
{
    public SkeletonAnimation Skeleton;
    public CardViewFull ComboCard;
    public CardViewFull Card1;
    public CardViewFull Card2;
    public Transform RarityEffect;
    public GameObject[] RarityPrefabs;

    private int _index;

    public ResearchCompletePopup Init(ServiceComboCardData combo, int index)
    {
        base.Init();

        PopAnimation = TPopAnimation.None;

        ShowSound = "Research/cardbabies_discover_rarity_combo";
        HideSound = string.Empty;
        _index = index;

        Skeleton.gameObject.SetActive(false);

        Card1.initialize(new ServiceCardData(combo.ComboCard1ID, 1), CardView.CardStatus.offScreen, 0);
        Card1.gameObject.SetActive(false);

        Card2.initialize(new ServiceCardData(combo.ComboCard2ID, 1), CardView.CardStatus.offScreen, 0);
        Card2.gameObject.SetActive(false);

        ComboCard.initialize(combo, CardView.CardStatus.offScreen, 0);

        RarityEffect.gameObject.SetActive(false);
        // The combo card's rarity is used as an index into RarityPrefabs; a null slot adds no
        // effect.
        GameObject r = RarityPrefabs[ComboCard.CardData.Stats.Rarity];
        if (r != null)
        {
            r = Instantiate(r) as GameObject;
            r.transform.SetParent(RarityEffect, false);
        }

        // Index 1 picks the left-hand animation; every other value picks the right-hand one.
        string animName = _index == 1 ? "Special Combo Reveal FX for New Combo Left" : "Special Combo Reveal FX for New Combo Right";

        Skeleton.state.ClearTrack(0);
        Skeleton.state.SetAnimation(0, animName, false);

        return this;
    }

    public override void OnAfterShow()
    {
        base.OnAfterShow();
        IsTouchEnabled = false;

        StartCoroutine(ShowCombo());
    }

    /// <summary>
    /// Timeline: skeleton on, then one frame later the component cards. After 3 s come the glow and
    /// the rarity effect, then a wait of 2 s for rarity above 4 or 1 s otherwise. Touch comes back
    /// on, and the popup hides itself 3 s after that.
    /// </summary>
    IEnumerator ShowCombo()
    {
        Skeleton.gameObject.SetActive(true);
        yield return null;
        Card1.gameObject.SetActive(true);
        Card2.gameObject.SetActive(true);

        yield return new WaitForSeconds(3.0f);

        ComboCard.showRarityGlow();
        RarityEffect.gameObject.SetActive(true);
        yield return new WaitForSeconds(ComboCard.cardRarity > 4 ? 2.0f : 1.0f);

        // The pop animation is switched on only now, so a hide from here on uses PopSettle while
        // the opening used none.
        PopAnimation = TPopAnimation.PopSettle;
        IsTouchEnabled = true;

        yield return new WaitForSeconds(3.0f);
        Hide();
    }
}
