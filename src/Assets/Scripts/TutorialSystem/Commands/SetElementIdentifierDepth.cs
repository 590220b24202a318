/*
 * Tutorial command that passes ElementID, Depth and the SameDepthforAllChild flag to
 * TutorialCommandProvider.SetElementIdentifierDepth, then calls EndCommand at once; only ElementID
 * goes into the log.
 */
using Assets.Scripts.TutorialSystem.Base;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetElementIdentifierDepth : AbstractCommand
    {
        #region fields

        public string ElementID;
        public int Depth;
        public bool SameDepthforAllChild;

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elementID: {1}", GetType().Name, ElementID);
            }
            TutorialCommandProvider.SetElementIdentifierDepth(ElementID, Depth, SameDepthforAllChild);
            EndCommand();
        }

        #endregion
    }
}
