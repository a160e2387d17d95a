/*
 * Calls the optional callback on every Running frame, passing the elapsed time in the progress
 * slot and zeros in the other float slots. There is no easing, and this Process never compares
 * elapsed time with mDuration. The first call is tagged First and later calls Normal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
    public class Effect_JustProcess : EffectBase
    {
        public enum eType { In, Out }

        eType mType;
        bool mFirstFrameSent = false;
        bool mMidFrameSent = false;

        public Effect_JustProcess(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback)
       : base(go, waitDuration, duration, am, callback, false)
        {
            mType = type;
        }

        public override void Process()
        {
            switch (mState)
            {
                case eState.Runing:

                    if (mCallback != null)
                    {
                        if (!mFirstFrameSent)
                        {
                            // The First frame's return value is ignored, so only a Normal frame
                            // returning false can call Terminate().
                            mCallback(0, mElapsedTime, 0, eFrameType.First);
                            mFirstFrameSent = true;
                        }
                        else
                        {
                            if (!mCallback(0, mElapsedTime, 0, eFrameType.Normal))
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
