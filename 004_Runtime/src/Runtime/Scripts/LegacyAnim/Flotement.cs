/*
 * Drifts a UI element around its starting anchored position in a fixed Lissajous-like loop: x
 * swings ±3 at 2 rad/s, y swings ±3 at 3 rad/s with a 22.5° phase lead. There are no settings and
 * no way to stop it.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{ 
	public class Flotement : MonoBehaviour
	{
		private Vector2 mInitialPosition;
		private Vector2 mDesiredPosition;
		private Vector2 mDesiredScale;

		private float mElapsedTime;

		// Use this for initialization
		void Start ()
		{
				mElapsedTime = 0.0f;
				mInitialPosition = GetComponent<RectTransform> ().anchoredPosition;
		}

		// Update is called once per frame
		void Update ()
		{
				Vector2 speed = Vector2.zero;
				speed.x = Mathf.Cos (mElapsedTime * 2f) * 3f;
				speed.y = Mathf.Cos (mElapsedTime * 3f + 22.5f * Mathf.Deg2Rad) * 3f;

				RectTransform rt = GetComponent<RectTransform> ();
				mDesiredPosition = mInitialPosition + speed;
				rt.anchoredPosition = mDesiredPosition;

				mElapsedTime += Time.deltaTime;
		}
	}
}
