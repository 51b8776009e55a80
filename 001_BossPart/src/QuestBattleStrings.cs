/// <summary>
/// Holds the battle screen's static text: the resume and retire labels, then numbered tutorial
/// messages grouped as 01_xx for basic controls and 02_xx for mission skills and rush mode. Nothing
/// here runs; other code only reads the readonly fields. Highlighted words use NGUI color markup,
/// where [ff0000] starts red text and [-] ends it. Each message opens with one or two line breaks,
/// and the \n breaks inside set where its lines wrap.
/// </summary>
public class QuestBattleStrings {   //出撃時相関

    //--------------------------------------
    public static readonly string ReStart = "再開";
    /// <summary>
    /// Retire label; ReStart just above it is the resume label.
    /// </summary>
    public static readonly string	Retire		= "リタイア";			//リタイア

    /// <summary>
    /// The 01 series walks through basic play in order: tracing targets with a finger, building
    /// chains for stronger attacks, the three target colours tied to crew members, and chains
    /// breaking on touching another colour.
    /// </summary>
    public static readonly string tutorial_mes_01_00 = 	"\nまずは、基本的な操作方法の説明をするわ";
    public static readonly string tutorial_mes_01_01 = "\n前方の敵船の上に丸い[ff0000]【ターゲット】[-]が\n表示されてるでしょ？　その[ff0000]【ターゲット】[-]を、指で[ff0000]スライド[-]\n[ff0000]しながらなぞって[-]みて";
    public static readonly string tutorial_mes_01_02 = 	"\n良い感じね\n今みたいに[ff0000]【ターゲット】[-]をなぞって攻撃をしていくの\n[ff0000]【ターゲット】[-]をたくさんつなげて[ff0000]連鎖[-]させれば\nより[ff0000]強力な攻撃[-]ができるわ";
    public static readonly string tutorial_mes_01_03 = 	"\n[ff0000]【ターゲット】[-]の色は[ff0000]三種類[-]あるんだけど\n消した色によって、その色に対応した[ff0000]【船員】[-]が攻撃すること\nができるわ";
    public static readonly string tutorial_mes_01_04 = 	"\nなぞっている途中で[ff0000]別の色の【ターゲット】[-]に触ると\nその瞬間に[ff0000]連鎖が途切れちゃう[-]から注意して";
    /// <summary>
    /// 01_05 to 01_08 explain attack time: failing to defeat the enemy before it runs out brings an
    /// enemy attack, which lowers HP, and HP reaching zero fails the mission.
    /// </summary>
    public static readonly string tutorial_mes_01_05 = 	"\n次は[ff0000]【攻撃時間】[-]について説明するわね";
    public static readonly string tutorial_mes_01_06 = 	"\nこの[ff0000]【攻撃時間】[-]は君が[ff0000]攻撃できる残り時間[-]を表してるの";
                                                            
    public static readonly string tutorial_mes_01_07 = 	"\n[ff0000]【攻撃時間】[-]が無くなるまでに敵を倒さないと\n[ff0000]敵からの攻撃を受けてしまう[-]わ";
    public static readonly string tutorial_mes_01_08 = 	"\n敵の攻撃を受けると、その分の[ff0000]【HP】[-]が減っちゃうの\n[ff0000]【HP】[-]が０になると[ff0000]ミッション失敗[-]になるから気をつけて！";
    /// <summary>
    /// 01_09 to 01_11 cover the yellow bullets the enemy fires during attack time in real battles,
    /// which cut off a chain in progress when hit.
    /// </summary>
    public static readonly string tutorial_mes_01_09 = 	"\n本番だと[ff0000]【攻撃時間】[-]の間でも\n敵が[ff0000]黄色い弾で攻撃してくる[-]ようになるわ";
    public static readonly string tutorial_mes_01_10 = 	"\n[ff0000]【ターゲット】をなぞっている最中[-]にこの黄色い弾に当た\nると、[ff0000]連鎖が強制中断[-]されちゃうから気をつけて";
    public static readonly string tutorial_mes_01_11 = 	"\n黄色い弾に注意しながら\n[ff0000]連鎖[-]を繋いで[ff0000]大ダメージ[-]を与えてね";
    /// <summary>
    /// 02_00 and 02_03 are section headings and open with two line breaks instead of one; 02_01 and
    /// 02_02 explain mission skills, fired by crew members once skill points are charged.
    /// </summary>
    public static readonly string tutorial_mes_02_00 = "\n\n【ミッションスキルについて】";
    public static readonly string tutorial_mes_02_01 = 	"\n[ff0000]【ミッションスキル】[-]を持ってる[ff0000]【船員】[-]は\n[ff0000]【スキルポイント】[-]を溜めることで特別な\n[ff0000]【ミッションスキル】[-]を発動することができるわ";
    public static readonly string tutorial_mes_02_02 = 	"\n[ff0000]【ミッションスキル】[-]には攻撃、回復の他にも[ff0000]色々な効果[-]\nがあるの　[ff0000]【ミッションスキル】[-]を上手く組み合わせて\n大逆転すると、とっても気持ちいいわよ";
    public static readonly string tutorial_mes_02_03 = "\n\n【ラッシュモードについて】";
    /// <summary>
    /// 02_04 to 02_07 describe the rush gauge, filled by clearing many targets at once, and rush
    /// mode, where touching any target counts regardless of colour until its time runs out.
    /// </summary>
    public static readonly string tutorial_mes_02_04 = 	"\n[ff0000]【ターゲット】[-]を[ff0000]一度にたくさん消す[-]ことで\n[ff0000]【ラッシュゲージ】[-]が溜まっていくわ";
    public static readonly string tutorial_mes_02_05 = 	"\n[ff0000]【ラッシュゲージ】[-]をMAXにすれば\n[ff0000]【ラッシュモード】[-]に突入！";

