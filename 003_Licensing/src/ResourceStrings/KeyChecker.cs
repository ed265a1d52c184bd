using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ResourceStrings;

/// <summary>
/// The guard helpers of the licensing runtime: the salted token hash that the static
/// constructors compare with their fixed strings, and the pause that their endless loops repeat.
/// </summary>
internal static partial class KeyChecker
{
	internal static string ComputeHash(string value, string salt)
	{
		// SHA-256 over the salt followed by the value, as Base64.
		using (SHA256 sha = SHA256.Create())
		{
			return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + value)));
		}
	}

	internal static void Halt()
	{
		// Returns after a short pause; the caller's loop repeats it forever.
		Thread.Sleep(100);
	}

	internal static string GetAssemblyPath(System.Reflection.Assembly assembly)
	{
		// The file the assembly was loaded from; the checkers store the usage record beside it.
		return assembly.Location;
	}
}
