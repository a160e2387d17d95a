/*
 * Lets other code attach Start, Update and LateUpdate behaviour to a GameObject without writing a
 * subclass. Each hook invokes its stored delegate if one is set. Each setter replaces the previous
 * delegate, and passing null turns that hook off.
 */
using System;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class GenericCallbackBehavior : MonoBehaviour
    {
        private Action onStart;
        private Action onUpdate;
        private Action onLateUpdate;

        // Start is called before the first frame update
        void Start()
        {
            onStart?.Invoke();
        }

        // Update is called once per frame
        void Update()
        {
            onUpdate?.Invoke();
        }

        void LateUpdate()
        {
            onLateUpdate?.Invoke();
        }

        public void SetOnStartCallback(Action cb)
        {
            // Only takes effect if set before Unity calls Start on this component.
            onStart = cb;
        }
        public void SetOnUpdateCallback(Action cb)
        {
            onUpdate = cb;
        }
        public void SetOnLateUpdateCallback(Action cb)
        {
            onLateUpdate = cb;
        }

    }
}
