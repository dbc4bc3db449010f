namespace AnimationOrTween
{
	/// <summary>
	/// Play the animation in a forward or reverse direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The signs give the play direction. Toggle, being 0, flips the current direction.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
