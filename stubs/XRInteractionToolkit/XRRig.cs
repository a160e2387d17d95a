// Stand-in for the XR Interaction Toolkit's XRRig: the rig object carrying the tracked camera, turned and moved by locomotion.
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRRig : MonoBehaviour
    {
        [SerializeField]
        GameObject m_RigBaseGameObject;
        [SerializeField]
        GameObject m_CameraGameObject;

        public GameObject rig => m_RigBaseGameObject ? m_RigBaseGameObject : gameObject;

        public float cameraInRigSpaceHeight => rig.transform.InverseTransformPoint(m_CameraGameObject.transform.position).y;

        public bool MatchRigUp(Vector3 destinationUp)
        {
            Vector3 up = rig.transform.up;
            if ((up - destinationUp).sqrMagnitude < 1e-10f)
                return true;
            rig.transform.rotation = Quaternion.AngleAxis(Vector3.Angle(up, destinationUp), Vector3.Cross(up, destinationUp)) * rig.transform.rotation;
            return true;
        }

        // The rig turns about the camera so that the camera's forward, on the floor, is the destination's.
        public bool MatchRigUpCameraForward(Vector3 destinationUp, Vector3 destinationForward)
        {
            if (!MatchRigUp(destinationUp))
                return false;
            Vector3 forward = m_CameraGameObject.transform.forward;
            forward -= destinationUp.normalized * Vector3.Dot(forward, destinationUp.normalized);
            float angle = Vector3.Angle(forward, destinationForward) * Mathf.Sign(Vector3.Dot(Vector3.Cross(forward, destinationForward), destinationUp));
            Quaternion turn = Quaternion.AngleAxis(angle, destinationUp);
            Vector3 pivot = m_CameraGameObject.transform.position;
            rig.transform.position = pivot + turn * (rig.transform.position - pivot);
            rig.transform.rotation = turn * rig.transform.rotation;
            return true;
        }

        public bool MoveCameraToWorldLocation(Vector3 desiredWorldLocation)
        {
            if (m_CameraGameObject == null)
                return false;
            rig.transform.position += desiredWorldLocation - m_CameraGameObject.transform.position;
            return true;
        }
    }
}
