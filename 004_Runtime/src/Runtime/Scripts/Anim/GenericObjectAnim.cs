/*
 * Base for animation components: subclasses implement Play and Stop and read playOnAwake.
 */
using UnityEngine;
	
namespace Torbebex.Falcon.RUNTIME
{ 
	abstract public class GenericObjectAnim : MonoBehaviour
	{

		public bool playOnAwake = true;

		abstract public void Play ();

		abstract public void Stop ();
	}
}
