/*
 * Localization contracts and small types: parameter lookup, bundle loading of Unity objects,
 * translation flags and queries, and enums for language data, plural forms, spreadsheet update
 * modes and input tags.
 */
namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public interface IResourceManager_Bundles
    {
        T LoadFromBundle<T>(string path) where T : UnityEngine.Object;
    }

    public enum TranslationFlag : byte
    {
        /// <summary>
        /// AutoTranslated_All is 255, which sets every bit of the byte, so it also contains the 1
        /// and 2 flags.
        /// </summary>
        AutoTranslated_Normal = 1,
        AutoTranslated_Touch = 2,
        AutoTranslated_All = 255,
    }

    /// <summary>
    /// This is a struct, so its copies share the two arrays: filling Results through one copy is
    /// visible in every copy that holds the same array.
    /// </summary>
    public struct TranslationQuery
    {
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
    }

    public enum eLanguageDataFlags
    {
        DISABLED = 1,
        KEEP_LOADED = 2,
        NOT_LOADED = 4,
    }

    public enum ePluralType
    {
        Zero,
        One,
        Two,
        Few,
        Many,
        Plural,
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms,
    }

    public enum eTransTag_Input
    {
        Any,
        PC,
        Touch,
        VR,
        XBox,
        PS4,
        Controller,
    }
}
