/*
 * Loads the configured first scene at the end of the frame in which InvokeStart is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalveVel.Application
{
    public class ApplicationStart : MonoBehaviour
    {
        #region Methods

        public void InvokeStart()
        {
            StartCoroutine(WaitingStart());
        }

        IEnumerator WaitingStart()
		{
			yield return new WaitForEndOfFrame();

			// The name gets the same "(xHD) " prefix that ApplicationInfo.GetSceneName adds, so
			// _firstSceneName holds only the bare name, such as "Menu".
			UnityEngine.SceneManagement.SceneManager.LoadScene(string.Format("({0}) {1}", "xHD", _firstSceneName));
        }

        [ContextMenu("GenerateMapJson")]
        private void GenerateMapJson()
        {
            string result = "{\"Items\":[\n";

            result += "]}";

            Debug.LogError(result);
        }


        #endregion
        #region Variables and Behaviours

        [SerializeField]
        private string _firstSceneName;

        #endregion
    }
}
