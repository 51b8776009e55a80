/*
 * Holds one item row's id, experience value, and possessed and selected counts, plus two labels
 * assigned in the Inspector. The count setters clamp out-of-range input instead of rejecting it.
 */
using UnityEngine;

public class PotentialUpItem : MonoBehaviour {

    int id;                 //老ID
    int calculateExp;       //算出後に取得できる経験値数
    int selectedCount;      //選択されている数
    int possessionCount;    //所持数
    [SerializeField]
    UILabel labelPossession;
    [SerializeField]
    UILabel labelSelected;
    
    public int Id
    {
        set { id = value; }
        get { return id; }
    }
    
    public int CalculateExp
    {
        set { calculateExp = value; }
        get { return calculateExp; }
    }
    
    public int SelectedCount
    {
        set { 
            selectedCount = value;
            // Clamped to PossessionCount, so set that first: with 3 possessed, setting 5 stores 3.
            // Lowering PossessionCount later does not re-clamp this value.
            if (selectedCount > PossessionCount)
            {
                selectedCount = PossessionCount;
            }
            else if (selectedCount < 0)
            {
                Debug.LogError("selectedCount is minus");
                selectedCount = 0;
            }
        }
        get { return selectedCount; }
    }
    
    public int PossessionCount
    {
        set {
            possessionCount = value;
            // Negative possession counts are stored as zero without logging, unlike SelectedCount.
            if (possessionCount < 0)
            {
                possessionCount = 0;
            }
        }
        get { return possessionCount; }
    }

    public UILabel LabelSelected
    {
        get { return labelSelected; }
    }
    
    public UILabel LabelPossession
    {
        get { return labelPossession; }
    }
}
