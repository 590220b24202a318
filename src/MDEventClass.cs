/*
 * Root of the analytics events, turning key/value pairs into a one-line JSON object string.
 * Reading JsonStr calls the virtual FormJsonParametersList, whose override chain clears the shared
 * list here and then has each class, base first, append its fragments, which JsonStr joins with
 * commas inside braces.
 */
using System.Collections.Generic;

public abstract class MDEventClass
{

    /// <summary>
    /// Rebuilt on each JsonStr read; holds finished fragments such as "age":"30".
    /// </summary>
    protected List<string> jsonParametersList = new List<string>();

    protected MDEventClass()
    {
    }

    public string JsonStr
    {
        get
        {
            FormJsonParametersList();

            string jsonParametersStr = string.Empty;

            foreach (string parameter in jsonParametersList)
            {
                // Each fragment gets a leading comma, so fragments a and b give ",a,b"; the first
                // comma is cut below.
                jsonParametersStr = string.Format("{0},{1}", jsonParametersStr, parameter);
            }

            // Doubled braces are literal in string.Format, and an empty list gives "{}".
            return string.Format("{{{0}}}", jsonParametersStr.Length > 0 ? jsonParametersStr.Substring(1) : string.Empty);
        }
    }

    /// <summary>
    /// Quotes the value unless it is null or starts with '[' and ends with ']', which are written
    /// bare; null becomes an empty bare value. ("moves","5") gives "moves":"5", while
    /// ("goals","[3,0]") gives "goals":[3,0].
    /// </summary>
    protected string FormJsonParameter(string key, string value)
    {
        bool clearValue = true;
        string jsonParam = string.Empty;

        if (value == null)
        {
            value = string.Empty;
            clearValue = false;
        }
        else
            if (value.Length > 0)
        {
            if ((value[0] == '[') && (value[value.Length - 1] == ']'))
            {
                clearValue = false;
            }
            else
            {
                clearValue = true;
            }
        }
        else
        {
            clearValue = true;
        }


        if (clearValue)
        {
            jsonParam = string.Format("\"{0}\":\"{1}\"", key, value);
        }
        else
        {
            jsonParam = string.Format("\"{0}\":{1}", key, value);
        }

        return jsonParam;
    }

    protected virtual void FormJsonParametersList()
    {
        jsonParametersList.Clear();
    }

    public enum EventsTypes
    {
        None,
        AppEvent,
        AppLaunchedEvent,
        AppInstalledEvent,
        AppClosedEvent,
        AppUninstalledEvent,
        AppPurchaseEvent,
        AppCurrencySpentEvent,
        InviteSentEvent,
        PuzzleEvent,
        LevelAttemptedEvent,
        AppProgressClosedEvent,
        BoostUsedEvent,
        CurrencyPurchaseEvent,
        EnergyPurchaseEvent
    }

    public enum GendersTypes
    {
        Male,
        Female
    }
}
