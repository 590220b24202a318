/*
 * Debug screen with two immediate-mode buttons. One posts an anonymous registration for this
 * device's cross-promo id and logs the reply; the other initializes the A/B test controller and
 * logs when its callback runs.
 */
using System;
using System.Collections;
using System.Text;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.ABTest;

using UnityEngine;

public class TestSceneGUI2 : MonoBehaviour
{
    private float _progress = 0.0f;
    private DateTime _start;

    private int _buttonDistance = 140;
    /// <summary>
    /// Screen.width is read once when the component awakes, so later resolution changes are
    /// not reflected.
    /// </summary>
    private int _buttonWidth; // width for button
    private int _buttonHeigt = 120;

    private string _stringToEdit = String.Empty;
    private string _urlToEdit = String.Empty;

    private void Awake()
    {
        _buttonWidth = Screen.width / 3;
    }

    private void OnGUI()
    {
        // OnGUI runs several times per frame, and a button returns true only on the event where it
        // is clicked. Buttons sit side by side, each a third of the screen wide.
        if (GUI.Button(new Rect(_buttonWidth * 0, _buttonDistance * 0, _buttonWidth, _buttonHeigt), "Anon reg"))
        {
            string id = UIDUtility.GetCrossPromoID();
            StartCoroutine(AnonimusRegistration(id));
        }
        else if (GUI.Button(new Rect(_buttonWidth * 1, _buttonDistance * 0, _buttonWidth, _buttonHeigt), "Init Config"))
        {
            PermanentSingleton<ABTestController>.Instance.Initialize(InitCAllback);
        }
    }

    private void InitCAllback()
    {
        Debug.Log("ABT init callback");
    }

    private IEnumerator AnonimusRegistration(string deviceId)
    {
        // WWW sends a POST because it is given a body; the one id fills the token and both
        // analytics user fields.
        WWW anonReg =
            new WWW(CalveVel.Helpers.XSF.XSFProfileConsts.XSF_PROFILE_ACTION_1_URL + "/authorize/mobile/anonymous",
                Encoding.ASCII.GetBytes("_anonymous=1&platform=googleplay&token=" + deviceId +
                                        "&analytics_user_id=" + deviceId + "&infinario_user_id=" + deviceId));

        // Yields one frame per check until the request finishes, then logs the response body.
        while (!anonReg.isDone)
        {
            yield return null;
        }

        Debug.Log("Anonimus registration response: " + anonReg.text);
    }
}
