using System.Collections.Generic;
using UnityEngine;

// A path along the track: its points and how many there are.
public struct PathInfo
{
    public List<Vector3> m_PointPath;
    /// <summary>
    /// Kept apart from the list; nothing in this struct keeps it equal to m_PointPath.Count.
    /// </summary>
    public int m_Count;
}
