/*
 * Loads the static card tables (levels, skill types, cards, sets, unit types, traits) from text in
 * a coroutine and marks the manager Started only after all of them are built. It yields one frame
 * between tables. Later API responses fill the commander unlock, upgrade cost, recycle value and
 * commander XP tables, which stay null until their fields arrive. Most lookups return null, 0, an
 * empty string or "???" for unknown IDs. The fusion, max-level and set-visibility helpers index
 * dictionaries directly and throw on unknown keys. The fusion helpers turn an absolute card level
 * into a level within its fusion stage using _FusionLevels.
 */
using UnityEngine;
using System; 
using System.Collections; 
using System.Collections.Generic; 
using System.Linq; 

using DorvaDex;
using DorvaDex.Data; 
using CardBabies.Data; 

/// <summary>
/// Manages all game cardbase and card element data including generating 
/// cards and elements from text data. Provides methods for finding, searching,
/// and filtering card and element data.
/// </summary>
[AddComponentMenu("Tyrant/Managers/Card Manager")]
public class CardManager : GameManager
{
    private List<Card> _Cards; 
    private Dictionary<int, Card> _CardsDict; 
    private Dictionary<int, CardSet> _CardSets; 
    private Dictionary<string, SkillType> _SkillTypes; 
    private Dictionary<int, UnitType> _UnitTypes; 
    private Dictionary<string, UnitTrait> _UnitTraits;
    /// <summary>
    /// Keyed by rarity, then by absolute level, to that level's row.
    /// </summary>
    private Dictionary<int, Dictionary<int, CardLevel>> _CardLevels;
    /// <summary>
    /// Keyed by rarity, then by fusion stage, to the lowest absolute level in that stage; stage 0
    /// is never stored.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> _FusionLevels;
    private Dictionary<int, ServiceCommanderUnlockData> _CommanderUnlocks;
    private Dictionary<int, ServiceCardUpgradeCostData> _CardUpgradeCosts;
    /// <summary>
    /// Reuses the upgrade-cost record type; its Costs array is indexed by card level.
    /// </summary>
    private Dictionary<int, ServiceCardUpgradeCostData> _CardRecycleValues;
    /// <summary>
    /// Keyed by commander level, to the total XP needed to reach that level.
    /// </summary>
    private Dictionary<int, int> _CommanderXPLevels;

    private Color COLOR_T1 = new Color(0.62f, 0.62f, 0.62f);
    private Color COLOR_T2 = new Color(0.14f, 0.81f, 0.37f);
    private Color COLOR_T3 = new Color(0.21f, 0.6f, 0.86f);
    private Color COLOR_T4 = new Color(0.8f, 0.22f, 0.9f);
    private Color COLOR_T5 = new Color(1f, 0.87f, 0.22f);
    private Color COLOR_T6 = new Color(1f, 0.8f, 0f);
    private Color COLOR_T7 = new Color(1f, 1f, 0f);

    public int ComboCardCount { get; private set; }
    public int RegularCardCount { get; private set; }

    public override void Startup() {
        Messenger<string>.Broadcast("LOADING_EVENT", "Loading cards...");
        StartCoroutine(LoadData(AbstractManagers.Data.GetData("cards"), AbstractManagers.Data.GetData("levels"), OnDataLoaded));
    }

    public override void Shutdown() {
        _status = TManagerStatus.Shutdown;
    }

