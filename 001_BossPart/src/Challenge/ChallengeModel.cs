/*
 * Turns a challenge-mode response dictionary into model objects. SetData reads an optional
 * "achievementRank" integer and turns each element of the "result" list into a ResultData. Each
 * ResultData fills its fields from the keys that are present and builds an AfterLimitBreakData
 * when the entry has an "after_limit_break" dictionary. ChallengeModel.ToString and
 * ResultData.ToString chain the nested texts into one line, which ChallengeResultController logs.
 */
using System.Collections.Generic;

namespace Challenge
{
	/// <summary>
	///   挑战模式 Model
	/// </summary>
	public class ChallengeModel
	{
		public List<AchievementData> achievementList = new List<ChallengeModel.AchievementData>();

		public List<CompleteData> completeList = new List<ChallengeModel.CompleteData>();

		/// <summary>
		/// Filled by SetData in the order of the "result" array. ChallengeResultController reads
		/// only element 0 as the character to show.
		/// </summary>
		public List<ResultData> resultList = new List<ChallengeModel.ResultData>();

		public ChallengeModel()
		{
		}

		/// <summary>
		/// Field initializers run before this body, so resultList already exists when SetData
		/// appends to it.
		/// </summary>
		public ChallengeModel(Dictionary<string, object> data)
		{
			this.SetData(data);
		}

		public int rank { get; set; }
		public int next_rank { get; set; }
		public int complete_flag { get; set; }
		public int achievementRank { get; set; }

		public void SetData(Dictionary<string, object> data)
		{
			// A missing key leaves achievementRank at its default of 0.
			if (data.ContainsKey("achievementRank"))
			{
				achievementRank = data.GetObject<int>("achievementRank");
			}
			// Results are appended without clearing the list, so calling SetData twice on one
			// model keeps the entries from both payloads.
			if (data.ContainsKey("result"))
			{
				var results = data.GetObject<List<object>>("result");
				foreach (object current in results)
				{
					var entry = current as Dictionary<string, object>;
					resultList.Add(new ResultData(entry));
				}
			}
		}

		public override string ToString()
		{
			// Results are appended with no separator, e.g. "[ChallengeModel:
			// achievementRank=2][ResultData: ...][AfterLimitBreakData: ...]" for one limit-broken
			// result.
			var text = string.Format("[ChallengeModel: achievementRank={0}]", achievementRank);
			for (int i = 0; i < this.resultList.Count; i++)
			{
				text += this.resultList[i];
			}
			return text;
		}

		/// <summary>
		///   終了報酬
		/// </summary>
		public class AchievementData
		{
			public AchievementData()
			{
			}

			public AchievementData(Dictionary<string, object> data)
			{
				this.SetData(data);
			}

			public int id { get; set; }
			public int achivement_status { get; set; }

			public int item_type { get; set; }

			public int item_id { get; set; }

			public int item_sum { get; set; }

			public int item_name { get; set; }

			public string url { get; set; }

			public void SetData(Dictionary<string, object> data)
			{
			}
		}

		/// <summary>
		///   挑战結果情報
		/// </summary>
		public class CompleteData
		{
			public List<Detail> detailList = new List<ChallengeModel.CompleteData.Detail>();

			public CompleteData()
			{
			}

			public CompleteData(Dictionary<string, object> data)
			{
				this.SetData(data);
			}

			public int id { get; set; }

			public int achievement_status { get; set; }

			public int item_type { get; set; }

			public int item_id { get; set; }

			public int item_sum { get; set; }

			public int item_name { get; set; }

			public string url { get; set; }

			public void SetData(Dictionary<string, object> data)
			{
			}

			public class Detail
			{
				#region constructor

				public List<AfterLimitBreak> afterLimitBreak = new List<ChallengeModel.CompleteData.Detail.AfterLimitBreak>();

				public Detail()
				{
				}

				public Detail(Dictionary<string, object> data)
				{
					this.SetData(data);
				}

				#endregion

				public int id { get; set; }

				public int rank { get; set; }

				public int plus { get; set; }

				public int hp { get; set; }

				public int attack { get; set; }

				public int lv { get; set; }

				public int max_lv { get; set; }

				public int quest_skill_lv { get; set; }

				public int gvg_regular_skill_lv { get; set; }

				public int gvg_support_skill_lv { get; set; }

				public bool is_new { get; set; }

				public bool is_max { get; set; }

				public bool isBreak { get; set; }

				public bool isRare { get; set; }

				public int item { get; set; }

				public void SetData(Dictionary<string, object> data)
				{
				}

				public class AfterLimitBreak
				{
					#region constructor

					public AfterLimitBreak()
					{
					}

					public AfterLimitBreak(Dictionary<string, object> data)
					{
						this.SetData(data);
					}

					#endregion

					public int before_plus { get; set; }

					public int before_max_lv { get; set; }

					public int plus { get; set; }

					public int max_lv { get; set; }

					public int before_hp { get; set; }

