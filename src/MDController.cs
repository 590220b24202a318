/*
 * Queues analytics events and posts them one at a time to a configured server URL, each as the
 * event's JSON string in a UTF-8 body. Callers add events through LogEvent or LogCustomEvent.
 * Update sends the head of the queue whenever no request is in flight and no pause is running, and
 * the EventResponse coroutine waits for the reply. A success removes the head and fires
 * MDEventSentSuccessefully; a failure fires MDEventSentFailed and pauses sending for _pauseTime
 * seconds. One instance is kept alive across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Logger;

public class MDController : MonoBehaviour
{
    public delegate void MDSendEventDelegate(string message);
    public MDSendEventDelegate MDEventSentSuccessefully;
    public MDSendEventDelegate MDEventSentFailed;

    //call base=methods
    private void OnMDEventSentSuccessefully(string message)
    {
        if (MDEventSentSuccessefully != null)
            MDEventSentSuccessefully(message);
    }

    private void OnMDEventSentFailed(string message)
    {
        if (MDEventSentFailed != null)
            MDEventSentFailed(message);
    }

    //=-=-=-=-=-=-=-=-singletone=-=-=-=-=-=-=-=-=-=-=-
    private static MDController _instance;

    public static MDController Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject();
                // AddComponent runs Awake at once, which already stores this component in
                // _instance. The new object has no serialized URL, so it must be given one through
                // EventsServerURL.
                _instance = (MDController) gameObject.AddComponent(typeof (MDController));
            }
            return _instance;
        }
    }
    
    //=-=-=-=-=-private variables-=-=-=-=-=-=-=-=-
    [SerializeField]
    private string _eventsServerURL;

    private bool _requestInProgress = false;
    private List<MDEventClass> _requestsQueue = new List<MDEventClass>();
    private bool _isPause = false;
    private float _elapsedTime = 0;
    private CustomLogProvider _logger;

    string _emptyUrlWarningStr = "You should edit Server URL before log events.";
    string _serverUdateWarningStr = "Server is updating.";

    [SerializeField]
    private float _pauseTime = 5f;

    //=-=-=-=-=-=-=-=-public absusors-=-=-=-=-=-=-=-=-=-

    public string EventsServerURL
    {
        get
        {
            return _eventsServerURL;
        }
        set
        {
            _eventsServerURL = value;
        }
    }

    //=-=-=-=-=-unity methods-=-=-=-=-=-=-=-=-=-=-=-

    void Awake()
    {
        _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        // The first controller to wake becomes the shared instance, and any later one destroys its
        // own GameObject.
        if (_instance == null)
            _instance = this;
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (string.IsNullOrEmpty(_eventsServerURL))
        {
            _logger.LogWarning(this, _emptyUrlWarningStr);
        }
    }

    void Update()
    {
        if (_isPause)
        {
            // Uses scaled frame time, so with Time.timeScale at 0 the pause never ends. With the
            // default of 5 seconds at 60 frames per second, sending resumes after about 300
            // frames.
            _elapsedTime += Time.deltaTime;

            if (_elapsedTime >= _pauseTime)
            {
                _isPause = false;
                _elapsedTime = 0;
            }

            // No event is sent in any frame of the pause.
            return;
        }

        // _requestInProgress allows only one request at a time. The head is read here and removed
        // only by MoveToNextElement, so events go out in the order they were queued.
        if (_requestsQueue != null && !_requestInProgress)
        {
            if (_requestsQueue.Count > 0)
            {
                if (_requestsQueue[0] != null)
                {
                    SendEventRequest(_requestsQueue[0]);
                }
            }
        }
    }

    //=-=-=-=-=-public methods=-=-=-=-=-=-=-=-=-=-=-
    public void LogCustomEvent(Dictionary<string, string> parameters)
    {
        MDCustomEventClass mdEvent = new MDCustomEventClass(parameters);
        _requestsQueue.Add(mdEvent);
    }

    public void LogEvent(MDEventClass mdEvent)
    {
        _requestsQueue.Add(mdEvent);
    }

    void SendEventRequest(MDEventClass mdEvent)
    {
        if (string.IsNullOrEmpty(_eventsServerURL))
        {
            _logger.LogWarning(this, _emptyUrlWarningStr);
        }
        
        // Set before the request starts, so the next Update does not post the same head again
        // while this one is pending.
        _requestInProgress = true;

        Dictionary<string, string> headers = new Dictionary<string, string>();
        if (WebHeaderCollection.IsRestricted("Content-Type"))
        {
            headers.Add("Content-Type", "text/json");
        }

        // Supplying body bytes makes WWW send a POST. The body is the event's JsonStr encoded as
        // UTF-8.
        WWW _www = new WWW(_eventsServerURL, Encoding.UTF8.GetBytes(mdEvent.JsonStr), headers);
        StartCoroutine(EventResponse(_www));
    }

    IEnumerator EventResponse(WWW www)
    {
        yield return www;

        if (www.isDone)
        {
            if (www.error == null)
            {
                _logger.LogErrorFormat(this, "Log event success: {0}", www.text);
                OnMDEventSentSuccessefully(www.text);
                // Success both notifies listeners and frees the queue for the next Update.
                MoveToNextElement();
            }
            else
            {
                // The failed event stays at the head of the queue and is sent again after the
                // pause.
                SendFailed(www.error);
            }
        }
    }

    private void SendFailed(string message)
    {
        _logger.LogErrorFormat(this, "Log event failed: {0}", message);
        _requestInProgress = false;
        _isPause = true;
        OnMDEventSentFailed(message);
    }

    /// <summary>
    /// Removes the event just sent successfully. _requestInProgress is cleared only here and in
    /// SendFailed.
    /// </summary>
    private void MoveToNextElement()
    {
        if (_requestsQueue != null && _requestsQueue.Count > 0)
        {
            _requestsQueue.RemoveAt(0);
            _requestInProgress = false;
        }
    }

    /// <summary>
    /// Only clears the static reference, so the component and its GameObject stay alive. The next
    /// read of Instance creates a fresh controller.
    /// </summary>
    public void DestroyInstance()
    {
        _instance = null;
    }
}
