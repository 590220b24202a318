/*
 * Declares the events an ad platform raises back: creation and init done, ad events, timeouts,
 * reward video completion, device id, GDPR consent and pause. GameObjectName exposes the name of
 * the listener's object.
 */
using System;
using UnityEngine;

namespace Melteria.AdClient.Callbacks {
  public interface IAdClientCallbackListener {
    event Action AdCreateComplete;
    event Action AdInitComplete;
    event Action<string> AdEventAction;
    event Action<int> TimeoutPassed;
    event Action<string> RewardVideoComplete;
    event Action<string> DeviceIdReceived;
    event Action<bool> GDPRConsentReceived;
    event Action<bool> Paused;
    string GameObjectName { get; }
  }
}
