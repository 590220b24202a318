/// <summary>
/// Holds the Graph API base address, live and test pairs of the Facebook app id, app secret and
/// client token, and a share script address, all as compile-time constants.
/// </summary>
public class FBManagerConsts
{
    internal const string GraphApiUrl = "https://graph.facebook.com/";

    internal const string AppIdLive = "YOUR_FACEBOOK_APP_ID_LIVE";
    internal const string AppIdTest = "YOUR_FACEBOOK_APP_ID_TEST";

    internal const string AppSecretLive = "YOUR_FACEBOOK_APP_SECRET_LIVE";
    internal const string AppSecretTest = "YOUR_FACEBOOK_APP_SECRET_TEST";

    internal const string ClientTokenLive = "YOUR_FACEBOOK_CLIENT_TOKEN_LIVE";
    internal const string ClientTokenTest = "YOUR_FACEBOOK_CLIENT_TOKEN_TEST";

    internal const string FBScriptUrl = "http://studio.example/fbshare";
}
