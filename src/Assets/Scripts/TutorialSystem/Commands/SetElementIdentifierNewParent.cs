/*
 * Tutorial command that passes ElementID and ParentID to
 * TutorialCommandProvider.SetElementIdentifierNewParent, then calls EndCommand at once; ParentID
 * is not written to the log.
 */
using Assets.Scripts.TutorialSystem.Base;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetElementIdentifierNewParent : AbstractCommand
    {
        #region fields

        public string ElementID;
        public string ParentID;

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elementID: {1}", GetType().Name, ElementID);
            }
            TutorialCommandProvider.SetElementIdentifierNewParent(ElementID, ParentID);
            EndCommand();
        }

        #endregion
    }
}
