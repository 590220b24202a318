/*
 * Drives one reward box on the map: a click on an open box shows the quest view, and a click on a
 * closed box raises RewardBoxClickEvent with the stored quest number. Setting IsActiveBox toggles
 * the open-state object and the animator's Open flag, and while the box is visible it jumps at
 * random intervals.
 */
using System;
using System.Collections;
using BubbleBirds5.Controller;
using BubbleBirds5.Quest.View;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Map.Controls {
    public class RewardBoxViewController : MonoBehaviour {
        [SerializeField] private UIButton _button;
        [SerializeField] private Animator _anim;
        [SerializeField] private GameObject _openState;

        private string _questNumber;
        private bool _isActive;

        public event Action<string> RewardBoxClickEvent;
        
        public bool IsActiveBox {
            get { return _isActive; }
            set {
                _isActive = value;
                UpdateStateAcitve();
            }
        }

        #region MonoBehaviour

        private void Awake() {
            // Replaces the serialized button with the one on this object before wiring its click
            // handler.
            _button = GetComponent<UIButton>();
            UIEventListener.Get (_button.gameObject).onClick = OnBoxClicked;
            UpdateStateAcitve();
        }
        #endregion

        public void SetData(string data) {
            _questNumber = data;
        }

        public void SetVisability(bool visible) {
            // The object is activated first because a coroutine cannot start on an inactive
            // object; the old loop is stopped before a new one starts, so only one runs.
            gameObject.SetActive(visible);
            if (visible) {
               StopCoroutine("AnimBox");
               StartCoroutine("AnimBox");
            } else {
               StopCoroutine("AnimBox");
            }
        }

        private void OnBoxClicked (GameObject gameObject) {
            if (IsActiveBox) {
                UIController.Instance.Get<QuestView>().Show(null);
            }
            else {
                if (RewardBoxClickEvent != null) {
                    RewardBoxClickEvent (_questNumber);
                }
            }
        }

        private void UpdateStateAcitve() {
            NGUITools.SetActive(_openState, IsActiveBox);
            _anim.SetBool("Open", IsActiveBox);
        }

        #region Coroutines

        private IEnumerator AnimBox() {
            while (true) {
                // The integer overload excludes the upper bound, so each wait lasts 3, 4 or 5
                // seconds.
                yield return new WaitForSeconds (UnityEngine.Random.Range (3, 6));
                _anim.SetTrigger ("Jump");
            }
        }
        #endregion
    }
}
