using UnityEngine;
using System;

/// <summary>
/// Raises onVisibilityChanged when the renderer on this object becomes visible or invisible.
/// </summary>
public class VisibilityEvent : MonoBehaviour
{
    public Action<bool> onVisibilityChanged;

    void OnBecameVisible()
    {
        if (onVisibilityChanged != null) {
            onVisibilityChanged(true);
        }
    }

    void OnBecameInvisible()
    {
        if (onVisibilityChanged != null) {
            onVisibilityChanged(false);
        }
    }
}