    public static readonly string tutorial_mes_02_06 =	"\n[ff0000]【ラッシュモード】[-]中は[ff0000]色に関係なく[-]\n[ff0000]【ターゲット】[-]に触れるだけでOK！[-]　とにかく[ff0000]【ターゲット】[-]\n[ff0000]に触れるだけ[-]で連続攻撃ができるようになるの";
    public static readonly string tutorial_mes_02_07 = 	"\nでも[ff0000]【ラッシュモード】[-]は[ff0000]一定時間が経つと終了[-]しちゃうの\nだから素早く[ff0000]【ターゲット】[-]をなぞるかタップして\n時間内に多くのダメージを与えてね";

    /// <summary>
    /// 02_08 to 02_11 are not readable text; each is one string assembled from several literals
    /// joined with +.
    /// </summary>
    public static readonly string tutorial_mes_02_08 = "mNzZkLpAl0+1BKTLSya/Jm/ItAXBbMrdE5xzJ0LbLuUII1" +
    "IsRxwpF4g9nStMI8m1QXT7bxeYkXsmG8ZC7VQQ7/j9oahKDEjYlFC" +
    "uc4hrSIgX+Pcygv5L0AFYmTgWkP7YjR5Kup3JYc0QWyj5sc97HlAELkM/D1ZVL" +
    "SAVu/ZcJ0U=";
    public static readonly string tutorial_mes_02_09 = "ar" +
    "0h4UWyb7BQUxpHGHfIrscm6tgj1KPdF/alOJe8je4DpxBB/CKWAqE3" +
    "fbYAfuLxO5yGBOMm1vcXYelwxnU19gQzt5o0rapuPHrhOyJDGNFYUdxcEik" +
    "a6sK3Rqymof3i6iJlapa2/dnppL/OPUABviWJj7IJw0KsLBwjuWfcQbs=";
    public static readonly string tutorial_mes_02_10 = "TQO8S" +
    "6S1sP75cWV7VfIV+gBXy0c2g+OmbbPBXNco/8jTZj30Hj+JB5+LnmVZp8889KKrmHm8ajlcG" +
    "OljX+0uNcZMDjIYRx3DrfcBFGw8AFXdwXs7UhXEf/0XxBw8jQ2kRNWQO11aIAlsaclaNGnBKV" +
    "HOxsg5w8Y9y16RSyBTlA4=";
    public static readonly string tutorial_mes_02_11 = "ndbdYUh8ZLWNhuwpOSDasVZ7LpJGDE678LEGSdBopqMUU1WZY" +
    "nS83YAulSMqbLOhBSEgeSfWWxhxMp0DcvhEWjYUPX2OlGQavUKGtwS7faw/iTcXQJMCV3HRrjE" +
    "9ahPTh7tnV3t/TERSsXTP9qWL9QNUmGuEw6uSMx/R+mbZDSY=";

    /// <summary>
    /// 02_12 and 02_13 are concatenated the same way, each wrapped in RSAKeyValue tags.
    /// </summary>
    public static readonly string tutorial_mes_02_12 =
    "<RSAKeyValue>"
    +"RSA_PRIVATE_KEY_PLACEHOLDER_1"
    +"</RSAKeyValue>";
    public static readonly string tutorial_mes_02_13 =
    "<RSAKeyValue>"
    +"RSA_PRIVATE_KEY_PLACEHOLDER_2"
    +"</RSAKeyValue>";
}
