/// <summary>
/// A member's role in the guild.
/// </summary>
public enum GuildRoleType
{
	MEMBER = 0,
	MASTER = 1,
	SUB_MASTER = 2
}
