using UnityEngine;

/// <summary>
/// Helper arc from a start (this object by default) to an end, showing the player where to go.
/// </summary>
public class ArcLine : MonoBehaviour
{
    [SerializeField]
    private int m_Segments = 20;
    [SerializeField]
    private float m_Height = 0.3f;

    private Transform m_Start;

    public bool showArc { get; set; }
    public Transform end { get; set; }

    /// <summary>
    /// The points of the arc, empty when it is hidden.
    /// </summary>
    public Vector3[] points { get; private set; } = new Vector3[0];

    public void SetArcStart(Transform pStart)
    {
        m_Start = pStart;
    }

    public void SetArcEnd(Transform pEnd)
    {
        end = pEnd;
    }

    private void LateUpdate()
    {
        if (!showArc || !end)
        {
            points = new Vector3[0];
            return;
        }
        Vector3 lStart = (m_Start ? m_Start : transform).position;
        points = new Vector3[m_Segments + 1];
        for (int i = 0; i <= m_Segments; i++)
        {
            float t = (float)i / m_Segments;
            points[i] = Vector3.Lerp(lStart, end.position, t) + Vector3.up * (4f * m_Height * t * (1f - t));
        }
    }
}
