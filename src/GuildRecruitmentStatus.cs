/// <summary>
/// Wraps a recruitment code with implicit conversions to and from int, so ints and the Open, Invite
/// and Closed constants mix freely, and any int converts, not only those three.
/// </summary>
public struct GuildRecruitmentStatus
{
	public const int Open = ServiceGuildData.RECRUITMENT_OPEN, Invite = ServiceGuildData.RECRUITMENT_INVITE, Closed = ServiceGuildData.RECRUITMENT_CLOSED;
	int _value;
	public static implicit operator GuildRecruitmentStatus(int value) { return new GuildRecruitmentStatus { _value = value }; }
	public static implicit operator int(GuildRecruitmentStatus status) { return status._value; }
}
