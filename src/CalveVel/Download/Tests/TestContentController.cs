/*
 * Manual test harness for the content download system, driven by four UI buttons. Each button
 * builds a list of step delegates that always starts with ClearAll. The list is then run one step
 * at a time. Every step must end by calling TestComplete: a passing step advances
 * _currentTestNumber and restarts LaunchTest after DELAY, while a failing step stops the run.
 * Steps share _savedFiles, which holds file texts captured at one point so that later steps can
 * compare them with what is on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.CalveVel.Download;
using UnityEngine;
using UnityEngine.UI;
using CalveVel.Application;
using CalveVel.Download.ContentReceiver;
using CalveVel.Download.Model;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Download.Tests
{
    public sealed class TestContentController : MonoBehaviour
    {
        // Fields
        private const float DELAY = 1.5f;
        private const string OLD_BUNDLE_VERSION = "1.7.0";
        private const string ACTUAL_BUNDLE_VERSION = "1.8.2";

        [SerializeField] private Button _btnTest1;
        [SerializeField] private Button _btnTest2;
        [SerializeField] private Button _btnTest3;
        [SerializeField] private Button _btnTest4;

        /// <summary>
        /// Ordered steps of the current run. _currentTestNumber indexes into this list.
        /// </summary>
        private readonly List<Action> _testSteps = new List<Action>();
        /// <summary>
        /// Maps a file name relative to the documents folder to its text when it was captured. A
        /// missing file is stored as an empty string.
        /// </summary>
        private readonly Dictionary<string, string> _savedFiles = new Dictionary<string, string>();
        /// <summary>
        /// Queue of pack ids loaded one after another after each successful ContentController
        /// initialization.
        /// </summary>
        private readonly List<int> _contentPack1 = new List<int>();
        /// <summary>
        /// Pack ids requested all at once by TryToGetListContentPack.
        /// </summary>
        private readonly int[] _contentPackArr2 = { 0, 1, 2, 3, 4 };
        private readonly string[] _checkerFilesPack1 = { "Shop.json", "Level 25.json" };
        private readonly string[] _checkerFilesPack2 = { "Level 1.json", "Level 21.json", "Level 41.json", "Level 61.json", "Level 81.json" };

        private int _currentTestNumber;
        private string _pathToData;
        private int _contentPackCallBackCount;

        // Methods
        private void Start()
        {
            _pathToData = ApplicationInfo.PathForDocumentsFile();

            _btnTest1.onClick.AddListener(OnBtnTest1Click);
            _btnTest2.onClick.AddListener(OnBtnTest2Click);
            _btnTest3.onClick.AddListener(OnBtnTest3Click);
            _btnTest4.onClick.AddListener(OnBtnTest4Click);
        }

        private void OnBtnTest1Click()
        {
            // Loads the old-version packs, captures pack 1 files, loads the actual-version packs,
            // then logs whether each captured file changed.
            PrepareTest();
            _testSteps.Add(GetOldVersionContentPacks);
            _testSteps.Add(GetFilesPack1);
            _testSteps.Add(GetActualVersionContentPacks);
            _testSteps.Add(CompareSavedFiles);

            StartCoroutine(LaunchTest());
        }

        private void OnBtnTest2Click()
        {
            // Checks recovery after deletion. It downloads the actual version, captures the files,
            // deletes them, downloads again, recaptures them and checks that none are empty.
            PrepareTest();
            _testSteps.Add(GetActualVersionContentPacks);
            _testSteps.Add(GetFilesPack1);
            _testSteps.Add(RemoveFiles);
            _testSteps.Add(GetActualVersionContentPacks);
            _testSteps.Add(GetFilesPack1);
            _testSteps.Add(CheckSavedFiles);

            StartCoroutine(LaunchTest());
        }

        private void OnBtnTest3Click()
        {
            // Downloads the actual version, requests packs 0 to 4 together, then captures one
            // level file from each of those five packs and checks that none are empty.
            PrepareTest();
            _testSteps.Add(GetActualVersionContentPacks);
            _testSteps.Add(TryToGetListContentPack);
            _testSteps.Add(GetCheckFilesPack2);
            _testSteps.Add(CheckSavedFiles);

            StartCoroutine(LaunchTest());
        }

        private void OnBtnTest4Click()
        {
            // Captures old-version files, updates and compares them, deletes them, and updates
            // again. CheckSavedFiles then inspects the text captured before deletion, not the
            // disk, and the final CompareSavedFiles reads the disk again.
            PrepareTest();
            _testSteps.Add(GetOldVersionContentPacks);
            _testSteps.Add(GetFilesPack1);
            _testSteps.Add(GetActualVersionContentPacks);
            _testSteps.Add(CompareSavedFiles);
            _testSteps.Add(RemoveFiles);
            _testSteps.Add(GetActualVersionContentPacks);
            _testSteps.Add(CheckSavedFiles);
            _testSteps.Add(CompareSavedFiles);

            StartCoroutine(LaunchTest());
        }

        private void PrepareTest()
        {
            // Resets the shared state so a new run does not inherit steps, position or captured
            // files from a previous run.
            _testSteps.Clear();
            _currentTestNumber = 0;
            _savedFiles.Clear();
            _testSteps.Add(ClearAll);
        }

        private IEnumerator LaunchTest()
        {
            // Buttons stay disabled while steps run. They are enabled again either when the step
            // list is exhausted or when a step fails.
            SetButtonsInteractable(false);
            if (_currentTestNumber >= _testSteps.Count)
            {
                Debug.LogFormat("<color=orange>{0} tests complete!</color>", _currentTestNumber);
                SetButtonsInteractable(true);
                yield break;
            }

            yield return new WaitForSeconds(DELAY);

            Debug.Log("=================================================");
            // Method.Name logs the name of the method the step delegate points to.
            Debug.LogFormat("<color=yellow>{0} start</color>", _testSteps[_currentTestNumber].Method.Name);
            // The step is called without waiting for it. Progress continues only when that step,
            // or one of its callbacks, calls TestComplete.
            _testSteps[_currentTestNumber]();
        }

        private void TestComplete(string testId, bool result)
        {
            if (result)
            {
                Debug.Log(string.Format("{0} Complete", testId));
                _currentTestNumber++;
                StartCoroutine(LaunchTest());
            }
            else
            {
                Debug.Log(string.Format("<color=red>TEST FAILED</color>on step : {0}", testId));
                // StopAllCoroutines also stops any ClearAllAndSendCallBack or LaunchTest coroutine
                // that is still pending.
                StopAllCoroutines();
                SetButtonsInteractable(true);
            }
        }

        private void GetOldVersionContentPacks()
        {
            // Both initializers use OnContentControllerInitComplete, so either version is followed
            // by loading packs 0 and 1.
            PermanentSingleton<ContentController>.Instance.Initialize(OnContentControllerInitComplete, new TestContentVersionBundleProvider(OLD_BUNDLE_VERSION));
        }

        private void GetActualVersionContentPacks()
        {
            PermanentSingleton<ContentController>.Instance.Initialize(OnContentControllerInitComplete, new TestContentVersionBundleProvider(ACTUAL_BUNDLE_VERSION));
        }

        private void OnContentControllerInitComplete(bool result)
        {
            if (result)
            {
                _contentPack1.Clear();
                // Packs 0 and 1 are queued and loaded strictly one after another through
                // GetContentPack and its callback.
                _contentPack1.AddRange(new[] { 0, 1 });
                GetContentPack();
            }
            else
            {
                TestComplete("ContentController.Initialize", false);
            }
        }

        private void GetFilesPack1()
        {
            GetFiles(_checkerFilesPack1);
        }

        private void GetCheckFilesPack2()
        {
            GetFiles(_checkerFilesPack2);
        }

        private void GetFiles(string[] filenames)
        {
            // Captured texts replace any earlier set. This is why a second GetFilesPack1 in a run
            // changes what the later check steps see.
            _savedFiles.Clear();
            foreach (var pack1Filename in filenames)
            {
                _savedFiles.Add(pack1Filename, GetFileAsText(pack1Filename));
            }

            TestComplete("GetFiles", true);
        }

        private void CompareSavedFiles()
        {
            foreach (var savedFile in _savedFiles)
            {
                var filename = savedFile.Key;
                var savedText = savedFile.Value;

                Debug.LogFormat("Start compare file - {0}", filename);
                var newText = GetFileAsText(filename);
                // A difference only produces a log line. This step always reports success.
                Debug.LogFormat(savedText != newText ? "file : {0} <color=green> CHANGED </color> after update version" : "file : {0} <color=orange> NOT CHANGED </color> after update version", filename);
            }

            TestComplete("CompareSavedFiles", true);
        }

        private void CheckSavedFiles()
        {
            foreach (var savedFile in _savedFiles)
            {
                // Only the captured value is tested here; the file is not read again from disk.
                Debug.LogFormat(string.IsNullOrEmpty(savedFile.Value) ? "file : {0} <color=orange> IsNullOrEmpty </color> after update version" : "file : {0} <color=green> OK </color> after update version", savedFile.Key);
            }

            TestComplete("CheckSavedFiles", true);
        }

        private void RemoveFiles()
        {
            foreach (var savedFile in _savedFiles)
            {
                // Files are deleted from disk but kept in _savedFiles, so later steps still know
                // their names and earlier texts.
                var path = string.Format("{0}{1}", _pathToData, savedFile.Key);
                var file = new FileInfo(path);
                if (File.Exists(file.FullName))
                {
                    File.Delete(file.FullName);
                }
            }

            TestComplete("Remove files", true);
        }

        private void TryToGetListContentPack()
        {
            // All five requests start at once. The step passes when the number of successful
            // callbacks reaches the array length, and the first failed callback fails the step.
            _contentPackCallBackCount = 0;
            foreach (var pack in _contentPackArr2)
            {
                PermanentSingleton<ContentController>.Instance.GetContentByPackId(pack, OnContentPackLoadCallBack, null, false);
            }
        }

        private void GetContentPack()
        {
            if (_contentPack1.Count > 0)
            {
                var id = _contentPack1[0];
                _contentPack1.Remove(id);
                // OnGetContentPackCallback logs the result and moves on whatever the state, so a
                // failed pack does not fail this step.
                PermanentSingleton<ContentController>.Instance.GetContentByPackId(id, OnGetContentPackCallback, null, true);
            }
            else
            {
                TestComplete("GetContentPacks", true);
            }
        }

        private void OnGetContentPackCallback(IContentProcessResult result, object arg2)
        {
            Debug.LogFormat("Content process result: {0}, {1}", result.State, result.Description);
            GetContentPack();
        }

        private string GetFileAsText(string path)
        {
            // Returns an empty string when the file does not exist, and only logs when an existing
            // file is empty.
            var text = string.Empty;
            var filePath = string.Format("{0}{1}", _pathToData, path);
            var file = new FileInfo(filePath);

            if (File.Exists(file.FullName))
            {
                text = File.ReadAllText(filePath);
                if (string.IsNullOrEmpty(text) || text == string.Empty)
                {
                    Debug.LogFormat("file : {0} <color=orange> IS EMPTY </color>", path);
                }
            }

            return text;
        }
        private void OnContentPackLoadCallBack(IContentProcessResult result, object arg2)
        {
            if (result.State == ProcessResultState.Success)
            {
                _contentPackCallBackCount ++;
                if (_contentPackCallBackCount >= _contentPackArr2.Length)
                {
                    TestComplete("TryToGetListContentPack", true);
                }
            }
            else
            {
                TestComplete("TryToGetListContentPack", false);
            }
        }

        private void ClearAll()
        {
            StartCoroutine(ClearAllAndSendCallBack());
        }

        private void SetButtonsInteractable(bool value)
        {
            _btnTest1.interactable = value;
            _btnTest2.interactable = value;
            _btnTest3.interactable = value;
            _btnTest4.interactable = value;
        }

        private IEnumerator ClearAllAndSendCallBack()
        {
            // Wipes the documents folder, all PlayerPrefs and the asset bundle cache, so each run
            // starts with no content or version records. The step reports success after DELAY.
            if (Directory.Exists(ApplicationInfo.PathForDocumentsFile()))
            {
                Directory.Delete(ApplicationInfo.PathForDocumentsFile(), true);
            }

            PlayerPrefs.DeleteAll();

            Caching.ClearCache();

            yield return new WaitForSeconds(DELAY);
            TestComplete("ClearAll", true);
        }
    }
}
