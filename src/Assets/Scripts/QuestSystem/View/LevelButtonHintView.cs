/*
 * Shows objective hint sprites beside a level button on one side, left or right, and hides them
 * five seconds later. Start hides both hint parents and takes the side from a HintSideHelper on
 * the parent transform. Without one, it keeps LeftSide, the enum's default value. ShowHintInfo
 * fills that side's sprites, starts the hide timer and shows that side's parent. The timer
 * subscription is held in a CompositeDisposable that OnDestroy disposes.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.View
{
    /// <summary>
    /// Представление для отображения подсказок на уровневых кнопках.
    /// </summary>
    public class LevelButtonHintView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _leftHintParent;
        [SerializeField]
        private GameObject _rightHintParent;

        [SerializeField]
        private UISprite[] _leftSideHintSprites;
        [SerializeField]
        private UISprite[] _rightSideHintSprites;

        private HintSide _hintSide;

        private bool _hintShowing;

        /// <summary>
        /// Holds the timer subscription; disposing it in OnDestroy stops a pending hide from
        /// running on a destroyed object.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();


        public void ShowHintInfo(List<string> spriteNameList)
        {
            // A null or empty list leaves the hint as it was, with no timer started.
            if (spriteNameList == null || spriteNameList.Count == 0) return;

            InitSprites(spriteNameList);
            StartShowHintTimer();
            ShowHints();
        }

        private void Start()
        {
            HideLeftHintParent();
            HideRightHintParent();

            var hintSideHelper = transform.parent.GetComponent<HintSideHelper>();
            if (hintSideHelper != null)
            {
                InitHintSide(hintSideHelper.Side);
            }
        }

        private void ShowHints()
        {
            if (_hintSide == HintSide.LeftSide)
            {
                ShowLeftHintParent();
                HideRightHintParent();
            }
            else
            {
                ShowRightHintParent();
                HideLeftHintParent();
            }
        }

        private void InitHintSide(HintSide hintSide)
        {
            _hintSide = hintSide;
        }

        private void SetLeftHintParentVisability(bool visible)
        {
            if (_leftHintParent == null) return;

            _leftHintParent.SetActive(visible);
        }

        private void ShowLeftHintParent()
        {
            SetLeftHintParentVisability(true);
        }

        private void HideLeftHintParent()
        {
            SetLeftHintParentVisability(false);
        }

        private void SetRightHintParentVisability(bool visible)
        {
            if (_rightHintParent == null) return;

            _rightHintParent.SetActive(visible);
        }

        private void ShowRightHintParent()
        {
            SetRightHintParentVisability(true);
        }

        private void HideRightHintParent()
        {
            SetRightHintParentVisability(false);
        }

        /// <summary>
        /// Hides every sprite and its parent on the chosen side, then turns on the first N in list
        /// order. For example, 2 names and 3 sprites leave sprites 0 and 1 visible with those names
        /// and sprite 2 hidden. The list must not be longer than that side's array, because the
        /// array is indexed directly.
        /// </summary>
        private void InitSprites(List<string> spriteNameList)
        {
            var uiSprites = GetUISpritesBySide(_hintSide);

            foreach (var uiSprite in uiSprites)
            {
                uiSprite.gameObject.SetActive(false);
                uiSprite.transform.parent.gameObject.SetActive(false);
            }

            for (var i = 0; i < spriteNameList.Count; i++)
            {
                uiSprites[i].gameObject.SetActive(true);
                uiSprites[i].transform.parent.gameObject.SetActive(true);
                uiSprites[i].spriteName = spriteNameList[i];
            }
        }

        private UISprite[] GetUISpritesBySide(HintSide side)
        {
            return side == HintSide.LeftSide ? _leftSideHintSprites : _rightSideHintSprites;
        }

        private void StartShowHintTimer()
        {
            // Only one timer runs at a time. A ShowHintInfo call at 3 s after one at 0 s swaps the
            // sprites, but the hint still hides at 5 s, not at 8 s.
            if (_hintShowing) return;

            Observable.Timer(TimeSpan.FromSeconds(5))
                .Subscribe(x => HintTimeEndHandler())
                .AddTo(_compositeDisposable);

            _hintShowing = true;
        }

        private void HintTimeEndHandler()
        {
            _hintShowing = false;

            if (_hintSide == HintSide.LeftSide)
            {
                HideLeftHintParent();
            }
            else
            {
                HideRightHintParent();
            }
        }

        private void OnDestroy()
        {
            _compositeDisposable.Dispose();
        }

        public enum HintSide
        {
            LeftSide,
            RightSide
        }
    }
}
