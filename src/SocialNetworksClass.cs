using UnityEngine;

public class SocialNetworksClass {
	
	/// <summary>
	/// No code reads these fields or raises the event.
	/// </summary>
	public string m_FacebookUserName;

	[SerializeField]
	string TwitterConsumerKey          = "YOUR_TWITTER_CONSUMER_KEY";

	[SerializeField]
	string TwitterConsumerSecret       = "YOUR_TWITTER_CONSUMER_SECRET";

	public delegate void OnLogin();

	public event OnLogin OnLoginEvent;
};
