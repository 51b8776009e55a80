/*
 * Wraps a user's count of one ship-plan piece: plan id, piece number and count. Building it from
 * data queues the plan id for loading in both the master ship list and the master plan-piece list,
 * because the plan id is also used as a ship id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TUserShipPlan : BaseModel 
{
	readonly static string KEY_PLAN_ID = "plan_id";
	readonly static string KEY_PIECE_NO = "piece_no";
	readonly static string KEY_COUNT = "count";

	public TUserShipPlan() {}

	public TUserShipPlan(Dictionary<string, object> data) : base(data)
	{
		// MShip below looks up the ship by PlanId, so the plan id is queued as a ship id too.
		MasterDataManager.Instance.MShipList.AddLoadingId(PlanId);
		MasterDataManager.Instance.MShipPlanPieceList.AddLoadingId(PlanId);
	}

	public int PlanId{
		get { return GetInt(KEY_PLAN_ID); }
	}

	public int PieceNo { 
		get { return GetInt(KEY_PIECE_NO); }
	}

	public int Count { 
		get { return GetInt(KEY_COUNT); }
	}

	public MShipPlanPiece MShipPlanPiece {
		get{
			// Matches both plan id and piece number. It returns null when no master piece matches.
			return MasterDataManager.Instance.MShipPlanPieceList.Data
				.Where(p => p.PlanId == PlanId && p.PieceNo == PieceNo).FirstOrDefault();
		}
	}

	public MShip MShip {
		get { 
			return MasterDataManager.Instance.MShipList.Get(PlanId);
		}
	}
}
