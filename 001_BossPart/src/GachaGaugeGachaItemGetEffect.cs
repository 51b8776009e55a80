/// <summary>
/// ゲージガチャ報酬獲得時に使うEffectオブジェクト用コンポーネント.
/// </summary>
public class GachaGaugeGachaItemGetEffect :  GachaGaugeGachaItemIsland
{
}
