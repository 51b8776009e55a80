/// <summary>
/// A ship in battle: the loaded ship of ShipBaseScript with its hit points.
/// </summary>
public class BattleShipBaseScript : ShipBaseScript
{
	public long now_hp;
	public long max_hp;
}
