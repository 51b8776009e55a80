/*
 * Fixed Japanese display text for the fleet battle screens, kept as static readonly fields. It
 * covers confirmation and error prompts, window titles, empty-list notices, labels for the free
 * recovery item and remaining counts, tutorial names, action-log templates and tutorial narration
 * lines. Other classes read the fields directly, as GvGItemManager does with RecoveryFreeItemName.
 */
using UnityEngine;

public class GvGStrings
{
    public static readonly string WillYouBackToMyPage = "マイページに戻りますか？";
    public static readonly string SocketIOError = "通信に失敗しました。";
    public static readonly string DoYouRetry = "リトライしますか？";
    public static readonly string JSONParseError = "JSONのパースに失敗しました。ホームに戻ります。";
    public static readonly string SkillError = "スキルエラー";
    public static readonly string ActionLogTitle = "行動ログ";
    public static readonly string RevivalNow = "今すぐ復活可能";
    public static readonly string AttackSkillWindowTitle = "攻撃スキル選択";
    public static readonly string SupportSkillWindowTitle = "補助スキル選択";
    public static readonly string AwakeSkillWindowTitle = "秘奥義選択";
    public static readonly string ItemUseWindowTitle = "アイテム選択";
    public static readonly string DontHaveSkill = "スキルがありません";
    public static readonly string DontHaveItem = "アイテムがありません";
    /// <summary>
    /// Used as the item name for SNS free-item results, which carry no owned item to look up.
    /// </summary>
    public static readonly string RecoveryFreeItemName = "TP回復薬 (支給品)";
    public static readonly string Rest = "残り";
    public static readonly string Unlimited = "∞";
    public static readonly string RestCountSuffix = "回";
    public static readonly string RecoveryFreeItemDescription = "1艦隊戦毎に無料で1回だけ利用できる";
    /// <summary>
    /// Fixed names for both sides and the player in the tutorial battle, used where real guild and
    /// user names would otherwise appear.
    /// </summary>
    public static readonly string TutorialOwnGuildName = "味方演習艦隊";
    public static readonly string TutorialRivalGuildName = "敵演習艦隊";
    public static readonly string TutorialPlayerName = "プレイヤー";
    public static readonly string TutorialRivalName = "演習標的艦";
    public static readonly string TutorialRegularAttackName = "通常攻撃";
    public static readonly string TutorialRegularAttackDescription = "レギュラーメンバーの通常攻撃";
    public static readonly string TutorialAttackSkillName = "フレイムバレット";
    public static readonly string TutorialAttackSkillDescription = "敵１体に赤属性のダメージを与える";
    /// <summary>
    /// These templates are built from fields declared above them. Static initializers run in
    /// textual order, so moving them above those fields would lose those parts, since a null
    /// concatenates as an empty string.
    /// </summary>
    public static readonly string TutorialRegularAttackLog = TutorialRegularAttackName + "!\n" + TutorialRivalName + "に{DAMAGE}のダメージ!\n{GP} GP獲得!";
    /// <summary>
    /// {DAMAGE}, {GP} and {LEVEL} stay literal for callers to replace; because they are named
    /// rather than numbered, string.Format would reject them.
    /// </summary>
    public static readonly string TutorialAttackSkillLog = TutorialAttackSkillName + " Lv:{LEVEL} !\n" + TutorialRivalName + "に{DAMAGE}のダメージ!\n{GP} GP獲得!";
    public static readonly string TutorialAttackToKingLog = TutorialRegularAttackName + "!\n" + TutorialRivalGuildName + "の空中拠点に{DAMAGE}のダメージ!\n{GP} GP獲得!";

    /// <summary>
    /// Each narration line starts with newline characters and holds its own breaks as \n. Key words
    /// are marked with bracketed colour tags that open with a hex code and close with [-].
    /// </summary>
    public static readonly string tutorial_mes_01_00 = "\n\n【艦隊戦基本操作】";
    public static readonly string tutorial_mes_01_01 = "\nそれじゃあ、さっそく[ff0000]【艦隊戦】[-]を始めるわよ！";
    public static readonly string tutorial_mes_01_02 = "\n気を引き締めて、まずは先制攻撃！";
    public static readonly string tutorial_mes_02_00 = "\n良い感じ！敵にダメージを与えて[ff0000]【GP】[-]を獲得したわ";
    public static readonly string tutorial_mes_02_01 = "\n[ff0000]【艦隊戦】[-]では敵に沢山のダメージを与えて\nこの[ff0000]【GP】[-]を[ff0000]【敵船団】[-]よりも[ff0000]多く稼げば勝利[-]よ";
    public static readonly string tutorial_mes_02_02 = "\n仲間と連携して攻撃すれば\n[ff0000]【CHAIN】[-]が増えて[ff0000]【攻撃力】[-]が上がるわ";
    public static readonly string tutorial_mes_02_03 = "\n[ff0000]【CHAIN】[-]を繋いで攻撃力を上げれば\n[ff0000]【GP】を稼ぎやすくなる[-]の";
    public static readonly string tutorial_mes_03_00 = "\n\n【艦隊戦スキルについて】";
    public static readonly string tutorial_mes_03_01 = "\n[ff0000]【艦隊戦】[-]では通常攻撃の他にも[ff0000]【艦隊戦部隊】[-]に\n編入された[ff0000]【船員】[-]が持っている[ff0000]【艦隊戦スキル】[-]を\n使うことができるわ";
    public static readonly string tutorial_mes_04_00 = "\n[ff0000]【艦隊戦スキル】[-]は攻撃以外にも\n色々な効果が発動するものがあるの";
    public static readonly string tutorial_mes_04_01 = "\n戦況を見極めて、効果的な[ff0000]【艦隊戦スキル】[-]を使ってね";
    public static readonly string tutorial_mes_05_00 = "\n\n【拠点攻撃について】";
    public static readonly string tutorial_mes_05_01 = "\n[ff0000]【敵船団】[-]を[ff0000]一定数まで撃墜状態[-]にすると\n[ff0000]【敵船団】[-]の[ff0000]【拠点】[-]を攻撃できるようになるわ";
    public static readonly string tutorial_mes_06_00 = "\n凄い！\n一発で敵の[ff0000]【拠点】[-]を撃破しちゃった！";
    public static readonly string tutorial_mes_06_01 = "\n[ff0000]【拠点】[-]を撃破すると\n大量の[ff0000]【GP】[-]が手に入るのと同時に……";
    public static readonly string tutorial_mes_06_02 = "\n[ff0000]３分間の【休戦時間】[-]に入るの\n[ff0000]【休戦時間】[-]が終われば、また戦闘が再開されるわ";
    public static readonly string tutorial_mes_06_03 = "\n劣勢の状態でも、敵の[ff0000]【拠点】[-]を撃破できれば\n[ff0000]一気に逆転できる[-]から\n最後まで諦めちゃダメよ！";
    public static readonly string tutorial_mes_07_00 = "\n艦隊戦の説明はこれで終わり";
    public static readonly string tutorial_mes_07_01 = "\n仲間と協力しながら、上手く戦略を立てて戦ってね！";
}
