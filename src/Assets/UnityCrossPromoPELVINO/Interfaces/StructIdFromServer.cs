namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    /// <summary>
    /// The type of UCP_IServerResponseData.IdFromServer; nothing reads a member of it.
    /// </summary>
    public struct StructIdFromServer
    {
    }
}
