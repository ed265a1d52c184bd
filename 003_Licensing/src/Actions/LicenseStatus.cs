namespace Actions
{
	/// <summary>
	/// Result of the last licence check as NagDialog reads it: OK, or MISMATCH_HID when the licence
	/// is bound to another machine's hardware id.
	/// </summary>
	internal enum LicenseStatus
	{
		INVALID,
		OK,
		MISMATCH_HID
	}
}
