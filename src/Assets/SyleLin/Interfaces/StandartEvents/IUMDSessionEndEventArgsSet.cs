/*
 * Describes session-end event parameters on top of the base event arguments: a duration and a
 * timeout reason, each tagged with a name through UMDOriginalName.
 */
using Assets.SyleLin.Infrastructure;

namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDSessionEndEventArgsSet : IUMDBaseEventArgs
    {
        #region Parameters

        [UMDOriginalName("duration")]
        double Duration
        {
            get;
        }

        [UMDOriginalName("reason")]
        UMDSessionTimeoutReason Reason
        {
            get;
        }
        
        #endregion
    }
}
