using UnityEngine;

/// <summary>
/// The level camera: follows the player offsetX ahead and offsetY above, blending its height toward
/// that at yBlendRate per frame within clampY..clampYMax, and takes baseZ plus the player's z times
/// zFollowRatio. CameraZoneModifier blends these settings.
/// </summary>
public class CameraController : MonoBehaviour
{
    public enum Aspect { FourThree, SixteenNine, SixteenTen, ThreeTwo }

    public static CameraController instance;

    public Camera cam;

    public float offsetX = 7.5f;
    public float offsetY = 7.5f;
    public float baseZ = 0.0f;
    public float zFollowRatio = 0.0f;
    public float yBlendRate = 0.25f;
    public float clampY = 5.0f;
    public float clampYMax = 20.0f;

    public Aspect currentAspect;

    private Transform xForm;
    private float cameraY;

    private float shakeTime;
    private float shakeDuration;
    private float shakeIntensity;

    void Awake()
    {
        instance = this;
        xForm = transform;
        cam = GetComponent<Camera>();

        // The nearest of the four supported ratios, e.g. 1280x800 gives 8:5, that is 16:10.
        Vector2 ratio = AspectRatio.GetCurrentAspectRatio();
        float r = ratio.x / ratio.y;
        float[] ratios = { 4f / 3f, 16f / 9f, 16f / 10f, 3f / 2f };
        for (int i = 1; i < ratios.Length; i++) {
            if (Mathf.Abs(r - ratios[i]) < Mathf.Abs(r - ratios[(int)currentAspect])) {
                currentAspect = (Aspect)i;
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        cameraY = TargetY();
        Follow();
    }

    float TargetY()
    {
        return Mathf.Clamp(FlatPlayerController.instance.transform.position.y + offsetY, clampY, clampYMax);
    }

    public void Shake(float duration, float intensity)
    {
        shakeTime = duration;
        shakeDuration = duration;
        shakeIntensity = intensity;
    }

    void LateUpdate()
    {
        cameraY = Mathf.Lerp(cameraY, TargetY(), yBlendRate);
        Follow();
    }

    void Follow()
    {
        Vector3 player = FlatPlayerController.instance.transform.position;
        Vector3 pos = new Vector3(player.x + offsetX, cameraY, baseZ + player.z * zFollowRatio);

        if (shakeTime > 0.0f) {
            // The shake dies away linearly over its duration.
            float amount = shakeIntensity * shakeTime / shakeDuration;
            pos.x += Random.Range(-amount, amount);
            pos.y += Random.Range(-amount, amount);
            shakeTime -= Time.deltaTime;
        }

        xForm.position = pos;
    }
}