					public int before_attack { get; set; }

					public void SetData(Dictionary<string, object> data)
					{
					}
				}
			}
		}

		/// <summary>
		/// Stats for one resulting character, keyed by objectId. ChallengeResultController uses
		/// objectId to look the character up in UserDataManager.UserChars and to build image paths.
		/// </summary>
		public class ResultData
		{
			/// <summary>
			/// Stays null unless the payload held "after_limit_break"; isLimitBreak and ToString
			/// test exactly this.
			/// </summary>
			public AfterLimitBreakData afterLimitBreakData;

			public ResultData()
			{
			}

			public ResultData(Dictionary<string, object> data)
			{
				this.SetData(data);
			}

			public int attack { get; set; }

			public int hp { get; set; }

			public int lv { get; set; }

			public int max_lv { get; set; }

			public int objectId { get; set; }

			public int plus { get; set; }

			public int rank { get; set; }

			public bool is_new { get; set; }

			public void SetData(Dictionary<string, object> data)
			{
				// Each key is checked on its own, so a partial dictionary sets only the listed
				// fields and the rest keep 0 or false. Calling SetData again on an existing
				// instance overwrites only the keys that are present.
				if (data.ContainsKey("attack"))
				{
					attack = data.GetObject<int>("attack");
				}
				if (data.ContainsKey("hp"))
				{
					hp = data.GetObject<int>("hp");
				}
				if (data.ContainsKey("lv"))
				{
					lv = data.GetObject<int>("lv");
				}
				if (data.ContainsKey("max_lv"))
				{
					max_lv = data.GetObject<int>("max_lv");
				}
				if (data.ContainsKey("objectId"))
				{
					objectId = data.GetObject<int>("objectId");
				}
				if (data.ContainsKey("plus"))
				{
					plus = data.GetObject<int>("plus");
				}
				if (data.ContainsKey("rank"))
				{
					rank = data.GetObject<int>("rank");
				}
				if (data.ContainsKey("is_new"))
				{
					is_new = data.GetObject<bool>("is_new");
				}
				if (data.ContainsKey("after_limit_break"))
				{
					// Having the key at all is enough to make isLimitBreak true, even if the
					// nested dictionary is empty and every value stays 0.
					this.afterLimitBreakData = new AfterLimitBreakData(data.GetObject<Dictionary<string, object>>("after_limit_break"));
				}
			}

			public override string ToString()
			{
				var text = string.Format("[ResultData: attack={0}, hp={1}, lv={2}, max_lv={3}, objectId={4}, plus={5}, rank={6}, is_new={7}]", new object[]
				{
					this.attack,
					this.hp,
					this.lv,
					this.max_lv,
					this.objectId,
					this.plus,
					this.rank,
					this.is_new
				});
				if (this.afterLimitBreakData != null)
				{
					text += this.afterLimitBreakData.ToString();
				}
				return text;
			}

			public bool isLimitBreak()
			{
				return afterLimitBreakData != null;
			}

			/// <summary>
			/// Values from before a limit break (before_*) paired with the values after it. Only
			/// the keys found in the nested dictionary are set.
			/// </summary>
			public class AfterLimitBreakData
			{
				public AfterLimitBreakData()
				{
				}

				public AfterLimitBreakData(Dictionary<string, object> data)
				{
					this.SetData(data);
				}

				public int before_attack { get; set; }

				public int before_hp { get; set; }

				public int before_max_lv { get; set; }

				public int before_plus { get; set; }

				public int max_lv { get; set; }

				public int plus { get; set; }

				public int rank { get; set; }

				public void SetData(Dictionary<string, object> data)
				{
					if (data.ContainsKey("before_attack"))
					{
						before_attack = data.GetObject<int>("before_attack");
					}
					if (data.ContainsKey("before_hp"))
					{
						before_hp = data.GetObject<int>("before_hp");
					}
					if (data.ContainsKey("before_max_lv"))
					{
						before_max_lv = data.GetObject<int>("before_max_lv");
					}
					if (data.ContainsKey("before_plus"))
					{
						before_plus = data.GetObject<int>("before_plus");
					}
					if (data.ContainsKey("max_lv"))
					{
						max_lv = data.GetObject<int>("max_lv");
					}
					if (data.ContainsKey("plus"))
					{
						plus = data.GetObject<int>("plus");
					}
					if (data.ContainsKey("rank"))
					{
						rank = data.GetObject<int>("rank");
					}
				}

				public override string ToString()
				{
					// The object[] overload of string.Format is used because the text has seven
					// placeholders.
					return string.Format("[AfterLimitBreakData: before_attack={0}, before_hp={1}, before_max_lv={2}, before_plus={3}, max_lv={4}, plus={5}, rank={6}]", new object[]
					{
						this.before_attack,
						this.before_hp,
						this.before_max_lv,
						this.before_plus,
						this.max_lv,
						this.plus,
						this.rank
					});
				}
			}
		}
	}
}
