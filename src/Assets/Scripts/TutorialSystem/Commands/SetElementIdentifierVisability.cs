/*
 * Tutorial command that passes ElementID and the Visible flag to
 * TutorialCommandProvider.SetElementIdentifierVisability, then calls EndCommand in the same call
 * without waiting on anything.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetElementIdentifierVisability : AbstractCommand
    {
        #region fields

        public string ElementID;
        public bool Visible;

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elementID: {1}", GetType().Name, ElementID);
            }
            TutorialCommandProvider.SetElementIdentifierVisability(ElementID, Visible);
            EndCommand();
        }

        #endregion
    }
}
