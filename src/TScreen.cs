/// <summary>
/// NONE is an alias of None (0), so Intro is 1 and each later screen counts up from there.
/// </summary>
public enum TScreen { None = 0, NONE = None, Intro, Home, EditDeck, Map, EventMap, Shop, PvP, Upgrade, Research, Combat, LostConnection, Transition, CarpTutorial, LabsIntro, PreCombatScene }
