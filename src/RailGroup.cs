using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A group of rails (the MyPath components below it, whose points run along x) that pull a
/// grounded player onto them.
/// </summary>
public class RailGroup : MonoBehaviour
{
    private static List<RailGroup> groups = new List<RailGroup>();

    private MyPath[] rails;

    void Awake()
    {
        rails = GetComponentsInChildren<MyPath>();
    }

    void OnEnable()
    {
        groups.Add(this);
    }

    void OnDisable()
    {
        groups.Remove(this);
    }

    /// <summary>
    /// When a rail runs under pos.x, gives the nearest rail's point at that x and its dz/dx there.
    /// </summary>
    public static bool GetRail(Vector3 pos, out Vector3 point, out float slope)
    {
        point = Vector3.zero;
        slope = 0.0f;
        float nearest = float.PositiveInfinity;

        foreach (RailGroup group in groups) {
            foreach (MyPath rail in group.rails) {
                Transform xForm = rail.transform;
                for (int i = 0; i + 1 < rail.points.Length; i++) {
                    Vector3 a = xForm.TransformPoint(rail.points[i]);
                    Vector3 b = xForm.TransformPoint(rail.points[i + 1]);
                    if (pos.x < Mathf.Min(a.x, b.x) || pos.x > Mathf.Max(a.x, b.x) || a.x == b.x) {
                        continue;
                    }

                    Vector3 p = Vector3.Lerp(a, b, (pos.x - a.x) / (b.x - a.x));
                    float distance = (p - pos).sqrMagnitude;
                    if (distance < nearest) {
                        nearest = distance;
                        point = p;
                        slope = (b.z - a.z) / (b.x - a.x);
                    }
                }
            }
        }

        return nearest < float.PositiveInfinity;
    }
}
