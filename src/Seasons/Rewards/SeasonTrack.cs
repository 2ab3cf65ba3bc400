namespace ElteVan.Mimicry.Seasons.Rewards
{
	/// <summary>
	/// The two season reward tracks: Free, the zero default, and Premium.
	/// </summary>
	public enum SeasonTrack
	{
		Free,
		Premium
	}
}
