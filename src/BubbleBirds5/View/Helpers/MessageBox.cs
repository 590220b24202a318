/*
 * Static front end for modal message popups. Each Show overload packs its arguments into
 * MessageBoxView.ShowParameters and hands them to one of two serialized views: the Switch button
 * sets go to the switched view, and every other set goes to the main view. The overload taking a
 * message id first reads a per-id counter from ObscuredPrefs. Once that counter reaches 4, the
 * popup is skipped and the callback is invoked at once with the affirmative result. Init must run
 * before the overloads that log, because they use the logger it caches.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using BubbleBirds5.Logger;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Helpers
{
    public class MessageBox : Singleton<MessageBox>
    {
        #region enums

        /// <summary>
        /// Chooses the title text MessageBoxView shows; None has no case of its own there and falls
        /// back to the Info title.
        /// </summary>
        public enum MessageBoxIcon
        {
            None,
            Warning,
            Question,
            Error,
            Info,
            Quit,
            LuckyBox
        }

        public enum MessageBoxButtons
        {
            Ok,
            OkCancel,
            YesNo,
            YesNoCancel,
            RetryCancel,

            // buttons for the "Never show again" message
            SwitchYesNo,
            SwitchOkCancel,
        }

        /// <summary>
        /// Passed to the callback. Each button reports its own value, and the back button reports
        /// Cancel.
        /// </summary>
        public enum DialogResult
        {
            Ok,
            Cancel,
            Yes,
            No,
            Retry
        }

        /// <summary>
        /// animate goes through the popup base class's show and hide; onTop shows at once and fades
        /// only the backdrop.
        /// </summary>
        public enum ShowType
        {
            animate,
            onTop
        }

        /// <summary>
        /// Used only as the analytics label when an Error icon popup is shown through the overload
        /// that takes a ShowType.
        /// </summary>
        public enum ErrorPopupType
        {
            Undefined,
            AdsNotAwailable,
            AdsLoadFailed,
            NoInternet,
            XsfConnectError,
            UnpackError,
            ContentDownloadError,
            FileSaveError,
            PurchaseError
        }
        #endregion

        [SerializeField]
        private MessageBoxView _messageBoxView;

        [SerializeField]
        private MessageBoxView _messageBoxViewSwitched;

        private CustomLogProvider _logger;

        /// <summary>
        /// True while either of the two views is on screen.
        /// </summary>
        public bool IsShow
        {
            get
            {
                return View.Showed || ViewSwithed.Showed;
            }
        }

        public MessageBoxView View
        {
            get { return _messageBoxView;}
            set
            {
                _messageBoxView = value;
            }
        }

        public MessageBoxView ViewSwithed
        {
            get { return _messageBoxViewSwitched; }
        }

        /// <summary>
        /// Caches the shared logger before the base initialisation, for the Show overloads that
        /// log.
        /// </summary>
        public override void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            base.Init();
        }

        /// <summary>
        /// Shortest form: always a single Ok button, animate mode, no icon and no logging.
        /// </summary>
        public static void Show(string message, Action<DialogResult, object> callback = null, object tagObj = null)
        {
            if (GetViewByTypeBtn(MessageBoxButtons.Ok) != null)
            {
                MessageBoxView view = GetViewByTypeBtn(MessageBoxButtons.Ok);
                var param = new MessageBoxView.ShowParameters
                {
                    message = message,
                    icon = MessageBoxIcon.None,
                    buttons = MessageBoxButtons.Ok,
                    callback = callback,
                    tagObj = tagObj,
                    typeShow = ShowType.animate
                };
                view.Show(param);
            }
        }

        public static void Show(string message, ShowType onTop, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxButtons buttons = MessageBoxButtons.Ok, Action<DialogResult, object> callback = null,
            object tagObj = null, ErrorPopupType errorType = ErrorPopupType.Undefined)
        {
            // Analytics is reported even when no view is assigned and nothing ends up shown.
            if (icon == MessageBoxIcon.Error)
            {
                PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogErrorPopupDisplayed(errorType.ToString());
            }

            if (GetViewByTypeBtn(buttons) != null)
            {
                Instance._logger.LogFormat(Instance, "Show msg: {0}", message);
                MessageBoxView view = GetViewByTypeBtn(buttons);
                var param = new MessageBoxView.ShowParameters
                {
                    message = message,
                    icon = icon,
                    buttons = buttons,
                    callback = callback,
                    tagObj = tagObj,
                    typeShow = onTop

                };
                view.Show(param);
            }
        }

        public static void Show(string idMsg, string message, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxButtons buttons = MessageBoxButtons.Ok, Action<DialogResult, object> callback = null,
            object tagObj = null)
        {
            // Message already suppressed: no popup is shown, and the caller still gets a result.
            if (!IsNeedShowMsg(idMsg))
            {
                if (callback != null)
                {
                    DialogResult result = GetSuccessDialog(buttons);
                    Instance._logger.LogFormat(Instance, "Fast callback: {0}", result);
                    // Runs synchronously, before Show returns, so callers must not rely on the
                    // callback coming later.
                    callback(GetSuccessDialog(buttons), tagObj);

                }
                return;
            }


            // The id is accepted but not used for view selection; only the button set decides the
            // view.
            if (GetViewByTypeBtn(buttons, idMsg) != null)
            {
                Instance._logger.LogFormat(Instance, "Show msg: {0},{1}", idMsg, message);
                MessageBoxView view = GetViewByTypeBtn(buttons, idMsg);
                var param = new MessageBoxView.ShowParameters
                {
                    idShowMsg = idMsg,
                    message = message,
                    icon = icon,
                    buttons = buttons,
                    callback = callback,
                    tagObj = tagObj,
                    typeShow = ShowType.animate
                };
                view.Show(param);
            }
        }

        //simple message
        public static void Show(string message, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxButtons buttons = MessageBoxButtons.Ok, Action<DialogResult, object> callback = null,
            object tagObj = null)
        {
            if (GetViewByTypeBtn(buttons) != null)
            {
                MessageBoxView view = GetViewByTypeBtn(buttons);
                var param = new MessageBoxView.ShowParameters
                {
                    message = message,
                    icon = icon,
                    buttons = buttons,
                    callback = callback,
                    tagObj = tagObj,
                    typeShow = ShowType.animate
                };
                view.Show(param);
            }
        }

        /// <summary>
        /// Suppression threshold is 4. For example, a counter of 3 still shows the message, while 4
        /// or more hides it.
        /// </summary>
        public static bool IsNeedShowMsg(string id)
        {
            return ObscuredPrefs.GetInt(id, 0) < 4;
        }

        /// <summary>
        /// Adds to the stored counter and saves the prefs immediately, so the count survives a
        /// restart.
        /// </summary>
        public static void AddCounterShowMsg(string id, int count = 1)
        {
            ObscuredPrefs.SetInt(id, ObscuredPrefs.GetInt(id, 0) + count);
            ObscuredPrefs.Save();
        }

        /// <summary>
        /// Affirmative answer for a button set, used when a suppressed message answers on the
        /// user's behalf. For example, RetryCancel gives Retry and YesNoCancel gives Yes.
        /// </summary>
        private static DialogResult GetSuccessDialog(MessageBoxButtons btn)
        {
            switch (btn)
            {
                case MessageBoxButtons.OkCancel:
                case MessageBoxButtons.SwitchOkCancel:
                    return DialogResult.Ok;
                case MessageBoxButtons.RetryCancel:
                    return DialogResult.Retry;
                case MessageBoxButtons.YesNo:
                case MessageBoxButtons.YesNoCancel:
                case MessageBoxButtons.SwitchYesNo:
                    return DialogResult.Yes;
                case MessageBoxButtons.Ok:
                default:
                    return DialogResult.Ok;
            }
        }

        /// <summary>
        /// SwitchYesNo and SwitchOkCancel use the view with the never-show-again toggle; all other
        /// sets share the plain view.
        /// </summary>
        private static MessageBoxView GetViewByTypeBtn(MessageBoxButtons buttons, string idMessage = null)
        {
            switch (buttons)
            {
                case MessageBoxButtons.SwitchYesNo:
                case MessageBoxButtons.SwitchOkCancel:
                    return Instance.ViewSwithed;
                default:
                    return Instance.View;
            }
        }

        /// <summary>
        /// Editor context-menu action that shows the no-internet error as an onTop popup with an Ok
        /// button.
        /// </summary>
        [ContextMenu("Test show")]
        private void TestMessage()
        {
            Show(GameplaySettings.Messages.PleaseConnectToInternet, ShowType.onTop, MessageBoxIcon.Error, MessageBoxButtons.Ok, null, null, ErrorPopupType.NoInternet);
        }
    }
}
