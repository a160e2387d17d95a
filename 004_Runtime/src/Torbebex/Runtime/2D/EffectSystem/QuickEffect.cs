/*
 * Animates a single float from a start value to an end value and hands each eased value, together
 * with a Unity object, to a caller-supplied action, then fires an optional end action. It passes
 * no GameObject and no frame callback to the base. Init stores the range and actions and shortens
 * the duration by how far the start value already sits along the range, so starting partway
 * through takes only the remaining share of the time. Process lerps from the start value to the
 * end value on each Running frame. The Terminate override lets the caller stop the effect early,
 * with or without the end action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
    public class QuickEffect : EffectBase
    {
        float mFieldStartValue = 0f;
        float mFieldEndValue = 0f;
        /// <summary>
        /// mFieldStartValue and mFieldEndValue bound the full range; this field is where the
        /// current run begins, clamped into that range.
        /// </summary>
        float mStartValue = 0f;
        UnityEngine.Object mData = null;
        /// <summary>
        /// Receives the data object, the current value, the time fraction tr and the eased
        /// progress.
        /// </summary>
        protected Action<UnityEngine.Object, float, float, float> mQuickCallback = null;
        protected Action<UnityEngine.Object> mQuickEndCallback = null;


        /// <summary>
        /// This form starts at startFieldValue, so tValue is 0 and, for a non-empty range, the
        /// duration stays whole.
        /// </summary>
        public QuickEffect(string id, float waitDuration, float duration, eAmortissement am, float startFieldValue, float endFieldValue, UnityEngine.Object data, Action<UnityEngine.Object, float, float, float> callback, Action<UnityEngine.Object> endCallback, bool automaticRemoveWhenTermined)
   : base(null, waitDuration, duration, am, null, false)
        {
            Init(id, waitDuration, duration, am, startFieldValue, endFieldValue, startFieldValue, data, callback,endCallback);
        }

        public QuickEffect(string id, float waitDuration, float duration, eAmortissement am, float startFieldValue, float endFieldValue, float startValue, UnityEngine.Object data, Action<UnityEngine.Object, float, float, float> callback, Action<UnityEngine.Object> endCallback, bool automaticRemoveWhenTermined)
       : base(null, waitDuration, duration, am, null, false)
        {
            Init(id, waitDuration, duration, am, startFieldValue, endFieldValue, startValue, data, callback,endCallback);
        }

        /// <summary>
        /// Uses the mAmortssement and mDuration already held by the base rather than its am or
        /// fieldDuration arguments; a second call multiplies mDuration by the remaining share
        /// again.
        /// </summary>
        public void Init(string id, float waitDuration, float fieldDuration, eAmortissement am, float startFieldValue, float endFieldValue, float startValue, UnityEngine.Object data, Action<UnityEngine.Object, float, float, float> callback, Action<UnityEngine.Object> endCallback)
        {
            mId = id;
            mQuickCallback = callback;
            mQuickEndCallback = endCallback;
            mData = data;

            mFieldStartValue = startFieldValue;
            mFieldEndValue = endFieldValue;
            mStartValue = startValue;
            mWaitDuration = waitDuration;

            // Min and Max let the clamp work for falling ranges too: with a field of 10→0, a start
            // of 12 becomes 10.
            mStartValue = Mathf.Clamp(mStartValue, Mathf.Min(mFieldStartValue, mFieldEndValue), Mathf.Max(mFieldStartValue, mFieldEndValue));

            //Remaining Start duration calcul

            float tValue = Mathf.Abs(mFieldStartValue - mStartValue) / Mathf.Abs(mFieldStartValue - mFieldEndValue);
            // tValue is the share of the range already covered: a field of 0→10 with a start of 4
            // gives 0.4.
            float tr = tValue;
            float smoothIn = Mathf.Sin(tr * Mathf.PI / 2f);
            float smoothOut = 1f + Mathf.Cos(tr * Mathf.PI / 2f + Mathf.PI);
            float smoothInOut = (1f + Mathf.Cos((tr * Mathf.PI) + Mathf.PI)) / 2;

            // The covered share passes through the same curve Process uses, so the time cut
            // matches the eased position.
            switch (mAmortssement)
            {
                case eAmortissement.Linear:
                    tValue = tr;
                    break;
                case eAmortissement.SmoothIn:
                    tValue = smoothOut;
                    break;
                case eAmortissement.SmoothInOut:
                    tValue = smoothInOut;
                    break;
                case eAmortissement.SmoothOut:
                    tValue = smoothIn;
                    break;
            }

            // Linear example: duration 2 with tValue 0.4 leaves mDuration 1.2, and Process then
            // moves from 4 to 10 over 1.2 seconds. A start already at the end value gives
            // mDuration 0, so the first Running frame sends the end value.
            mDuration = mDuration * (1f - tValue);
        }

        public override void Process()
        {
            switch (mState)
            {
                case eState.Runing:

                    if (mElapsedTime < mDuration)
                    {
                        float tr = mElapsedTime / mDuration;
                        float smoothIn = Mathf.Sin(tr * Mathf.PI / 2f);
                        float smoothOut = 1f + Mathf.Cos(tr * Mathf.PI / 2f + Mathf.PI);
                        float smoothInOut = (1f + Mathf.Cos((tr * Mathf.PI) + Mathf.PI)) / 2;

                        float progress = tr;

                        switch (mAmortssement)
                        {
                            case eAmortissement.Linear:
                                progress = tr;
                                break;
                            case eAmortissement.SmoothIn:
                                progress = smoothOut;
                                break;
                            case eAmortissement.SmoothInOut:
                                progress = smoothInOut;
                                break;
                            case eAmortissement.SmoothOut:
                                progress = smoothIn;
                                break;
                        }

                        if (mQuickCallback != null)
                        {
                            // Mathf.Lerp clamps progress to [0,1], so the reported value stays
                            // between mStartValue and mFieldEndValue.
                            mQuickCallback(mData, Mathf.Lerp(mStartValue, mFieldEndValue, progress), tr, progress);
                        }

                        // Here the stored previous value is the raw time fraction, not the eased
                        // progress.
                        mPreviousProgress = tr;
                    }
                    else
                    {
                        // Completion sends the exact end value with tr and progress of 1, then
                        // runs the end action.
                        mState = eState.Terminated;

                        if (mQuickCallback != null)
                        {
                            mQuickCallback(mData, mFieldEndValue, 1f, 1f);
                        }

                        if (mQuickEndCallback != null)
                        {
                            mQuickEndCallback(mData);
                        }
                    }

                    break;
            }

            base.Process();
        }

        /// <summary>
        /// Sets Terminated directly without calling the base Terminate. Pass false to stop without
        /// the end action, for example when it already ran at completion.
        /// </summary>
        public override void Terminate(bool sendEndCallback = true)
        {
            mState = eState.Terminated;
            if (mQuickEndCallback != null & sendEndCallback)
            {
                mQuickEndCallback(mData);
            }
        }

    }
}
