/*
 * Starts the Facebook SDK in Awake and reports app activation once it is initialized, and again
 * each time the app resumes from pause.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookAnalytics : MonoBehaviour {
	void Awake ()
	{
		FB.Init(FBInitCallback);
	}

	private void FBInitCallback()
	{
		if(FB.IsInitialized)
		{
			FB.ActivateApp();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			if(FB.IsInitialized)
			{
				FB.ActivateApp();
			}
		}
	}
}
