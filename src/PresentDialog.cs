using UnityEngine;
using UnityEngine.Advertisements;

public class PresentDialog : PopupDialog
{
	bool adAccepted;
	bool adShown;

	public GameObject noAdAvailablePopup;

	protected void OnEnable()
	{
		// Looked up on every enable, overwriting any reference assigned in the inspector.
		noAdAvailablePopup = transform.Find( "NoAdAvaialblePopup" ).gameObject;

		adAccepted = false;
		adShown = false;

		// The base 1000 coins are granted and saved as soon as the dialog opens, before any ad is
		// offered.
		GameData.AddPresentCoins( 1000, false );
		GameData.SetPresentAwarded();
		Persist.SaveGame();

		// Play the coins added animation.
		if( CoinTotalText.activeInstance != null )
		{
			CoinTotalText.activeInstance.AnimatedRefresh();
		}
	}

	protected void OnDisable()
	{
		// Send analytics event for the advertising engagement with this present/pass.
		Analytics.AdvertisingEvent( "Present", adAccepted, adShown );

		base.OnDisable();
	}

	public void PlayAd()
	{
		// Set even when no ad is ready, so analytics can tell a tap with no ad from a shown ad.
		adAccepted = true;

		if( Advertisement.isInitialized )
		if( Advertisement.IsReady() )
		{
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );

			// Watch an ad before receiving the reward.
			adShown = true;
			ShowOptions options = new ShowOptions();
			// Only a finished ad grants the second 1000, closing with result 1; a skip or failure
			// closes with result 0.
			options.resultCallback = (ShowResult result) =>
				{
					Debug.Log( "Ad result: " + result.ToString() );
					if( result == ShowResult.Finished )
					{
						GameData.AddPresentCoins( 1000, true );
						Persist.SaveGame();

						// Play the coins added animation.
						if( CoinTotalText.activeInstance != null )
						{
							CoinTotalText.activeInstance.AnimatedRefresh();
						}

						// Dismiss this screen.
						DismissWithResult( 1 );
					}
					else
					{
						// The ad failed or was skipped so do not award.
						Dismiss();
					}
				};
			Advertisement.Show( null, options );
			return;
		}

		Debug.Log( "Ad was not ready." );

		// Play error sound.
		AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Error );

		// Show a pop-up telling the player to try again later maybe.
		noAdAvailablePopup.SetActive( true );
	}
}
