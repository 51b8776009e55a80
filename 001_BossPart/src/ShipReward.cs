/// <summary>
/// 1つの艦船の報酬情報を管理
/// </summary>
public class ShipReward
{
    /// <summary>
    /// Public fields only; they start at zero or false until callers fill them.
    /// </summary>
    public int exp;
    public int ship_exp;
    public int gold;
    public int cp;
    public bool isFirst;
    public int shipId;
}