    private IEnumerator LoadData(string cardData, string levelData, Action callback) {
        Debug.Log ("card data starting to load...");
        List<CardLevel> levels = new StaticDataProvider<CardLevel, CardLevelMapper> (levelData).SelectAll ();
        _CardLevels = new Dictionary<int, Dictionary<int, CardLevel>>();
        _FusionLevels = new Dictionary<int, Dictionary<int, int>>();
        // Carries the last explicit fusion stage forward, so rows must be grouped by rarity and
        // ordered by level. Example: rarity 1 with levels 1–6 having fusion values 0,0,1,0,0,2
        // gives levels 1–2 stage 0, 3–5 stage 1, 6 stage 2, and _FusionLevels[1] = {1:3, 2:6}.
        int FusionLevel = 0;
        foreach (CardLevel level in levels)
        {
            if (!_CardLevels.ContainsKey(level.Rarity))
            {
                _CardLevels[level.Rarity] = new Dictionary<int, CardLevel>();
                _FusionLevels[level.Rarity] = new Dictionary<int, int>();
                FusionLevel = 0;
            }

            if (level.FusionLevel == 0)
                level.FusionLevel = FusionLevel;
            else
                FusionLevel = level.FusionLevel;

            _CardLevels[level.Rarity][level.Level] = level;

            if (level.FusionLevel > 0)
            {
                // Keeps the smallest level seen for each stage, so a stage's start level can't be
                // raised by a later row.
                if (!_FusionLevels[level.Rarity].ContainsKey(level.FusionLevel) || _FusionLevels[level.Rarity][level.FusionLevel] > level.Level)
                {
                    _FusionLevels[level.Rarity][level.FusionLevel] = level.Level;
                }
            }
        }

        // Each yield ends the coroutine step, spreading the parsing over several frames.
        yield return 0; 

        // The same card text is parsed again by each provider below, once per table type.
        _SkillTypes = new StaticDataProvider<SkillType, SkillTypeMapper>(cardData).SelectAll().ToDictionary(e => e.SkillTypeID); 

        yield return 0; 

        // Only the card list is defaulted to empty when the provider returns null.
        _Cards = new StaticDataProvider<Card, CardMapper>(cardData).SelectAll() ?? new List<Card>(); 
        _CardsDict = new Dictionary<int, Card>(_Cards.Count); 
        ComboCardCount = 0;
        RegularCardCount = 0;
        foreach (Card c in _Cards) {
            // Dictionary.Add throws on a repeated ID, so card IDs in the data must be unique.
            _CardsDict.Add(c.ID, c); 
            if (c.IsCombo)
            {
                ComboCardCount++;
            } else
            {
                RegularCardCount++;
            }
        }

        yield return 0;

        _CardSets = new StaticDataProvider<CardSet, CardSetMapper>(cardData).SelectAll().ToDictionary(e => e.ID);

        yield return 0;

        _UnitTypes = new StaticDataProvider<UnitType, UnitTypeMapper>(cardData).SelectAll().ToDictionary(e => e.ID); 
        yield return 0; 

        _UnitTraits = new StaticDataProvider<UnitTrait, UnitTraitMapper>(cardData).SelectAll().ToDictionary(e => e.TraitID);
        yield return 0;

        // OnDataLoaded sets the Started status, so other managers see the cards only after every
        // table exists.
        callback(); 
    }

    private void OnDataLoaded() {
        Debug.Log ("cards loaded");
        _status = TManagerStatus.Started; 
    }

    public override void OnAPIResponse(JSONObject json)
    {
        // Each field is optional; a field that is present replaces its whole table rather than
        // merging into it.
        if (json.HasField("hero_store"))
        {
            _CommanderUnlocks = json.ToJSONList<ServiceCommanderUnlockData>("hero_store").ToDictionary(x => x.ID);
        }

        if (json.HasField("card_upgrade_costs"))
        {
            _CardUpgradeCosts = json.ToJSONList<ServiceCardUpgradeCostData>("card_upgrade_costs").ToDictionary(x => x.Rarity);
        }

        if (json.HasField("card_recycle_values"))
        {
            _CardRecycleValues = json.ToJSONList<ServiceCardUpgradeCostData>("card_recycle_values").ToDictionary(x => x.Rarity);
        }

        if (json.HasField("hero_token_requirements"))
        {
            _CommanderXPLevels = new Dictionary<int, int>();
            foreach (JSONObject value in json.GetField("hero_token_requirements").list)
            {
                // The JSON keys are commander levels as text and are parsed to ints; int.Parse
                // throws on a non-numeric key.
                _CommanderXPLevels.Add(int.Parse(value.Key), value.OwnToJSONInt(0));
            }
        }
    }

