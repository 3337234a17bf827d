/*
 * Contract for receivers of named custom events: checking, receiving, subscribing and registering.
 */
using UnityEngine;

public interface ICustomEventReceiver 
{
        void CheckForIllegalCustomEvents();
        void ReceiveEvent(string customEventName);
        bool SubscribesToEvent(string customEventName);
        void RegisterReceiver();
        void UnregisterReceiver();
}
