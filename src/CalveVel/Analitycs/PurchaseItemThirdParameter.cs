/*
 * Object-valued provider that returns null for both its event id and its data, so it carries no
 * event information.
 */
using System.Collections.Generic;

namespace CalveVel.Analitycs
{
    public class PurchaseItemThirdParameter : IAnalyticsDataProvider<object>
    {
        public PurchaseItemThirdParameter()
        {
        }

        public string EventId
        {
            get { return null; }
        }

        public Dictionary<string, object> GetData()
        {
            return null;
        }
    }
}
