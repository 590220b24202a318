/*
 * Marks a document fragment as Code (value zero) or Text (value one).
 */
namespace HtmlAgilityPack
{
    public enum MixedCodeDocumentFragmentType
    {
        Code,
        Text,
    }
}
