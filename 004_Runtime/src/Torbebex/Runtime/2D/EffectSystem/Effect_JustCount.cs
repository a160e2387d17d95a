/*
 * Runs the same eased progress as the fade effects, 0 to 1 for In or 1 to 0 for Out, but changes
 * nothing on the GameObject and only reports each step to the optional callback. While Running and
 * below mDuration, it sends First, then one Middle past half time, then Normal frames. On reaching
 * the duration, it marks itself Terminated and sends a closing Normal frame and an End frame, both
 * with progress 1 for In or 0 for Out. base.Process() follows on every call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
    public class Effect_JustCount : EffectBase
    {
        public enum eType { In, Out }

        eType mType;
        bool mFirstFrameSent = false;
        bool mMidFrameSent = false;

        public Effect_JustCount(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback)
       : base(go, waitDuration, duration, am, callback, false)
        {
            mType = type;
        }

        public override void Process()
        {
            switch (mState)
            {
                case eState.Runing:

                    // A zero duration skips straight to the end branch, so tr's division is never
                    // reached.
                    if (mElapsedTime < mDuration)
                    {
                        float tr = mElapsedTime / mDuration;
                        float smoothIn = Mathf.Sin(tr * Mathf.PI / 2f);
                        float smoothOut = 1f + Mathf.Cos(tr * Mathf.PI / 2f + Mathf.PI);
                        float smoothInOut = (1f + Mathf.Cos((tr * Mathf.PI) + Mathf.PI)) / 2;

                        float progress = tr;

                        // At tr = 0.25, Linear gives 0.25, SmoothIn (1 - cos) about 0.076,
                        // SmoothOut (sine) about 0.383 and SmoothInOut about 0.146.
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
                            progress = 1f - progress;
                        }

                        if (mCallback != null)
                        {
                            if (!mFirstFrameSent)
                            {
                                // A false return calls Terminate(), yet the flag update and
                                // base.Process() still follow.
                                if (!mCallback(tr, progress, mPreviousProgress, eFrameType.First)) { Terminate(); }
                                mFirstFrameSent = true;
                            }
                            else if (!mMidFrameSent && mElapsedTime >= mDuration / 2f)
                            {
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
                        // Terminated is set before either closing callback runs.
                        mState = eState.Terminated;

                        if (mCallback != null)
                        {
                            // The return value of this closing Normal frame is ignored; only a
                            // false return from the End frame calls Terminate().
                            mCallback(1f, (mType == eType.In) ? 1f : 0f, mPreviousProgress, eFrameType.Normal);
                            if (!mCallback(1f, (mType == eType.In) ? 1f : 0f, mPreviousProgress, eFrameType.End))
                            {
                                Terminate();
                            }
                        }
                    }

                    break;
            }

            base.Process();
        }

    }
}
