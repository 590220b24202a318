/*
 * Tutorial command that passes Type and ElementID to TutorialCommandProvider.RemoveElement and
 * calls EndCommand in the same Execute call, so it finishes without waiting on anything.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class RemoveTutorialElement : AbstractCommand
    {
        #region fields

        public ElementType Type;
        public string ElementID;

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elemetType: {1}, elementID: {2}", GetType().Name, Type, ElementID);
            }
            TutorialCommandProvider.RemoveElement(Type, ElementID);
            EndCommand();
        }

        #endregion
    }
}
