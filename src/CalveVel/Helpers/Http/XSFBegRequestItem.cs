/*
 * Holds a user id and two string lists, started as empty values rather than null so callers can
 * add at once.
 */
using System.Collections.Generic;

namespace CalveVel.Helpers.Http
{
    public class XSFBegRequestItem 
    {
        public string UID;
        public List<string> GrantList;
        public List<string> AskList;

        public XSFBegRequestItem()
        {
            UID = string.Empty;
            GrantList = new List<string>();
            AskList = new List<string>();
        }
    }
}
