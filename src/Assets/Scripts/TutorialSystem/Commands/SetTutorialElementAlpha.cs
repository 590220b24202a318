/*
 * Tutorial command that passes Type, ElementID and Alpha to
 * TutorialCommandProvider.SetElementAlpha and calls EndCommand in the same Execute call; unlike
 * the fade command, no change is spread over time.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetTutorialElementAlpha : AbstractCommand
    {
        #region fields

        public ElementType Type;
        public string ElementID;
        public float Alpha;

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elemetType: {1}, elementID: {2}", GetType().Name, Type, ElementID);
            }
            TutorialCommandProvider.SetElementAlpha(Type, ElementID, Alpha);
            EndCommand();
        }

        #endregion
    }
}
