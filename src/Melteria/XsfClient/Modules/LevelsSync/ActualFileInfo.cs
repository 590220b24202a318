/*
 * Pairs a file identifier with its download link; the identifier later keys the downloaded data.
 */
namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class ActualFileInfo
    {
        public ActualFileInfo(string identifier, string link)
        {
            Identifier = identifier;
            Link = link;
        }

        public string Identifier { get; private set; }

        public string Link { get; private set; }
    }
}
