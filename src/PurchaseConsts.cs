/// <summary>
/// Holds store purchase constants: the Android app public key and the product identifiers treated
/// as restorable.
/// </summary>
public class PurchaseConsts
{
    internal const string ANDROID_APP_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    internal static readonly string[] RESTORABLE_SKU = new string[] { "com.melteria.unlimlivesv2", "com.melteria.superbirdv2", "com.melteria.fullaimv2", "com.melteria.noadsv2" };
}
