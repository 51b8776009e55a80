/*
 * Builds challenge data from a dictionary by walking the list under its "result" key.
 */
using System.Collections.Generic;

public class ChallengeData
{
	public ChallengeData(){

	}

	public ChallengeData(Dictionary<string, object> data){
		List<object> resultList = data.GetObject<List<object>>("result", false);
		foreach (var item in resultList) {

		}
	}
}
