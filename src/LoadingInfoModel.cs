/*
 * Reads weighted loading phrases from JSON, either from a built-in default string or from a given
 * object. Each phrase's DistributionValue is the sum of the weights before it, so phrases with
 * weights 1 and 1 get 0 and 1 with TotalWeight 2. Each phrase thus owns its own range.
 */
using Boomlagoon.JSON;

public class LoadingInfoModel  {

	public LoadingInfoModel()
	{
		JSONObject jsonObject = JSONObject.Parse("{\"phrases\":[{\"category\":1,\"weight\":1,\"duration\":5,\"messages\":[{\"message\":\"4\", \"weight\":1}]},{\"category\":0,\"weight\":1,\"duration\":3,\"messages\":[{\"message\":\"1\", \"weight\":1},{\"message\":\"2\", \"weight\":1},{\"message\":\"3\", \"weight\":1},]}]}");

		Parse(jsonObject);
	}

	public LoadingInfoModel(JSONObject obj )
	{

		Parse(obj);
	}

	public LoadingPhraseModel[] Phrases {get; private set;}
	public int TotalWeight {get; private set;}

	void Parse(JSONObject obj)
	{
		JSONArray phrasesArray = obj.GetArray("phrases");

		Phrases = new LoadingPhraseModel[phrasesArray.Length];
		TotalWeight = 0;

		for(int i = 0; i < phrasesArray.Length; i++)
		{
			Phrases[i] = new LoadingPhraseModel(phrasesArray[i].Obj);

			Phrases[i].DistributionValue = TotalWeight;
			TotalWeight += Phrases[i].Weight;
		}
	}
}
