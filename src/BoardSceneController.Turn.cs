using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;

// The turn loop's helpers: bundle preloading and the trample actions shown after an attack.
public partial class BoardSceneController
{
    // Loads the asset bundles of the cards drawn and played this turn before they are shown.
    IEnumerator Preload() {
        List<int> uids = CurrentTurn.Draws.ConvertAll(d => d.CardUID);
        uids.AddRange(CurrentTurn.Plays.ConvertAll(p => p.CardUID));
        foreach (int uid in uids) {
            ServiceCombatCardMapData card = Managers.Combat.GetCombatCardData(uid);
            if (card != null && card.BaseCard != null) {
                yield return StartCoroutine(PreloadBundle(card.BaseCard.BundleID));
            }
        }
    }

    // With trample on, an attack that carries over is followed by a hit on the commander, which
    // takes the commander's status from the attack; the attack itself no longer tramples, so the
    // board does not show the hit twice.
    void InjectActions() {
        if (!Managers.Player.CombatTrample) return;
        List<ServiceCombatActionData> actions = CurrentTurn.Actions;
        for (int i = actions.Count - 1; i >= 0; i--) {
            ServiceCombatActionData attack = actions[i];
            if (attack.Trample <= 0) continue;
            ServiceCombatActionData trample = new ServiceCombatActionData { CardUID = attack.CardUID, SkillID = SkillType.ATTACK, Value = attack.Trample };
            trample.Targets.Add(attack.TrampleCardUID);
            trample.Status = attack.Status.FindAll(s => s.CardUID == attack.TrampleCardUID);
            attack.Status.RemoveAll(s => s.CardUID == attack.TrampleCardUID);
            attack.Trample = 0;
            actions.Insert(i + 1, trample);
        }
    }
}
