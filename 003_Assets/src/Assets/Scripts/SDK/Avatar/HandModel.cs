/*
 * Serializable pair of a glove-type enum value and the hand object shown for it. AHandRenderer
 * compares that value with Equals when it switches models.
 */
using System;
using UnityEngine;

namespace Quarevo.SDK
{
    [Serializable]
    public class HandModel<T> where T: Enum
    {
        [SerializeField]
        private T m_gloveType;

        [SerializeField]
        private GameObject m_handObject;

        public T GetHandType()
        {
            return m_gloveType;
        }

        public GameObject GetHandObject()
        {
            return m_handObject;
        }
    }
}
