// The project's element (colour) table: the values the data uses and the advantage chain.
public class Element
{
	public enum ELEMENT
	{
		NOTHING = 0,
		RED = 1,
		GREEN = 2,
		BLUE = 3,
		BLACK = 4,
		FEVER = 5,
		BURST = 6,
		MAX = 7,
		ALL = 99,
	}

	// Party attack slots of TUserPartyInfo: flame is red, wind is green, aqua is blue.
	public const ELEMENT Flame = ELEMENT.RED;
	public const ELEMENT Wind = ELEMENT.GREEN;
	public const ELEMENT Aqua = ELEMENT.BLUE;

	/// <summary>The data value (0 none, 1 red, 2 green, 3 blue, 99 all); unknown values give NOTHING.</summary>
	public static ELEMENT GetElement(int value)
	{
		return System.Enum.IsDefined(typeof(ELEMENT), value) ? (ELEMENT)value : ELEMENT.NOTHING;
	}

	/// <summary>
	/// Same element, or an attacker of ALL or MAX (fever), gives normal; red beats green, green
	/// beats blue, blue beats red for good; any other pair of a coloured attacker gives bad.
	/// </summary>
	public static T GetCoef<T>(ELEMENT self, ELEMENT enemy, T bad, T good, T normal)
	{
		if (self == enemy || self == ELEMENT.ALL || self == ELEMENT.MAX)
		{
			return normal;
		}
		switch (self)
		{
		case ELEMENT.RED:	return enemy == ELEMENT.GREEN ? good : bad;
		case ELEMENT.GREEN:	return enemy == ELEMENT.BLUE ? good : bad;
		case ELEMENT.BLUE:	return enemy == ELEMENT.RED ? good : bad;
		}
		return normal;
	}

	/// <summary>Element icon sprite name; null for a value that has no icon.</summary>
	public static string GetSpriteName(ELEMENT element)
	{
		switch (element)
		{
		case ELEMENT.RED:	return "type_icon_r";
		case ELEMENT.GREEN:	return "type_icon_g";
		case ELEMENT.BLUE:	return "type_icon_b";
		}
		return null;
	}
}
