/*
 * Drives the "_Power" float of a Renderer's shared material toward 1 (In) or 0 (Out), starting
 * from whatever value the material holds when the effect is built. The constructor reads that
 * value and shortens the duration to the part of the fade still left. Process maps elapsed time
 * onto the remaining fraction, eases it, writes it back and reports it to the optional callback as
 * First, Middle and Normal frames. On reaching the duration, it sets the exact end value, becomes
 * Terminated and sends an End frame. base.Process() follows, except when the material is missing.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
    public class Effect_CrossFade : EffectBase
    {
        public enum eType { In, Out }

        eType mType;
        Material mMat;
        bool mFirstFrameSent = false;
        bool mMidFrameSent = false;
        float mStartValue;

       public Effect_CrossFade(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback)
       : base(go, waitDuration, duration, am, callback, false)
        {
            mType = type;
            // sharedMaterial is the material asset itself, so writing "_Power" changes it for
            // every renderer that shares that material.
            mMat = mGo.GetComponent<Renderer>().sharedMaterial;

            if (mMat == null)
            {
                mState = eState.Error;
                return;
            }

            // The current power sets how much of the fade is left. In with pow 0.25 and duration 2
            // gives mDuration 1.5 and mStartValue 0.25, while Out with the same pow gives
            // mDuration 0.5 and mStartValue 0.75. In with pow 1 gives mDuration 0, so the effect
            // ends on its first Running frame.
            float pow = mMat.GetFloat("_Power");

            if (type == eType.In)
            {
                mDuration = duration * (1f - pow);
                mStartValue = pow;
            }
            else
            {
                mDuration = duration * pow;
                mStartValue = 1f - pow;
            }
        }

        public override void Process()
        {
            switch (mState)
            {
                case eState.Runing:

                    if (mMat == null)
                    {
                        mState = eState.Error;
                        return;
                    }

                    if (mElapsedTime < mDuration)
                    {
                        // Maps elapsed time from [0, mDuration) onto [mStartValue, 1). With
                        // mStartValue 0.25, mDuration 1.5 and 0.75 seconds elapsed, tr = 0.5 ×
                        // 0.75 + 0.25 = 0.625, and the callback receives this mapped tr rather
                        // than the plain time fraction.
                        float tr = mElapsedTime / mDuration * (1f - mStartValue) + mStartValue;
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

                        if (mType == eType.Out)
                        {
                            // For Out, linear progress begins at 1 - mStartValue, which is the pow
                            // read at construction: 1 - 0.75 = 0.25.
                            progress = 1f - progress;
                        }

                        mMat.SetFloat("_Power", progress);

                        if (mCallback != null)
                        {
                            if (!mFirstFrameSent)
                            {
                                if (!mCallback(tr, progress, mPreviousProgress, eFrameType.First)) { Terminate(); }
                                mFirstFrameSent = true;
                            }
                            else if (!mMidFrameSent && mElapsedTime >= mDuration / 2f)
                            {
                                // Half time is measured against the shortened mDuration, so Middle
                                // marks half of the remaining fade.
                                if (!mCallback(tr, progress, mPreviousProgress, eFrameType.Middle)) { Terminate(); }
                                mMidFrameSent = true;
                            }
                            else
                            {
                                if (!mCallback(tr, progress, mPreviousProgress, eFrameType.Normal)) { Terminate(); }
                            }
                        }

                        mPreviousProgress = progress;
                    }
                    else
                    {
                        if (mType == eType.In)
                        {
                            mMat.SetFloat("_Power", 1f);
                        }

                        if (mType == eType.Out)
                        {
                            mMat.SetFloat("_Power", 0f);
                        }

                        // The state is set before the End callback, whose progress argument is 1
                        // for In and 0 for Out.
                        mState = eState.Terminated;

                        if (mCallback != null)
                        {
                            if (!mCallback(1f, (mType == eType.In) ? 1f : 0f, mPreviousProgress, eFrameType.End)) { Terminate(); }
                        }
                    }

                    break;
            }

            base.Process();
        }

    }
}
