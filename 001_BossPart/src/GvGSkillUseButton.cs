/*
 * Adds a SkillData field to cfButton for the button.
 */
using UnityEngine;

public class GvGSkillUseButton : cfButton
{
	public SkillData		skillData;
}
