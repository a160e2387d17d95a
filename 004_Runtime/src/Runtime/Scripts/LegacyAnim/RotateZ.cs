using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{ 
	public class RotateZ : MonoBehaviour
	{

		public float AngPerSecond = 12;

		// Use this for initialization
		void Start ()
		{

		}

		// Update is called once per frame
		void Update ()
		{
				transform.Rotate (0, 0, AngPerSecond * Time.deltaTime);
		}
	}
}
