using UnityEngine;

/// <summary>
/// A landing spot that steers a jumping player's z so they land within its x/z area.
/// </summary>
public class JumpMagnet : MonoBehaviour
{
    public Vector2 xzArea;

    private static SortedComponentList<JumpMagnet> magnets = new SortedComponentList<JumpMagnet>(0);

    void OnEnable()
    {
        magnets.Add(this);
    }

    void OnDisable()
    {
        magnets.Remove(this);
    }

    // The active magnets ahead of x, nearest first.
    public static JumpMagnet[] GetMagnets(float x)
    {
        return magnets.RangeQuery(x, float.PositiveInfinity).ToArray();
    }
}
