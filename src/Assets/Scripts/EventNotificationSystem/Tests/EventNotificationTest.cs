/*
 * A Unity component whose inspector context-menu commands exercise the global notifier. One
 * command creates a handler object, subscribes it and posts a test message, which should log
 * through the handler. The other disposes the handler, which unsubscribes it, and posts again, so
 * no handler log should appear. The handler keeps the IEventNotification it subscribed to so that
 * Dispose can unsubscribe from that same one.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.EventNotificationSystem.Tests
{
    public class EventNotificationTest : MonoBehaviour
    {
        #region CommonTestClass

        private interface ITestExampleInterface : IDisposable, IHandleEventMessage<TestEventMessage>
        {
            void Subscribe(IEventNotification eventNotification);
        }

        private class ExampleTestClass : ITestExampleInterface
        {
            private IEventNotification _eventNotification;

            public ExampleTestClass()
            {
            }

            public void Subscribe(IEventNotification eventNotification)
            {
                _eventNotification = eventNotification;
                // The global notifier stores handler objects only weakly, so this object stays
                // subscribed only while something else references it, here _testExampleInterface.
                _eventNotification.Subscribe(this);
            }

            public void Handle(object sender, TestEventMessage eventMessage)
            {
                if (eventMessage != null)
                    Debug.LogFormat("[ExampleTestClass] Handle: sender: {0}, message:{1}", sender.GetType().Name, eventMessage.Message);
            }

            public void Dispose()
            {
                // Requires Subscribe to have run first, because it unsubscribes from the notifier
                // stored there.
                _eventNotification.Unsubscribe(this);
            }

            public static ITestExampleInterface Create()
            {
                return new ExampleTestClass();
            }
        }

        private class TestEventMessage : EventMessageBase
        {
            public readonly string Message;
            public TestEventMessage(string message)
            {
                Message = message;
            }
        }

        #endregion

        private ITestExampleInterface _testExampleInterface;
        
        private IEventNotification _eventNotification;

        // Use this for initialization
        void Start ()
        {

        }
	
        // Update is called once per frame
        void Update ()
        {
	
        }

        /// <summary>
        /// The attribute text is the label shown in the component's inspector context menu.
        /// </summary>
        [ContextMenu("RunTestForPosting")]
        private void CreateExampleInterface()
        {
            Debug.LogFormat("[EventNotificationTest] CreateExampleInterface - OK");
            _eventNotification = EventNotificationSystem.Global;
            _testExampleInterface = ExampleTestClass.Create();
            _testExampleInterface.Subscribe(_eventNotification);
            PostTestEventMessage();
        }

        [ContextMenu("RemoveTestExample")]
        private void RemoveTestExample()
        {
            Debug.LogFormat("[EventNotificationTest] RemoveTestExample - OK");
            if (_testExampleInterface != null)
            {
                _testExampleInterface.Dispose();
            }
            _testExampleInterface = null;
            // Posts after removal to show that the disposed handler no longer receives the
            // message.
            PostTestEventMessage();
        }

        private void PostTestEventMessage()
        {
            // Relies on _eventNotification having been assigned by CreateExampleInterface.
            _eventNotification.Post(this, new TestEventMessage("Post test message"));
        }

    }
}
