/*
 * A timed effect with a target object, an optional wait, a duration, an easing mode and a
 * callback, driven by a manager calling Process once per frame. The base Process only accumulates
 * time and moves Waiting to Runing; it never calls the callback. Terminate marks the effect
 * Terminated and reports a last End frame. DrawGUI prints the fields for debugging.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
	public class EffectBase
	{
		/// <summary>
		/// AskRemoved is the flag EffectsPro checks to skip an effect and drop it in its next
		/// Update.
		/// </summary>
		public enum eState
        {
        	Nothing,
            Waiting,
            Runing,
        	Terminated,
            Error,
        	AskRemoved
        }
		
		public enum eAmortissement
		{
			Linear,
        	SmoothIn,
			SmoothOut,
			SmoothInOut,
        }

        public enum eFrameType
        {
            First,Middle,End,Normal
        }
        
		public eState mState;
		protected eAmortissement mAmortssement;
		protected GameObject mGo;
		protected float mPreviousProgress;
		protected float mDuration;
		protected float mWaitDuration;
		protected float mElapsedTime;
		/// <summary>
		/// Arguments as Terminate passes them: progress, elapsed time, previous progress and frame
		/// type.
		/// </summary>
		protected System.Func<float,float,float,eFrameType,bool> mCallback;
		public bool mAutomaticRemoveWhenTermined;
		public string mId;
		
		public EffectBase(GameObject go, float waitDuration, float duration, eAmortissement am, System.Func<float,float,float,eFrameType,bool> callback, bool automaticRemoveWhenTermined = false)
		{
			mGo = go;
			mDuration = duration;
			mWaitDuration = waitDuration;
			mCallback = callback;
			mAmortssement = am;
			mPreviousProgress = 0;
			// A zero or negative wait starts the effect directly in Runing; mElapsedTime starts at
			// 0.
			mState = mWaitDuration > 0 ? eState.Waiting : eState.Runing;
			mAutomaticRemoveWhenTermined = automaticRemoveWhenTermined;
		}
		
		public virtual void Process()
		{
			if (mState == eState.Waiting)
			{
				// The switch happens on the call after the wait is reached, and that call adds no
				// time. With a 0.5 wait and 0.2 per frame, elapsed goes 0.2, 0.4, 0.6, then the
				// next call resets it to 0 and enters Runing.
				if (mElapsedTime >= mWaitDuration)
				{
					mState = eState.Runing;
					mElapsedTime = 0;
					return;
				}
			}
			// Nothing, Terminated, Error and AskRemoved freeze the elapsed time.
			switch (mState)
			{
				case eState.Waiting:
				case eState.Runing:
						mElapsedTime += Time.deltaTime;
					break;
			}
		}
		
		public virtual void Terminate(bool sendEndCallback = true)
		{
			mState = eState.Terminated;
			// Progress is reported as 1 whatever the elapsed time, and the callback's return value
			// is ignored. Pass false to stop without the End frame.
			if (mCallback != null && sendEndCallback)
				mCallback(1, mElapsedTime, mPreviousProgress, eFrameType.End);
		}
		
		/// <summary>
		/// Uses GUILayout, so it must run inside an OnGUI pass. GUI.color is reset to white at the
		/// end so later GUI is not tinted.
		/// </summary>
		public void DrawGUI()
		{
			Color col = Color.white;
			switch (mState)
			{
				case eState.Nothing:
					col = Color.white;
					break;
				case eState.AskRemoved:
					col = Color.blue;
					break;
				case eState.Error:
					col = Color.red;
					break;
				case eState.Runing:
					col = Color.green;
					break;
				case eState.Terminated:
					col = Color.gray;
					break;
				case eState.Waiting:
					col = Color.cyan;
					break;
			}
			GUI.color = col;
			GUILayout.Label("Quick effect : " + mId);
			GUILayout.Label("State: " + mState);
			GUILayout.Label("mAmortssement: " + mAmortssement);
			GUILayout.Label("mGo: " + ((mGo != null) ? mGo.name : "Null"));
			GUILayout.Label("mPreviousProgress: " + mPreviousProgress);
			GUILayout.Label("mDuration: " + mDuration);
			GUILayout.Label("mWaitDuration: " + mWaitDuration);
			GUILayout.Label("mElapsedTime: " + mElapsedTime);
			GUILayout.Label("mAutomaticRemoveWhenTermined: " + mAutomaticRemoveWhenTermined);
			GUI.color = Color.white;
		}
	}
}
