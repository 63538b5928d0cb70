/*
 * A reward line built by ServiceMissionData whose private setters are set only in the constructor.
 * Value holds a card ID or a gold amount according to Type, and MinLevel is 0 unless given.
 */
using DorvaDex.Data;

public class ServiceMissionRewardData : ServiceData
{
	public const string TYPE_CARD = "card";
	public const string TYPE_GOLD = "gold";

	public ServiceMissionRewardData(string Type, int Value, int MinLevel = 0)
	{
		this.Type = Type;
		this.Value = Value;
		this.MinLevel = MinLevel;
	}

	public string Type { get; private set; }

	public int MinLevel { get; private set; }

	public int Value { get; private set; }
}
