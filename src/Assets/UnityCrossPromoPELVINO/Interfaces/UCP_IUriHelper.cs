/*
 * String helpers for HTML and CSS lines chosen by ContentTypeEnum: check for links and comments,
 * pull an http link from a line, derive file names, extensions and content types, and build
 * templated src and href links for ReplaceUrl.
 */
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IUriHelper
    {
        /// <summary>
        /// ClearByAgilityPack takes a path and returns nothing.
        /// </summary>
        void ClearByAgilityPack(string path);
        
        bool VerifySpecialLinks(string line, ContentTypeEnum contentType);
        
        string GetHttpLinkFromLine(string line, ContentTypeEnum contentType);
        
        string GetFileName(string uri, ContentTypeEnum contentType);
        
        string GetFileNameWithoutExtension(string fileName);
        
        string GetFileExtension(string fileName);
        
        /// <summary>
        /// GetScrTemplatedLink builds its link from the campaign list file URI alone.
        /// </summary>
        string GetScrTemplatedLink (string campaignListFileUri);
        
        /// <summary>
        /// GetHrefTemplatedLink also takes the storage directory, unlike the src variant.
        /// </summary>
        string GetHrefTemplatedLink (string campaignListFileUri, string campaignListStorageDir);
        
        /// <summary>
        /// ReplaceUrl takes both templated links as input, so callers get them first from
        /// GetScrTemplatedLink and GetHrefTemplatedLink.
        /// </summary>
        string ReplaceUrl(string readLine, string url, string fileName, string templatedScrLink, string templatedHrefLink);
        
        ContentTypeEnum GetContentTypeByFileName(string fileName);

        string GetNonRequestUri (string remotePath);

        /// <summary>
        /// ContainsComment returns whether the line holds a comment and sets tag to Open, Close,
        /// OpenClose or Undefined.
        /// </summary>
        bool ContainsComment(string line, out HTMLTagSignType tag);
    }
}
