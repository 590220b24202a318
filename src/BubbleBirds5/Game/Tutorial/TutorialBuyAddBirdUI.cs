/*
 * Tutorial window that highlights the extra-bird buy button. On show it moves that button under
 * its own parent, places an arrow on it, lines its panel up with it and hooks its click. Clicking
 * completes the tutorial, and hiding moves the button back under its previous parent and removes
 * the hook.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;
namespace BubbleBirds5.Game.Tutorial
{
    public class TutorialBuyAddBirdUI : GameTutorialWindowBase
    {
        [SerializeField]
        private Transform _btnParent = null;

        [SerializeField]
        private Transform _objTutorial = null;

        [SerializeField]
        private Transform _objArrow = null;

        private View.Game.ExtraBirdsView viewAddBird;
        private Transform _oldBtnParent = null;
        private EventDelegate _delegateClickBtn;

        public override void ResetForTest()
        {
            base.ResetForTest();
        }

        public override void ShowTutorial()
        {
            viewAddBird = UIController.Instance.Get<View.Game.ExtraBirdsView>();
            // If the view or its button is missing, the window is still shown, just without the
            // button highlight.
            if(viewAddBird != null && viewAddBird.BuyButton != null)
            {
                _delegateClickBtn = new EventDelegate(OnClickBtn);
                _oldBtnParent = viewAddBird.BuyButton.transform.parent;
                // The old parent is stored before reparenting so that HideTutorial can restore it.
                viewAddBird.BuyButton.transform.SetParent(_btnParent);
                _objArrow.transform.position = viewAddBird.BuyButton.transform.position;
                viewAddBird.BuyButton.onClick.Add(_delegateClickBtn);

                var pos = _objTutorial.position;
                // Keeps the panel's x and z and takes only the button's y; the modified copy is
                // written back because position returns a value.
                pos.Set(pos.x,viewAddBird.BuyButton.transform.position.y, _objTutorial.position.z);
                _objTutorial.position = pos;
            }

            base.ShowTutorial();
        }

        public override void HideTutorial()
        {
            // Guarded so that hiding before any show, as the controller does right after loading,
            // leaves the button alone.
            if (viewAddBird != null && viewAddBird.BuyButton != null)
            {
                viewAddBird.BuyButton.transform.SetParent(_oldBtnParent);
                viewAddBird.BuyButton.onClick.Remove(_delegateClickBtn);
            }

            base.HideTutorial();
        }

        public override void Initialize(string idTutorial, System.Action<bool> onComplete)
        {
            showDarkBack = false;
            base.Initialize(idTutorial, onComplete);
        }

        protected override void OnAfterShowWindow(GameTutorialWindowBase.ParamShow data)
        {
            base.OnAfterShowWindow(data);
        }

        private void OnClickBtn()
        {
            // CompleteTutorial hides first, so the button is restored before the tutorial is
            // marked complete.
            CompleteTutorial(true);
        }
    }
}
