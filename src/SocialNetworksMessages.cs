/*
 * Lazily created singleton component. Exists searches the scene for an instance, and Instance
 * creates a new game object holding one when none is found.
 */
using UnityEngine;

public class SocialNetworksMessages : MonoBehaviour{

	private static SocialNetworksMessages s_Instance = null;
	public static SocialNetworksMessages Instance
	{
		get
		{
			if (!Exists)
			{
				GameObject singleton = new GameObject("_SocialNetworksMessages");
				s_Instance = singleton.AddComponent<SocialNetworksMessages>();
			}
			return s_Instance;
		}
	}
	
	public static bool Exists
	{
		get
		{
			// Unity's bool conversion is false for a destroyed component, so a destroyed instance
			// triggers a new search.
			if (s_Instance)
				return true;
			
			s_Instance = FindObjectOfType (typeof(SocialNetworksMessages)) as SocialNetworksMessages;

			return s_Instance;
		}
	}

	public void SendCampaignScoreMessageOnFacebook() {
	}

	public void SendMultiplayerScoreMessageOnFacebook() {
	}
	
	public void SendCampaignScoreMessageOnTwitter() {
	}
	
	public void SendMultiplayerScoreMessageOnTwitter() {
	}

}
