/*
 * Defines the parameter type and the window for the quest early-news screen. The window lets a
 * caller set its title and reports OK clicks through OnOkButtonClickEvent.
 */
using System;
using Assets.Scripts.View.Window;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class EarlyNewsWindowParam : DefaultWindowParam
    {
        public EarlyNewsWindowParam()
        {
        }
    }

    public class QuestEarlyNewsWindow : BaseWindow<EarlyNewsWindowParam>
    {
        public event Action OnOkButtonClickEvent;

        [SerializeField]
        private UILabel _windowTitle;
        [SerializeField]
        private UIButton _okButton;

        public void InitTitle(string titleText)
        {
            _windowTitle.text = titleText;
        }

        private void Start()
        {
            // Clearing first leaves RaiseOkButtonClick as the button's only click handler,
            // dropping any handlers added before Start.
            _okButton.onClick.Clear();
            _okButton.onClick.Add(new EventDelegate(RaiseOkButtonClick));
        }

        private void Update()
        {
        }

        private void RaiseOkButtonClick()
        {
            if (OnOkButtonClickEvent != null)
            {
                OnOkButtonClickEvent();
            }
        }
    }
}
