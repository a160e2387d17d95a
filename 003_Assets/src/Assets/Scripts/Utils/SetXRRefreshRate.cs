/*
 * Matches the physics timestep to the headset's display refresh rate once a display subsystem
 * reports a nonzero rate, polling once per frame until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class SetXRRefreshRate : MonoBehaviour
{
    IEnumerator SetRefreshRate()
    {
        float refreshRate = 0f;
        List<XRDisplaySubsystem> xrSystem = new List<XRDisplaySubsystem>();

        while (refreshRate == 0f)
        {
            yield return null;
            SubsystemManager.GetSubsystems(xrSystem);
            if (xrSystem.Count > 0)
            {
                xrSystem[0].TryGetDisplayRefreshRate(out refreshRate);
            }
        }

        // For example, a 90 Hz display gives a fixedDeltaTime of about 0.0111 s, one physics step
        // per displayed frame.
        Time.fixedDeltaTime = 1f / refreshRate;
    }

    private void Start()
    {
        StartCoroutine(SetRefreshRate());
    }
}
