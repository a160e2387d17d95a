using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{ 
	public class RotateXYZ : MonoBehaviour
	{

		public Vector3 AngPerSecond = new Vector3 (12, 0, 0);

		public Space space;

		// Use this for initialization
		void Start ()
		{

		}

		// Update is called once per frame
		void Update ()
		{

				transform.Rotate (AngPerSecond.x * Time.deltaTime, AngPerSecond.y * Time.deltaTime , AngPerSecond.z * Time.deltaTime, space);
		}
	}
}
