/*
 * Holds a read-only snapshot of one raid boss, filled by SetData from the "boss" dictionary nested
 * under "raid_info", together with stats for the player recorded under "finder". Each public
 * property returns a private field that only SetData assigns. The one exception is Finder, which
 * has a public setter. Until SetData runs, numbers read 0 and strings read null. Time values are
 * stored as raw strings and are parsed only when the DateTime properties are read.
 */
using System;
using System.Collections.Generic;

public class RaidDataModel
{
    private string bossName;
    private int boss_id;
    private int boss_lv;
    private int char_id;
    private int correction;
    private int correction_atk;
    private int correction_hp;
    private int current_hp;
    private string description;
    private bool end_flag;
    private int enemy_id;
    private bool escape_flag;
    private int event_id;
    private int guild_id;
    private int guild_point;
    private int boss_hp;
    private int max_lv;
    private int max_point;
    private int point;
    private int rare;
    private int stage_id;
    private int status;
    private int support_flag;
    private int turn_num;
    private string create_at;
    private string escape_at;

    /// <summary>
    /// Property names do not always match the source keys: BossHp comes from "hp" and CreateAt from
    /// "created_at".
    /// </summary>
    public string BossName {get{return bossName;}}
    public int BossId {get{return boss_id;}}
    public int BossLv {get{return boss_lv;}}
    public int CharId {get{return char_id;}}
    public int Correction {get{return correction;}}
    public int CorrectionAtk {get{return correction_atk;}}
    public int CorrectionHp {get{return correction_hp;}}
    public int CurrentHp {get{return current_hp;}}
    public string Description {get{return description;}}
    public bool EndFlag {get{return end_flag;}}
    public int EnemyId {get{return enemy_id;}}
    public bool EscapeFlag {get{return escape_flag;}}
    public int EventId {get{return event_id;}}
    public int GuildId {get{return guild_id;}}
    public int GuildPoint {get{return guild_point;}}
    public int BossHp {get{return boss_hp;}}
    public int MaxLv {get{return max_lv;}}
    public int MaxPoint {get{return max_point;}}
    public int Point {get{return point;}}
    public int Rare {get{return rare;}}
    public int StageId {get{return stage_id;}}
    public int Status {get{return status;}}
    public int SupportFlag {get{return support_flag;}}
    public int TurnNum {get{return turn_num;}}
    public string CreateAt {get{return create_at;}}
    public string EscapeAt {get{return escape_at;}}
    /// <summary>
    /// Parses on every read with DateTime.Parse under the current culture. It throws if the string
    /// is null or not a recognised date, so it should only be read after SetData has stored a valid
    /// "created_at".
    /// </summary>
    public DateTime StartAtDateTime{get{return DateTime.Parse(CreateAt);}}
    /// <summary>
    /// Same parsing rules as StartAtDateTime, applied to "escape_at".
    /// </summary>
    public DateTime EscapeAtDateTime{get{return DateTime.Parse(EscapeAt);}}
    /// <summary>
    /// Replaced with a new instance at the start of each SetData call, so any reference held from
    /// before no longer follows the model.
    /// </summary>
    public FinderData Finder {get;set;}

    public class FinderData
    {
        public  int Atk;
        public  int Attacks;
        public  int Damage;
        public  int Hp;
    }

    /// <summary>
    /// Expects "raid_info", "boss" and "finder" to be nested dictionaries; none of the keys are
    /// checked with ContainsKey before reading.
    /// </summary>
    public void SetData(Dictionary<string, object> data)
    {
        Finder = new FinderData();
        //setting raidboss data
        Dictionary<string, object> raid_info = data.GetObject<Dictionary<string, object>>("raid_info");
        Dictionary<string, object> boss = raid_info.GetObject<Dictionary<string, object>>("boss");
        this.bossName = boss.GetObject<string>("bossName");
        this.boss_id = boss.GetObject<int>("boss_id");
        this.boss_lv = boss.GetObject<int>("boss_lv");
        this.char_id = boss.GetObject<int>("char_id");
        this.correction = boss.GetObject<int>("correction");
        this.correction_atk = boss.GetObject<int>("correction_atk");
        this.correction_hp = boss.GetObject<int>("correction_hp");
        this.current_hp = boss.GetObject<int>("current_hp");
        this.description = boss.GetObject<string>("description");
        // Any value of 1 or more counts as true; 0 and negative values give false.
        this.end_flag = (boss.GetObject<int>("end_flag") < 1)? false  : true ;
        this.enemy_id = boss.GetObject<int>("enemy_id");
        // Uses the same threshold as end_flag: for example, 2 gives true and 0 gives false.
        this.escape_flag = (boss.GetObject<int>("escape_flag") < 1)? false  : true ;
        this.event_id = boss.GetObject<int>("event_id");
        this.guild_id = boss.GetObject<int>("guild_id");
        this.guild_point = boss.GetObject<int>("guild_point");
        this.boss_hp = boss.GetObject<int>("hp");
        this.max_lv = boss.GetObject<int>("max_lv");
        this.max_point = boss.GetObject<int>("max_point");
        this.point = boss.GetObject<int>("point");
        this.rare = boss.GetObject<int>("rare");
        this.stage_id =boss.GetObject<int>("stage_id");
        this.status = boss.GetObject<int>("status");
        this.support_flag = boss.GetObject<int>("support_flag");
        this.turn_num = boss.GetObject<int>("turn_num");
        this.create_at = boss.GetObject<string>("created_at");
        this.escape_at = boss.GetObject<string>("escape_at");

        //setting finder data
        Dictionary<string, object> finder = boss.GetObject<Dictionary<string, object>>("finder");
        this.Finder.Atk = finder.GetObject<int>("atk");
        this.Finder.Attacks = finder.GetObject<int>("attacks");
        this.Finder.Damage = finder.GetObject<int>("damage");
        this.Finder.Hp = finder.GetObject<int>("hp");
    }
}
