/*
 * Starts a tutorial from static data and exports or restores its state together with that data. It
 * raises a completion event and a step event that carries the static data and an int for the step.
 */
using System;
using Assets.Scripts.TutorialSystem.StaticData;

namespace Assets.Scripts.TutorialSystem.Base
{
    public interface ITutorialController
    {
        void StartTutorial(TutorialStaticData staticData);
        TutorialState GetState();
        void Init(TutorialState state, TutorialStaticData staticData);

        event Action<TutorialStaticData> OnTutorialCompleteEvent;
        event Action<TutorialStaticData, int> OnStepCompleteEvent;
    }
}
