/*
 * On-screen error popup. On start it hides itself, registers with the logger's UI output if the
 * logger controller exists, and wires its button to hide again. Each log it shows is formatted as
 * type, tag and text, put on the label, copied to the clipboard and revealed.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

using CalveVel.Helpers.Singleton;
using BubbleBirds5.Logger;

namespace Melteria.Logger.Logic.LogOutput
{
    public sealed class UILogView : MonoBehaviour, IUILogView
    {
        [SerializeField] private UILabel _lbMsg;
        [SerializeField] private GameObject _objLog;
        [SerializeField] private UIButton _btnTapLog;
        
        private void Start()
        {
            SetActiveLog(false);

            // Without the logger controller the view is never registered, so no logs reach it.
            if (PermanentSingleton<LoggerController>.Exist)
            {
                PermanentSingleton<LoggerController>.Instance.UILog.RegisterView(this);
            }
            
            _btnTapLog.onClick.Add(new EventDelegate(OnClickBtnLog));
        }

        public void ShowLog(LogType type, string tag, string log)
        {
            string msg = string.Format("{0} | {1} | {2}", type, tag, log);
            _lbMsg.text = msg;
            UniClipboard.SetText(msg);
            SetActiveLog(true);

            Debug.Log("Save log to Clipboard");
        }

        public void OnClickBtnLog()
        {
            SetActiveLog(false);
        }

        private void SetActiveLog(bool val)
        {
            NGUITools.SetActive(_objLog, val);
        }
    }
}
