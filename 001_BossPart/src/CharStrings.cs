/// <summary>
/// キャラ・セリフ文字列。
/// </summary>
public class CharStrings : object {

    /// <summary>
    /// Fixed display strings kept as static fields, so every screen that reads them shares one
    /// copy.
    /// </summary>
    public static readonly string ShipListMenuTitle = "所持船 一覧";

    public static readonly string ShipDetailMenuTitle = "詳細データ確認";

    public static readonly string PartsTypeListMenuTitle = "パーツ変更";

    public static readonly string NoEquipment = "装備なし";

    public static readonly string PartsChangeConfirmDecision = "付け替える";

    public static readonly string Cancel = "キャンセル";

    public static readonly string ShipPlanNotEnough = "設計図が足りていません";

    public static readonly string showShipTitle = "船確認";

    public static readonly string Yes = "はい";

    public static readonly string No = "いいえ";


    /// <summary>
    /// Tutorial speech lines begin with a line break and use NGUI color markup: [ff0000] starts red
    /// text and [-] restores the previous color.
    /// </summary>
    public static readonly string tutorial_mes_00 = "\nちゃんと【パーツ】を装備できたみたいね。";

    public static readonly string tutorial_mes_01 = "\n[ff0000]船の種類に応じて[-]色々な箇所に\n【パーツ】を装備することができるわ。";

    public static readonly string tutorial_mes_02 = "\n自分好みにカスタマイズして飛行艇を強化してあげてね！";

    public static readonly string tutorial_mes_03 = "\nほら、ボロすぎて見てられないから\n倉庫からパーツを掘り出してきてあげたわ！\u3000特別よ！";

    public static readonly string tutorial_mes_04 = "\n【パーツ】はミッション等で手に入れる以外にも\n素材パーツを集めて[ff0000]自分で作成[-]することもできるわ。";

    public static readonly string tutorial_mes_05 = "\n【パーツ】が増えてきたら色々試してみてね。";


    /// <summary>
    /// Short prompts for the numbered tutorial steps. Unlike the speech lines, they have no leading
    /// line break and no markup.
    /// </summary>
    public static readonly string step1Message = "パーツ装備ボタンを押しましょう！";

    public static readonly string step2Message = "パーツを変更しましょう！";

    public static readonly string step3Message = "イスパリオ・ブリッジを押しましょう！";

    public static readonly string step4Message = "変更ボタンを押しましょう！";

    public static readonly string step5Message = "付け替えるボタンを押しましょう！";

}
