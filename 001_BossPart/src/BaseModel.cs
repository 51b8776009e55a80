/*
 * Wraps a string-keyed dictionary so subclasses can read typed fields through the protected
 * getters and print the whole set through DataSerializer.
 */
using System.Collections.Generic;

public abstract class BaseModel
{
    protected Dictionary<string, object> data;
    
	/// <summary>
	/// Leaves data null until a subclass assigns it.
	/// </summary>
	public BaseModel() {
		
	}

	public BaseModel(Dictionary<string, object> data){
        this.data = data;
	}

	public Dictionary<string, object> Data
	{
		// Returns the stored dictionary itself, so callers' changes show in the model.
		get { return this.data; }
	}

	public override string ToString()
	{
		return DataSerializer.Serialize(data).ToString();
	}

	protected int GetInt(string key){
		return data.GetObject<int>(key, false);
	}

	protected string GetString(string key){
		return data.GetObject<string>(key, false);
	}


	protected float GetFloat(string key){
		return data.GetObject<float>(key, false);
	}
}
