using UnityEngine;
using System;

/// <summary>
/// Follows one finger that goes down inside rect (screen pixels). A touch that ends without moving
/// further than TAP_DISTANCE is a tap; otherwise it is a drag. While dragging, onDragOffset gets
/// screenToWorld(previous position) - screenToWorld(current position), both taken with the
/// caller's current state, so adding it to that state keeps the point under the finger under it.
/// The flick velocity is that offset per second, smoothed over the last frames and capped at
/// flickStopThreshold.
/// </summary>
public class DragController
{
    // Fraction of the screen height a finger may move and still make a tap.
    const float TAP_DISTANCE = 0.02f;

    public Rect rect = new Rect(0f, 0f, Screen.width, Screen.height);
    public float flickStopThreshold;

    public Func<Vector3, Vector3> screenToWorld;
    public Action<Vector3> onTap;
    public Action<Vector3> onDragDetected;
    public Action<Vector3> onDragOffset;
    public Action<Vector3> onDragComplete;

    bool enabled = true;
    int fingerId = -1;
    bool dragging;
    Vector2 startPosition;
    Vector2 lastPosition;
    float sampleTime;
    Vector3 velocity;

    public void Update()
    {
        if (!enabled)
            return;

        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            if (fingerId < 0)
            {
                if (touch.phase == TouchPhase.Began && rect.Contains(touch.position))
                {
                    fingerId = touch.fingerId;
                    dragging = false;
                    startPosition = lastPosition = touch.position;
                    sampleTime = 0f;
                    velocity = Vector3.zero;
                }
            }
            else if (touch.fingerId == fingerId)
            {
                Track(touch);
                return;
            }
        }
    }

    void Track(Touch touch)
    {
        bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
        sampleTime += Time.deltaTime;

        if (!dragging && (touch.position - startPosition).magnitude > TAP_DISTANCE * Screen.height)
        {
            dragging = true;
            if (onDragDetected != null)
                onDragDetected(screenToWorld(touch.position));
        }

        if (dragging)
        {
            Vector3 offset = screenToWorld(lastPosition) - screenToWorld(touch.position);
            lastPosition = touch.position;
            if (onDragOffset != null)
                onDragOffset(offset);

            // The release frame usually repeats the last position, so it does not count.
            if (!released && sampleTime > 0f)
            {
                velocity = Vector3.Lerp(velocity, offset / sampleTime, 0.5f);
                sampleTime = 0f;
            }
        }

        if (released)
        {
            bool wasDragging = dragging;
            fingerId = -1;
            dragging = false;

            if (wasDragging)
            {
                if (onDragComplete != null)
                    onDragComplete(screenToWorld(touch.position));
            }
            else if (touch.phase == TouchPhase.Ended && onTap != null)
            {
                onTap(screenToWorld(touch.position));
            }
        }
    }

    public bool IsActive()
    {
        return fingerId >= 0;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool enable)
    {
        enabled = enable;
        if (!enable)
            Clear();
    }

    public Vector3 GetFlickVelocity()
    {
        return Vector3.ClampMagnitude(velocity, flickStopThreshold);
    }

    public void Clear()
    {
        fingerId = -1;
        dragging = false;
        velocity = Vector3.zero;
    }
}
