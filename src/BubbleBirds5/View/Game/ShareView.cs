using UnityEngine;
using CalveVel.View.Popups;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
namespace BubbleBirds5.View.Game
{
    public sealed class ShareView : PopupCustom
    {
        public sealed class ShareParameters : PopupParameters
        {
            public bool testMsg;
        }
        private ShareParameters _curParam;


       
        /// <summary>
        /// param should be a ShareParameters; any other type leaves _curParam null and the log line
        /// reports false.
        /// </summary>
        public override void Show(PopupParameters param = null)
        {
            _curParam = param as ShareParameters;
            NGUITools.SetActive(gameObject , true);

            Debug.LogError("Show: " + (_curParam != null && _curParam.testMsg));
            base.Show(param);

        }
        public void OnCloseShare()
        {
            // Closes through the same path as the device back button.
            OnBackButtonClicked();
        }



    }
}
