/*
 * Reads one loading phrase: its category, weight, duration and weighted messages. Messages get the
 * same running-total DistributionValue as phrases, so weights 2 and 3 give 0 and 2 with
 * TotalMessagesWeight 5. Category is matched by enum order, 0 COMMON and 1 AD, and the int casts
 * truncate fractional numbers.
 */
using Boomlagoon.JSON;

public class LoadingPhraseModel {

	public LoadingPhraseModel(JSONObject obj)
	{
		Category = (PhraseCategory)(int)(obj.GetNumber("category"));
		Weight = (int)obj.GetNumber("weight");
		Duration = (int)obj.GetNumber("duration");

		JSONArray phraseMessages = obj.GetArray("messages");

		Messages = new LoadingMessage[phraseMessages.Length];
		TotalMessagesWeight = 0;
		for(int i = 0; i < phraseMessages.Length; i++)
		{

			Messages[i] = new LoadingMessage();

			Messages[i].Message = phraseMessages[i].Obj.GetString("message");
			Messages[i].Weight = (int)phraseMessages[i].Obj.GetNumber("weight");
			Messages[i].DistributionValue = TotalMessagesWeight;
			TotalMessagesWeight += Messages[i].Weight;
		}
	}

	public PhraseCategory Category {get; private set;}
	public int Weight {get; private set;}
	public int Duration {get; private set;}
	public LoadingMessage[] Messages {get; private set;}
	public int TotalMessagesWeight {get; private set; }
	public int DistributionValue { get; set; }

	public enum  PhraseCategory
    {
        COMMON,
		AD

	}

	public struct LoadingMessage
	{
		public string Message;
		public int Weight;
		public int DistributionValue;
	}
}
