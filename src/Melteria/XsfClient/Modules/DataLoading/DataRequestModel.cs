/*
 * Caller-side request holding the selection key that is sent when custom data is downloaded.
 */
namespace Melteria.XsfClient.Modules.DataLoading
{
    public class DataRequestModel
    {
		public readonly string SelectionKey;

        public DataRequestModel(string selectionKey) {
            SelectionKey = selectionKey;
        }
    }
}
