using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace Calvevel.Xsf.ClientModules.Validation
{
	/// <summary>
	/// Posts the purchase parameters, already JSON text, as the "event" field.
	/// </summary>
	public class PurchValRequestModel : RequestModel
	{
		private readonly string _purchaseParams;

		public PurchValRequestModel(string purchaseParams)
		{
			_purchaseParams = purchaseParams;
		}

		public override IDictionary<string, string> GetPostParameters()
		{
			var postDictionary = new Dictionary<string, string>();
			postDictionary.Add("event", _purchaseParams);
			return postDictionary;
		}
	}
}
