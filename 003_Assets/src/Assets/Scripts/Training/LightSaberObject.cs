/*
 * While grabbed, stretches the object's z scale to the current action value and holds x and y at
 * 0.3.
 */
using Quarevo.SDK;
using UnityEngine;

public class LightSaberObject : ObjectBaseScript
{
    protected override void Update()
    {
        base.Update();

        if (IsGrabbed)
        {
            transform.localScale = new Vector3(0.3f, 0.3f, CurrentActionValue);
        }
    }
}
