/*
 * Sways a transform's local position around where it sat at Start, one cosine per axis: each frame
 * it writes start + cos(t·cosfactor + cosoffset)·factor. Play and Stop only set how fast t
 * advances, so a stopped object holds its current offset instead of returning.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{ 
	public class Flotement3D : GenericObjectAnim
	{
		public Vector3 factor = Vector3.one;
		public Vector3 cosfactor = Vector3.one;
		public Vector3 cosoffset = Vector3.zero;

		protected float internalSpeedFactor = 1;

		private Vector3 mInitialPosition;
		private Vector3 mDesiredPosition;

		private float mElapsedTime;

		// Use this for initialization
		void Start ()
		{
				mElapsedTime = 0.0f;
				mInitialPosition = transform.localPosition;

				if (playOnAwake)
				Play ();
				else
				Stop ();
		}

		// Update is called once per frame
		void Update ()
		{
			Vector3 speed = Vector2.zero;
				// With t = 0 and no offset, cos gives 1, so the object begins shifted by factor.
				speed.x = Mathf.Cos (mElapsedTime * cosfactor.x + cosoffset.x) * factor.x;
				speed.y = Mathf.Cos (mElapsedTime * cosfactor.y + cosoffset.y) * factor.y;
				speed.z = Mathf.Cos (mElapsedTime * cosfactor.z + cosoffset.z) * factor.z;

				mDesiredPosition = mInitialPosition + speed;

				transform.localPosition = mDesiredPosition;

				mElapsedTime += Time.deltaTime * internalSpeedFactor;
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
