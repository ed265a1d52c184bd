namespace Utilities;

/// <summary>
/// The runtime's shared initialisation that the protected constructors run first; it holds no
/// state and does nothing.
/// </summary>
internal static class Coordinator
{
	internal static void Initialize()
	{
	}
}
