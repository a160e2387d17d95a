/*
 * Teleportation provider that wraps each teleport in a camera fade. When a valid request is
 * pending and locomotion can begin, it fades to black over half the configured duration. While the
 * screen is black it moves the XR rig and ends locomotion, then fades back in over the other half.
 * The fade script comes from the main camera at Start, and the end of locomotion is broadcast
 * through QuarevoSDKEventsManager.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace Quarevo.SDK
{
    public class QuarevoTeleportationProvider : TeleportationProvider
    {
        private CameraFadeScript m_fadeScript;

        /// <summary>
        /// Total fade time, split evenly: a value of 1 gives 0.5 seconds to black and 0.5 seconds
        /// back.
        /// </summary>
        [SerializeField]
        private float m_teleportationFadeDuration;

        private void Start()
        {
            if (Camera.main != null)
            {
                m_fadeScript = Camera.main.GetComponent<CameraFadeScript>();
                if (m_fadeScript != null)
                {
                    // The end event is subscribed only when the fade script exists. This matches
                    // Update, which ignores every request while m_fadeScript is null.
                    endLocomotion += OnEndLocomotion;
                }
                else
                {
                    Debug.LogError("Fade script not found on main camera");
                }
            }
            else
            {
                Debug.LogError("Main camera not found");
            }
        }

        private void OnDestroy()
        {
            if (Camera.main != null)
            {
                if (Camera.main.GetComponent<CameraFadeScript>() != null)
                {
                    endLocomotion -= OnEndLocomotion;
                }
                else
                {
                    Debug.LogError("Fade script not found on main camera");
                }
            }
        }

        private void OnEndLocomotion(LocomotionSystem pSystem)
        {
            QuarevoSDKEventsManager.current.TriggerQuarevoEvent(Constants.C_EVENT_END_TELEPORT);
        }

        protected override void Update()
        {
            if (!validRequest || m_fadeScript == null || !BeginLocomotion())
                return;
            // Teleport runs as the fade-in callback, so the rig moves only once the half duration
            // has elapsed.
            m_fadeScript.FadeInCallback(m_teleportationFadeDuration * 0.5f, Teleport);
        }

        private void Teleport()
        {
            XRRig rig = system.xrRig;

            if (rig != null)
            {
                // Reset rig position using current teleport request data.
                switch (currentRequest.matchOrientation)
                {
                    case MatchOrientation.WorldSpaceUp:
                        rig.MatchRigUp(Vector3.up);
                        break;
                    case MatchOrientation.TargetUp:
                        rig.MatchRigUp(currentRequest.destinationRotation * Vector3.up);
                        break;
                    case MatchOrientation.TargetUpAndForward:
                        rig.MatchRigUpCameraForward(currentRequest.destinationRotation * Vector3.up, currentRequest.destinationRotation * Vector3.forward);
                        break;
                    case MatchOrientation.None:
                        break;
                }
                // The camera is placed above the destination by its height in rig space, along the
                // rig's up axis. For a height of 1.6 and an up of (0,1,0), a destination of
                // (2,0,3) puts the camera at (2,1.6,3).
                Vector3 cameraOffsetInWorldSpace = rig.rig.transform.up * rig.cameraInRigSpaceHeight;
                Vector3 newWorldSpaceCameraPosition = currentRequest.destinationPosition + cameraOffsetInWorldSpace;
                rig.MoveCameraToWorldLocation(newWorldSpaceCameraPosition);
            }
            
            EndLocomotion();
            
            // Clearing the request after EndLocomotion keeps Update from starting the same
            // teleport again.
            validRequest = false;
            // FadeOut clears the fade script's fading flag once its duration has passed, and only
            // then can the next FadeIn play.
            m_fadeScript.FadeOut(m_teleportationFadeDuration * 0.5f);
        }
    }
}
