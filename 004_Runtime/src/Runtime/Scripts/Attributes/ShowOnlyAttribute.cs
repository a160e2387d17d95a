/*
 * An empty PropertyAttribute used to tag serialized fields.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
	public class ShowOnlyAttribute : PropertyAttribute
	{

	}
}
