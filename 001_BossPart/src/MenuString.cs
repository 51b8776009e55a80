/// <summary>
/// Holds fixed menu text as static readonly fields: screen titles, message labels, sprite names for
/// menu icons, and tutorial dialogue. Each dialogue array is paired with a char array of the same
/// length that gives one face code per line, matched by index. Dialogue strings use NGUI color
/// markup, where [ff0000] starts red text and [-] restores the previous color, and \n breaks a
/// line. The first-challenge text adds two more arrays read at the same index, a tips name and an
/// int for each line.
/// </summary>
public class MenuString
{
	public static readonly string		PREPARATION_TITLE 			= "出航準備";
	public static readonly string		DOCK_TITLE					= "ドック";
	
	public static readonly string		PREPARATION_MESSAGE_LABEL	= "船員や船の管理を行います。";
	public static readonly string		DOCK_MESSAGE_LABEL			= "所持している船のカスタマイズやパーツの管理を行います。";
	public static readonly string		FLEET_MESSAGE_LABEL			= "所属している船団の情報を確認できます。";
	
	
	/// <summary>
	/// These are sprite names for the menu icons, used to pick images rather than shown as text.
	/// </summary>
	public static readonly string		ICON_DOCK	= "icon_doc";
	public static readonly string		ICON_CREW		= "icon_senin";
	public static readonly string		ICON_FLEET	= "icon_guild";

	/// <summary>
	/// The old_tuto sets follow the same pairing as the tuto sets: old_tuto_01 has three lines and
	/// old_tuto_Face01 has three codes.
	/// </summary>
	public static readonly string[] old_tuto_01 = new string[]{
		"[ff0000]【ミッション】[-]にせよ[ff0000]【艦隊戦】[-]にせよ\n飛行艇で戦うには[ff0000]【船員】[-]が必要よ",
		"今いる[ff0000]【船員】[-]だけじゃ心細いし……\nまずは新しい[ff0000]【船員】[-]を仲間にしましょ！",
		"新しい[ff0000]【船員】[-]は[ff0000]【紹介所】[-]で紹介してもらえるの",
	};
	public static readonly char[] old_tuto_Face01 = new char[]{
		'g',
		'g',
		'g',
	};

	public static readonly string[] old_tuto_02 = new string[]{
		"仲間になった[ff0000]【船員】[-]は\n[ff0000]【部隊】[-]に編成しないと[ff0000]戦闘に参加できない[-]の",
		"試しに[ff0000]【出航準備】[-]から[ff0000]【船員管理】[-]に移動して\n[ff0000]【ミッション部隊編成】[-]を選んでみて",
	};
	public static readonly char[] old_tuto_Face02 = new char[]{
		'g',
		'g',
	};

	public static readonly string[] old_tuto_03 = new string[]{
		"それじゃ、次は[ff0000]【ミッションバトル】[-]の応用編よ",
	};
	public static readonly char[] old_tuto_Face03 = new char[]{
		'g',
	};

	public static readonly string[] old_tuto_04 = new string[]{
		"さて、[ff0000]【ミッション】[-]にも慣れたし\n今度は君の飛行艇に[ff0000]【パーツ】[-]を装備してみましょ！",
		"[ff0000]【パーツ】[-]は見た目だけじゃなくて船の強さにも関係するから、\n良く考えてカスタマイズしてね",	
		"それじゃ、さっそくやってみましょうか"
	};
	public static readonly char[] old_tuto_Face04 = new char[]{
		'g',
		'g',
		'g',
	};

	public static readonly string[] old_tuto_05 = new string[]{
		"飛行艇の装備もバッチリ整ったし\n次は空の花形、[ff0000]【艦隊戦】[-]に参加してみましょ！",
		"[ff0000]【艦隊戦】[-]っていうのは\n飛行艇のグループである[ff0000]【船団】[-]同士の大規模な戦いのことね",
		"[ff0000]【艦隊戦】[-]の迫力は圧巻だから、楽しみにしててね",
	};
	public static readonly char[] old_tuto_Face05 = new char[]{
		'g',
		'g',
		'e',
	};

