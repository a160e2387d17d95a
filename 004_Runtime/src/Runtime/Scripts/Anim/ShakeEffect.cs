/*
 * Shakes a UI object after Shake() is called: for duration seconds it sits at its Start position
 * plus sin(t·speed)·amplitude, then is put back exactly and goes idle. Play and Stop only scale
 * how fast t advances, so Stop during a shake freezes it at its current offset.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{ 
	public class ShakeEffect : GenericObjectAnim
	{
		public float duration = 0.5f;
		public float speed = 14.0f * 5.0f;
		public Vector2 amplitude = new Vector2 (5, 0);

		protected float internalSpeedFactor = 1;

		bool mRunning = false;
		float mElapsedTime = 0;

		Vector2 mInitialPos;

		void Start ()
		{
			mInitialPos = UITools.GetPosition (this.gameObject);
		}

		void Update ()
		{
			if (mRunning == false)
				return;

			if (mElapsedTime < duration) {
				Vector2 pos = new Vector2 (Mathf.Sin (mElapsedTime * speed) * amplitude.x, Mathf.Sin (mElapsedTime * speed) * amplitude.y);
				UITools.SetPosition(this.gameObject, mInitialPos + pos);
			}else{
				UITools.SetPosition(this.gameObject, mInitialPos);
				mRunning = false;
			}

			mElapsedTime += Time.deltaTime * internalSpeedFactor;
		}

		public void Shake ()
		{
			mElapsedTime = 0;
			mRunning = true;
		}

		public override void Play ()
		{
			internalSpeedFactor = 1;
		}

		public override void Stop ()
		{
			internalSpeedFactor = 0;
		}
	}
}
