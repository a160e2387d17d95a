/*
 * Fades a UI Image's alpha from 0 to 1 (In) or from 1 to 0 (Out) over mDuration, keeping the red,
 * green and blue the Image had when the effect was built. The constructor caches the Image and its
 * color. While Running, each Process call turns elapsed time into an eased fraction, writes it as
 * alpha and reports it to the optional callback with a frame type. Once elapsed time reaches the
 * duration, it writes the exact final alpha, marks the effect Terminated and sends an End frame.
 * base.Process() runs last, except when the Image has gone missing.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
    public class Effect_ImageUIFade : EffectBase
    {
        public enum eType { In, Out }

        eType mType;
        Image mImg;
        /// <summary>
        /// Each frame copies this color and replaces only its alpha, so the Image's starting alpha
        /// plays no part in the fade.
        /// </summary>
        Color mInitialColor;
        bool mFirstFrameSent = false;
        /// <summary>
        /// Middle goes out once, on the first call at or past half the duration that is not also
        /// the First call.
        /// </summary>
        bool mMidFrameSent = false;

        public Effect_ImageUIFade(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback)
       : base(go, waitDuration, duration, am, callback, false)
        {
            mType = type;
            mImg = mGo.GetComponent<Image>();

            // Without an Image the effect enters Error at once, and mInitialColor keeps its
            // default.
            if (mImg == null)
            {
                mState = eState.Error;
                return;
            }

            mInitialColor = mImg.color;
        }

        public override void Process()
        {
            switch (mState)
            {
                case eState.Runing:

                    // Unity's null test is also true for a destroyed Image, so a removed component
                    // switches the effect to Error and returns before base.Process().
                    if (mImg == null)
                    {
                        mState = eState.Error;
                        return;
                    }

                    // With a zero duration and no elapsed time this test fails, so the division
                    // below never runs and the effect jumps straight to its end values.
                    if (mElapsedTime < mDuration)
                    {
                        float tr = mElapsedTime / mDuration;
                        // At tr = 0.5 the sine curve gives 0.707, the 1 - cos curve gives 0.293
                        // and the half-cosine curve gives 0.5.
                        float smoothIn = Mathf.Sin(tr * Mathf.PI / 2f);
                        float smoothOut = 1f + Mathf.Cos(tr * Mathf.PI / 2f + Mathf.PI);
                        float smoothInOut = (1f + Mathf.Cos((tr * Mathf.PI) + Mathf.PI)) / 2;
                        Color tmpColor = mInitialColor;

                        float progress = tr;

                        // SmoothIn takes the 1 - cos curve, which starts slowly, and SmoothOut
                        // takes the sine curve, which ends slowly; any unlisted value keeps the
                        // linear tr.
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

                        tmpColor.a = progress;
                        mImg.color = tmpColor;

                        if (mCallback != null)
                        {
                            if (!mFirstFrameSent)
                            {
                                // A false return calls Terminate(), but the frame flag and
                                // mPreviousProgress are still updated and the method still reaches
                                // base.Process().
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

                        // The next callback receives this value as its previous progress.
                        mPreviousProgress = progress;
                    }
                    else
                    {
                        Color tmpColor = mInitialColor;

                        if (mType == eType.In)
                        {
                            tmpColor.a = 1f;
                        }

                        if (mType == eType.Out)
                        {
                            tmpColor.a = 0f;
                        }

                        mImg.color = tmpColor;

                        // The state is set before the End callback, whose progress argument is the
                        // final alpha of 1 or 0.
                        mState = eState.Terminated;

                        if (mCallback != null)
                        {
                            if (!mCallback(1f, tmpColor.a, mPreviousProgress, eFrameType.End)) { Terminate(); }
                        }
                    }

                    break;
            }

            base.Process();
        }

    }
}
