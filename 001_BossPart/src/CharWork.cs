/// <summary>
/// Holds one fixed JSON text in a public static string, alongside a tutorial mode and a CharJson
/// reference that each instance carries. At the top level the JSON has set_ship, which names the
/// ship code "ship000". It also has my_ship, which maps ids such as "1001" to ship records, and
/// then parts, parts_info, tutorial_type, next_scene and data_version. Ship records with
/// get_condition_type "2" carry a six-piece ship_plan list, records with "1" carry a trophy object,
/// and record 1001, with "0", has neither. Almost every number is a quoted string, so any reader
/// has to convert it. Because jsonString is static and not readonly, any code can replace it, and
/// every CharWork sees the new value.
/// </summary>
public class CharWork {

	//--------------------------------------------------------
	public static string jsonString = 
	"{\"set_ship\":\"ship000\",\"my_ship\":{\"1001\":{\"id\":\"1001\",\"name\":\"" +
	"イスパリオ\",\"description\":\"ship000の説明\",\"code\":\"ship000\",\"" +
	"rarity\":\"1\",\"max_lv\":\"20\",\"grow_type\":\"30101\",\"bonus_hp_" +
	"correction\":\"0\",\"bonus_attack_correction\":\"0\",\"quest_skill_id\"" +
	":\"0\",\"gvg_skill_id\":\"0\",\"get_condition_type\":\"0\",\"get_" +
	"condition_id\":\"0\",\"updated_at\":\"2013-11-13 19:16:52\",\"lv\":\"" +
	"1\",\"hp_correction\":\"0\",\"attack_correction\":\"0\",\"exp\":\"0\"," +
	"\"next_total_exp\":\"500\",\"next_exp\":\"500\",\"quest_skill\":null,\"" +
	"gvg_skill\":null,\"body\":\"ship000\",\"head\":[null],\"top\":[null]," +
	"\"bot\":[null],\"tail\":[null],\"side\":[null,null,null]},\"1002\":{\"" +
	"id\":\"1002\",\"name\":\"アニオス\",\"description\":\"ship001の説明\"," +
	"\"code\":\"ship001\",\"rarity\":\"1\",\"max_lv\":\"20\",\"grow_type\":" +
	"\"30101\",\"bonus_hp_correction\":\"15\",\"bonus_attack_correction\":\"5" +
	"\",\"quest_skill_id\":\"20101\",\"gvg_skill_id\":\"0\",\"get_condition_" +
	"type\":\"2\",\"get_condition_id\":\"0\",\"updated_at\":\"2013-11-13 19:" +
	"16:52\",\"ship_plan\":[{\"id\":\"11\",\"plan_id\":\"1002\",\"piece_no\":" +
	"\"1\",\"name\":\"アニオス設計図1\",\"updated_at\":\"2013-10-22 17:14:28\"" +
	",\"count\":0},{\"id\":\"12\",\"plan_id\":\"1002\",\"piece_no\":\"2\"," +
	"\"name\":\"アニオス設計図2\",\"updated_at\":\"2013-10-22 17:14:28\"," +
	"\"count\":0},{\"id\":\"13\",\"plan_id\":\"1002\",\"piece_no\":\"3\"," +
	"\"name\":\"アニオス設計図3\",\"updated_at\":\"2013-10-22 17:14:28\"," +
	"\"count\":0},{\"id\":\"14\",\"plan_id\":\"1002\",\"piece_no\":\"4\"," +
	"\"name\":\"アニオス設計図4\",\"updated_at\":\"2013-10-22 17:14:28\"," +
	"\"count\":0},{\"id\":\"15\",\"plan_id\":\"1002\",\"piece_no\":\"5\"," +
	"\"name\":\"アニオス設計図5\",\"updated_at\":\"2013-10-22 17:14:28\"," +
	"\"count\":0},{\"id\":\"16\",\"plan_id\":\"1002\",\"piece_no\":\"6\"," +
	"\"name\":\"アニオス設計図6\",\"updated_at\":\"2013-10-22 17:14:28\"," +
	"\"count\":0}],\"message\":\"設計図を入手する\"},\"1003\":{\"id\":\"1003\"," +
	"\"name\":\"ズーク\",\"description\":\"ship010の説明\",\"code\":\"ship010" +
	"\",\"rarity\":\"1\",\"max_lv\":\"20\",\"grow_type\":\"30101\",\"bonus_hp_" +
	"correction\":\"5\",\"bonus_attack_correction\":\"15\",\"quest_skill_id\"" +
	":\"0\",\"gvg_skill_id\":\"40101\",\"get_condition_type\":\"2\",\"get_" +
	"condition_id\":\"0\",\"updated_at\":\"2013-11-13 19:16:52\",\"ship_plan" +
	"\":[{\"id\":\"21\",\"plan_id\":\"1003\",\"piece_no\":\"1\",\"name\":" +
	"\"ズーク設計図1\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0}," +
	"{\"id\":\"22\",\"plan_id\":\"1003\",\"piece_no\":\"2\",\"name\":\"ズーク設計図2" +
	"\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"23\"," +
	"\"plan_id\":\"1003\",\"piece_no\":\"3\",\"name\":\"ズーク設計図3\",\"" +
	"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"24\",\"" +
	"plan_id\":\"1003\",\"piece_no\":\"4\",\"name\":\"ズーク設計図4\",\"" +
	"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"25\",\"" +
	"plan_id\":\"1003\",\"piece_no\":\"5\",\"name\":\"ズーク設計図5\",\"" +
	"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"26\",\"" +
	"plan_id\":\"1003\",\"piece_no\":\"6\",\"name\":\"ズーク設計図6\",\"" +
	"updated_at\":\"2013-10-22 17:14:28\",\"count\":0}],\"message\":\"" +
	"設計図を入手する\"},\"1004\":{\"id\":\"1004\",\"name\":\"ミミー\"," +
	"\"description\":\"ship009の説明\",\"code\":\"ship009\",\"rarity\":\"1\"" +
	",\"max_lv\":\"20\",\"grow_type\":\"30101\",\"bonus_hp_correction\":\"10" +
	"\",\"bonus_attack_correction\":\"10\",\"quest_skill_id\":\"40101\"," +
	"\"gvg_skill_id\":\"0\",\"get_condition_type\":\"2\",\"get_condition_id\"" +
	":\"0\",\"updated_at\":\"2013-11-13 19:16:52\",\"ship_plan\":[{\"id\":\"31" +
	"\",\"plan_id\":\"1004\",\"piece_no\":\"1\",\"name\":\"ミミー設計図1\"," +
	"\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"32\",\"" +
	"plan_id\":\"1004\",\"piece_no\":\"2\",\"name\":\"ミミー設計図2\",\"updated_at\":\"" +
	"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"33\",\"plan_id\":\"1004\",\"" +
	"piece_no\":\"3\",\"name\":\"ミミー設計図3\",\"updated_at\":\"2013-10-22 17:14:28" +
	"\",\"count\":0},{\"id\":\"34\",\"plan_id\":\"1004\",\"piece_no\":\"4\",\"" +
	"name\":\"ミミー設計図4\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id" +
	"\":\"35\",\"plan_id\":\"1004\",\"piece_no\":\"5\",\"name\":\"ミミー設計図5\",\"" +
	"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"36\",\"plan_id" +
	"\":\"1004\",\"piece_no\":\"6\",\"name\":\"ミミー設計図6\",\"updated_at\":\"2013-10-22 17" +
	":14:28\",\"count\":0}],\"message\":\"設計図を入手する\"},\"1005\":{\"id\":\"1005\",\"" +
	"name\":\"オラージュ\",\"description\":\"ship002の説明\",\"code\":\"ship002\",\"" +
	"rarity\":\"1\",\"max_lv\":\"20\",\"grow_type\":\"30101\",\"bonus_hp_correction\":\"" +
	"20\",\"bonus_attack_correction\":\"0\",\"quest_skill_id\":\"10501\",\"gvg_skill_id\":\"" +
	"0\",\"get_condition_type\":\"2\",\"get_condition_id\":\"0\",\"updated_at\":\"2013-11-13 19:16:52\"," +
	"\"ship_plan\":[{\"id\":\"41\",\"plan_id\":\"1005\",\"piece_no\":\"1\",\"name\":\"オラージュ設計図1\",\"updated_at\":\"" +
	"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"42\",\"plan_id\":\"1005\",\"piece_no\":\"2\",\"name\":\"オラージュ設計図2\",\"updated_at" +
	"\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"43\",\"plan_id\":\"1005\",\"piece_no\":\"3\",\"name\":\"オラージュ設計図3" +
	"\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"44\",\"plan_id\":\"1005\",\"piece_no\":\"4\",\"name\":\"オラージュ設計図" +
	"4\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"45\",\"plan_id\":\"1005\",\"piece_no\":\"5\",\"name\":\"オラージュ設計図5\"" +
	",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"46\",\"plan_id\":\"1005\",\"piece_no\":\"6\",\"name\":\"オラージュ設計図6" +
	"\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0}],\"message\":\"設計図を入手する\"},\"1006\":{\"id\":\"1006\",\"name\":\"ガルーダ\",\"desc" +
	"ription\":\"ship003の説明\",\"code\":\"ship003\",\"rarity\":\"1\",\"max_lv\":\"20\",\"grow_type\":\"30101\",\"bonus_hp_correction\":\"" +
	"0\",\"bonus_attack_correction\":\"20\",\"quest_skill_id\":\"10507\",\"gvg_skill_id\":\"0\",\"get_condition_type\":\"2\",\"get_condition" +
	"_id\":\"0\",\"updated_at\":\"2013-11-13 19:16:52\",\"ship_plan\":[{\"id\":\"51\",\"plan_id\":\"1006\",\"piece_no\":\"1\",\"name\":\"ガ" +
	"ルーダ設計図1\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"52\",\"plan_id\":\"1006\",\"piece_no\":\"2\",\"name" +
	"\":\"ガルーダ設計図2\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"53\",\"plan_id\":\"1006\",\"piece_no\":\"3\"," +
	"\"name\":\"ガルーダ設計図3\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"54\",\"plan_id\":\"1006\",\"piece_no\"" +
	":\"4\",\"name\":\"ガルーダ設計図4\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"55\",\"plan_id\":\"1006\"," +
	"\"piece_no\":\"5\",\"name\":\"ガルーダ設計図5\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"56\"," +
	"\"plan_id\":\"1006\",\"piece_no\":\"6\",\"name\":\"ガルーダ設計図6\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0}],\"" +
	"message\":\"設計図を入手する\"},\"1007\":{\"id\":\"1007\",\"name\":\"ポポ\",\"description\":\"ship007の説明\",\"" +
	"code\":\"ship007\",\"rarity\":\"1\",\"max_lv\":\"20\",\"grow_type\":\"30101\",\"bonus_hp_correction\":\"15\"," +
	"\"bonus_attack_correction\":\"5\",\"quest_skill_id\":\"40201\",\"gvg_skill_id\":\"0\",\"get_condition_type\":\"2\",\"get_condition_id" +
	"\":\"0\",\"updated_at\":\"2013-11-13 19:16:52\",\"ship_plan\":[{\"id\":\"81\",\"plan_id\":\"1007\",\"piece_no\":\"1\",\"name\":\"ポポ設計" +
	"図1\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"82\",\"plan_id\":\"1007\",\"piece_no\":\"2\",\"name\":\"ポポ設計図2\"," +
	"\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"83\",\"plan_id\":\"1007\",\"piece_no\":\"3\",\"name\":\"ポポ設計図3\",\"updated_a" +
	"t\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"84\",\"plan_id\":\"1007\",\"piece_no\":\"4\",\"name\":\"ポポ設計図4\",\"updated_at\":\"2013-" +
	"10-22 17:14:28\",\"count\":0},{\"id\":\"85\",\"plan_id\":\"1007\",\"piece_no\":\"5\",\"name\":\"ポポ設計図5\",\"updated_at\":\"2013-10-22 17:14" +
	":28\",\"count\":0},{\"id\":\"86\",\"plan_id\":\"1007\",\"piece_no\":\"6\",\"name\":\"ポポ設計図6\",\"updated_at\":\"2013-10-22 17:14:28\",\"cou" +
	"nt\":0}],\"message\":\"設計図を入手する\"},\"2001\":{\"id\":\"2001\",\"name\":\"カミリアード\",\"description\":\"ship005の説明\",\"code\":\"ship005\"" +
	",\"rarity\":\"2\",\"max_lv\":\"20\",\"grow_type\":\"30201\",\"bonus_hp_correction\":\"0\",\"bonus_attack_correction\":\"30\",\"qu" +
	"est_skill_id\":\"10201\",\"gvg_skill_id\":\"0\",\"get_condition_type\":\"2\",\"get_condition_id\":\"0\",\"updated_at\":\"2013-11-13 1" +
	"9:16:52\",\"ship_plan\":[{\"id\":\"61\",\"plan_id\":\"2001\",\"piece_no\":\"1\",\"name\":\"カミリアード設計図1\",\"updated_at\":\"2013" +
	"-10-22 17:14:28\",\"count\":0},{\"id\":\"62\",\"plan_id\":\"2001\",\"piece_no\":\"2\",\"name\":\"カミリアード設計図2\",\"updated_at\":\"" +
	"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"63\",\"plan_id\":\"2001\",\"piece_no\":\"3\",\"name\":\"カミリアード設計図3\",\"updated_at\":\"2" +
	"013-10-22 17:14:28\",\"count\":0},{\"id\":\"64\",\"plan_id\":\"2001\",\"piece_no\":\"4\",\"name\":\"カミリアード設計図4\",\"updated_at\":\"2" +
	"013-10-22 17:14:28\",\"count\":0},{\"id\":\"65\",\"plan_id\":\"2001\",\"piece_no\":\"5\",\"name\":\"カミリアード設計図5\",\"updated_at\":\"2013" +
	"-10-22 17:14:28\",\"count\":0},{\"id\":\"66\",\"plan_id\":\"2001\",\"piece_no\":\"6\",\"name\":\"カミリアード設計図6\",\"updated_at\":\"2013-1" +
	"0-22 17:14:28\",\"count\":0}],\"message\":\"設計図を入手する\"},\"2002\":{\"id\":\"2002\",\"name\":\"インペリウム\",\"description\":\"ship006の説明\"" +
	",\"code\":\"ship006\",\"rarity\":\"2\",\"max_lv\":\"20\",\"grow_type\":\"30201\",\"bonus_hp_correction\":\"15\",\"bonus_attack_corr" +
	"ection\":\"15\",\"quest_skill_id\":\"0\",\"gvg_skill_id\":\"20301\",\"get_condition_type\":\"2\",\"get_condition_id\":\"0\",\"upda" +
	"ted_at\":\"2013-11-13 19:16:52\",\"ship_plan\":[{\"id\":\"71\",\"plan_id\":\"2002\",\"piece_no\":\"1\",\"name\":\"インペリウム設計図1\"," +
	"\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"72\",\"plan_id\":\"2002\",\"piece_no\":\"2\",\"name\":\"インペリウム設計図2\"" +
	",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"73\",\"plan_id\":\"2002\",\"piece_no\":\"3\",\"name\":\"インペリウム設計図3\"" +
	",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"74\",\"plan_id\":\"2002\",\"piece_no\":\"4\",\"name\":\"インペリウム設計図4\"" +
	",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"75\",\"plan_id\":\"2002\",\"piece_no\":\"5\",\"name\":\"インペリウム設計図5\"" +
	",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"76\",\"plan_id\":\"2002\",\"piece_no\":\"6\",\"name\":\"インペリウム設計図6\"" +
	",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0}],\"message\":\"設計図を入手する\"},\"2003\":{\"id\":\"2003\",\"name\":\"クムハール" +
	"\",\"description\":\"ship012の説明\",\"code\":\"ship012\",\"rarity\":\"2\",\"max_lv\":\"20\",\"grow_type\":\"30201\",\"bonus_h" +
	"p_correction\":\"30\",\"bonus_attack_correction\":\"0\",\"quest_skill_id\":\"40502\",\"gvg_skill_id\":\"40803\",\"get_condition_type\":\"" +
	"2\",\"get_condition_id\":\"0\",\"updated_at\":\"2013-11-13 19:16:52\",\"ship_plan\":[{\"id\":\"91\",\"plan_id\":\"2003\",\"piece_no" +
	"\":\"1\",\"name\":\"クムハール設計図1\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"92\",\"plan_id\":\"2003\"," +
	"\"piece_no\":\"2\",\"name\":\"クムハール設計図2\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"93\",\"plan_id\"" +
	":\"2003\",\"piece_no\":\"3\",\"name\":\"クムハール設計図3\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"id\":\"94\"" +
	",\"plan_id\":\"2003\",\"piece_no\":\"4\",\"name\":\"クムハール設計図4\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0},{\"" +
	"id\":\"95\",\"plan_id\":\"2003\",\"piece_no\":\"5\",\"name\":\"クムハール設計図5\",\"updated_at\":\"2013-10-22 17:14:28\",\"count\":0}" +
	",{\"id\":\"96\",\"plan_id\":\"2003\",\"piece_no\":\"6\",\"name\":\"クムハール設計図6\",\"updated_at\":\"2013-10-22 17:14:28" +
	"\",\"count\":0}],\"message\":\"設計図を入手する\"},\"2004\":{\"id\":\"2004\",\"name\":\"プロテウス\"," +
	"\"description\":\"ship004の説明\",\"code\":\"ship004\",\"rarity\":\"2\",\"max_lv\":\"20\"," +
	"\"grow_type\":\"30201\",\"bonus_hp_correction\":\"10\",\"bonus_attack_correction\":\"20" +
	"\",\"quest_skill_id\":\"20201\",\"gvg_skill_id\":\"20101\",\"get_condition_type\":\"1\"" +
	",\"get_condition_id\":\"11101\",\"updated_at\":\"2013-11-13 19:16:52\",\"trophy\":{\"" +
	"trophy_id\":\"11101\",\"rank\":\"2\",\"name\":\"船開放【プロテウス】\",\"desc\":\"船【イス" +
	"パリオ】【アニオス】のLvを20にする\",\"order_id\":\"13\",\"invalid_flag\":\"0\",\"updated_at\"" +
	":\"2013-11-27 12:16:41\"},\"message\":\"実績解除する\"},\"2005\":{\"id\":\"2005\",\"name" +
	"\":\"アルツェバロア\",\"description\":\"ship013の説明\",\"code\":\"ship013\",\"rarity" +
	"\":\"2\",\"max_lv\":\"20\",\"grow_type\":\"30201\",\"bonus_hp_correction\":\"20\"," +
	"\"bonus_attack_correction\":\"10\",\"quest_skill_id\":\"0\",\"gvg_skill_id\":\"40801\"," +
	"\"get_condition_type\":\"1\",\"get_condition_id\":\"11102\",\"updated_at\":\"2013-11-13 1" +
	"9:16:52\",\"trophy\":{\"trophy_id\":\"11102\",\"rank\":\"2\",\"name\":\"船開放【アルツェ" +
	"バロア】\",\"desc\":\"船【ズーク】【ミミー】のLvを20にする\",\"order_id\":\"14\",\"" +
	"invalid_flag\":\"0\",\"updated_at\":\"2013-11-27 12:16:41\"},\"message\":\"実績解除する" +
	"\"},\"3001\":{\"id\":\"3001\",\"name\":\"ペナルダン\",\"description\":\"ship022の説明\"" +
	",\"code\":\"ship022\",\"rarity\":\"3\",\"max_lv\":\"20\",\"grow_type\":\"30301\",\"bonus_hp" +
	"_correction\":\"20\",\"bonus_attack_correction\":\"20\",\"quest_skill_id\":\"10409\"," +
	"\"gvg_skill_id\":\"40501\",\"get_condition_type\":\"1\",\"get_condition_id\"" +
	":\"11103\",\"updated_at\":\"2013-11-13 19:16:52\",\"trophy\":{\"trophy_" +
	"id\":\"11103\",\"rank\":\"3\",\"name\":\"船開放【ペナルダン】\"," +
	"\"desc\":\"船【プロテウス】【アルツェバロア】のLvを20にする\",\"order_id\"" +
	":\"15\",\"invalid_flag\":\"0\",\"updated_at\":\"2013-11-27 12:16:41\"},\"message\":\"実績解除する" +
	"\"},\"3002\":{\"id\":\"3002\",\"name\":\"エクリプス\",\"description\":\"ship016" +
	"の説明\",\"code\":\"ship016\",\"rarity\":\"3\",\"max_lv\":\"20\",\"grow_type\":\"30301\",\"bonus_hp_cor" +
	"rection\":\"10\",\"bonus_attack_correction\":\"30\",\"quest_skill_id\":\"10503\",\"gvg_skill_id\"" +
	":\"11701\",\"get_condition_type\":\"1\",\"get_condition_id\":\"11104\",\"updated_at\":\"2013-11-13 19" +
	":16:52\",\"trophy\":{\"trophy_id\":\"11104\",\"rank\":\"3\",\"name\":\"船開放【エクリプス】\"" +
	",\"desc\":\"船【オラージュ】【ガルーダ】【カミリアード】のLvを20にする\",\"order_id\":\"16\"" +
	",\"invalid_flag\":\"0\",\"updated_at\":\"2013-11-27 12:16:41\"},\"message\":\"実績解除する\"}," +
	"\"3003\":{\"id\":\"3003\",\"name\":\"アグライア\",\"description\":\"ship019の説明" +
	"\",\"code\":\"ship019\",\"rarity\":\"3\",\"max_lv\":\"20\",\"grow_type\":\"30301\",\"" +
	"bonus_hp_correction\":\"30\",\"bonus_attack_correction\":\"10\",\"quest_skill_id\"" +
	":\"20101\",\"gvg_skill_id\":\"40411\",\"get_condition_type\":\"1\",\"" +
	"get_condition_id\":\"11105\",\"updated_at\":\"2013-11-13 19:16:52\",\"trophy" +
	"\":{\"trophy_id\":\"11105\",\"rank\":\"3\",\"name\":\"船開放【アグライア】\",\"desc\":\"" +
	"船【インペリウム】【ポポ】【クムハール】のLvを20にする\",\"order_id\":\"17\",\"inval" +
	"id_flag\":\"0\",\"updated_at\":\"2013-11-27 12:16:41\"},\"message\":\"実績解除する\"}},\"" +
	"parts\":{\"top\":[\"211006\"]},\"parts_info\":{\"211006\":{\"m_parts_id\":\"211006" +
	"\",\"code\":\"ship000_TOPP00\",\"name\":\"イスパリオ・ブリッジ\",\"private_ship_id" +
	"\":null,\"rarity\":\"1\",\"quest_skill\":{\"skill_id\":\"20101\",\"name\":\"赤属性からの" +
	"ダメージを微軽減\",\"description\":\"赤属性の敵船から受けるダメージを微軽減する\"," +
	"\"action_type\":\"11\",\"fire_rate\":\"100\",\"fire_rate_2\":\"0\",\"" +
	"skill_category_id\":\"101\",\"skill_rate\":\"3\",\"skill_rate_2" +
	"\":\"1\",\"skill_rate_3\":\"0\",\"skill_rate_4\":\"0\",\"condition_id\"" +
	":\"1\",\"condition_value\":\"0\",\"updated_at\":\"2013-12-13 19:52:30" +
	"\"},\"gvg_skill\":null,\"condition\":null,\"count\":\"0\",\"rest\":\"1\"}}," +
	"\"tutorial_type\":\"1\",\"next_scene\":\"DockScene\",\"data_version\":\"2792506\"}";
	
