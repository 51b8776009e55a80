/// <summary>
/// A quest drop row (the plain drops and the added drops).
/// </summary>
public interface IMQuestDrop
{
	int Rank { get; }
	int DropCategory { get; }
	int ItemId { get; }
	MShipPlanPiece ShipPlanPiece { get; }
}
