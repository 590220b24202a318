/*
 * Extra-birds view that switches between an offer state and a normal state by bomb count.
 */
using BubbleBirds5.Settings;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
    public class ExtraBirdsViewSimple : ExtraBirdsView
    {
        protected override void UpdateStates()
        {
            // Any bombs left select the offer state; zero or fewer select the normal state.
            CurrentState = NumberBombs <= 0 
                ? _stateNormal
                : _stateOffer;
            
            // Exactly one of the two state objects is left active.
            NGUITools.SetActive(_stateOffer.gameObject, _stateOffer == CurrentState);
            NGUITools.SetActive(_stateNormal.gameObject, _stateNormal == CurrentState);
        }

        protected override void InitSpecificSettings()
        {
            _stateOffer.Init(EventsManager);
            _stateNormal.Init(EventsManager);
        }
    }
}
