/*
 * Blends the shared CameraController's field of view and follow settings toward this zone's public
 * values when any collider enters the trigger, and back toward the settings captured at Start when
 * one leaves. Each enter or exit copies the controller's live values into the cur_ fields and
 * restarts blendLerp at 0. Update then lerps every setting from that snapshot to the chosen target
 * each frame until blendLerp has reached 1. Because the snapshot is taken from the live
 * controller, a blend interrupted halfway carries on from where the camera is, with no jump.
 */
using UnityEngine;

public class CameraZoneModifier : MonoBehaviour 
{
	/// <summary>
	/// Seconds for a full blend, since Update advances blendLerp by deltaTime divided by this
	/// value; 1 takes about 60 frames at 60 fps, and 0.5 about 30.
	/// </summary>
	public float blendRate = 1.0f;
	public float fov = 20.0f;
	public float offsetX = 7.5f;
	public float offsetY = 7.5f;
	public float baseZ = 0.0f;
	public float zFollowRatio = 0.0f;
	public float yBlendRate = 0.25f;
	public float clampY = 5.0f;
	public float clampYMax = 20.0f;

	/// <summary>
	/// Exit targets, read once in Start, so leaving blends back to the controller's state at scene
	/// start rather than to whatever it held before entering.
	/// </summary>
	private float def_fov = 20.0f;
	private float def_offsetX;
	private float def_offsetY;
	private float def_baseZ;
	private float def_zFollowRatio;
	private float def_yBlendRate;
	private float def_clampY;
	private float def_clampYMax;

	/// <summary>
	/// Starting point of the current blend, taken on each enter or exit.
	/// </summary>
	private float cur_fov = 20.0f;
	private float cur_offsetX;
	private float cur_offsetY;
	private float cur_baseZ;
	private float cur_zFollowRatio;
	private float cur_yBlendRate;
	private float cur_clampY;
	private float cur_clampYMax;

	float blendLerp = 0.0f;
	bool blending;
	bool blendIn = true;

	void StoreInitialCameraSettings()
	{
		def_fov = CameraController.instance.cam.fieldOfView;
		def_offsetX = CameraController.instance.offsetX;
		def_offsetY = CameraController.instance.offsetY;
		def_baseZ = CameraController.instance.baseZ;
		def_zFollowRatio = CameraController.instance.zFollowRatio;
		def_yBlendRate = CameraController.instance.yBlendRate;
		def_clampY = CameraController.instance.clampY;
		def_clampYMax = CameraController.instance.clampYMax;
	}

	// Use this for initialization
	void Start () 
	{
		StoreInitialCameraSettings();
	}

	void SetCurrentValues()
	{
		cur_fov = CameraController.instance.cam.fieldOfView;
		cur_offsetX = CameraController.instance.offsetX;
		cur_offsetY = CameraController.instance.offsetY;
		cur_baseZ = CameraController.instance.baseZ;
		cur_zFollowRatio = CameraController.instance.zFollowRatio;	
		cur_yBlendRate = CameraController.instance.yBlendRate;
		cur_clampY = CameraController.instance.clampY;
		cur_clampYMax = CameraController.instance.clampYMax;
	} 

	/// <summary>
	/// There is no tag or layer check, so any collider entering starts the blend in.
	/// </summary>
	void OnTriggerEnter( Collider other)
	{
		blendLerp = 0.0f;
		blending = true;
		blendIn = true;
		SetCurrentValues();
	}

	void OnTriggerExit( Collider other)
	{
		blendLerp = 0.0f;
		blending = true;
		blendIn = false;
		SetCurrentValues();
	}

	// Update is called once per frame
	void Update () 
	{
		if (blending)
		{
			
			if (blendIn)
			{
				CameraController.instance.cam.fieldOfView = Mathf.Lerp(cur_fov, fov, blendLerp);
				
				CameraController.instance.offsetX = Mathf.Lerp(cur_offsetX, offsetX, blendLerp);
				CameraController.instance.offsetY = Mathf.Lerp(cur_offsetY, offsetY, blendLerp);
				CameraController.instance.baseZ = Mathf.Lerp(cur_baseZ, baseZ, blendLerp);
				CameraController.instance.zFollowRatio = Mathf.Lerp(cur_zFollowRatio, zFollowRatio, blendLerp);
				CameraController.instance.yBlendRate = Mathf.Lerp(cur_yBlendRate, yBlendRate,  blendLerp);
				CameraController.instance.clampY = Mathf.Lerp(cur_clampY, clampY,  blendLerp);
				CameraController.instance.clampYMax =Mathf.Lerp(cur_clampYMax, clampYMax,  blendLerp);
			}
			else
			{
				CameraController.instance.cam.fieldOfView = Mathf.Lerp(cur_fov, def_fov, blendLerp);
				CameraController.instance.offsetX = Mathf.Lerp(cur_offsetX, def_offsetX, blendLerp);
				CameraController.instance.offsetY = Mathf.Lerp(cur_offsetY, def_offsetY, blendLerp);
				CameraController.instance.baseZ = Mathf.Lerp(cur_baseZ, def_baseZ, blendLerp);
				CameraController.instance.zFollowRatio = Mathf.Lerp(cur_zFollowRatio, def_zFollowRatio, blendLerp);	
				CameraController.instance.yBlendRate = Mathf.Lerp(cur_yBlendRate, def_yBlendRate,  blendLerp);
				CameraController.instance.clampY = Mathf.Lerp(cur_clampY, def_clampY,  blendLerp);
				CameraController.instance.clampYMax =Mathf.Lerp(cur_clampYMax, def_clampYMax,  blendLerp);
			}
			if (blendLerp >= 1.0f)
			{
				// This frame applied exactly 1, the target.
				blending = false;
			}
			// The value is clamped to 1 so the last frame lands exactly on the target values. The
			// stop check above runs before this line, so blending ends one frame after the clamp.
			blendLerp = Mathf.Min(blendLerp + Time.deltaTime * (1.0f/blendRate), 1.0f);
		}
	
	}
}
