/// <summary>
/// The guild battle support slots a member can fill.
/// </summary>
public enum GuildSupportCheck
{
	FIRST,
	SECOND,
	MAX
}
