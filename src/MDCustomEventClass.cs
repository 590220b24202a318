/*
 * Serializes a caller-supplied dictionary as a flat JSON object with no event type or app fields,
 * keys in the dictionary's enumeration order.
 */
using System.Collections.Generic;

public class MDCustomEventClass : MDEventClass
{

    public MDCustomEventClass(Dictionary<string, string> parameters)
    {
        Parameters = parameters;
    }

    public Dictionary<string, string> Parameters { get; private set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        foreach (KeyValuePair<string, string> parameter in Parameters)
        {
            jsonParametersList.Add(FormJsonParameter(parameter.Key, parameter.Value));
        }
    }
}
