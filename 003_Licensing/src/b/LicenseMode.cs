namespace b
{
	/// <summary>
	/// How the current licence was granted; the checkers apply the host's limit for Server and
	/// WebDisabled.
	/// </summary>
	internal enum LicenseMode
	{
		None,
		Trial,
		Licensed,
		Server,
		WebDisabled
	}
}
