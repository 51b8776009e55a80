/// <summary>
/// Which board the board scene shows: the guild's or a player's profile board.
/// </summary>
public enum BoardType
{
	GUILD_BOARD,
	PROFILE_BOARD
}
