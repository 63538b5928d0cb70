/// <summary>
/// Declares no members, so a TCombatType value can only come from default or from a cast.
/// </summary>
public enum TCombatType { }
