/*
 * Wraps a list of boosts read from the "Boosters" array of a JSON object.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Boosts
{
    public class BoostersContainer
    {
        public BoostersContainer(IEnumerable<Boost> boosters)
        {
            // Copies the sequence into a new list, so later changes to the source do not reach
            // Boosters.
            Boosters = new List<Boost>(boosters);
        }

        public List<Boost> Boosters { get; private set; }

        private const string BOOSTERS_KEY = "Boosters";

        public static BoostersContainer Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }
        
        /// <summary>
        /// Returns null when the key is missing or the array yields no boosts, so callers must
        /// check for null.
        /// </summary>
        public static BoostersContainer Parse(JSONObject obj)
        {
            BoostersContainer container = null;
            if (obj.ContainsKey(BOOSTERS_KEY))
            {
                var arrayBoosters = obj.GetArray(BOOSTERS_KEY);
                var boosters = new List<Boost>();
                foreach (var jsonValue in arrayBoosters)
                {
                    // Priced parsing also seeds the shared Boost price table, so the first priced
                    // entry seen for each type sets that type's price.
                    var boo = Boost.Parse(jsonValue.Obj, true);
                    if (boo != null)
                    {
                        boosters.Add(boo);
                    }
                }

                if (boosters.Count > 0)
                {
                    container = new BoostersContainer(boosters);
                }
            }

            return container;
        }
    }
}
