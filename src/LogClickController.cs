/*
 * Click handler that calls Hide on the LoadingController singleton, passing its own class and
 * method names.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CalveVel.Helpers.Singleton;

public class LogClickController : MonoBehaviour
{
    public void OnClick()
    {
        PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Hide("LogClickController", "OnClick");
    }
}
