/*
 * Runs a fixed, ordered list of server requests one at a time inside a Unity scene and logs each
 * result in colour. Awake creates the server component and the dependency object, and Start clears
 * PlayerPrefs, initialises the server, fills the list and starts the first run. Each test method
 * sends one request, and every one of its branches ends in a single TestCallback call, which logs
 * the outcome, moves the shared index on and restarts LaunchTest. A test whose callback never
 * fires therefore halts the chain. The auth tests also write a session id, token and user id into
 * the server's dependency reference, and those values stay there for the tests after them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Calvevel.Xsf;
using Calvevel.Xsf.ClientModules.Validation;
using Calvevel.Xsf.Model;
using Calvevel.Xsf.ClientModules.AskConfig;
using Calvevel.Xsf.ClientModules.Invite;
using Calvevel.Xsf.ClientModules.FileData;
using Calvevel.Xsf.ClientModules.Versions;
using Calvevel.Xsf.ClientModules.Profile;
using Calvevel.Xsf.ClientModules.User;
using Calvevel.Xsf.ClientModules.Do;
using CalveVel.Helpers.XSF.Model;
using CalveVel.Helpers.XSF.ClientModules.FileLink;
using CalveVel.Helpers.XSF.ClientModules.Archive;
using CalveVel.Helpers.XSF.ClientModules.Scores;
using CalveVel.Helpers.XSF.ClientModules.GraphApi;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Infrastructure.Logging;
using Melteria.XsfClient.Modules.Authorization;
using Melteria.XsfClient.Models.Response.Error;

namespace CalveVel.Helpers.XSF.CustomProtocolTest
{
    /// <summary>
    /// A MonoBehaviour, so Unity calls Awake before Start on the same object. Because of that
    /// order, the server component and dependencies exist before Start passes them to Init.
    /// </summary>
    public class CPTest : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The request runner added as a component on this GameObject. Every test sends its request
        /// through it and reads IsAuthorized from it.
        /// </summary>
        private ICustomXsfServer _customXsfServer;
        /// <summary>
        /// Handed to the server in Init. Start creates no other dependency object.
        /// </summary>
        private IXsfEditableDependencies _dependencies;
        /// <summary>
        /// Tests in run order. _currentTestNumber indexes into this list, so reordering the Add
        /// calls changes which state each later test sees.
        /// </summary>
        private List<Action> _testsCollection;
        /// <summary>
        /// Index of the next test to start. It is also the count of tests already finished, which
        /// is the number the completion message prints.
        /// </summary>
        private int _currentTestNumber;

        private void Awake()
        {
            _testsCollection = new List<Action>();
            _customXsfServer = gameObject.AddComponent<CustomXsfServer>();
            _dependencies = new Calvevel.Xsf.XsfInteractionDependency();
        }

        private void Start()
        {
            // Wipes every PlayerPrefs key before Init, so a run does not begin from values saved
            // by an earlier run.
            UnityEngine.PlayerPrefs.DeleteAll();
            _currentTestNumber = 0;
            // Must come before any Run... call, because it hands the server its dependencies and
            // logger.
            _customXsfServer.Init(_dependencies, new ConsoleLogger());
            // XSF methods
            // --- 'hidden' functions
            _testsCollection.Add(LinkTest);
            _testsCollection.Add(ArchiveTest);
            // --- 'free' functions
            _testsCollection.Add(AskConfigTest);
            _testsCollection.Add(PurchValTest);
            _testsCollection.Add(VersionsTest);
            _testsCollection.Add(TimeTest);
            _testsCollection.Add(FileDataTest);
            // AnonymousAuthTest reports failure when the server already counts as authorized. It
            // is added before CheckTokenTest and FacebookAuthTest.
            _testsCollection.Add(AnonymousAuthTest);
            _testsCollection.Add(CheckTokenTest);
            _testsCollection.Add(FacebookAuthTest);
            _testsCollection.Add(UserTest);
            _testsCollection.Add(InviteTest);
            _testsCollection.Add(ProfileTest);
            _testsCollection.Add(ScoresTest);
            _testsCollection.Add(DoTest);
            _testsCollection.Add(GraphApiTestName);
            _testsCollection.Add(GraphApiTestPicture);

            // Starts only the first step. TestCallback starts each later step after the previous
            // test has reported.
            StartCoroutine(LaunchTest());
        }

        // PRIVATE ==========

        private IEnumerator LaunchTest()
        {
            // Stops once the index passes the end. With the 17 tests added in Start, the 17th
            // callback raises the index to 17, and this branch logs "17 tests complete!".
            if (_currentTestNumber >= _testsCollection.Count)
            {
                UnityEngine.Debug.LogFormat("<color=orange>{0} tests complete!</color>", _currentTestNumber);
                yield break;
            }

            // A one-second pause before every test, the first one included.
            yield return new UnityEngine.WaitForSeconds(1.0f);
            UnityEngine.Debug.LogFormat("=================================================");
            // Each list entry is a method group, so Method.Name prints the test method's own name,
            // for example "LinkTest".
            UnityEngine.Debug.LogFormat("<color=yellow>{0} start</color>", _testsCollection[_currentTestNumber].Method.Name);
            // The test method returns as soon as its request is sent, and this coroutine ends
            // here. The next step waits for that test's TestCallback.
            _testsCollection[_currentTestNumber].Invoke();
        }

        // XSF TESTS ==========

        // --- 'hidden' methods ---

        /// <summary>
        /// Link test.
        /// </summary>
        private void LinkTest()
        {
            // Frame 0 of a fresh stack trace is the method now running, so testId becomes
            // "LinkTest". The lambdas capture it for their log lines. The other tests use the same
            // pattern.
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;
            var link               = new FileLinkRequestModel("Content/1.6.4/Levels.json");

            _customXsfServer.RunLinkRequest(link, success => {

                // A pass needs a non-empty link that is also a well-formed absolute URI. A
                // relative answer such as "Content/1.6.4/Levels.json" would fail the second check.
                if (!string.IsNullOrEmpty(success.Link))
                {
                    if (Uri.IsWellFormedUriString(success.Link, UriKind.Absolute))
                    {
                        TestCallback(testId, true, success.Link);
                    }
                    else
                    {
                        TestCallback(testId, false, string.Format("Link is not well formed: {0}", success.Link));
                    }
                }
                else
                {
                    TestCallback(testId, false, "Link field is empty");
                }
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// Archive test.
        /// </summary>
        private void ArchiveTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // The request takes one string holding a JSON array of two content paths.
            var archiveRequestModel = new ArchiveRequestModel("[\"Content/0.0.0/Android/(xhd) gamepopup\",\"Content/0.0.0/Android/(xhd) spacematerial\"]");

            _customXsfServer.RunArchiveRequest(archiveRequestModel, success => {

                // Only checks that RelativePath is non-empty. Its format is not checked.
                if (!string.IsNullOrEmpty(success.RelativePath))
                {
                    TestCallback(testId, true, success.RelativePath);
                }
                else
                {
                    TestCallback(testId, false, "RelativePath field is empty");
                }
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        // ------
  
        /// <summary>
        /// Ask config test.
        /// </summary>
        private void AskConfigTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            var configName          = "config_0";
            var platform            = "googleplay";
            var version             = "1.6.6";
            var fakeStoreToken      = "STORE_TOKEN_PLACEHOLDER";
            // The constructor takes name, platform, token and version in that order, which is not
            // the order the locals are declared in.
            var askConfigRequest    = new AskConfigRequestModel(configName, platform, fakeStoreToken, version);

            _customXsfServer.RunAskConfigRequest(askConfigRequest, success => {

                // Any successful answer passes. The content of Response is not checked.
                TestCallback(testId, true, success.Response);
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// Purch val test.
        /// </summary>
        private void PurchValTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // An outer JSON object whose receipt field is itself a JSON document, embedded as an
            // escaped string.
            var transactionParams = "{\"bbirdsv\":{\"platform\":\"googleplay\",\"signature\":\"SIGNATURE_PLACEHOLDER\",\"receipt\":\"{\\\"orderId\\\":\\\"ORDER_ID_PLACEHOLDER\\\",\\\"packageName\\\":\\\"com.melteria.bbv\\\",\\\"productId\\\":\\\"com.melteria.xsgoldcoinspackv2\\\",\\\"purchaseTime\\\":1539202997883,\\\"purchaseState\\\":0,\\\"developerPayload\\\":{\\\"is_updated\\\":false,\\\"has_introductory_price_trial\\\":false,\\\"is_free_trial\\\":false,\\\"developerPayload\\\":\\\"\\\"},\\\"purchaseToken\\\":\\\"PURCHASE_TOKEN_PLACEHOLDER\\\"}\",\"device_id\":\"DEVICE_ID_PLACEHOLDER\"}}";
            var purchValRequestModel = new PurchValRequestModel(transactionParams);

            _customXsfServer.RunPurchValRequest(purchValRequestModel, success => {

                if (!string.IsNullOrEmpty(success.TransactionId))
                {
                    TestCallback(testId, true, string.Format("Purcase {0} is valid", success.TransactionId));
                }
                else
                {
                    TestCallback(testId, false, "TransactionId field is empty");
                }
            },
                error => {

                    // An error coded InvalidValidating still counts as a pass, because the server
                    // answered and rejected the receipt. Any other error code fails the test.
                    if (error.ResponseCode == (int)XsfResponseCode.InvalidValidating)
                    {
                        TestCallback(testId, true, string.Format("Purcase is INvalid = {0}", error.Error));
                    }
                    else
                    {
                        TestCallback(testId, false, error.Error);
                    }
                });
        }

        /// <summary>
        /// Versions test.
        /// </summary>
        private void VersionsTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            var linkFile             = "Levels.json";
            var bucket               = "/";
            // File name and bucket "/" go into the request. linkFile is reused below as the key
            // into the answer.
            var linkRequestModel     = new VersionsRequestModel(linkFile, bucket);

            _customXsfServer.RunVersionsRequest(linkRequestModel, success => {

                if (!string.IsNullOrEmpty(success.AnswerObject))
                {
                    var jsonobject      = new JSONObject(success.AnswerObject);
                    var archiveRelativePath = jsonobject[linkFile]["link"].str;
                    if (Uri.IsWellFormedUriString(archiveRelativePath, UriKind.Absolute))
                    {
                        TestCallback(testId, true, archiveRelativePath);
                    }
                    else
                    {
                        TestCallback(testId, false, string.Format("AnswerObject link is not well formed: {0}", archiveRelativePath));
                    }
                }
                else
                {
                    TestCallback(testId, false, "AnswerObject field is empty");
                }
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// Time test.
        /// </summary>
        private void TimeTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            _customXsfServer.RunTimeRequest(success => {

                // Passes whenever a time arrives. The time is logged as day, short month and
                // 24-hour time, for example "05 Mar 14:07:09".
                TestCallback(testId, true, success.ServerTime.ToString("dd MMM HH:mm:ss"));
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// File data test.
        /// </summary>
        private void FileDataTest()
        {
            var testId          = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;
            const string link   = "https://static.xsf.example/uploads/bbirdsv/Levels.json";
            // Targets a Data folder beside the folder that dataPath points to, resolved through
            // "..".
            var path            = string.Format("{0}/../Data/Levels.json", UnityEngine.Application.dataPath);

            // Removes any copy left by an earlier run before requesting the file again.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            var requestModel = new FileDataRequestModel(link, path);

            _customXsfServer.RunFileDataRequest(requestModel, response => {

                // The pass depends only on the Result flag in the response. The file at path is
                // not checked here.
                if (response.Result)
                {
                    TestCallback(testId, true, response.Path);
                }
                else
                {
                    TestCallback(testId, false, "File is not saved");
                }
            },
                (error) => {

                    TestCallback(testId, false, error.Error);
                });
        }

        // ------

        /// <summary>
        /// Anonymous auth test.
        /// </summary>
        private void AnonymousAuthTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // The early exit still calls TestCallback, so the chain moves on even when this test
            // fails.
            if (_customXsfServer.IsAuthorized)
            {
                TestCallback(testId, false, "Authorized already!");
                return;
            }

            _customXsfServer.RunAnonymousAuthRequest(success => {

                // A success callback alone is not enough. IsAuthorized must be true by the time it
                // runs, and the SID must be non-empty.
                if (_customXsfServer.IsAuthorized)
                {
                    if (!string.IsNullOrEmpty(success.SID))
                    {
                        // Logs the pass first, then stores the returned SID in the dependency
                        // reference, where it stays for the requests that follow.
                        TestCallback(testId, true, success.SID);
                        // Updating XSF dependency
                        _customXsfServer.GetDependencyReference().UpdateXsfSid(success.SID);

                    }
                    else
                    {
                        TestCallback(testId, false, "SID field is empty");
                    }
                }
                else
                {
                    TestCallback(testId, false, "NOT authorized");
                }
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// Check token test.
        /// </summary>
        private void CheckTokenTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // Updating XSF dependencies
            _customXsfServer.GetDependencyReference().UpdateFbToken("FB_ACCESS_TOKEN_PLACEHOLDER");
            _customXsfServer.GetDependencyReference().UpdateFbId("100000000000001");

            _customXsfServer.RunCheckTokenRequest(success => {

                if (!string.IsNullOrEmpty(success.Token))
                {
                    TestCallback(testId, true, success.Token);
                    _customXsfServer.GetDependencyReference().UpdateFbToken(success.Token);
                }
                else
                {
                    TestCallback(testId, false, "Token field is empty");
                }
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// Facebook auth test.
        /// </summary>
        private void FacebookAuthTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // Unlike AnonymousAuthTest, this test does not check IsAuthorized beforehand, so it
            // runs even after the anonymous login has succeeded. A pass again requires
            // IsAuthorized and a non-empty SID, and the SID is stored.
            _customXsfServer.RunFacebookAuthRequest(success => {

                if (_customXsfServer.IsAuthorized)
                {
                    if (!string.IsNullOrEmpty(success.SID))
                    {
                        TestCallback(testId, true, success.SID);
                        // Updating XSF dependency
                        _customXsfServer.GetDependencyReference().UpdateXsfSid(success.SID);
                    }
                    else
                    {
                        TestCallback(testId, false, "SID field is empty");
                    }
                }
                else
                {
                    TestCallback(testId, false, "NOT authorized");
                }
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// User test.
        /// </summary>
        private void UserTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            _customXsfServer.RunUserRequest(success => {

                // Data must be non-empty and parse to JSON with a non-empty "uid" string to pass.
                // Otherwise the raw data goes into the failure message.
                if (!string.IsNullOrEmpty(success.Data))
                {
                    var jsonData = new JSONObject(success.Data);
                    if (!string.IsNullOrEmpty(jsonData["uid"].str))
                    {
                        TestCallback(testId, true, success.Data);
                    }
                    else
                    {
                        TestCallback(testId, false, string.Format("Unable to parse data: {0}", success.Data));
                    }
                }
                else
                {
                    TestCallback(testId, false, "Data string is empty");
                }
            }, error => {

                TestCallback(testId, false, error.Error);
            });
        }

        /// <summary>
        /// Invite test.
        /// </summary>
        private void InviteTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // Sends a single invite entry with an empty uid and an empty actions object. Any
            // non-empty Answer passes.
            var inviteRequestModel = new InviteRequestModel(
    "{\"invite\":[{\"uid\":\"\",\"actions\":{}}]}");

            _customXsfServer.RunInviteRequest(inviteRequestModel, success => {

                if (!string.IsNullOrEmpty(success.Answer))
                {
                    TestCallback(testId, true, success.Answer);
                }
                else
                {
                    TestCallback(testId, false, "RelativePath field is empty");
                }
            },
                error => {

                    TestCallback(testId, false, error.Error);
                });
        }

        /// <summary>
        /// Profile test.
        /// </summary>
        private void ProfileTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // Sends an op_list with one operation, a "$get" on the key "levels.0". Any non-empty
            // AnswerJson passes.
            var profileRequestModel = new ProfileRequestModel(
    "{\"op_list\":[{\"key\":\"levels.0\",\"op\":\"$get\"}]}");

            _customXsfServer.RunProfileRequest(profileRequestModel, success => {

                if (!string.IsNullOrEmpty(success.AnswerJson))
                {
                    TestCallback(testId, true, success.AnswerJson);
                }
                else
                {
                    TestCallback(testId, false, "Message field is empty");
                }
            },
                error => {

                    TestCallback(testId, false, error.Error);
                });
        }

        /// <summary>
        /// Scores test.
        /// </summary>
        private void ScoresTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // Sends one friends score entry for the key "_points_Level 1" with the value 4.
            var scoresRequestModel = new ScoresRequestModel("{\"friends\":{\"_points_Level 1\": 4}}");

            _customXsfServer.RunScoresRequest(scoresRequestModel, success => {

                if (!string.IsNullOrEmpty(success.Answer))
                {
                    var json = new JSONObject(success.Answer);
                    // Checks only that both "my_value" and "my_place" keys are present in the
                    // answer. Their values are not checked.
                    if (json["my_value"] != null && json["my_place"] != null)
                    {
                        TestCallback(testId, true, success.Answer);
                    }
                    else
                    {
                        TestCallback(testId, false, string.Format("Unable to parse answer: {0}", success.Answer));
                    }
                }
                else
                {
                    TestCallback(testId, false, "Answer field is empty");
                }
            },
                error => {

                    TestCallback(testId, false, error.Error);
                });
        }


        /// <summary>
        /// Do test.
        /// </summary>
        private void DoTest()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // Sends a "begging" request with an energy "beg" list holding one id.
            var doRequestModel = new DoRequestModel("{\"begging\":{\"energy\":{\"beg\":[\"100000000000002\"]}}}");

            _customXsfServer.RunDoRequest(doRequestModel, success => {

                if (!string.IsNullOrEmpty(success.Answer))
                {
                    var json = new JSONObject(success.Answer);
                    // Passes when the answer contains a "begging" key. Nothing inside it is
                    // checked.
                    if (json["begging"] != null)
                    {
                        TestCallback(testId, true, success.Answer);
                    }
                    else
                    {
                        TestCallback(testId, false, string.Format("Unable to parse answer: {0}", success.Answer));
                    }
                }
                else
                {
                    TestCallback(testId, false, "Answer field is empty");
                }
            },
                error => {

                    TestCallback(testId, false, error.Error);
                });
        }

        /// <summary>
        /// Graph api test (name).
        /// </summary>
        private void GraphApiTestName()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // A Graph API path for one user id with a fields list and an access_token query
            // parameter.
            var graphApiRequestModel = new GraphApiRequestModel(
    "100000000000001?fields=id,name,first_name,age_range,gender,picture.type(square),locale&access_token=FB_ACCESS_TOKEN_PLACEHOLDER");

            _customXsfServer.RunGraphApiRequest(graphApiRequestModel, success => {

                if (!string.IsNullOrEmpty(success.Response))
                {
                    var json = new JSONObject(success.Response);
                    // Passes when the parsed response has a "name" key.
                    if (json["name"] != null)
                    {
                        TestCallback(testId, true, success.Response);
                    }
                    else
                    {
                        TestCallback(testId, false, string.Format("Unable to parse response: {0}", success.Response));
                    }
                }
                else
                {
                    TestCallback(testId, false, "Response field is empty");
                }
            },
                error => {

                    TestCallback(testId, false, error.Error);
                });
        }

        /// <summary>
        /// Graph api test (picture).
        /// </summary>
        private void GraphApiTestPicture()
        {
            var testId = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            // The picture path asks for a 256x256 image with redirect=false. The pass check below
            // expects the answer to be JSON with a "data" key rather than image bytes.
            var graphApiRequestModel = new GraphApiRequestModel(
                    "100000000000001/picture?width=256&height=256&redirect=false");

            _customXsfServer.RunGraphApiRequest(graphApiRequestModel, success => {

                if (!string.IsNullOrEmpty(success.Response))
                {
                    var json = new JSONObject(success.Response);
                    if (json["data"] != null)
                    {
                        TestCallback(testId, true, success.Response);
                    }
                    else
                    {
                        TestCallback(testId, false, string.Format("Unable to parse response: {0}", success.Response));
                    }
                }
                else
                {
                    TestCallback(testId, false, "Response field is empty");
                }
            },
                error => {

                    TestCallback(testId, false, error.Error);
                });
        }

        /// <summary>
        /// The shared completion point for every test. A failure is logged as an error but does not
        /// stop the run. Each test must call this exactly once: a second call would advance the
        /// index again and start a second LaunchTest coroutine running alongside the first.
        /// </summary>
        private void TestCallback(string testId, bool result, string message)
        {
            if (result)
            {
                UnityEngine.Debug.LogFormat("<color=green>{0} Passed: {1}</color>", testId, message);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("<color=red>{0} FAILED: {1}</color>", testId, message);
            }

            // The increment has to come before the coroutine starts, so that LaunchTest picks up
            // the next test rather than repeating this one.
            ++_currentTestNumber;
            StartCoroutine(LaunchTest());
        }
    }
}
