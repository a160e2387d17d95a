/*
 * Jiggles the object along local x after StartVibrations: over duration seconds it completes the
 * requested number of sine cycles of ±0.06 units around its Start position. It then snaps back and
 * zeroes the duration, so the reset happens only once.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{ 
	public class Vibrations : MonoBehaviour
	{

		private float mDuration = 0;
		private float mElapsedTime = 0;
		private int mNbCycles = 0;
		private Vector3 mInitialPosition;
			
		// Use this for initialization
		void Start ()
		{
				mElapsedTime = 0;
				mInitialPosition = transform.localPosition;
		}

		// Update is called once per frame
		void Update ()
		{
			if(mElapsedTime < mDuration)
			{
				float t = mElapsedTime / mDuration;
				transform.localPosition = mInitialPosition + new Vector3(Mathf.Sin(t * Mathf.PI * 2 * mNbCycles) * 60 * 0.001f, 0, 0);
			}
			else if (mDuration > 0)
			{
				transform.localPosition = mInitialPosition;
				mDuration = 0;
			}

			mElapsedTime += Time.deltaTime;
		}

		public void StartVibrations (float duration, int cycles)
		{
			mElapsedTime = 0;
			mNbCycles = cycles;
			mDuration = duration;
		}

	}
}
