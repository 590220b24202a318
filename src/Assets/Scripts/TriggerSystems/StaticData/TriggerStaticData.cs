/*
 * Describes one trigger as loaded from storage: its name, its conditions, the reaction to run and
 * its type. TriggerManager uses Trigger to decide whether to announce it as a quest trigger.
 */
using System.Text;
using Assets.Scripts.TriggerSystems.Base;
using System.Collections.Generic;

namespace Assets.Scripts.TriggerSystems.StaticData
{
    public class TriggerStaticData
    {
        public string Name;
        public List<TriggerCondition> Conditions;
        public TriggerReact Reaction;
        public TriggerType Trigger;

        #region ToString()

        public override string ToString()
        {
            var builder = new StringBuilder();

            // Null conditions print as empty; otherwise each condition's text is appended with no
            // separator.
            if (Conditions != null)
            {
                foreach (var condition in Conditions)
                {
                    builder.Append(condition.ToString());
                }
            }


            var conditions = builder.ToString();
            string str = string.Format("[{0}] Name: {1}, Conditions: {2}, Reaction: {3}", GetType().Name, Name, conditions, Reaction);
            return str;
        }

        #endregion
    }
}
