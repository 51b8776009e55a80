-- Stand-in for the game's servers: the master database schema (the tables and columns the client's SQL reads).
CREATE TABLE m_achievement (
  id INTEGER,
  enable_flag INTEGER,
  achievement_name TEXT,
  achievement_about TEXT,
  achievement_type INTEGER,
  achievement_rank INTEGER,
  achievement_sum INTEGER,
  item_type INTEGER,
  item_id INTEGER,
  item_sum INTEGER,
  display_order INTEGER
);
CREATE TABLE m_active_skill_guild (
  skill_id INTEGER,
  name TEXT,
  description TEXT,
  grow_type INTEGER,
  max_lv INTEGER
);
CREATE TABLE m_active_skill_guild_level (
  skill_id INTEGER,
  level INTEGER,
  lv_up_text TEXT,
  tp INTEGER,
  max_use_num INTEGER
);
CREATE TABLE m_active_skill_quest (
  skill_id INTEGER,
  name TEXT,
  description TEXT,
  grow_type INTEGER,
  max_lv INTEGER,
  lv_up_text TEXT
);
CREATE TABLE m_campaign_mission (
  id INTEGER,
  name TEXT,
  start_at TEXT,
  end_at TEXT
);
CREATE TABLE m_campaign_mission_stage (
  campaign_id INTEGER,
  stage_id INTEGER,
  gold_rate REAL,
  exp_rate REAL,
  cp_rate REAL,
  ship_exp_rate REAL
);
CREATE TABLE m_char (
  id INTEGER,
  name TEXT,
  description TEXT,
  element INTEGER,
  rarity INTEGER,
  cost INTEGER,
  min_hp INTEGER,
  min_attack INTEGER,
  max_hp INTEGER,
  max_attack INTEGER,
  limit_break_count INTEGER,
  ship_skill_p INTEGER,
  char_type INTEGER,
  quest_skill_id INTEGER,
  gvg_regular_skill_id INTEGER,
  gvg_support_skill_id INTEGER,
  grow_type INTEGER,
  display_from TEXT,
  interval_time INTEGER,
  gvg_awakeing_skill_id INTEGER,
  potential_id_1 INTEGER,
  potential_id_2 INTEGER,
  potential_id_3 INTEGER,
  potential_id_4 INTEGER
);
CREATE TABLE m_char_potential (
  potential_id INTEGER,
  description TEXT
);
CREATE TABLE m_enemy_group (
  group_id INTEGER,
  enemy_id_1 INTEGER,
  lv_1 INTEGER,
  enemy_id_2 INTEGER,
  lv_2 INTEGER,
  enemy_id_3 INTEGER,
  lv_3 INTEGER,
  drop_id INTEGER,
  drop_rate INTEGER
);
CREATE TABLE m_gacha (
  gacha_id INTEGER,
  gacha_group INTEGER,
  gacha_type INTEGER,
  price INTEGER,
  from_date TEXT,
  to_date TEXT,
  max_gacha_num INTEGER,
  gacha_bonus_id INTEGER,
  first_price INTEGER,
  first_price_reset_by_daily INTEGER
);
CREATE TABLE m_gacha_detail (
  gacha_id INTEGER,
  gacha_detail_id INTEGER,
  from_date TEXT,
  to_date TEXT,
  draw_rank_id INTEGER,
  draw_table_id INTEGER,
  image_path TEXT
);
CREATE TABLE m_gacha_draw_rank (
  draw_rank_id INTEGER,
  rank INTEGER,
  rate INTEGER
);
CREATE TABLE m_gacha_draw_table (
  draw_table_id INTEGER,
  rank INTEGER,
  object_category INTEGER,
  object_id INTEGER,
  rate INTEGER,
  is_new INTEGER,
  start_at TEXT,
  end_at TEXT
);
CREATE TABLE m_gacha_recommendation (
  id INTEGER,
  object_category INTEGER,
  object_id INTEGER,
  from_date TEXT,
  to_date TEXT,
  intro_view INTEGER
);
CREATE TABLE m_grow (
  id INTEGER,
  calc_type INTEGER,
  base INTEGER,
  coefficient1 REAL,
  coefficient2 REAL
);
CREATE TABLE m_gvg_awakeing_skill (
  skill_id INTEGER,
  name TEXT,
  description TEXT,
  max_lv INTEGER,
  icon_id INTEGER
);
CREATE TABLE m_gvg_awakeing_skill_lv (
  skill_id INTEGER,
  skill_lv INTEGER,
  execute_time INTEGER,
  effected_time INTEGER,
  lv_up_text TEXT
);
CREATE TABLE m_item (
  id INTEGER,
  name TEXT,
  description TEXT,
  type INTEGER,
  value INTEGER
);
CREATE TABLE m_mission (
  id INTEGER,
  space_id INTEGER,
  type INTEGER,
  mission_no TEXT,
  name TEXT,
  description TEXT,
  story_view_flag INTEGER,
  kind INTEGER,
  ship_plan_id INTEGER,
  unlock_id INTEGER,
  week INTEGER,
  loop_flag INTEGER,
  sequence INTEGER,
  explanation_image TEXT,
  banner_image TEXT,
  flag_pos_x INTEGER,
  flag_pos_y INTEGER
);
CREATE TABLE m_mission_airspace (
  id INTEGER,
  space_no TEXT,
  name TEXT,
  description TEXT
);
CREATE TABLE m_mission_stage (
  id INTEGER,
  space_id INTEGER,
  mission_id INTEGER,
  mighty_boss_flag INTEGER,
  stage_no INTEGER,
  name TEXT,
  description TEXT,
  unlock_id INTEGER,
  use_ap INTEGER,
  background INTEGER,
  exp INTEGER,
  ship_exp INTEGER,
  daily_playable_count INTEGER,
  total_playable_count INTEGER,
  icon TEXT,
  icon_view_type INTEGER,
  bgm TEXT,
  boss_bgm TEXT
);
CREATE TABLE m_parts (
  id INTEGER,
  name TEXT,
  description TEXT,
  code TEXT,
  place INTEGER,
  rarity INTEGER,
  quest_skill_id INTEGER,
  gvg_skill_id INTEGER,
  gold INTEGER,
  private_ship_id INTEGER
);
CREATE TABLE m_parts_skill_condition (
  parts_id INTEGER,
  condition_no INTEGER,
  element INTEGER,
  rarity INTEGER,
  type INTEGER,
  char_id INTEGER,
  count INTEGER,
  description TEXT
);
CREATE TABLE m_passive_skill_guild (
  skill_id INTEGER,
  name TEXT,
  description TEXT
);
CREATE TABLE m_passive_skill_quest (
  skill_id INTEGER,
  name TEXT,
  description TEXT
);
CREATE TABLE m_potential_exp (
  char_rarity INTEGER,
  potential_lv INTEGER,
  exp INTEGER
);
CREATE TABLE m_quest_area (
  id INTEGER,
  stage_id INTEGER,
  area_no INTEGER,
  name TEXT,
  description TEXT,
  unlock_id INTEGER,
  use_ap INTEGER,
  background INTEGER,
  exp INTEGER,
  ship_exp INTEGER,
  gold INTEGER,
  cp INTEGER,
  drop_id INTEGER,
  daily_playable_count INTEGER,
  total_playable_count INTEGER,
  icon TEXT,
  icon_view_type INTEGER
);
CREATE TABLE m_quest_drop (
  drop_id INTEGER,
  drop_no INTEGER,
  rank INTEGER,
  drop_category INTEGER,
  item_id INTEGER,
  rate INTEGER
);
CREATE TABLE m_quest_drop_addition (
  drop_id INTEGER,
  drop_no INTEGER,
  rank INTEGER,
  drop_category INTEGER,
  item_id INTEGER,
  rate INTEGER
);
CREATE TABLE m_mission_message (
  stage_id INTEGER,
  message_no INTEGER,
  message TEXT
);
CREATE TABLE m_quest_phase (
  area_id INTEGER,
  phase_no INTEGER,
  enemy_group_id_1 INTEGER,
  appear_rate_1 INTEGER,
  enemy_group_id_2 INTEGER,
  appear_rate_2 INTEGER,
  enemy_group_id_3 INTEGER,
  appear_rate_3 INTEGER,
  enemy_group_id_4 INTEGER,
  appear_rate_4 INTEGER,
  enemy_group_id_5 INTEGER,
  appear_rate_5 INTEGER
);
CREATE TABLE m_quest_stage (
  id INTEGER,
  type INTEGER,
  stage_no TEXT,
  name TEXT,
  description TEXT,
  kind INTEGER,
  ship_plan_id INTEGER,
  unlock_id INTEGER,
  week INTEGER,
  sequence INTEGER,
  start_at TEXT,
  end_at TEXT,
  explanation_image TEXT,
  banner_image TEXT
);
CREATE TABLE m_quest_stage_condition (
  stage_id INTEGER,
  condition_no INTEGER,
  type INTEGER,
  condition INTEGER,
  value INTEGER,
  count INTEGER,
  description TEXT
);
CREATE TABLE m_mission_story (
  id INTEGER,
  stage_id INTEGER,
  story_type INTEGER,
  scene_no INTEGER,
  char_id_1 INTEGER,
  char_id_2 INTEGER,
  char_id_3 INTEGER,
  char_id_4 INTEGER,
  cutin_object_category INTEGER,
  cutin_object_id INTEGER,
  talk_char_id INTEGER,
  talk_text TEXT,
  filter_color TEXT,
  fade_id INTEGER,
  fade_color TEXT,
  shake_id INTEGER,
  background TEXT,
  bgm TEXT,
  se TEXT
);
CREATE TABLE m_ship (
  id INTEGER,
  name TEXT,
  description TEXT,
  code TEXT,
  rarity INTEGER,
  max_lv INTEGER,
  bonus_hp_correction INTEGER,
  bonus_attack_correction INTEGER,
  get_condition_type INTEGER,
  get_condition_id INTEGER,
  quest_skill_id INTEGER,
  gvg_skill_id INTEGER,
  display_from TEXT,
  grow_type INTEGER
);
CREATE TABLE m_ship_plan_piece (
  id INTEGER,
  plan_id INTEGER,
  piece_no INTEGER,
  name TEXT
);
CREATE TABLE m_ship_plan_reward (
  id INTEGER,
  plan_id INTEGER,
  category INTEGER,
  item_id INTEGER,
  count INTEGER,
  rate INTEGER,
  is_first INTEGER
);
CREATE TABLE m_user_lv (
  lv INTEGER,
  total_exp INTEGER,
  max_ap INTEGER,
  max_cost INTEGER
);
