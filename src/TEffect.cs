/// <summary>
/// Has the single member Skills, which is also its default value of 0.
/// </summary>
public enum TEffect { Skills }
