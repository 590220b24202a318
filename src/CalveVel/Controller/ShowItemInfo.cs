/*
 * Serializable pair of strings naming an object to show and a method to call on it. Both fields
 * default to empty.
 */
using System;

namespace CalveVel.Controller
{
    [Serializable]
    public class ShowItemInfo
    {
        // Fields
        public String ObjectShow = String.Empty;
        public String Method = String.Empty;

        // Constructors
        public ShowItemInfo(String objectShow, String method)
        {
            ObjectShow = objectShow;
            Method = method;
        }
    }
}
