/*
 * Master-data row for the m_ship_plan_reward table, filled either from a dictionary or from an
 * SQLite query. Both paths loop over the column list and set the private field of the same name by
 * reflection. After a row loads from SQL, it queues the related ship and part ids in
 * MasterDataManager so their master data is loaded too.
 */
using System;
using System.Collections.Generic;

public class MShipPlanReword : BaseMasterModel
{
    public static readonly string TABLE_NAME = "m_ship_plan_reward";
    public static readonly string PRIMARY_KEY = "id";
    public static readonly string SELECT_COLUMN = "id,plan_id,category,item_id,count,rate,is_first";
    public static readonly string QUERY = String.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

    private int id;
    private int plan_id;
    private int category;
    private int item_id;
    private int count;
    private int rate;
    private int is_first;

    /// <summary>
    /// The reflection lookups find fields by column name, so each name in SELECT_COLUMN must match
    /// a private instance field exactly, for example plan_id.
    /// </summary>
    private string[] column_names = SELECT_COLUMN.Split(',');

    public MShipPlanReword() { }

    public MShipPlanReword(SQLiteQuery qr)
        : base(qr)
    {

    }

    public MShipPlanReword(Dictionary<string, object> data)
    {
        // Every column must be a key in data, because the dictionary indexer throws
        // KeyNotFoundException for a missing key.
        foreach (string name in column_names)
        {
            System.Reflection.FieldInfo field = this.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            this.SetValueForMember(name, data[name], field);
        }

    }

    public int Id { get { return id; } }

    public int PlanId { get { return plan_id; } }
    public int Category { get { return category; } }
    public int ItemId { get { return item_id; } }
    public int Count { get { return count; } }
    public int Rate { get { return rate; } }
    /// <summary>
    /// Only the stored value 1 counts as true, so 0 and any other number give false.
    /// </summary>
    public bool IsFirst { get { return is_first == 1; } }

    private bool IsParts { get { return Category == 2; } }
    private bool IsShip { get { return Category == 3; } }

    /// <summary>
    /// The fields are set first because the loading ids below read plan_id, category and item_id
    /// from them.
    /// </summary>
    public override void LoadSQLData(SQLiteQuery qr)
    {
        foreach (string name in column_names)
        {
            System.Reflection.FieldInfo field = this.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            this.SetSQLData(qr, name, field);
        }

        // Queues the plan's ship, for ship rewards the ship, and for parts rewards the part, so their
        // masters load with this row.
        MasterDataManager.Instance.MShipList.AddLoadingId(plan_id);

        // Category 2 queues a part and category 3 queues a ship. Any other category queues only
        // plan_id.
        if (IsShip)
        {
            MasterDataManager.Instance.MShipList.AddLoadingId(item_id);
        }

        if (IsParts)
        {
            MasterDataManager.Instance.MPartsList.AddLoadingId(item_id);
        }
    }

    public override bool CheckId(int id)
    {
        return this.Id == id;
    }
}
