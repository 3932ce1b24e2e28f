using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings screen: MainPage (Button_SoundOn, Button_SoundOff, Button_MusicOn, Button_MusicOff,
/// Button_Controls) and ControlsPage (Button_Tilt, Button_Buttons, each with a "Tick" shown on the
/// chosen steering), and Button_Back, which returns to the season carousel. AudioManager's
/// soundOn/soundOff/musicOn/musicOff show the sound and music buttons that apply.
/// </summary>
public class SettingsScreen : MonoBehaviour
{
	static GameSettings.SteeringControl[] controls = { GameSettings.SteeringControl.Tilt, GameSettings.SteeringControl.Buttons };

	GameObject[] ticks = new GameObject[controls.Length];

	void Awake()
	{
		Transform mainPage = transform.Find("MainPage");
		mainPage.Find("Button_SoundOn").GetComponent<Button>().onClick.AddListener(delegate { AudioManager.instance.EnableSound(false); });
		mainPage.Find("Button_SoundOff").GetComponent<Button>().onClick.AddListener(delegate { AudioManager.instance.EnableSound(true); });
		mainPage.Find("Button_MusicOn").GetComponent<Button>().onClick.AddListener(delegate { AudioManager.instance.EnableMusic(false); });
		mainPage.Find("Button_MusicOff").GetComponent<Button>().onClick.AddListener(delegate { AudioManager.instance.EnableMusic(true); });
		mainPage.Find("Button_Controls").GetComponent<Button>().onClick.AddListener(ShowControlsPage);

		Transform controlsPage = transform.Find("ControlsPage");
		for (int i = 0; i < controls.Length; ++i)
		{
			Transform button = controlsPage.Find("Button_" + controls[i]);
			GameSettings.SteeringControl control = controls[i];
			button.GetComponent<Button>().onClick.AddListener(delegate { SetSteeringControl(control); });
			ticks[i] = button.Find("Tick").gameObject;
		}

		transform.Find("Button_Back").GetComponent<Button>().onClick.AddListener(OnBackClicked);
	}

	void OnEnable()
	{
		RefreshTicks();
	}

	// Also called before the screen is shown, so it only switches the pages.
	public void ShowControlsPage()
	{
		ShowPage(true);
	}

	void ShowPage(bool controlsPage)
	{
		transform.Find("MainPage").gameObject.SetActive(!controlsPage);
		transform.Find("ControlsPage").gameObject.SetActive(controlsPage);
	}

	void SetSteeringControl(GameSettings.SteeringControl control)
	{
		GameSettings.SetSteeringControl(control);
		Persist.SaveSettings();
		RefreshTicks();
	}

	void RefreshTicks()
	{
		for (int i = 0; i < controls.Length; ++i)
		{
			ticks[i].SetActive(GameSettings.GetSteeringControl() == controls[i]);
		}
	}

	void OnBackClicked()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);

		// The next visit starts on the main page.
		ShowPage(false);
		gameObject.SetActive(false);
		RotateThemesController.instance.Restore();
	}
}
