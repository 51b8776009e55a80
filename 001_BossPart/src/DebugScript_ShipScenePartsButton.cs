/*
 * Debug UI row for choosing a ship part ID for one location and showing whether that part can be
 * loaded. SetLocation fills the row. Editing either input field or flipping the unique toggle
 * reruns the ShipData lookup and colours the background red when nothing is found and cyan when it
 * is. It then calls OnChangeParts with this row so the owner can read PartsId, PartsIndex,
 * IsUnique and the location. A non-numeric entry is cleared and stops there without a lookup or
 * callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DebugScript_ShipScenePartsButton : MonoBehaviour
{ 
	[SerializeField]
	private InputField inputField;   // IDを記入するフィールドです

    [SerializeField]
    private Toggle toggleButton;	// ユニークは選択できます

    [SerializeField]
    private Text locationText;

    [SerializeField]    
    private InputField partsIndexInputField;

    [SerializeField]
    private Image background;   

    private ShipPartsLocation location;   // 置き換える場所

    private ShipData.ObjectType objectType; // 置き換える種類

    private int locationIndex;

    private Action<DebugScript_ShipScenePartsButton> onChangeParts;

    /// <summary>
    /// Empty or non-numeric text reads as 0, so "12a" gives 0.
    /// </summary>
    public int PartsId 
    {
        get
        { 
            int result = 0;

            if (int.TryParse(inputField.text , out result ))
            {
                return result;
            }
            
            return 0;
        }      
    }

    public int PartsIndex 
    {
        get
        { 
            int result = 0;
            
            if (int.TryParse(partsIndexInputField.text , out result ))
            {
                return result;
            }
            
            return 0;
        }      
    }


    public bool IsUnique
    {
        get
        {
            return toggleButton.isOn;
        }
    }

    public ShipPartsLocation Location
    {
        get
        {
            return location;
        }
    }

    public ShipData.ObjectType ObjectType
    {
        get
        {
             return objectType;
        }
    }

    public int LocationIndex
    {
        get
        {
            return locationIndex;
        }
    }

    public Action<DebugScript_ShipScenePartsButton> OnChangeParts
    {
        set
        {
            onChangeParts = value;
        }
        get
        {
            return onChangeParts;
        }
    }



    /// <summary>
    /// Unique parts are looked up by id, location, parts index and object type; normal parts are
    /// looked up by location, location index and id, with IsUnique false in that branch. The parts
    /// index field can be edited only in unique mode.
    /// </summary>
    private void UpdateText()
    {
        if (IsUnique)
        {
            partsIndexInputField.interactable = true;
            // ユニークパーツは検索できなきゃならない
            if (ShipData.LoadUniqueParts(PartsId.ToString() , Location , PartsIndex , objectType ) == null )
            {
                // do not have parts
                background.color = new Color(1f , 0f , 0f , 0.5f  );
            }
            else
            {
                // Both colours are half transparent: red (1,0,0) means no part was found and cyan
                // (0,1,1) means the part loaded.
                background.color = new Color(0f , 1f , 1f , 0.5f  );
            }      
        }
        else
        {
            partsIndexInputField.interactable = false;
            // 通常パーツは検索できなきゃならない
            if (ShipData.LoadParts(Location, locationIndex , PartsId.ToString() , IsUnique) == null)
            {
                background.color = new Color(1f , 0f , 0f , 0.5f  );
            }
            else
            {
                background.color = new Color(0f , 1f , 1f , 0.5f  );
            }           
        }
      
    }

    private void OnChangeStatus()
    {  
        UpdateText();

        // The callback is optional; with none set, only the background is refreshed.
        if (OnChangeParts != null )
        {
            OnChangeParts(this);
        }
    }


    public void OnEmitInputField()
    {
        int result = 0;
        // 数値が入力されているか？
        if (!int.TryParse(inputField.text , out result ))
        {
            // Clearing the field returns before OnChangeStatus, so the background keeps the
            // previous result until a valid number is entered.
            inputField.text = string.Empty;
            return;
        }

        OnChangeStatus();
    }


    public void OnEmitPartsIndexInputField()
    {
        int result = 0;
        // 数値が入力されているか？
        if (!int.TryParse(partsIndexInputField.text , out result ))
        {
            partsIndexInputField.text = string.Empty;
            return;
        }
        
        OnChangeStatus();
    }

    
    public void OnChangeUniqueFlag()
    {
        OnChangeStatus();
    }
    
    /// <summary>
    /// Must be called before the row is used, since location and objectType are otherwise at their
    /// defaults. The label is the location's ToString followed by the index padded to two digits,
    /// so index 3 shows as 03.
    /// </summary>
    public void SetLocation(ShipPartsLocation location , int locationIndex , int partsIndex ,int defaultId , bool isUnique , ShipData.ObjectType objectType)
    {
        this.location = location;
        this.locationIndex = locationIndex;
        toggleButton.isOn = isUnique;
        
        this.objectType = objectType;
        
        locationText.text = location.ToString() + locationIndex.ToString("00");

        inputField.text = defaultId.ToString();

        // The given parts index is kept only if a unique part exists for the default id, whatever
        // isUnique is; otherwise the field shows 0.
        if (ShipData.LoadUniqueParts(defaultId.ToString() , location , partsIndex , objectType ) != null )
        {
           partsIndexInputField.text = partsIndex.ToString();
        }
        else
        {
            partsIndexInputField.text = "0";
        }
                
        UpdateText();
    }


}