    /*************************************
     * 
     * Methods for finding or getting a specific card.
     * 
     *************************************/

    public List<Card> GetAllCards()
    {
        // Before loading finishes, this returns a fresh empty list rather than null.
        return _Cards ?? new List<Card>();
    }

    public List<Card> GetAttainableCards()
    {
        // Leaves out commander and combo cards.
        return new List<Card>(_Cards.Where(card => !card.IsCommander && !card.IsCombo));
    }

    public List<Card> GetAttainableCommanderCards()
    {
        // A commander counts only if the server's hero_store data lists it, so _CommanderUnlocks
        // must already be loaded.
        return new List<Card>(_Cards.Where(card => card.IsCommander && _CommanderUnlocks.ContainsKey(card.ID)));
    }

    public List<string> getAllSkillIDs()
    {
        List<string> skills = new List<string>();

        foreach (var skill in _SkillTypes.Keys)
        {
            skills.Add(skill);
        }

        return skills;
    }

    public List<string> getAllTraitIDs()
    {
        List<string> traits = new List<string>();

        foreach (var trait in _UnitTraits.Keys)
        {
            traits.Add(trait);
        }

        return traits;
    }

    /// <summary>
    /// An unknown ID, or a call before loading, yields null.
    /// </summary>
    public Card GetCardByID(int cardID)
    {
        if (_CardsDict == null)
        {
            return null;
        } 

        try
        {
            return _CardsDict[cardID];
        }
        catch (KeyNotFoundException)
        {
            return null; 
        }
    }

    public CardLevelStats GetCardStats(int cardID, int level)
    {
        Card card = GetCardByID(cardID);
        if (card == null)
            return null;

        // getLevel may itself return null for a level the card doesn't have.
        return card.getLevel(level);
    }

    public int getSkillOrder(string skillTypeID)
    {
        SkillType skill = GetSkillTypeByID(skillTypeID);
        if (skill == null)
        {
            // -1 marks an unknown skill type.
            return -1;
        }
        return skill.Order;
    }

    public SkillType GetSkillTypeByID(string skillTypeID)
    {
        SkillType skillType; 
        return _SkillTypes.TryGetValue(skillTypeID, out skillType) ? skillType : null;
    }

    public UnitTrait GetTraitByID(string traitID)
    {
        UnitTrait unitTrait; 
        return _UnitTraits.TryGetValue(traitID, out unitTrait) ? unitTrait : null;
    }

    public UnitType GetUnitTypeByID(int unitTypeID)
    {
        UnitType unitType;
        return _UnitTypes.TryGetValue(unitTypeID, out unitType) ? unitType : null;
    }

    /// <summary>
    /// Unknown card IDs are skipped. With ignoreInventory each card with a positive quantity
    /// appears once; otherwise it appears Quantity times. Example: {CardID 5, Quantity 3} adds 1
    /// entry versus 3, all the same Card instance.
    /// </summary>
    public List<Card> BuildFromCardData(List<ServiceDeckCardData> cardDataList, bool ignoreInventory)
    {
        var cards = new List<Card>();

        foreach (var cardData in cardDataList)
        {
            var card = GetCardByID(cardData.CardID);
            if (card != null)
            {
                if (ignoreInventory && cardData.Quantity > 0)
                {
                    cards.Add(card);
                }
                else
                {
                    for (int i = 0; i < cardData.Quantity; ++i)
                    {
                        cards.Add(card);
                    }
                }
            }
        }

        return cards;
    }

    public ServiceSkillData getCardSkill(int cardID, string skillID, int level)
    {
        var card = GetCardByID(cardID);
        if (card == null)
        {
            return null;
        }

        var cardstats = card.getLevel(level);
        if (cardstats == null)
        {
            return null;
        }

        return cardstats.Skills.FirstOrDefault(cs => cs.SkillID == skillID);
    }
    
