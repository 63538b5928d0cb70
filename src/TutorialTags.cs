/// <summary>
/// Tag strings marking tutorial highlight, last-card and research-card targets.
/// </summary>
public class TutorialTags
{
	public const string HIGHLIGHT = "Highlight";
	public const string LAST_CARD = "LastCard";
	public const string RESEARCH_CARD = "ResearchCard";
}
