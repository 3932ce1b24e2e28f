/*
 * Turns keyboard, accelerometer and touch input into static steering and action queries, based on
 * the steering mode in GameSettings. In Buttons and Swipe modes the left half of the screen steers
 * and the right half takes actions. Update must run every frame in those modes to move the shared
 * joyLast value, which GetDirection then returns. In other modes GetDirection reads the Horizontal
 * axis or the accelerometer directly. inputDisabled blocks the direction and action queries but
 * not Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerInput : ScriptableObject {

    static private float accelerometerSensitivity = 6.0f;
    static private float accelerometerAgression = 0.5f;

    /// <summary>
    /// fingerId of the touch currently steering in Swipe mode, or -1 when there is none.
    /// </summary>
    private static int joyFingerId = -1;
    static private float joyGravity = 3.0f;

    static private float JOY_SIZE = 2.5f;
    static private float JOY_X = -0.5f; // -x so that some dead zone
    static private float JOY_Y = 0.8660254f; // sqrt(3)/2
    /// <summary>
    /// joyOrigin is the projected position that maps to zero deflection; joyLast is the current
    /// steering value, kept within -1 to 1.
    /// </summary>
    static private float joyOrigin = 0;
    static private float joyLast = 0;

    public static float GetDirection()
    {
        if (inputDisabled)
            return 0.0f;

        var steeringControl = GameSettings.GetSteeringControl();

        // These modes compute joyLast in Update, so this returns whatever the last Update left
        // there.
        if (steeringControl == GameSettings.SteeringControl.Buttons || steeringControl == GameSettings.SteeringControl.Swipe) {
            return joyLast;
        }

        float direction = Input.GetAxis("Horizontal");
        Vector3 accelerometer = Input.acceleration;
        // A nonzero accelerometer reading overrides the keyboard axis.
        if (accelerometer.x != 0) {
            direction = Mathf.Clamp(-Input.acceleration.x * accelerometerSensitivity, -1, 1);
            // Tilt example: an acceleration.x of -0.1 gives 0.6, its cube is 0.216, and the 0.5
            // lerp yields 0.408, which softens small tilts.
            direction = Mathf.Lerp(direction, direction * direction * direction, accelerometerAgression);
        }

        return direction;
    }

    static private bool CheckForTapTrigger(Vector2 screenPos)
    {
        Vector3 normPos = new Vector3(screenPos.x / Screen.width, screenPos.y / Screen.height, 0);
        var ray = Camera.main.ViewportPointToRay(normPos);
        var hit = new RaycastHit();

        bool isTap = Physics.Raycast(ray, out hit, 400.0f, (1 << 12));
        if (isTap && hit.transform) {
            var trigger = hit.transform.GetComponent<TapTrigger>();
            if (trigger) {
                trigger.OnTap();
            }

            return true;
        }

        return false;
    }

    static private bool CheckForBoostButton(Vector2 screenPos)
    {
        if (!BoostController.instance.button.IsActive())
            return false;

        // Scaled from an 800-pixel-wide layout: at 1600 wide, s is 2, giving a 180-pixel square 54
        // pixels from the right edge, centred vertically.
        var s = Screen.width / 800.0f;

        var r = 90.0f * s;
        var m = 27.0f * s;

        var boostRect = new Rect(Screen.width - m - r, (Screen.height - r) * 0.5f, r, r);

        return boostRect.Contains(screenPos);
    }

    public static bool GetAction()
    {
        if (inputDisabled)
            return false;

		var steeringControl = GameSettings.GetSteeringControl();

		bool separateSteering = (steeringControl == GameSettings.SteeringControl.Buttons || steeringControl == GameSettings.SteeringControl.Swipe);

        // The first right-side touch that began this frame decides the result; a touch on the
        // boost button fires the boost and is not reported as an action.
        foreach (Touch touch in Input.touches) {
            // In these modes left-half touches are steering, so they never count as actions.
            if (separateSteering && touch.position.x < Screen.width * 0.5f)
                continue;

            if (touch.phase == TouchPhase.Began) {
                if (CheckForBoostButton(touch.position)) {
                    BoostController.instance.ActivateBoost();
                    return false;
                } else {
                    return true;
                }
            }
        }
            
        // Keyboard or controller fallback when no qualifying touch began.
        return Input.GetButtonDown("Jump");
    }

    public static bool GetActionHeld()
    {
        if (inputDisabled)
            return false;

        var steeringControl = GameSettings.GetSteeringControl();

        bool separateSteering = (steeringControl == GameSettings.SteeringControl.Buttons || steeringControl == GameSettings.SteeringControl.Swipe);

        foreach (Touch touch in Input.touches) {
            if (separateSteering && touch.position.x < Screen.width * 0.5f)
                continue;

            // Any right-side finger that is moving or resting counts as held; a touch in its Began
            // or Ended frame does not.
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
                return true;
            }
        }

        return Input.GetButton("Jump");
    }

    /// <summary>
    /// A ScriptableObject gets no Update messages, so some caller has to invoke this every frame.
    /// </summary>
    public static void Update()
    {
        var steeringControl = GameSettings.GetSteeringControl();

        if (steeringControl == GameSettings.SteeringControl.Buttons) {
            UpdateSteeringButtons();
        } else if (steeringControl == GameSettings.SteeringControl.Swipe) {
            UpdateSteeringSwipe();
        }
    }

    static private void UpdateSteeringButtons()
    {
        bool leftPressed = false;
        bool rightPressed = false;

        var buttonPos = SteeringButtons.instance.transform.position;
        var buttonPos2 = new Vector2(buttonPos.x, buttonPos.y);

        // A unit vector; comparing a touch's dot product with that of the button centre splits the
        // bottom-left quarter along a slanted line through the centre.
        var buttonDir = new Vector2(0.58778524f, -0.809017f);
        var buttonConstant = Vector2.Dot(buttonDir, buttonPos2);

        for (int idx = 0, num = Input.touches.Length; idx < num; idx++) {
            var phase = Input.touches[idx].phase;
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) {
                continue;
            }

            var pos = Input.touches[idx].position;
            // Only touches in the bottom-left quarter of the screen are counted; ended and
            // cancelled touches were already skipped above.
            if (pos.x < Screen.width * 0.5f && pos.y < Screen.height * 0.5f) {
                if (Vector2.Dot(buttonDir, pos) < buttonConstant) {
                    leftPressed = true;
                } else {
                    rightPressed = true;
                }
            }
        }

        // Steering moves at 3 units per second toward the pressed side, twice as fast when
        // reversing: at joyLast -0.5 with left pressed at 60 fps, the 0.05 step doubles to 0.1,
        // giving -0.4.
        float gravity = 3 * Time.deltaTime;

        if (leftPressed && !rightPressed == true) {
            if (joyLast < 0) {
                gravity *= 2;
            }

            joyLast = Mathf.Min(1, joyLast + gravity);
        } else if (!leftPressed && rightPressed == true) {
            if (joyLast > 0) {
                gravity *= 2;
            }

            joyLast = Mathf.Max(-1, joyLast - gravity);
        } else if (joyLast > 0) {
            // With both buttons or neither pressed, joyLast decays toward zero at the base rate
            // without crossing it.
            joyLast -= Mathf.Min(joyLast, gravity);
        } else {
            joyLast -= Mathf.Max(joyLast, -gravity);
        }
    }

    static private void UpdateSteeringSwipe()
    {
        // Full deflection needs a projected move of 1: with a known dpi that is 0.4 inch at 2.5
        // units per inch, otherwise a quarter of the screen height.
        float joyScale = QualityManager.dpi != 0.0f ? JOY_SIZE / QualityManager.dpi : 4.0f / Screen.height;
        // joyDir is joyScale times a unit vector pointing up and slightly left, so a dot product
        // turns a pixel position into joystick units along that slant.
        Vector2 joyDir = new Vector2(JOY_X * joyScale, JOY_Y * joyScale);

        int numTouches = Input.touches.Length;

        if (joyFingerId != -1) {
            for (int idx = 0; idx < numTouches; ++idx) {
                int fingerId = Input.touches[idx].fingerId;
                if (fingerId != joyFingerId) {
                    continue;
                }

                TouchPhase phase = Input.touches[idx].phase;
                Vector2 pos = Input.touches[idx].position;

                // Moving into the right half or lifting the finger releases the stick; the loop
                // below may pick up a new finger in the same frame.
                if (pos.x > Screen.width * 0.5f || phase == TouchPhase.Ended || phase == TouchPhase.Canceled) {
                    joyFingerId = -1;
                    break;
                } else if (phase == TouchPhase.Moved) {
                    var cPos = Vector2.Dot(joyDir, pos);
                    float d = cPos - joyOrigin;
                    // The origin is dragged along once the finger goes past full deflection: with
                    // origin 0, a projection of 1.5 gives joyLast 1 and origin 0.5, so moving back
                    // to 1.0 gives 0.5 at once.
                    joyLast = Mathf.Clamp(d, -1, 1);
                    joyOrigin = cPos - joyLast;
                }

                // A resting tracked finger keeps its last value, with no decay.
                return;
            }

            // The tracked finger is no longer among the current touches.
            joyFingerId = -1;
        }

        for (int idx = 0; idx < numTouches; ++idx) {
            TouchPhase phase = Input.touches[idx].phase;
            Vector2 pos = Input.touches[idx].position;

            // When several touches qualify, the last one in the array becomes the steering finger,
            // and its position becomes the new zero point.
            if (phase != TouchPhase.Ended && phase != TouchPhase.Canceled && pos.x < Screen.width * 0.5f) {
                joyFingerId = Input.touches[idx].fingerId;
                joyOrigin = Vector2.Dot(joyDir, pos);
            }
        }

        // With no steering finger, joyLast decays toward zero at 3 per second without
        // overshooting.
        if (joyFingerId == -1) {
            float gravity = joyGravity * Time.deltaTime;

            if (joyLast > 0) {
                joyLast -= Mathf.Min(joyLast, gravity);
            } else {
                joyLast -= Mathf.Max(joyLast, -gravity);
            }
        }
    }

    /// <summary>
    /// Checked only by GetDirection, GetAction and GetActionHeld.
    /// </summary>
    static public bool inputDisabled = false;
}
