/*
 * Holds the default GDPR popup texts and the key strings used for GDPR requests and view data.
 * DefaultRawData repeats the default header, body and accept texts inside gdpr, header, body and
 * button_yes tags, which match the view key names below. DefaultLearMore has no tag in it. Editing
 * a default text means editing the same words inside DefaultRawData.
 */
namespace Melteria.Gdpr {
    public static class GdprConsts {
        public const string DefaultHeader = "Privacy Policy has been updated";
        public const string DefaultBody = "By choosing Accept, I agree with the Privacy Policy. It explains how your data is processed along with your rights over that data.";
        public const string DefaultLearMore = "Learn more";
        public const string DefaultButtonYes = "Accept";
        public const string DefaultRawData = "<gdpr>\n<header>Privacy Policy has been updated</header>\n<body>By choosing Accept, I agree with the Privacy Policy. It explains how your data is processed along with your rights over that data.</body>\n<button_yes>Accept</button_yes>\n</gdpr>\n";
    }

    /// <summary>
    /// The first four keys are the tag names used in DefaultRawData; the last three are request
    /// field names.
    /// </summary>
    public static class GdprRequestsConsts {
        public const string Gdpr = "gdpr";
        public const string ViewHeader = "header";
        public const string ViewBody = "body";
        public const string ViewButtonYes = "button_yes";

        public const string UserConsent = "user_consent";
        public const string Locale = "gdpr_locale";
        public const string ViewData = "gdpr_data";
    }
}
