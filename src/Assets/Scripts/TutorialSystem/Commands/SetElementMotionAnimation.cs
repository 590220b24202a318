/*
 * Tutorial command that hands the element's target position, Duration, DOTween ease and loop
 * settings to TutorialCommandProvider.SetElementMotionAnimation. It calls EndCommand straight
 * after the request, so the command ends without waiting for Duration to pass.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetElementMotionAnimation : AbstractCommand
    {
        #region fields

        public ElementType Type;
        public string ElementID;
        public Vector3 TargetPosition;
        public float Duration;
        public Ease EaseType;
        public int LoopTime;
        public LoopType Loop;

        private bool _enableLog;

        #endregion

        #region methods

        public override void Execute()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Execute - OK, elemetType: {1}, elementID: {2}", GetType().Name, Type, ElementID);
            }
            TutorialCommandProvider.SetElementMotionAnimation(Type, ElementID, TargetPosition, Duration, EaseType, LoopTime, Loop);
            EndCommand();
        }

        #endregion
    }
}