	/// <summary>
	/// Declares two members with no explicit values, so C# numbers them in order: NORMAL is 0 and
	/// TUTORIAL is 1. The enum is nested, so code outside the class names it
	/// CharWork.TUTORIAL_TYPE. The JSON text has its own "tutorial_type" key, which holds the
	/// string "1" rather than a name, so that value must go through a numeric conversion before it
	/// can become one of these members.
	/// </summary>
	public enum TUTORIAL_TYPE
	{
		/// <summary>
		/// Value 0. This is also the default of every TUTORIAL_TYPE that is never assigned, so a
		/// newly constructed CharWork reports NORMAL until something sets tutorial_type. Adding a
		/// member ahead of this one would shift the numbers of both members and change that
		/// default.
		/// </summary>
		NORMAL,
		/// <summary>
		/// Value 1. The JSON's "tutorial_type" is "1", so converting it reaches this member whether
		/// it goes through int.Parse and a cast or through Enum.Parse, which accepts numeric
		/// strings. For example, (TUTORIAL_TYPE)int.Parse("1") gives TUTORIAL. Casting an integer
		/// that neither member defines, such as 2, throws no error. It produces an unnamed enum
		/// value that fails equality checks against both members.
		/// </summary>
		TUTORIAL
	}
	/// <summary>
	/// Per-instance field with no initializer, so it starts at NORMAL (0), and nothing in this
	/// class sets it. Because it is public and mutable, any holder of the instance can change it at
	/// any time. It stays independent of the "tutorial_type" string inside jsonString unless some
	/// caller copies the value across.
	/// </summary>
	public TUTORIAL_TYPE tutorial_type;

	/// <summary>
	/// Starts as null, and no code in this class ever assigns it, so filling it is up to callers.
	/// Until a caller does, any member access through it throws NullReferenceException, so code
	/// that reads it has to either check for null or run after the assignment. Since the field
	/// belongs to each instance while jsonString is shared, two CharWork objects can hold different
	/// CharJson references even though they see the same JSON text.
	/// </summary>
	public CharJson charJson = null;
}
