/*
 * Runs effects every frame from a MonoBehaviour. Each instance keeps its own list, filled by
 * StartEffect on its own GameObject. Quick effects live in static collections shared by all
 * instances and are advanced only by the hidden object that InitIfNecessary creates. Effects are
 * stopped by setting AskRemoved and are dropped in a following Update. The task methods wrap
 * StartEffect in AsynchronousTaskManager subtasks, so several effects can be grouped under a named
 * main task with an end callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
	public class EffectsPro : MonoBehaviour
	{
		public static void InitIfNecessary()
		{
			// Unity's overloaded == also treats a destroyed object as null, so the hidden object
			// is recreated if it was destroyed.
			if (mObj == null)
			{
				mObj = new GameObject("EffectsProStatic");
				mObj.AddComponent<EffectsPro>();
			}
		}
		
		/// <summary>
		/// Same as the next overload with no wait.
		/// </summary>
		public EffectBase StartEffect(eEffectType type, float duration, EffectBase.eAmortissement amortissement,System.Func<float,float,float, EffectBase.eFrameType,bool> callback)
		{
			return StartEffect(type,0,duration,amortissement,callback);
		}

		public EffectBase StartEffect(eEffectType type, float waitDuration, float duration, EffectBase.eAmortissement amortissement,System.Func<float,float,float, EffectBase.eFrameType,bool> callback)
		{
			switch (type)
			{
			case eEffectType.JustProcess:
					mList.Add(new Effect_JustProcess(gameObject,Effect_JustProcess.eType.In, waitDuration, duration, amortissement, callback));
				break;
			case eEffectType.JustCount:
					mList.Add(new Effect_JustCount(gameObject,Effect_JustCount.eType.In, waitDuration, duration, amortissement, callback));
				break;
			case eEffectType.FadeIn:
					mList.Add(new Effect_ImageUIFade(gameObject,Effect_ImageUIFade.eType.In, waitDuration,duration, amortissement, callback));
				break;
			case eEffectType.FadeOut:
					mList.Add(new Effect_ImageUIFade(gameObject,Effect_ImageUIFade.eType.Out,waitDuration, duration, amortissement, callback));
				break;
			case eEffectType.CrossFadeAB:
					mList.Add(new Effect_CrossFade(gameObject,Effect_CrossFade.eType.In, waitDuration, duration, amortissement, callback));
				break;
			case eEffectType.CrossFadeBA:
					mList.Add(new Effect_CrossFade(gameObject,Effect_CrossFade.eType.Out, waitDuration, duration, amortissement, callback));
				break;
			}
			
			// Returns the effect just appended, so callers can keep it for KillEffect.
			return mList[mList.Count - 1];
		}
		
		public void CreateTaskEffect(string mainTaskName)
		{
			AsynchronousTaskManager.CreateMainTask(mainTaskName);
		}
		
		public void AddEffectOnTask(string mainTaskName, string subTaskName,eEffectType type, float waitDuration, float duration, EffectBase.eAmortissement amortissement, System.Func<float,float,float, EffectBase.eFrameType,bool> callback)
		{
			// The subtask callback returns StopCallbackButNotTerminate. The subtask is only asked
			// to terminate when the started effect reports its End frame.
			AsynchronousTaskManager.AddSubTask(mainTaskName,subTaskName, (subTask,frameCount,elapsedTime,datas) =>
				{
					StartEffect( type, waitDuration, duration, amortissement,
						(float progress,float value, float previousProgress, EffectBase.eFrameType _type) =>
						{
							// The user callback sees each frame first; its return value is
							// discarded and true is returned.
							if (callback != null)	callback(progress,value,previousProgress,_type);
							if (_type == EffectBase.eFrameType.End)	AsynchronousTaskManager.AskToTerminateSubTask(mainTaskName,subTask.id);
							return true;
						});
					return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
				});
		}
		
		public void StartTaskEffect(string mainTaskName,System.Action cbEnd)
		{
			// The id the manager passes in is ignored.
			AsynchronousTaskManager.StartMainTask(mainTaskName, 
				(id) =>
				{
					if (cbEnd != null)	cbEnd();
				});
		}
		
		public void KillTaskEffect(string mainTaskName)
		{
			AsynchronousTaskManager.KillMainTask(mainTaskName);
		}
		
		//***********************
		//Quick Effect
		//***********************
		public static EffectBase QuickStartEffect(string id, float waitDuration, float fieldDuration, EffectBase.eAmortissement amortissement,
												  float startFieldValue, float endFieldValue, Object data, System.Action<Object,float,float,float> callback,System.Action<Object> endCallback, bool automaticRemoveWhenTermined = false)
		{
			// Quick effects need the hidden object, since only its Update advances them.
			InitIfNecessary();
			// Reusing an id replaces the old effect at once; without this, Dictionary.Add would
			// throw on the duplicate key.
			if (mQuickEffectsDic.ContainsKey(id))	RemoveQuickEffect(id);
			QuickEffect qEff = new QuickEffect(id,waitDuration,fieldDuration,amortissement, startFieldValue, endFieldValue, data, callback, endCallback,automaticRemoveWhenTermined);
			mQuickEffectsList.Add( qEff );
			mQuickEffectsDic.Add(id, qEff);
			return qEff;
		}
		
		/// <summary>
		/// Same as the previous overload but forwards an extra startValue to QuickEffect.
		/// </summary>
		public static EffectBase QuickStartEffect(string id, float waitDuration, float fieldDuration, EffectBase.eAmortissement amortissement,
												  float startFieldValue, float endFieldValue, float startValue, Object data, System.Action<Object,float,float,float> callback,System.Action<Object> endCallback, bool automaticRemoveWhenTermined = false)
		{
			InitIfNecessary();
			if (mQuickEffectsDic.ContainsKey(id))	RemoveQuickEffect(id);
			QuickEffect qEff = new QuickEffect(id,waitDuration, fieldDuration,amortissement, startFieldValue, endFieldValue,startValue, data, callback, endCallback,automaticRemoveWhenTermined);
			mQuickEffectsList.Add( qEff );
			mQuickEffectsDic.Add(id, qEff);
			return qEff;
		}

		/// <summary>
		/// Removes at once, without waiting for Update and without calling Terminate.
		/// </summary>
		public static void RemoveQuickEffect(string id)
		{
			if (!mQuickEffectsDic.ContainsKey(id)) return;
			mQuickEffectsList.Remove( mQuickEffectsDic[id] );
			mQuickEffectsDic.Remove(id);
		}
		
		/// <summary>
		/// Only flags the effect; it leaves both collections on the hidden object's next Update.
		/// Unknown ids are ignored.
		/// </summary>
		public static void KillQuickEffect(string id)
		{
			if (mQuickEffectsDic.ContainsKey(id))
				mQuickEffectsDic[id].mState = EffectBase.eState.AskRemoved;
		}

		/// <summary>
		/// The effect is skipped and dropped from this instance's list on its next Update.
		/// Terminate is not called, so no End frame is sent.
		/// </summary>
		public void KillEffect(EffectBase eff)
		{
			eff.mState = EffectBase.eState.AskRemoved;
		}
		
		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			for (int i = 0; i < mList.Count; i++)
			{
				// Flagged effects are not processed again.
				if (mList[i].mState == EffectBase.eState.AskRemoved) continue;
				mList[i].Process();
			}

			// Removal runs backwards in a separate pass so RemoveAt does not shift indices still
			// to be visited.
			for (int i = mList.Count - 1; i >= 0; i--)
			{
				if (mList[i].mState == EffectBase.eState.AskRemoved) mList.RemoveAt(i);
			}

			// Only the hidden object advances the shared quick effects, so extra EffectsPro
			// instances do not process them twice per frame.
			if (gameObject == mObj)
			{
				for (int i = mQuickEffectsList.Count - 1; i >= 0; i--)
				{
					mQuickEffectsList[i].Process();
					// With the global flag at its default of true, each quick effect that reaches
					// Terminated is dropped in the same frame.
					if (mForceAutomaticRemoveTerminatedQuickEffects || mQuickEffectsList[i].mAutomaticRemoveWhenTermined)
					{
						if (mQuickEffectsList[i].mState == EffectBase.eState.Terminated) mQuickEffectsList[i].mState = EffectBase.eState.AskRemoved;
					}
					if (mQuickEffectsList[i].mState == EffectBase.eState.AskRemoved)
					{
						// Both the dictionary entry and the list entry go, so the id can be
						// reused. The backward loop keeps RemoveAt from skipping entries.
						mQuickEffectsDic.Remove(mQuickEffectsList[i].mId);
						mQuickEffectsList.RemoveAt(i);
					}
				}
			}
		}
		
		List<EffectBase> mList = new List<EffectBase>();
		public static GameObject mObj = null;
		public static Dictionary<string,EffectBase> mQuickEffectsDic = new Dictionary<string,EffectBase>();
		public static List<EffectBase> mQuickEffectsList = new List<EffectBase>();
		/// <summary>
		/// When false, only quick effects created with automaticRemoveWhenTermined are dropped on
		/// termination. The others stay until they are removed or killed.
		/// </summary>
		public static bool mForceAutomaticRemoveTerminatedQuickEffects = true;
		
		/// <summary>
		/// Expects a value in 0..1, since asin and acos are used. Examples: SmoothOut of 0.5 gives
		/// asin(0.5)*2/pi = 1/3; SmoothIn of 1 gives |2(pi/2 - pi)/pi| = 1; SmoothInOut of 0.5
		/// gives |(pi/2 - pi)/pi| = 0.5. Every mode maps 0 to 0 and 1 to 1; any other enum value
		/// returns 0.
		/// </summary>
		public static float ConvertSmoothToLinear(float smoothValue,EffectBase.eAmortissement amortissement)
		{
			switch ( amortissement )
			{
			case EffectBase.eAmortissement.Linear:
				return smoothValue;
				case EffectBase.eAmortissement.SmoothOut:
				return Mathf.Asin( smoothValue ) * 2.0f / Mathf.PI;
			case EffectBase.eAmortissement.SmoothIn:
				return Mathf.Abs( 2 * (Mathf.Acos( smoothValue - 1 ) - Mathf.PI) / Mathf.PI );
			case EffectBase.eAmortissement.SmoothInOut:
				return Mathf.Abs( (Mathf.Acos( 2 * smoothValue - 1 ) - Mathf.PI) / Mathf.PI );
			}
			return 0;
		}
	}
}