    /// <summary>
    /// Five lines, matched one to one by the five codes in tuto_Face01.
    /// </summary>
    public static readonly string[] tuto_01 = new string[]{
		"ふぅ、ここまでくれば安心ね\nそういえば聞きそびれちゃったけど\n何で君は危険空域を飛んでたの？",
		"えっ！\u3000[ff0000]【艦隊連盟】[-]に向かおうとして道に迷った？\nもう、私がレーダーで見つけたからいいけど\n一歩間違えば命を落としてたのよ？",
		"まぁいいわ\n[ff0000]【艦隊連盟】[-]への入団志望者ってことなら大歓迎よ",
		"私はハル\n[ff0000]【艦隊連盟】[-]のオペレーターをしてるから、今後ともよろしくね",
		"えーっと、それじゃあまずは君の船に乗ってくれる[ff0000]【船員】[-]を探しにいきましょうか\nこっちについてきて",
	};
    public static readonly char[] tuto_Face01 = new char[]{
		'a',
		'f',
		'a',
		'e',
		'a',
	};

    public static readonly string[] tuto_02 = new string[]{
		"それじゃあ[ff0000]【船員】[-]も増えたことだし、さっそく[ff0000]【ミッション部隊】[-]に編成してあげましょ♪",
	};
    public static readonly char[] tuto_Face02 = new char[]{
		'g',
	};

    public static readonly string[] tuto_03 = new string[]{
		"さ、新しい[ff0000]【船員】[-]を編成したんだからやることはただ一つ！\n[ff0000]【ミッション】[-]に突撃よ！",
	};
    public static readonly char[] tuto_Face03 = new char[]{
		'g',
	};

	public static readonly string[] tuto_04 = new string[]{
		"さっきはかなり苦戦しちゃったわね……\nこうなったらもっと強い[ff0000]【船員】[-]を仲間にするわよ！",
	};
	public static readonly char[] tuto_Face04 = new char[]{
		'c',
	};

	public static readonly string[] tuto_05 = new string[]{
		"こっちよこっち！\n早く来てー！",
	};
	public static readonly char[] tuto_Face05 = new char[]{
		'e',
	};
	
    public static readonly string[] tuto_06 = new string[]{
		"いっけない！\n[ff0000]【艦隊戦】[-]が始まるのすっかり忘れてたわ！",
		"説明は後でするから、急いで準備するわよ！",
	};
    public static readonly char[] tuto_Face06 = new char[]{
		'd',
		'a',
	};

	public static readonly string[] tuto_07 = new string[]{
		"きゃー！\n[ff0000]【艦隊戦】[-]が終わっちゃう！\n急いで急いで！",
	};
	public static readonly char[] tuto_Face07 = new char[]{
		'd',
	};

	/// <summary>
	/// Menu_FirstChallenge, Menu_FirstChallengeFace, Menu_FirstChallengeTipsname and
	/// Menu_FirstChallengeBackWindow each hold three entries that are read at the same index.
	/// </summary>
	public static readonly string[] Menu_FirstChallenge = new string[]{
		"達成シートにチャレンジしよう",
		"目的を達成することでいろいろな報酬がもらえるよ！",
		"目標の一覧はここから確認できるからチェックしてみてね！",
	};
	/// <summary>
	/// Entries 0 and 2 hold a space where entry 1 holds a face code, lining up with the empty tips
	/// names at those indices.
	/// </summary>
	public static readonly char[] Menu_FirstChallengeFace = new char[]{
		' ',
		'a',
		' ',
	};
	public static readonly string[] Menu_FirstChallengeTipsname = new string[]{
		string.Empty,
		"mypage01",
		string.Empty,
	};
	/// <summary>
	/// One int per line; only the third line carries 1.
	/// </summary>
	public static readonly int[] Menu_FirstChallengeBackWindow = new int[]{
		0,
		0,
		1,
	};
}
