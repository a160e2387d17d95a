using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quarevo.SDK
{
    public class QuarevoSDKEventsManager : MonoBehaviour
    {
        public static QuarevoSDKEventsManager current;

        /// <summary>
        /// Subscriptions dictionary
        /// </summary>
        public Dictionary<string, QuarevoEvent> m_eventDictionary = new Dictionary<string, QuarevoEvent>();

        /// <summary>
        /// The wrapper subscribed for each Action, to unsubscribe that one.
        /// </summary>
        private Dictionary<Action, Action<object>> m_actionWrappers = new Dictionary<Action, Action<object>>();

        private void Awake()
        {
            if (current == null)
            {
                current = this;
                return;
            }
            Debug.LogError("An instance of QuarevoSDKEventsManager already exist !");
        }


        public class QuarevoEvent
        {
            /// <summary>
            /// Event action that can be subscribed.
            /// </summary>
            public event Action<object> QuarevoActionEvent1Param;

            /// <summary>
            /// Trigger the event.
            /// </summary>
            public void TriggerEvent(object pParam = null)
            {
                if (QuarevoActionEvent1Param != null)
                {
                    QuarevoActionEvent1Param.Invoke(pParam);
                    return;
                }
                Debug.LogError("Could not trigger the event because it's null");
            }
        }

        /// <summary>
        /// Create, add and return a new QuarevoEvent in the dictionnary.
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        private QuarevoEvent CreateQuarevoEvent(string pKey)
        {
            if (!m_eventDictionary.ContainsKey(pKey))
            {
                m_eventDictionary.Add(pKey, new QuarevoEvent());
                Debug.Log($"Create event for <{pKey}>");
            }

            if (m_eventDictionary.TryGetValue(pKey, out QuarevoEvent quarevoEvent))
                return quarevoEvent;

            Debug.LogError($"Could not create the event for key {pKey}");
            return null;
        }

        /// <summary>
        /// Look up the event registered for the key.
        /// </summary>
        /// <param name="pKey"></param>
        public void CheckEventStillRegistered(string pKey)
        {
            m_eventDictionary.TryGetValue(pKey, out QuarevoEvent quarevoEvent);
        }

        /// <summary>
        /// Get the event by his key.
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        private QuarevoEvent GetQuarevoEvent(string pKey)
        {
            if (m_eventDictionary.TryGetValue(pKey, out QuarevoEvent quarevoEvent))
                return quarevoEvent;

            return null;
        }

        /// <summary>
        /// Subscribe Action to the event.
        /// </summary>
        /// <param name="pKey">Key</param>
        /// <param name="pAction">Callbacks</param>
        public void SubscribeQuarevoEvent(string pKey, Action pAction)
        {
            if (!m_actionWrappers.TryGetValue(pAction, out Action<object> a))
                m_actionWrappers.Add(pAction, a = (o) => { pAction.Invoke(); });
            CreateQuarevoEvent(pKey).QuarevoActionEvent1Param += a;
        }

        /// <summary>
        /// Subscribe Action to the event.
        /// </summary>
        /// <param name="pKey">Key</param>
        /// <param name="pAction">Callbacks</param>
        public void SubscribeQuarevoEvent(string pKey, Action<object> pAction)
        {
            CreateQuarevoEvent(pKey).QuarevoActionEvent1Param += pAction;
        }


        /// <summary>
        /// Unsubscribe Action to the event.
        /// </summary>
        /// <param name="pKey">Key</param>
        /// <param name="pAction">Callbacks</param>
        public void UnsubscribeQuarevoEvent(string pKey, Action pAction)
        {
            m_actionWrappers.TryGetValue(pAction, out Action<object> a);
            var quarevoEvent = GetQuarevoEvent(pKey);
            if (quarevoEvent != null)
                quarevoEvent.QuarevoActionEvent1Param -= a;
            CheckEventStillRegistered(pKey);
        }

        /// <summary>
        /// Unsubscribe Action to the event.
        /// </summary>
        /// <param name="pKey">Key</param>
        /// <param name="pAction">Callbacks</param>
        public void UnsubscribeQuarevoEvent(string pKey, Action<object> pAction)
        {
            var quarevoEvent = GetQuarevoEvent(pKey);
            if (quarevoEvent != null)
                quarevoEvent.QuarevoActionEvent1Param -= pAction;
            CheckEventStillRegistered(pKey);
        }

        /// <summary>
        /// Trigger the event that is linked by the key passed.
        /// </summary>
        /// <param name="pKey"></param>
        public void TriggerQuarevoEvent(string pKey, object pParam = null)
        {
            var quarevoEvent = GetQuarevoEvent(pKey);
            if (quarevoEvent != null)
            {
                quarevoEvent.TriggerEvent(pParam);
                Debug.Log($"Trigger event : <{pKey}>");
            }
                
        }

        public void DisplaySubscribedEvents()
        {
            Debug.Log("=== Registered Quarevo events dictionary : ===");
            foreach (var eventPair in m_eventDictionary)
            {
                Debug.Log("-> " + eventPair.Key + " " + eventPair.Value);
            }
        }
    }
}
