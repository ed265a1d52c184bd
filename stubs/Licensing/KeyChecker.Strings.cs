// Stand-in for the hidden-string decoders of the licensing runtime (ResourceStrings.KeyChecker).
// The encrypted string table these decoders read is not in the source. Each stand-in returns an
// empty string: nothing is decoded and no plain text replaces a hidden string.
namespace ResourceStrings;

internal static partial class KeyChecker
{
	/// <summary>
	/// Stand-in: the encrypted string table is not in the source; returns an empty string.
	/// </summary>
	internal static string GetString(int index)
	{
		return string.Empty;
	}

	/// <summary>
	/// Stand-in (second decoder entry of the same table): returns an empty string.
	/// </summary>
	internal static string lMe(int index)
	{
		return string.Empty;
	}

	/// <summary>
	/// Stand-in (decoder entry keyed by an object): returns an empty string.
	/// </summary>
	internal static string lVe(object key)
	{
		return string.Empty;
	}
}
