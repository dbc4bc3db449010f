namespace AnimationOrTween
{
	/// <summary>
	/// Whether the animation is allowed to disable itself in certain conditions.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The sign matches Direction, so each value ties to the direction that ends in a disable.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
