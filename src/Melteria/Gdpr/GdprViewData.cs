/*
 * Builds the popup text from an XML string: the defaults are set first, then the header, body and
 * yes-button tags under the root replace them when present.
 */
using System.Xml.Linq;

namespace Melteria.Gdpr {
    /// <summary>
    /// Popup text read from the server's XML (see GdprConsts.DefaultRawData); a missing tag keeps
    /// the default text.
    /// </summary>
    public class GdprViewData : IGdprViewData {
        public GdprViewData(string rawData) {
            // A null or empty string falls back to the default XML, which is then parsed the same
            // way.
            RawData = string.IsNullOrEmpty(rawData) ? GdprConsts.DefaultRawData : rawData;
            Header = GdprConsts.DefaultHeader;
            Body = GdprConsts.DefaultBody;
            LearnMore = GdprConsts.DefaultLearMore;
            ButtonYes = GdprConsts.DefaultButtonYes;

            var root = XDocument.Parse(RawData).Root;
            Header = Read(root, GdprRequestsConsts.ViewHeader, Header);
            Body = Read(root, GdprRequestsConsts.ViewBody, Body);
            ButtonYes = Read(root, GdprRequestsConsts.ViewButtonYes, ButtonYes);
        }

        public string Header { get; private set; }
        public string Body { get; private set; }
        public string LearnMore { get; private set; }
        public string ButtonYes { get; private set; }
        public string RawData { get; private set; }

        static string Read(XElement root, string tag, string fallback) {
            // Only direct children of the root are read, and an element's Value joins all of its
            // nested text.
            var element = root == null ? null : root.Element(tag);
            return element == null ? fallback : element.Value;
        }
    }
}
