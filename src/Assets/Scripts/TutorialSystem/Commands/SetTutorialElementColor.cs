/*
 * Tutorial command that passes Type, ElementID and ElementColor to
 * TutorialCommandProvider.SetElementColor, then calls EndCommand in the same Execute call, so it
 * finishes without waiting on anything.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetTutorialElementColor : AbstractCommand
    {
        #region fields

        public ElementType Type;
        public string ElementID;
        public Color ElementColor;

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elemetType: {1}, elementID: {2}", GetType().Name, Type, ElementID);
            }
            TutorialCommandProvider.SetElementColor(Type, ElementID, ElementColor);
            EndCommand();
        }
        #endregion
    }
}