    /// <summary>
    /// Fills {x} with the skill's X value and {y} with Y. A numeric Y is replaced by that unit
    /// type's name, or by nothing if unknown. Example: X=2, Y="3", unit type 3 named "Raider", Desc
    /// "Strike {x} {y} units" gives "Strike 2 Raider units".
    /// </summary>
    public string getSkillDisplay(int cardID, string skillID, int level, bool shortDesc = false)
    {
        var card = GetCardByID(cardID);
        var skillType = GetSkillTypeByID(skillID);

        if (card == null || skillType == null)
        {
            Debug.LogError("unknown card and skill display. card id: " + cardID + ", skill id: " + skillID);
            return string.Empty;
        }

        var data = card.getLevel(level);
        if (data == null)
        {
            return string.Empty;
        }

        var cardSkill = data.Skills.FirstOrDefault(cs => cs.SkillID == skillID);

        if (cardSkill == null)
        {
            return string.Empty;
        }

        int x = cardSkill.X;
        string display = shortDesc ? skillType.ShortDesc : skillType.Desc;
        display = display.Replace("{x}", x.ToString());

        // convert enemy type to trait name
        string y = cardSkill.Y;
        int iy = 0;
        if (int.TryParse(y, out iy))
        {
            var trait = GetUnitTypeByID(iy);
            y = (trait != null) ? trait.Name : string.Empty;
        }

        // Both branches substitute y, so an empty y simply removes the placeholder.
        if (y != string.Empty)
        {
            display = display.Replace("{y}", y);
        }
        else
        {
            display = display.Replace("{y}", string.Empty);
        }
        // Replace collapses each pair of spaces once, removing the gap left by an emptied {y}; the
        // first character is then capitalized.
        display = display.Replace("  ", " ").Trim();
        display = display.Substring(0, 1).ToUpper() + display.Substring(1);

        return display;
    }

    /// <summary>
    /// Formats a skill record directly, with no card or level lookup; it uses the same placeholder
    /// rules as the overload above.
    /// </summary>
    public string getSkillDisplay(ServiceSkillData skill, bool shortDesc = false)
    {
        var skillType = GetSkillTypeByID(skill.SkillID);
        if (skillType == null)
        {
            return string.Empty;
        }

        string display = shortDesc ? skillType.ShortDesc : skillType.Desc;
        display = display.Replace("{x}", skill.X.ToString());

        // convert enemy type to trait name
        string y = skill.Y;
        int iy = 0;
        if (int.TryParse(y, out iy))
        {
            var trait = GetUnitTypeByID(iy);
            y = (trait != null) ? trait.Name : string.Empty;
        }

        if (y != string.Empty)
        {
            display = display.Replace("{y}", y);
        }
        else
        {
            display = display.Replace("{y}", string.Empty);
        }
        display = display.Replace("  ", " ").Trim();
        display = display.Substring(0, 1).ToUpper() + display.Substring(1);

        return display;
    }

    public string getSkillName(string skillID)
    {
        // "???" is shown for an unknown skill ID.
        string name = "???";
        SkillType skill = GetSkillTypeByID(skillID);
        if (skill == null)
        {
            return name;
        }
        return skill.Name;
    }

    public string getCardSkillName(ServiceSkillData cardSkill)
    {
        string name = getSkillName(cardSkill.SkillID);
        return name;
    }

    public string getSkillIcon(string skillID)
    {
        SkillType skill = GetSkillTypeByID(skillID);
        if (skill == null)
        {
            return string.Empty;
        }
        return skill.Icon;
    }

    public bool IsVisibleSet(int setID)
    {
        // IDs of zero or less count as hidden without a lookup; positive IDs index _CardSets
        // directly and throw if absent.
        return setID <= 0 ? false : _CardSets[setID].Visible;
    }
    
