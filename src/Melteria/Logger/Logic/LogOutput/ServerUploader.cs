/*
 * A Unity component that uploads one file to the server's event endpoint as base64 inside a JSON
 * body, running the request as a coroutine across frames. Call Initialize first to build the URL.
 * UploadFile starts the coroutine, and onComplete receives the success flag and the path,
 * including when the file does not exist.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Melteria.Logger.Logic.LogOutput
{
    /// <summary>
    /// Subject and body text sent along with the file.
    /// </summary>
    public class UploadFileInfo
    {
        public string MessageHeader = string.Empty;
        public string Message = string.Empty;
    }

    /// <summary>
    /// Field names match the response JSON keys read by JsonUtility. rc stays at its initial -100
    /// when the response omits it, and -100 is not one of the success codes.
    /// </summary>
    public class ServerResponse
    {
        public string data = string.Empty;
        public int rc = -100;
        public string error = string.Empty;
        public string report_hash = string.Empty;
        public string type = string.Empty;
    }

    /// <summary>
    /// The request body. JsonUtility writes these field names as JSON keys, so renaming a field
    /// changes what the server receives.
    /// </summary>
    public class UploadData {
        public bool is_automatic = false;
        public string type = string.Empty;
        public string platform = string.Empty;
        public string version = string.Empty;
        public string log_data = string.Empty;
        public string message = string.Empty;
        public string subject = string.Empty;
        public string log_name = string.Empty;

    }

    public class ServerUploader : MonoBehaviour, IServerUploader
    {
        private string _serverUrl = string.Empty;
        private string _version = string.Empty;

        private string _uploadURL = string.Empty;

        private string Platform
        {
            get
            {
                return "googleplay";
            }
        }


        public void Initialize(string serverUrl, string version)
        {
            _serverUrl = serverUrl;
            _version = version;
            // Adds a slash only when one is missing, so base "api" and base "api/" both yield
            // "api/event".
            _uploadURL = string.Format("{0}{1}{2}", _serverUrl, (!_serverUrl.EndsWith("/") ? "/" : string.Empty), "event"); 
        }

        public void UploadFile(string path, UploadFileInfo info, Action<bool, string> onComplete)
        {
            StartCoroutine(SendFile(path, info, onComplete));
        }


        private IEnumerator SendFile(string path, UploadFileInfo info, Action<bool, string> onComplete)
        {
            if (!File.Exists(path))
            {
                if (onComplete != null)
                {
                    onComplete(false, path);
                }
                yield break;
            }

            // The whole file is read and base64-encoded in memory, which grows it to about 4/3 of
            // its size.
            byte[] bytes = File.ReadAllBytes(path);
            string fileBase64 = Convert.ToBase64String(bytes);

            // Takes the name after the last forward slash. With no slash, LastIndexOf returns -1
            // and the whole path is used.
            var numIndexName = path.LastIndexOf("/") + 1;
            string nameArchive = path.Substring(numIndexName, path.Length - numIndexName);

            var dataObj = new UploadData() {
                type = "in.submit_crash_reports",
                log_name = nameArchive,
                platform = Platform,
                version = _version,
                is_automatic = true,
                log_data = fileBase64,
                subject = info.MessageHeader,
                message = info.Message
            };

            var dataString = JsonUtility.ToJson(dataObj);
            // ASCII encoding replaces any non-ASCII character in the subject, message or file name
            // with '?'.
            var postData = System.Text.Encoding.ASCII.GetBytes(dataString);

            var form = new WWWForm();

            // The body is the form's bytes, then an '&' only when the form has data, then the
            // JSON. For example, 5 form bytes and 10 JSON bytes make 16 bytes, with '&' at index 5
            // and the JSON from index 6. An empty form leaves the JSON alone.
            byte[] newData = new byte[form.data.Length + postData.Length + (form.data.Length > 0 ? 1 : 0)];
            for (var i = 0; i < newData.Length; i++)
            {

                if (i < form.data.Length)
                {
                    newData[i] = form.data[i];
                }
                else if(i == form.data.Length && form.data.Length > 0)
                {
                    newData[i] = (byte)'&';
                }
                else
                {
                    newData[i] = postData[i - form.data.Length - (form.data.Length > 0 ? 1 : 0)];
                }


            }



            // Supplying a byte body makes WWW send a POST.
            var _wwwRequest = new WWW(_uploadURL, newData);

            Debug.LogFormat("Upload url: {0}", _uploadURL);

            yield return _wwwRequest;

            bool isSuccess = false;
            // A transport or HTTP error skips parsing and reports failure.
            if (String.IsNullOrEmpty(_wwwRequest.error))
            {
                var serverData = JsonUtility.FromJson<ServerResponse>(_wwwRequest.text);

                if (serverData != null)
                {
                    // Only response codes 0 and 406 count as success.
                    isSuccess = (serverData.rc == 0 || serverData.rc == 406);
                }
                
            }

            Debug.LogFormat("Upload file isSuccess: {1} response: {0} ", _wwwRequest.text, isSuccess);
            if (onComplete != null)
            {
                // The path is handed back so the caller can decide whether to delete the file.
                onComplete(isSuccess, path);
            }
        }

    }

}
