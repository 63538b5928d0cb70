/*
 * Holds what happened in one battle turn, phase by phase: begin-of-turn statuses, draws, plays,
 * actions, end-of-turn statuses, and the uids of cards removed from each side. The Has...
 * properties let callers skip empty phases. OutcomeWin and OutcomeLoss are not read from the turn
 * JSON; ServiceCombatData sets them on the last turn once the battle result is known.
 */
using System.Collections.Generic;
using CardBabies.Utils;
using DorvaDex.Data;

public class ServiceCombatTurnData : ServiceData
{
    /// <summary>
    /// All lists start empty so the Has... checks work on an unmapped instance, and both outcome
    /// flags start false.
    /// </summary>
    public ServiceCombatTurnData()
    {
        BeginData = new List<ServiceCombatStatusData>();
        Draws = new List<ServiceCombatDrawData>();
        Plays = new List<ServiceCombatPlayData>();
        Actions = new List<ServiceCombatActionData>();
        EndData = new List<ServiceCombatStatusData>();
        AttackRemovals = new List<int>();
        DefendRemovals = new List<int>();
        OutcomeWin = false;
        OutcomeLoss = false;
    }
    
    /// <summary>
    /// This constructor does not pre-create the lists, so the Has... properties rely on Map
    /// assigning every list.
    /// </summary>
    public ServiceCombatTurnData(JSONObject json)
    {
        Map(json);
    }
    
    public int Turn { get; set; }
    public List<ServiceCombatStatusData> BeginData { get; set; }
    public List<ServiceCombatDrawData> Draws { get; set; }
    public List<ServiceCombatPlayData> Plays { get; set; }
    public List<ServiceCombatActionData> Actions { get; set; }
    public List<ServiceCombatStatusData> EndData { get; set; }
    public List<int> AttackRemovals { get; set; }
    public List<int> DefendRemovals { get; set; }
    public bool OutcomeWin { get; set; }
    public bool OutcomeLoss { get; set; }
    
    public bool HasBeginData
    {
        get
        {
            return BeginData.Count > 0;
        }
    }
    public bool HasDraws
    {
        get
        {
            return Draws.Count > 0;
        }
    }
    public bool HasPlays
    {
        get
        {
            return Plays.Count > 0;
        }
    }
    public bool HasActions
    {
        get
        {
            return Actions.Count > 0;
        }
    }
    public bool HasEndData
    {
        get
        {
            return EndData.Count > 0;
        }
    }
    /// <summary>
    /// True for either result. A turn built by Map keeps both flags false until ServiceCombatData
    /// marks the last turn.
    /// </summary>
    public bool HasOutcome
    {
        get
        {
            return (OutcomeWin || OutcomeLoss);
        }
    }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        
        // The turn number comes from the key under which this turn's JSON object sits, not from a
        // field inside it.
        Turn = json.Key.ToInt();
        BeginData = json.ToJSONList<ServiceCombatStatusData>("begin");
        Draws = json.ToJSONList<ServiceCombatDrawData>("draws");
        Plays = json.ToJSONList<ServiceCombatPlayData>("plays");
        Actions = json.ToJSONList<ServiceCombatActionData>("actions");
        EndData = json.ToJSONList<ServiceCombatStatusData>("end");
        // attack_kill and defend_kill hold plain card uids rather than objects.
        AttackRemovals = json.ToJSONIntList("attack_kill");
        DefendRemovals = json.ToJSONIntList("defend_kill");
    }
    
    #endregion
    
    public override string ToString()
    {
        return string.Format("[ServiceCombatTurnData: Turn={0}, BeginData={1}, Draws={2}, Plays={3}, Actions={4}, EndData={5}, AttackRemovals={6}, DefendRemovals={7}]", Turn, BeginData, Draws, Plays, Actions, EndData, AttackRemovals, DefendRemovals);
    }
}
