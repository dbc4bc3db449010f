namespace AnimationOrTween
{
	/// <summary>
	/// When to trigger the animation.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// The True and False forms fire on only one edge of hover, press, activate or select. The
		/// plain forms fire on both.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
