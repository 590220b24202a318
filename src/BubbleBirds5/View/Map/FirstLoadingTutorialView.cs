
/*
 * Window used by the first-loading map tutorial. It plays clips, sets texts and forwards taps,
 * while FirstLoadingTutorial decides the order. InitView hooks the background tap area to OnSkip,
 * which calls whatever callback SetSkipCallback stored. The boy and dog selection flags are kept
 * mutually exclusive.
 */
using I2.Loc;

using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace BubbleBirds5.View.Map
{
    public class FirstLoadingTutorialView : Assets.Scripts.View.Window.BaseWindow<Assets.Scripts.View.Window.DefaultWindowParam>
    {
        [SerializeField]
        UnityEngine.Animation _animWindow;
        [SerializeField]
        UnityEngine.Animation _animBoy;
        [SerializeField]
        UnityEngine.Animation _animDog;

        [SerializeField]
        UIEventTrigger _backAreaForSkip;

        [SerializeField]
        UILabel _lbBoy;
        [SerializeField]
        UILabel _lbDog;


        const string KEY_ANIM_SHOW = "Show_window";
        const string KEY_ANIM_HIDE = "Hide_window";
        const string KEY_ANIM_SHOW_BOY = "Show_boy";
        const string KEY_ANIM_SHOW_DOG = "Show_dog";
        const string KEY_ANIM_DESELECT_BOY = "Deselect_boy";

        private Action _onSkip;

        /// <summary>
        /// Both start selected, so the first SelectBoy(false) plays the deselect clip and later
        /// calls do nothing.
        /// </summary>
        private bool _isSelectDog = true;
        private bool _isSelectBoy = true;

        public void InitView()
        {
            _backAreaForSkip.onClick.Add(new EventDelegate(OnSkip));
        }

        public void SetSkipCallback(Action onSkip)
        {
            _onSkip = onSkip;
        }

        public void ShowWindow()
        {
            var param = new Assets.Scripts.View.Window.DefaultWindowParam();
            param.hideWithAnim = false;
            // The base window shows without its own animation, so the Show_window clip below is
            // the only one played.
            param.showWithAnim = false;
            Show(param);
            _animWindow.Play(KEY_ANIM_SHOW);
        }

        public void HideWindow()
        {
            _animWindow.Play(KEY_ANIM_HIDE);
            // Hide is looked up by name 0.2 seconds later, giving the hide clip time to play;
            // renaming that method breaks this without a compile error.
            Invoke("Hide", 0.2f);
        }

        public void ShowBoy()
        {
            _animWindow.Stop();
            NGUITools.SetActive(_animBoy.gameObject, true);
            _animBoy.Play(KEY_ANIM_SHOW_BOY);
        }

        public void ShowDog()
        {
            NGUITools.SetActive(_animDog.gameObject, true);
            _animDog.Play(KEY_ANIM_SHOW_DOG);
        }

        public void SetTextForBoy(string keyText)
        {
            _lbBoy.text = ScriptLocalization.Get(keyText);
        }

        public void SetTextForDog(string keyText)
        {
            _lbDog.text = ScriptLocalization.Get(keyText);
        }

        public void SelectDog(bool val)
        {
            // Selecting the dog deselects the boy first. The recursion stops because the inner
            // call passes false.
            if (val)
            {
                SelectBoy(false);
            }

            if (_isSelectDog == val)
            {
                return;
            }

            _isSelectDog = val;
        }

        public void SelectBoy(bool val)
        {
            if (val)
            {
                SelectDog(false);
            }

            if (_isSelectBoy == val)
            {
                return;
            }

            _isSelectBoy = val;

            // Only the boy has a deselect clip; deselecting the dog only clears its flag.
            if (!val)
                _animBoy.Play(KEY_ANIM_DESELECT_BOY);
        }

        private void OnSkip()
        {
            if (_onSkip != null)
                _onSkip();
        }
    }
}
