/*
 * Bobs a UI object sideways from the position recorded by Reset and back, in repeating half-sine
 * arcs of pixelsAmplitudes; invert flips the side.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{ 
	public class AnimFlecheAide : MonoBehaviour
	{

		public float speed = 1;
		public float pixelsAmplitudes = 10;
		public bool invert = false;

		private Vector2 mPosAtStart;

		float mElapsedTime;

		// Use this for initialization
		void Start ()
		{
				Reset ();
		}

		public void Reset ()
		{
				mPosAtStart = UITools.GetPosition(this.gameObject);
		}
		
		// Update is called once per frame
		void Update ()
		{
				// The % π wrap keeps the angle in [0, π), so sin stays at or above 0; with speed 1
				// each arc lasts one second.
				float desiredx = Mathf.Sin (mElapsedTime * Mathf.PI * speed % Mathf.PI) ;
				Vector2 desiredPos = mPosAtStart + new Vector2 ((invert? -1 : 1) * desiredx * pixelsAmplitudes, 0);
				UITools.SetPosition(this.gameObject, desiredPos);

				mElapsedTime += Time.deltaTime;
		}
	}
}
