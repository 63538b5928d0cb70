/*
 * Card filter data and the popup that edits it. CardFilter holds the selected rarities, traits,
 * fusion levels, shows and skills and tests cards against them. CardFilterPopup turns the toggle
 * buttons on to match a given filter, builds the trait and skill buttons on first use, and on
 * apply reads the toggles back into a new filter that it passes to the owner's callback before
 * hiding.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class CardFilter {

    public List<int> Rarities = new List<int>();
    public List<string> Traits = new List<string>();
    public List<int> Fusions = new List<int>();
    public List<int> Shows = new List<int>();
    public List<string> Skills = new List<string>();

    /// <summary>
    /// Each empty list puts no limit on its category; a non-empty list must contain the card's
    /// value. The categories are combined with AND and the values inside one with OR. Example:
    /// Rarities {3, 4} and Skills {"a"} match a rarity 4 card only if one of its skills has SkillID
    /// "a".
    /// </summary>
    public bool IsMatch(ServiceCardData card)
    {
        if (Rarities.Count > 0 && !Rarities.Contains(card.Stats.Rarity))
            return false;
        if (Traits.Count > 0 && !Traits.Contains(card.BaseCard.Trait))
            return false;
        if (Fusions.Count > 0 && !Fusions.Contains(card.Stats.FusionLevel))
            return false;
        if (Shows.Count > 0 && !Shows.Contains(card.BaseCard.Type))
            return false;
        if (Skills.Count > 0 && !Skills.Any((x) => card.Stats.Skills.Any((y) => y.SkillID == x)))
            return false;

        return true;
    }
}

public class CardFilterPopup : Popup {

    public tk2dUIToggleButton[] Rarities;
    public tk2dUIToggleButton[] Fusions;
    public tk2dUIToggleButton[] Shows;
    public tk2dUIScrollableArea TraitsScrollPane;
    public tk2dUILayoutContainerSizer TraitsRow1;
    public tk2dUILayoutContainerSizer TraitsRow2;

    public tk2dUIScrollableArea SkillsScrollPane;
    public tk2dUILayoutContainerSizer SkillsRow1;
    public tk2dUILayoutContainerSizer SkillsRow2;

    public GameObject CardFilterToggleButtonPrefab;

    public tk2dUIToggleButton[] Traits { get; private set; }
    public tk2dUIToggleButton[] Skills { get; private set; }

    private CardFilter _filter;

    private Action<CardFilter> _OnAction;

    public CardFilterPopup Init(CardFilter filter = null)
    {
        base.Init();

        // Without a filter, a new empty one is used, so every toggle starts off.
        _filter = filter != null ? filter : new CardFilter();

        // Set rarities
        foreach (tk2dUIToggleButton button in Rarities)
            button.IsOn = false;
        // Toggles are matched by object name, so rarity, fusion and show buttons must be named
        // with their number as text, for example "3".
        foreach (int r in _filter.Rarities)
            foreach (tk2dUIToggleButton button in Rarities)
                if (button.name == r.ToString())
                {
                    button.IsOn = true;
                    break;
                }

        // Set Fusion Levels
        foreach (tk2dUIToggleButton button in Fusions)
            button.IsOn = false;
        foreach (int f in _filter.Fusions)
            foreach (tk2dUIToggleButton button in Fusions)
                if (button.name == f.ToString())
                {
                    button.IsOn = true;
                    break;
                }

        // Set Shows
        foreach (tk2dUIToggleButton button in Shows)
            button.IsOn = false;
        foreach (int s in _filter.Shows)
            foreach (tk2dUIToggleButton button in Shows)
                if (button.name == s.ToString())
                {
                    button.IsOn = true;
                    break;
                }

        // Traits
        if (TraitsRow1.ItemCount == 0)
        {
            List<string> traitIDs = Managers.Card.getAllTraitIDs();
            Traits = new tk2dUIToggleButton[traitIDs.Count];
            for (int a = 0; a < traitIDs.Count; a++)
            {
                tk2dUIToggleButton button = GameObject.Instantiate(CardFilterToggleButtonPrefab).GetComponent<tk2dUIToggleButton>();
                button.name = traitIDs[a];
                tk2dSprite sprite = button.transform.FindChild("Button").FindChild("Icon").GetComponent<tk2dSprite>();
                // Gives the icon a list of sprite names: the "_centered" variant, then the plain
                // icon, then a placeholder.
                CardBabies.Utils.ScreenUtil.SetSprite(sprite, new List<string> { Managers.Card.GetTraitByID(traitIDs[a]).Icon + "_centered", Managers.Card.GetTraitByID(traitIDs[a]).Icon, "placeholderSkillIcon" });
                // Even indexes go to the first row and odd ones to the second, so trait 0 is on
                // top, trait 1 below it, trait 2 on top again.
                if (a % 2 == 0)
                    TraitsRow1.AddLayout(button.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
                else
                    TraitsRow2.AddLayout(button.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
                Traits[a] = button;
            }
            TraitsRow1.Refresh();
            TraitsRow2.Refresh();
            // The scroll length follows the wider of the two rows.
            TraitsScrollPane.ContentLength = Mathf.Max(TraitsRow1.GetInnerSize().x, TraitsRow2.GetInnerSize().x);
        }
        foreach (tk2dUIToggleButton button in Traits)
            button.IsOn = false;
        foreach (string t in _filter.Traits)
            foreach (tk2dUIToggleButton button in Traits)
                if (button.name == t)
                {
                    button.IsOn = true;
                    break;
                }
        

        // Skills
        if (SkillsRow1.ItemCount == 0)
        {
            List<string> skillIDs = Managers.Card.getAllSkillIDs();
            Skills = new tk2dUIToggleButton[skillIDs.Count];
            for (int a = 0; a < skillIDs.Count; a++)
            {
                tk2dUIToggleButton button = GameObject.Instantiate(CardFilterToggleButtonPrefab).GetComponent<tk2dUIToggleButton>();
                button.name = skillIDs[a];
                tk2dSprite sprite = button.transform.FindChild("Button").FindChild("Icon").GetComponent<tk2dSprite>();
                CardBabies.Utils.ScreenUtil.SetSprite(sprite, new List<string> { Managers.Card.GetSkillTypeByID(skillIDs[a]).Icon + "_centered", Managers.Card.GetSkillTypeByID(skillIDs[a]).Icon, "placeholderSkillIcon" });
                if (a % 2 == 0)
                    SkillsRow1.AddLayout(button.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
                else
                    SkillsRow2.AddLayout(button.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
                Skills[a] = button;
            }
            SkillsRow1.Refresh();
            SkillsRow2.Refresh();
            SkillsScrollPane.ContentLength = Mathf.Max(SkillsRow1.GetInnerSize().x, SkillsRow2.GetInnerSize().x);
        }
        foreach (tk2dUIToggleButton button in Skills)
            button.IsOn = false;
        foreach (string s in _filter.Skills)
            foreach (tk2dUIToggleButton button in Skills)
                if (button.name == s)
                {
                    button.IsOn = true;
                    break;
                }
        
        return this;
    }

    public void ClearFilter()
    {
        foreach (tk2dUIToggleButton button in Rarities)
            button.IsOn = false;
        foreach (tk2dUIToggleButton button in Fusions)
            button.IsOn = false;
        foreach (tk2dUIToggleButton button in Shows)
            button.IsOn = false;
        foreach (tk2dUIToggleButton button in Traits)
            button.IsOn = false;
        foreach (tk2dUIToggleButton button in Skills)
            button.IsOn = false;

        // Applying with every toggle off sends an empty filter, which matches every card.
        ApplyFilter();
    }

    public void ApplyFilter()
    {
        // A new object is made, so the filter passed to Init is never changed; the owner gets the
        // edited filter only through the callback.
        _filter = new CardFilter();
        foreach (tk2dUIToggleButton button in Rarities)
            if (button.IsOn)
                _filter.Rarities.Add(int.Parse(button.name));
        foreach (tk2dUIToggleButton button in Fusions)
            if (button.IsOn)
                _filter.Fusions.Add(int.Parse(button.name));
        foreach (tk2dUIToggleButton button in Shows)
            if (button.IsOn)
                _filter.Shows.Add(int.Parse(button.name));
        foreach (tk2dUIToggleButton button in Traits)
            if (button.IsOn)
                _filter.Traits.Add(button.name);
        foreach (tk2dUIToggleButton button in Skills)
            if (button.IsOn)
                _filter.Skills.Add(button.name);
        OnAction();
        Hide();
    }

    public void SetOnAction(Action<CardFilter> callback)
    {
        _OnAction = callback;
    }

    private void OnAction()
    {
        if (_OnAction != null)
            _OnAction(_filter);
    }
}
