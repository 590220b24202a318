/*
 * Shows only the child objects tagged with the current button state and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Map.Controls{
    public class StateButtonActivator : MonoBehaviour{
        [SerializeField] private List<StateButtonGameObject> _gameObjects;

        public void SetActiveState(LevelControl.StateBtn stateBtn){
            foreach (StateButtonGameObject stateButtonGameObject in _gameObjects) {
                // Several entries may share a state, and all of them turn on; a state that matches
                // no entry hides every entry.
                bool state = stateButtonGameObject.State == stateBtn;
                stateButtonGameObject.GameObject.SetActive(state);
            }
        }
    }

    [System.Serializable]
    public class StateButtonGameObject{
        public GameObject GameObject;
        public LevelControl.StateBtn State;
    }
}
