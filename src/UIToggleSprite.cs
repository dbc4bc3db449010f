/*
 * Switches a UISprite between its starting sprite and a deactivated sprite according to a boolean
 * state. OnInit, run from Awake, records the starting name and takes the off name from
 * DeactivatedSpriteName or the base name plus "_Off". SetState changes the sprite only when the
 * state actually changes; TurnOn, TurnOff, Toggle and the CurrentState setter all go through it.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Add-ons/Toggle Sprite")]
public class UIToggleSprite : UIWidgetContainer 
{
	public bool CurrentState
	{
		get
		{
			return m_CurrentState;
		}
		set
		{
			SetState( value );
		}
	}

	public	string	DeactivatedSpriteName;
	
	public	bool	MakePixelPerfect;

	/// <summary>
	/// Starts true, matching the sprite's initial name, so a first TurnOn changes nothing.
	/// </summary>
	private	bool	m_CurrentState = true;
    private UISprite m_CurrentSprite;

	protected	bool m_InitDone = false;

	private string m_BaseSpriteName;
	private string m_DeactivatedSpriteName;

	/// <summary>
	/// Tied to the component's enabled flag; a disabled component is switched to the off sprite in
	/// Awake.
	/// </summary>
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
	
	private void Awake()
	{
		if (!m_InitDone)
		{
			OnInit();
		}
		// Start never runs while the component is disabled, so one placed disabled is turned off here.
		if (!isEnabled)
		{
			TurnOff();
		}
	}
	
	void Start()
	{
		if (!isEnabled)
		{
			TurnOff();
		}
	}

	/// <summary>
	/// Init the toggle
	/// </summary>
	protected virtual void OnInit()
	{
		UISprite sprite = gameObject.GetComponent<UISprite>();
		if( sprite == null )
		{
			// Without a UISprite, m_InitDone stays false and SetState only tracks the state.
			return;
		}

		m_CurrentSprite = sprite;
		m_BaseSpriteName = m_CurrentSprite.spriteName;
		
		if( string.IsNullOrEmpty( DeactivatedSpriteName ) )
		{
			// Example: base "Button" gives the off sprite "Button_Off".
			m_DeactivatedSpriteName = m_BaseSpriteName + "_Off";
		}
		else
		{
			m_DeactivatedSpriteName = DeactivatedSpriteName;
		}

		m_InitDone = true;
	}

	public void SetState(bool _newState)
	{
		// XOR is false when both are equal, so setting the current state returns at once.
		if( (_newState ^ m_CurrentState) == false )
		{
			return;
		}
		
		if( m_CurrentSprite != null )
		{
			if( _newState )
			{
				SetSprite( m_BaseSpriteName );
			}
			else 
			{
				SetSprite(m_DeactivatedSpriteName);
			}
		}
		
		m_CurrentState = _newState;
	}
	
	public void TurnOn()
	{
		SetState( true );
	}
	
	public void TurnOff()
	{
		SetState( false );
	}
	
	public void Toggle()
	{
		if( m_CurrentState )
		{
			TurnOff();
		}
		else
		{
			TurnOn();
		}
	}

	protected virtual void SetSprite( string _SpriteName )
	{
		// An empty name or the sprite already shown leaves it unchanged, so MakePixelPerfect runs
		// only after a real change.
		if( m_CurrentSprite != null && !string.IsNullOrEmpty( _SpriteName ) && m_CurrentSprite.spriteName != _SpriteName )
		{
			m_CurrentSprite.spriteName = _SpriteName;
			if( MakePixelPerfect )
			{
				m_CurrentSprite.MakePixelPerfect();
			}
		}
	}
}
