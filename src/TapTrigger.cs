using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An object on layer 12 that reacts when the player taps it on screen.
/// </summary>
public class TapTrigger : MonoBehaviour
{
    public UnityEvent onTap = new UnityEvent();

    public void OnTap()
    {
        onTap.Invoke();
    }
}
