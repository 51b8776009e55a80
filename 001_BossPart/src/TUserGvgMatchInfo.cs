/*
 * Model for guild-battle match data that adds no members beyond those of BaseModel.
 */
using UnityEngine;
using CommonLogic;

public class TUserGvgMatchInfo : BaseModel
{
	public TUserGvgMatchInfo()
	{
	}
}
