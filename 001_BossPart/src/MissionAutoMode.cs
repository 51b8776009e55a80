/// <summary>
/// How the battle plays itself (the auto button's positions, saved in preferences).
/// </summary>
public enum MissionAutoMode
{
	Manual,
	Auto,
	Auto_UsedSkill
}
