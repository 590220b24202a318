using System;

namespace Assets.UnityCrossPromoPELVINO.Shared.Common
{
    /// <summary>
    /// The text an enum value is sent to the server as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InfoAttribute : Attribute
    {
        public InfoAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        /// <summary>
        /// The Info text of an enum value, or null when the value has none.
        /// </summary>
        public static string GetText(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return null;
            }
            var attributes = field.GetCustomAttributes(typeof(InfoAttribute), false);
            return attributes.Length > 0 ? ((InfoAttribute)attributes[0]).Text : null;
        }
    }
}
