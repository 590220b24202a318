// Stand-in for the game's missing StructIdFromServer: the type of UCP_IServerResponseData.IdFromServer; nothing reads a member of it.
namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public struct StructIdFromServer
    {
    }
}
