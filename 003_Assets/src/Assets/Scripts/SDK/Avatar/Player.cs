/*
 * Scene-wide holder of the player's two hand renderers and head transform. Callers reach it
 * through the static current field to switch a hand's glove model or to read the head position.
 */
using UnityEngine;

namespace Quarevo.SDK
{
    public class Player : MonoBehaviour
    {
        public static Player current;

        [SerializeField]
        private HandRenderer m_leftHand;
        [SerializeField]
        private HandRenderer m_rightHand;
        [SerializeField]
        private Transform m_headTransform;

        private void Awake()
        {
            // A second Player logs an error but stays alive and does not replace current.
            if (current == null)
            {
                current = this;
                return;
            }
            Debug.LogError("Only one player can be used");
        }

        public void ChangeHandModel(Constants.HandSide pHandSide, Constants.HandType pHandType)
        {
            // Any side other than Left is handled as the right hand.
            if (pHandSide == Constants.HandSide.Left)
            {
                m_leftHand.SwitchHandModel(pHandType);
            }
            else
            {
                m_rightHand.SwitchHandModel(pHandType);
            }
        }

        public Vector3 GetHeadPos()
        {
            return m_headTransform.position;
        }
    }
}
