/*
 * Shows a sign-in state sprite for the Social local user, refreshed on start, on enable and once a
 * second. Tapping opens achievements when signed in, else starts authentication. The GPGStartup
 * preference is kept at 2 while authenticated and 1 while not.
 */
using UnityEngine;
using System.Linq;


public class SocialButton : MonoBehaviour
{
	[SerializeField] tk2dSprite sprite = null;

	/// <summary>
	/// Cached preference value; -1 means not yet read from PlayerPrefs.
	/// </summary>
	int _currPPGPGStartup = -1 ;
	float timer;

	void Start()
	{
	refreshDisplay();
	}

	void OnEnable()
	{
	refreshDisplay();
	}

	void Update()
	{
	// Countdown reset to 1 on each refresh, so the display is redrawn about once per second.
	timer -= Time.deltaTime;
	if( timer < 0 )
		{
		timer = 1;
		refreshDisplay();
		}
	}


	bool isLoggedIn()
	{
	return (Social.localUser != null && Social.localUser.authenticated);
	}


	public void refreshDisplay()
	{
	AutoLoginCheck( Social.localUser.authenticated);

	if( isLoggedIn() )
		sprite.SetSprite( "googleplay_on" );
	else
		sprite.SetSprite( "googleplay_off" );

	gameObject.SetActive( true );
	}


	public void onTap()
	{
	// called from animEventDispatcher
	if( isLoggedIn() )
		{
		Debug.Log("GPG OnTap ID=" + Social.localUser.id);
		Social.ShowAchievementsUI();
		}
	else
		{
		Social.localUser.Authenticate(OnAuthCB);
		}
	}


	void OnAuthCB(bool result)
	{
	Debug.Log("GPG Got Login Response: " + result + " - " + "ID " + Social.localUser.id);
	if( result)
		{
		// User logged in so change to support auto login
		PlayerPrefs.SetInt( "GPGStartup", 2 );
		}
	}



	/// <summary>
	/// Writes the preference only when the state differs from the cache, e.g. cache 1 and now
	/// authenticated writes 2 once.
	/// </summary>
	public void AutoLoginCheck( bool isAuthenticated )
	{
	// Get the current PlayerPef Preference setting
	if( _currPPGPGStartup < 0 )
		{
	 	// first time init
		_currPPGPGStartup = PlayerPrefs.GetInt( "GPGStartup", 0 );
		Debug.Log("Request PP -- GPGStartup = "+ _currPPGPGStartup);
		}

	// Keep the GPG PrefS in sync with the current login state
	if( !isAuthenticated && _currPPGPGStartup != 1 )
		{
		_currPPGPGStartup = 1;
		PlayerPrefs.SetInt( "GPGStartup", 1 );
		Debug.Log("GPGStartup = 1");
		}
	else if( isAuthenticated && _currPPGPGStartup != 2 )
		{
		_currPPGPGStartup = 2;
		PlayerPrefs.SetInt( "GPGStartup", 2 );
		Debug.Log("GPGStartup = 2");
		}
	}
}
