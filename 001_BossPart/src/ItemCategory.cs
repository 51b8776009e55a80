/// <summary>
/// The kind of a thing a player receives (the object_category and drop_category values).
/// </summary>
public enum ItemCategory
{
	CONSUME_ITEM = 1,
	PARTS = 2,
	SHIP = 3,
	SHIP_PLAN_PEACE = 4,
	CHARACTER = 5,
	GOLD = 11,
	INTRODUCE_POINT = 12,
	CP = 13,
	TREASURE_GACHA = 17
}
