/*
 * Shows either a sign-in button or the signed-in user's name and picture, following Global's
 * sign-in state when enabled and SignedInEvent afterwards. The picture is downloaded by a static
 * coroutine that reaches the widget through the static instance set in Awake. The download
 * request, its url and the resulting texture are static, so the cache outlives any one widget and
 * is reused while the user's image url stays the same.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayGamesWidget : MonoBehaviour
{
    public GameObject playGamesDialog;

    /// <summary>
    /// The most recently awakened widget; the static coroutine writes through it, and OnDestroy
    /// clears it.
    /// </summary>
    private static PlayGamesWidget instance;

    private Transform signInButtonXform;
    private Button signInButton;

    private Transform userButtonXform;
    private Button userButton;
    private Text userText;
    private RawImage userImage;

    private static WWW userImgRequest;
    private static string userImgUrl;
    private static Texture2D userImgTexture;

    // Called if PlayGamesWidget is active when GooglePlay user Login() attempt completes.
    private void OnSignedIn(bool signedIn)
    {
        // Update widget now the sign-in process is complete.
        signInButton.interactable = true;
        userButton.interactable = true;

        if (signedIn)
        {
            // Display User Name
            FetchUserDetails();

            userButtonXform.gameObject.SetActive(true);
            signInButtonXform.gameObject.SetActive(false);
        }
        else
        {
            // On a failed sign-in, the placeholder texture and an empty name are restored.
            userImage.texture = userOriginalTexure;
            userText.text = string.Empty;

            userButtonXform.gameObject.SetActive(false);
            signInButtonXform.gameObject.SetActive(true);
        }
    }

    // Called when PlayGamesWidget gets initialised.
    private void Awake()
    {
        instance = this;

        // Subscribed for the widget's lifetime and removed in OnDestroy.
        Global.SignedInEvent += OnSignedIn;

        signInButtonXform = transform.Find("SignInButton");
        signInButton = signInButtonXform.GetComponent<Button>();
        signInButton.onClick.AddListener(OnSignInButtonClicked);

        userButtonXform = transform.Find("UserButton");
        userButton = userButtonXform.GetComponent<Button>();
        userButton.onClick.AddListener(OnUserButtonClicked);

        userText = userButtonXform.FindChild("Label").GetComponent<Text>();
        userImage = userButtonXform.FindChild("User/Image").GetComponent<RawImage>();
        // The texture from the prefab is kept as the placeholder for a missing or failed picture.
        userOriginalTexure = userImage.texture;
    }

    private Texture userOriginalTexure;

    // Called when widget becomes visible.
    private void OnEnable()
    {
        // The user is shown only once sign-in has both completed and succeeded; any other state
        // shows the sign-in button.
        if(Global.UserSignInComplete && Global.UserSignedIn)
        {
            FetchUserDetails();

            userButtonXform.gameObject.SetActive(true);
            signInButtonXform.gameObject.SetActive(false);
        }
        else
        {
            userButtonXform.gameObject.SetActive(false);
            signInButtonXform.gameObject.SetActive(true);
        }
    }

    // Called when widget is destroyed.
    private void OnDestroy()
    {
        Global.SignedInEvent -= OnSignedIn;
        instance = null;
    }

    private void FetchUserDetails()
    {
        if(GooglePlayGames.PlayGamesPlatform.Instance == null)
        {
            Debug.Log("Showing user details FAILED");
            return;
        }

        userText.text = GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
        // The name is set immediately, while the picture loads asynchronously.
        StartCoroutine(FetchUserImage());
    }
    private static IEnumerator FetchUserImage()
    {
        // Any request still pending from an earlier fetch is disposed first, so at most one
        // download is tracked.
        if(userImgRequest != null)
        {
            try
            {
                userImgRequest.Dispose();
            }
            finally
            {
                userImgRequest = null;
            }
        }

        // The cached texture is kept only while the url stays that of the loaded texture.
        string url = GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl();
        if(url != userImgUrl)
        {
            userImgTexture = null;
        }
        userImgUrl = url;
        userImgRequest = null;

        if(userImgUrl != null)
        {
            // Use cached texture if possible.
            if(userImgTexture != null)
            {
                instance.userImage.texture = userImgTexture;
                yield break;
            }

            // Fetch texture from server.
            userImgRequest = new WWW(userImgUrl);
            yield return userImgRequest;

            // Uses instance after the wait; if the widget was destroyed meanwhile instance is
            // null. A failed download shows the placeholder and is fetched again next time.
            bool fetched = string.IsNullOrEmpty(userImgRequest.error);
            instance.userImage.texture = fetched ? userImgRequest.texture : instance.userOriginalTexure;

            userImgTexture = fetched ? userImgRequest.texture : null;

            try
            {
                userImgRequest.Dispose();
            }
            finally
            {
                userImgRequest = null;
            }
        }
        else
        {
            // With no image url, the placeholder is shown.
            instance.userImage.texture = instance.userOriginalTexure;
        }
    }

    private void OnSignInButtonClicked()
    {
        // The button stays non-interactable until OnSignedIn re-enables it when the attempt
        // completes.
        signInButton.interactable = false;
        userText.text = "Signing In...";

        Global.SignIn();
    }
    private void OnUserButtonClicked()
    {
        // Opens the Play Games dialog as a modal through the theme controller.
        RotateThemesController.instance.ShowModal(playGamesDialog.GetComponent<PopupDialog>());
    }
}
