// Replacement of GoKit's GoSpline (a path through nodes, drawn with gizmos), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

public class GoSpline
{
    readonly List<Vector3> m_Nodes;
    readonly bool m_StraightLines;

    public GoSpline(List<Vector3> nodes, bool useStraightLines = false)
    {
        m_Nodes = nodes;
        m_StraightLines = useStraightLines;
    }

    // Point at t in [0, 1]: each segment between two nodes takes an equal share of t.
    Vector3 GetPoint(float t)
    {
        int last = m_Nodes.Count - 1;
        int i = System.Math.Min((int)(t * last), last - 1);
        float u = t * last - i;
        Vector3 p1 = m_Nodes[i], p2 = m_Nodes[i + 1];
        Vector3 p0 = i > 0 ? m_Nodes[i - 1] : 2f * p1 - p2;
        Vector3 p3 = i + 2 <= last ? m_Nodes[i + 2] : 2f * p2 - p1;
        // Catmull-Rom through p1 and p2.
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
            + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }

    public void drawGizmos(float resolution)
    {
        if (m_Nodes.Count < 2) return;
        if (m_StraightLines)
        {
            for (int i = 1; i < m_Nodes.Count; i++) Gizmos.DrawLine(m_Nodes[i - 1], m_Nodes[i]);
            return;
        }
        int steps = Mathf.Max(1, (int)resolution);
        Vector3 previous = m_Nodes[0];
        for (int i = 1; i <= steps; i++)
        {
            Vector3 point = GetPoint((float)i / steps);
            Gizmos.DrawLine(previous, point);
            previous = point;
        }
    }
}
