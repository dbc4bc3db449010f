using UnityEngine;

/// <summary>
/// Very simple script that will play play the specified sound when the button is clicked on.
/// </summary>

[AddComponentMenu("NGUI/Interaction/NGUI Button Sound")]
public class UIButtonSound : MonoBehaviour
{
    public FMODAsset PressSound;
    public FMODAsset HoverSound;
    bool m_IsHover;
    // Use this for initialization
    void Start()
    {
        UIEventListener Uilistener = UIEventListener.Get(gameObject);
        Uilistener.onPress += OnPressButton;
        Uilistener.onHover += OnHoverButton;
	}

    public void Setup(FMODAsset _PressSound, FMODAsset _HoverSound)
    {
        PressSound = _PressSound;
        HoverSound = _HoverSound;
    }

    protected void OnPressButton(GameObject go, bool isPressed)
    {
        // The press sound plays on release.
        if (!isPressed)
        {
            SoundManager.Instance.PlayOneShotInterface(PressSound, transform.position);
        }
    }

    protected void OnHoverButton(GameObject go, bool isHover)
    {
        // The hover sound plays only when the pointer was not already hovering, so repeated
        // hover-true events are silent.
        if (!m_IsHover)
        {
            SoundManager.Instance.PlayOneShotInterface(HoverSound, transform.position);
        }
        m_IsHover = isHover;
    }
}
