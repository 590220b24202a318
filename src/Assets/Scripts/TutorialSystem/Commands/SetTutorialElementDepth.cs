/*
 * Tutorial command that passes Type, ElementID, Depth and the SameDepthforAllChild flag to
 * TutorialCommandProvider.SetElementDepth, then calls EndCommand in the same Execute call; the
 * depth value itself is not written to the log.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetTutorialElementDepth : AbstractCommand
    {
        #region fields

        public ElementType Type;
        public string ElementID;
        public int Depth;
        public bool SameDepthforAllChild;

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elemetType: {1}, elementID: {2}", GetType().Name, Type, ElementID);
            }
            TutorialCommandProvider.SetElementDepth(Type, ElementID, Depth, SameDepthforAllChild);
            EndCommand();
        }

        #endregion
    }
}
