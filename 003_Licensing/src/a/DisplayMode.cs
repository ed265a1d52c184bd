namespace a
{
	/// <summary>
	/// What the licensing runtime reports to the host: the licence's display state after a check
	/// or a checker tick.
	/// </summary>
	internal enum DisplayMode
	{
		None,
		Invalid,
		Disabled,
		Warning,
		Expired,
		ServerUnreachable,
		PlatinumEdition,
		AnyEdition
	}
}
