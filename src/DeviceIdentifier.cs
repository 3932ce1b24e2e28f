/*
 * Logs the device type and model in debug builds. When displayDebug is set, it writes them and the
 * current quality level name into the Text under the "DeviceManager" object and shows that object;
 * otherwise it hides that object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceIdentifier : MonoBehaviour
{
	const int LOW_QUALITY = 0;
	const int MID_QUALITY = 2;
	const int HIGH_QUALITY = 4;
	
	GameObject debugDisplayParent = null;
	Text debugText;
	
	public bool displayDebug = false;

	void Awake()
	{
		// Awake needs a scene object named "DeviceManager" with a Text component among its
		// children.
		debugDisplayParent = GameObject.Find("DeviceManager");
		debugText = debugDisplayParent.GetComponentInChildren<Text>();
	}

	void Start ()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("SystemInfo.deviceType : " + SystemInfo.deviceType);
			Debug.Log("SystemInfo.deviceModel: " + SystemInfo.deviceModel);
		}
		if (displayDebug)
		{
			string _sDebug = string.Empty;
			_sDebug += "SystemInfo.deviceType: " + SystemInfo.deviceType + "\n";
			_sDebug += "SystemInfo.deviceModel: " + SystemInfo.deviceModel + "\n";
			_sDebug += "Quality: " + QualitySettings.names[QualitySettings.GetQualityLevel()];
			debugText.text = _sDebug;
			debugDisplayParent.SetActive(true);
		}
		else
		{
			debugDisplayParent.SetActive(false);
		}
	}

	void SetQualityLevel(int quality)
	{
		// The second argument also applies the costly changes, such as anti-aliasing.
		QualitySettings.SetQualityLevel(quality, true);
	}
}
