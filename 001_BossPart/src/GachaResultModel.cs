/*
 * Holds one gacha draw's outcome: header values, the list of drawn slots, the one-more offer and a
 * list of bonuses walked with a cursor. SetData rebuilds all of these from a response dictionary.
 * NextBonus advances bonusIndex from -1, so CurrentBonus is valid only after the first NextBonus
 * call.
 */
using System.Collections.Generic;
using System.Linq;

public partial class GachaResultModel {
    //ガチャの景品モデル
    public List<GachaBonus> gachaBonus{
        get {
            return _gachaBonus;
        }
        set {
            _gachaBonus = value;
        }
    }
    /// <summary>
    /// Cursor into gachaBonus; -1 means no bonus has been taken yet.
    /// </summary>
    private int bonusIndex = -1;
    //ガチャの結果モデル
    public List<GachaResultDetail> gachaResultDetail
    {
        get
        {
            return _gachaResultDetail;
        }
        set
        {
            _gachaResultDetail = value;
        }
    }
    /// <summary>
    /// Replaces the detail list with a new instance rather than clearing it, so a list obtained
    /// earlier keeps its items, while the bonus list is cleared in place.
    /// </summary>
    public void ResetBonus()
    {
        _gachaResultDetail = new List<GachaResultModel.GachaResultDetail>();
        _gachaBonus.Clear();
        bonusIndex = -1;
    }
    public bool HasNextBonus(){
        if(gachaBonus == null){
            return false;
        }
        // With 3 bonuses, indexes -1, 0 and 1 report a next bonus and 2 does not; an empty list
        // gives -1 >= -1, so false.
        return !(bonusIndex >= (gachaBonus.Count -1));
    }
    /// <summary>
    /// Requires a prior NextBonus call; at index -1 the list indexer throws.
    /// </summary>
    public GachaBonus CurrentBonus(){
        return gachaBonus[bonusIndex];
    }
    public GachaBonus NextBonus(){
        if(HasNextBonus()){
            bonusIndex++;
            return gachaBonus[bonusIndex];
        }
        return null;
    }

    //ガチャの結果と景品、ガチャid等々
    public int gachaThema{get;set;}
    public int ticketId{get;set;}
    public int status{get;set;}
    public string token{get;set;}
    public int slotType{get;set;}
    private List<GachaResultDetail> _gachaResultDetail = new List<GachaResultDetail> (); 
    private List<GachaBonus> _gachaBonus = new List<GachaBonus>();
    public GachaResultOneMore gachaResultOneMore = new GachaResultOneMore();
    public GachaResultModel() {
    }

    public GachaResultModel(Dictionary<string, object> data) {
        SetData (data);
    }

    public virtual void SetData (Dictionary<string, object> data){
        if (data == null) {
            return;
        }
        gachaThema = data.GetObject<int> ("gachaThema");
        // ticketId is read from the gachaId key.
        ticketId = data.GetObject<int> ("gachaId");
        status = data.GetObject<int> ("status");
        token = data.GetObject<string> ("token");
        slotType = data.GetObject<int> ("slotType");
        gachaResultDetail.Clear ();

        var detail = data.GetObject<List<object>>("gachaResultDetail");
        foreach (var d in detail) {
            var r = d as Dictionary<string,object>;
            gachaResultDetail.Add (new GachaResultDetail (r));
        }
        
        gachaResultOneMore = null;
        var oneMore = data.GetObject<Dictionary<string, object>>("oneMore");		
		// crystalNum becomes the one-more count when no oneMore dictionary is present.
		int crystalNum = data.GetObject<int> ("crystalNum");		
        gachaResultOneMore = new GachaResultOneMore(oneMore, crystalNum);
        
        gachaBonus.Clear ();
        if(data.GetObject<List<object>>("gachaBonus")!=null){
            var bonus = data.GetObject<List<object>>("gachaBonus");
            foreach (var bonusEntry in bonus) {
                var bonusDic = bonusEntry as Dictionary<string,object>;
                gachaBonus.Add (new GachaBonus (bonusDic));
            }
        }
    }
    
    public int GetMaxRank()
    {
        
        // Reduces the rarities to the largest, so 3, 5, 4 gives 5. Aggregate without a seed throws
        // on an empty list, so at least one detail is needed.
        return gachaResultDetail
            .Select (c => c.rarity).Aggregate ((max, rank) => rank <= max ? max : rank);
    }
    
}
