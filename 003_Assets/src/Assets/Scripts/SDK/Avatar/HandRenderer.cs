using System;
using System.Collections.Generic;

namespace Quarevo.SDK
{
    public abstract class AHandRenderer : UnityEngine.MonoBehaviour
    {
        public Action onSwitchHandModel;

        public abstract AHandRenderer<T> GetHandRenderer<T>() where T : Enum;

        public abstract void SwitchHandModel<T>(T value) where T : Enum;
    }

    /// <summary>
    /// Managed all hand models.
    /// Can switch the current hand model.
    /// </summary>
    /// <typeparam name="T">Enum used as a type definition</typeparam>
    public abstract class AHandRenderer<T> : AHandRenderer where T : Enum
    {
        /// <summary>
        /// List of all possible hand models.(Current visible one & others)
        /// </summary>
        public List<HandModel<T>> m_handModelsList = null;

        protected HandModel<T> m_currentHandModel;

        /// <summary>
        /// Switching visibility of models to show the new one and hide others.
        /// </summary>
        /// <param name="pHandType"></param>
        public void SwitchHandModel(T pHandType)
        {
            foreach (var handModel in m_handModelsList)
            {
                handModel.GetHandObject().SetActive(handModel.GetHandType().Equals(pHandType));
            }
            onSwitchHandModel?.Invoke();
        }

        /// <summary>
        /// Getter of a hand model from his type.
        /// </summary>
        /// <param name="pHandType">Hand model type</param>
        /// <returns>Hand model script</returns>
        private HandModel<T> GetHandModelFromType(T pHandType)
        {
            foreach (var handModel in m_handModelsList)
            {
                if(handModel.GetHandType().Equals(pHandType))
                {
                    return handModel;
                }
            }
            return null;
        }

        public override AHandRenderer<U> GetHandRenderer<U>()
        {
            return this as AHandRenderer<U>;
        }

        public override void SwitchHandModel<U>(U value)
        {
            SwitchHandModel((T)(object)value);
        }
    }

    /// <summary>
    /// Hand renderer using the glove types, showing the default glove at start.
    /// </summary>
    public class HandRenderer : AHandRenderer<Constants.HandType>
    {
        [UnityEngine.SerializeField]
        private Constants.HandType m_DefaultGlove;

        private void Start()
        {
            SwitchHandModel(m_DefaultGlove);
        }
    }
}
