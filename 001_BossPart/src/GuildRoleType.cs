/// <summary>
/// A member's role in the guild.
/// </summary>
public enum GuildRoleType
{
	SUB_MASTER = 2
}