    public ServiceSkillData getCardSkill(ServiceCardData card, string SkillID)
    {
        // List.Find gives null when the card has no such skill, which getCardSkillValue turns into
        // 0.
        return card.Stats.Skills.Find(x => x.SkillID == SkillID);
    }

    public int getCardSkillValue(ServiceCardData card, string SkillID)
    {
        var cardSkill = getCardSkill(card, SkillID); 
        return (cardSkill == null) ? 0 : cardSkill.X; 
    }

    public int getCardSkillValue(int card_id, int level, string skill_id)
    {
        var card = GetCardByID(card_id);
        if (card == null)
        {
            return 0;
        }

        var cardstats = card.getLevel(level);
        if (cardstats == null)
        {
            return 0;
        }

        var cardSkill = cardstats.Skills.FirstOrDefault(cs => cs.SkillID == skill_id);
        if (cardSkill == null)
        {
            return 0;
        }

        return cardSkill.X;
    }

    public int getCardAttack(int card_id, int level)
    {
        var cardstats = GetCardStats(card_id, level);

        if (cardstats != null)
            return cardstats.Attack;

        return 0;
    }

    public int getCardRarity(int card_id)
    {
        var card = GetCardByID(card_id);
        if (card)
            return card.Rarity;

        // Rarity 1 is the fallback when the card is unknown.
        return 1; // Common Card is default
    }

    public int getCardHealth(int card_id, int level)
    {
        var cardstats = GetCardStats(card_id, level);

        if (cardstats!= null)
            return cardstats.Health;

        return 0;
    }

    public string getCardName(int card_id)
    {
        var card = GetCardByID(card_id);
        if (card)
            return card.Name;

        return string.Empty;
    }

    public int GetMaxLevel(int CardID)
    {
        // Indexes directly, so an unknown card ID throws.
        return _CardsDict[CardID].maxLevel;
    }

    /// <summary>
    /// Returns the start level of the next fusion stage, or 0 at max level or in the last stage.
    /// With {1:3, 2:6}: level 4 (stage 1) gives 6, level 6 (stage 2) gives 0.
    /// </summary>
    public int GetNextFusionLevel(int Rarity, int Level, int MaxLevel)
    {
        if (Level >= MaxLevel)
            return 0;

        CardLevel cl = _CardLevels[Rarity][Level];
        int nextLevel = 0;
        if (_FusionLevels[Rarity].TryGetValue(cl.FusionLevel + 1, out nextLevel))
            return nextLevel;

        return 0;
    }

    /// <summary>
    /// Returns the start level of the current stage, with 1 as the floor. With {1:3, 2:6}: level 4
    /// gives 3, level 2 (stage 0) gives 1.
    /// </summary>
    public int GetPrevFusionLevel(int Rarity, int Level)
    {
        if (Level <= 1)
            return 1;

        CardLevel cl = _CardLevels[Rarity][Level];

        if (cl.FusionLevel < 1)
            return 1;

        int prevLevel = 1;
        if (_FusionLevels[Rarity].TryGetValue(cl.FusionLevel, out prevLevel))
            return prevLevel;

        return 1;
    }

    public int GetFusionLevel(int Rarity, int Level)
    {
        return _CardLevels[Rarity][Level].FusionLevel;
    }

    public int GetMaxFusionLevel(int Rarity, int MaxLevel)
    {
        return _CardLevels[Rarity][MaxLevel].FusionLevel;
    }

    public bool IsFusionReady(ServiceCardData card)
    {
        // A card is ready to fuse when it sits on the last level of its stage. Example: level 5
        // with the next stage at 6 is ready; level 4 is not.
        return GetNextFusionLevel(card.Stats.Rarity, card.Stats.Level, card.Stats.MaxLevel) == (card.Stats.Level + 1);
    }

    public int GetDisplayLevel(int Rarity, int Level)
    {
        // Level within the current stage, counting from 1. Example: level 4 with the stage
        // starting at 3 gives 2.
        return (Level - GetPrevFusionLevel(Rarity, Level) + 1);
    }

