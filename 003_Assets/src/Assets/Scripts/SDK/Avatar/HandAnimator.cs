using UnityEngine;
using UnityEngine.InputSystem;

namespace Quarevo.SDK
{
    public class HandAnimator : MonoBehaviour
    {
        /**
         * Animator component of the GO.
         */
        private Animator m_animator;

        public float m_speed = 5f;

        /**
         * Represent the reference of the action that will trigger the pinky finger of the hand.
         */
        public InputActionProperty pinkyAction;
        /**
         * Represent the reference of the action that will trigger the ring finger of the hand.
         */
        public InputActionProperty ringAction;
        /**
         * Represent the reference of the action that will trigger the middle finger of the hand.
         */
        public InputActionProperty middleAction;
        /**
         * Represent the reference of the action that will trigger the index finger of the hand.
         */
        public InputActionProperty indexAction;
        /**
         * Represent the reference of the action that will trigger the thumb finger of the hand.
         */
        public InputActionProperty thumbAction;

        /**
         * Variable that manage the thumb, current and target values.
         */
        private Finger m_thumbFinger = new Finger(FingerType.Thumb);
        /**
         * Variable that manage the index, current and target values.
         */
        private Finger m_indexFinger = new Finger(FingerType.Index);
        /**
         * Variable that manage the middle, current and target values.
         */
        private Finger m_middleFinger = new Finger(FingerType.Middle);
        /**
         * Variable that manage the ring, current and target values.
         */
        private Finger m_ringFinger = new Finger(FingerType.Ring);
        /**
         * Variable that manage the pinky, current and target values.
         */
        private Finger m_pinkyFinger = new Finger(FingerType.Pinky);

        /**
         * <summary>
         *  Mandatory Unity function to initialize variable before the first frame
         * </summary>
         */
        private void Awake()
        {
            m_animator = GetComponent<Animator>();
        }

        /**
         * <summary>
         *  Mandatory Unity function to update before every single frame
         * </summary>
         */
        private void Update()
        {
            UpdateFinger(m_thumbFinger, thumbAction);
            UpdateFinger(m_indexFinger, indexAction);
            UpdateFinger(m_middleFinger, middleAction);
            UpdateFinger(m_ringFinger, ringAction);
            UpdateFinger(m_pinkyFinger, pinkyAction);
        }

        /**
         * <summary>
         *  Animate finger and update target and animate value
         * </summary>
         * 
         * <param name="pFinger">Instance of a class representing a finger (current, target, and type) that needs to be updated</param>
         * <param name="pActionProperty">The reference of the action that will trigger the finger</param> 
         */
        private void UpdateFinger(Finger pFinger, InputActionProperty pActionProperty)
        {
            SetFingerTarget(pFinger, pActionProperty.action.ReadValue<float>());
            SmoothFinger(pFinger);
            AnimateFinger(pFinger);
        }

        /**
         * <summary>
         *  Setter to set the target value
         * </summary>
         * 
         * <param name="pFinger">Instance of a class representing a finger (current, target, and type) that needs to be updated</param>
         * <param name="pValue">Target value</param> 
         */
        private void SetFingerTarget(Finger pFinger, float pValue)
        {
            pFinger.target = pValue;
        }

        /**
         * <summary>
         *  Move the current finger's toward the target by the number passing in the parameter.
         * </summary>
         * <param name="pFinger">Instance of a class representing a finger (current, target, and type) that needs to be updated</param>
         */
        private void SmoothFinger(Finger pFinger)
        {
            float distanceToMove = m_speed * Time.unscaledDeltaTime; //distance the current value will need to move , Vitesse d'animation

            pFinger.current = Mathf.MoveTowards(pFinger.current, pFinger.target, distanceToMove);
        }

        /**
         * <summary>
         *  Call the Animatorclass passing the hand's animator component and the finger name in parameter 
         * </summary>
         * <param name="pFinger">Instance of a class representing a finger (current, target, and type) that needs to be animated</param>
         */
        private void AnimateFinger(Finger pFinger)
        {
            AnimateFinger(pFinger.type.ToString(), pFinger.current);
        }

        /**
         * <summary>
         *  animate the finger to the new position
         * </summary>
         *  <param name="pFinger">Instance of a string representing a finger name, which need to animated</param>
         * <param name="pBlend">The new position of the finger</param>
         */
        private void AnimateFinger(string pFinger, float pBlend)
        {
            //See the axis name of the fingers in je parameter of the hands animator parameter box.
            m_animator.SetFloat(pFinger, pBlend);
        }
    }
}
