/*
 * Tutorial command with no fields that calls TutorialCommandProvider.StopAllTweens and then ends
 * at once.
 */
using Assets.Scripts.TutorialSystem.Base;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class StopAllTweens : AbstractCommand
    {

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK", GetType().Name);
            }
            TutorialCommandProvider.StopAllTweens();
            EndCommand();
        }

        #endregion
    }
}
