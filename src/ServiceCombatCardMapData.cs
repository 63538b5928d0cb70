/*
 * Represents one card instance inside a battle, keyed by a per-battle CardUID, on top of the
 * shared card data. Name and BaseStats fall back to derived values when no override is set: Name
 * to the card manager's name for CardID, and BaseStats to the current Stats. Status is created on
 * first access, so callers can add to it without a null check. The copy constructor builds new
 * stats from the source's override but copies the status dictionary shallowly, so both copies hold
 * the same status objects.
 */
using System.Collections.Generic;
using CardBabies.Utils;
using DorvaDex.Data;

public class ServiceCombatCardMapData : ServiceCardData
{
    private string _Name = null;
    private ServiceCardStatsData _BaseStats = null;
    private Dictionary<string, ServiceCombatStatusData> _Status = null;
    
    public ServiceCombatCardMapData()
    {}
    
    public ServiceCombatCardMapData(ServiceCombatCardMapData data) : base(data)
    {
        this.CardUID = data.CardUID;
        this._Name = data._Name;
        
        // Only an explicit override is copied. A null _BaseStats stays null, so the copy falls
        // back to its own Stats.
        if(data._BaseStats != null)
        {
            this._BaseStats = new ServiceCardStatsData(data._BaseStats);
        }
        
        if(data._Status != null)
        {
            this._Status = new Dictionary<string, ServiceCombatStatusData>(data._Status);
        }
    }
    
    public ServiceCombatCardMapData(int CardUID, int CardID, int Level) : base(CardID, Level)
    {
        this.CardUID = CardUID;
    }
    
    public ServiceCombatCardMapData(int CardUID, int CardID, int Level, int Health, string Name = null) : base(CardID, Level)
    {
        this.CardUID = CardUID;
        this.Name = Name;
        // Health is written into the Stats built by the base constructor, so BaseStats also
        // reports it unless an override is set later.
        this.Stats.Health = Health;
    }
    
    public ServiceCombatCardMapData(JSONObject json)
    {
        Map(json);
    }
    
    public string Name
    {
        get
        {
            return _Name ?? Managers.Card.getCardName(CardID);
        }
        set
        {
            _Name = value;
        }
    }
    public ServiceCardStatsData BaseStats
    {
        get
        {
            return this._BaseStats ?? Stats;
        }
        set
        {
            this._BaseStats = value;
        }
    }
    
    public Dictionary<string, ServiceCombatStatusData> Status
    {
        get
        {
            if(this._Status == null)
            {
                this._Status = new Dictionary<string, ServiceCombatStatusData>();
            }
            return this._Status;
        }
    }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        // The card uid comes from the key under which this JSON object sits, not from a field
        // inside it.
        CardUID = json.Key.ToInt();
        Stats = new ServiceCardStatsData(json);
    }
    
    #endregion
    
    public override string ToString()
    {
        return string.Format("[ServiceCombatCardMapData: CardUID={0}, CardID={1}]", CardUID, CardID);
    }
}
