namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    /// <summary>
    /// An executor that hands the events on to another executor, or to none.
    /// </summary>
    public interface UCP_IApplicationActionsExecutorWrapper : UCP_IApplicationActionsExecutor
    {
    }
}
