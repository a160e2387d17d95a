/*
 * Ninja target that adds nothing of its own yet: its peek and dispose hooks only call the base
 * versions.
 */
using UnityEngine;

public class ChickenTarget : NinjaTarget
{
	public override void TargetPeek()
	{
		base.TargetPeek();


	}
	

	public override void TargetDispose()
	{
		base.TargetDispose();

	}
}