    public int GetDisplayMaxLevel(int Rarity, int Level, int MaxLevel)
    {
        // In the last stage, MaxLevel + 1 stands in for the next start. Example: level 4, max 10
        // gives 6 − 3 = 3; level 7 gives 11 − 6 = 5.
        int nextFusionLevel = GetNextFusionLevel(Rarity, Level, MaxLevel);
        if (nextFusionLevel == 0)
            nextFusionLevel = MaxLevel + 1;

        return nextFusionLevel - GetPrevFusionLevel(Rarity, Level);
    }

    /// <summary>
    /// returns the color associated with the rarity given. 
    /// </summary>
    public Color getRarityColor(int rarity)
    {
        switch(rarity)
        {
            case 1:
                return COLOR_T1;
            case 2:
                return COLOR_T2;
            case 3:
                return COLOR_T3;
            case 4:
                return COLOR_T4;
            case 5:
                return COLOR_T5;
            case 6:
                return COLOR_T6;
            case 7:
                return COLOR_T7;
            // Any rarity outside 1–7 uses the first tier's color.
            default:
                return COLOR_T1;
        }
    }

    public string getRarityString(int rarity)
    {
        switch(rarity)
        {
            case 1:
                return "Common";
            case 2:
                return "Rare";
            case 3:
                return "Epic";
            case 4:
                return "Legendary";
            case 5:
                return "Mythic";
            case 6:
                return "???";
            default:
                return "???";
        }
    }

    public bool IsCommanderUnlocked(int CardID)
    {
        ServiceCommanderUnlockData commanderUnlock = GetCommanderUnlockData(CardID);

        if (commanderUnlock == null)
        {
            return false;
        }

        if (Managers.Arena.PlayerPvPData.Level >= commanderUnlock.PVPLevelReq)
        {
            return true;
        }

        return false;
    }

    public ServiceCommanderUnlockData GetCommanderUnlockData(int CardID)
    {
        return (_CommanderUnlocks.ContainsKey(CardID)) ? _CommanderUnlocks[CardID] : null;
    }

    /// <summary>
    /// Sums Costs[i] for i from currentLevel up to targetLevel − 1; indices past the array add 0. A
    /// targetLevel of 0 means one level. Example: level 2 to default gives Costs[2]; level 2 to 5
    /// gives Costs[2] + Costs[3] + Costs[4].
    /// </summary>
    public int GetCardUpgradeCost(int rarity, int currentLevel, int targetLevel = 0)
    {
        if (!_CardUpgradeCosts.ContainsKey(rarity))
        {
            return 0;
        }

        int cost = 0;

        if (targetLevel == 0)
        {
            targetLevel = currentLevel + 1;
        }

        for (int i = currentLevel; i < targetLevel; i++)
        {
            if (i < _CardUpgradeCosts[rarity].Costs.Length)
            {
                cost += _CardUpgradeCosts[rarity].Costs[i];
            }
        }

        return cost;

    }

    public int GetCardRecycleValue(int rarity, int level)
    {
        // Unknown rarities and levels past the table are worth 0.
        if (!_CardRecycleValues.ContainsKey(rarity) || level >= _CardRecycleValues[rarity].Costs.Length)
        {
            return 0;
        }

        return _CardRecycleValues[rarity].Costs[level];
    }

    public int CommanderLevelBaseXP(int Level)
    {
        return (_CommanderXPLevels.ContainsKey(Level)) ? _CommanderXPLevels[Level] : 0;
    }

    public int CommanderLevelMaxXP(int Level)
    {
        int xpLevel = Level + 1; //if we are currently level 120 we need the total xp for 121, etc

        // Past the top of the table this falls back to the current level's base XP (or 0), so max
        // and base can be equal.
        return (_CommanderXPLevels.ContainsKey(xpLevel)) ? _CommanderXPLevels[xpLevel] : CommanderLevelBaseXP(Level);
    }
}
