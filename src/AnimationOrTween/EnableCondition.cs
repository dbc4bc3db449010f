namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the tween is disabled when the animation is supposed to start.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Only EnableThenPlay activates a disabled target before playing.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
