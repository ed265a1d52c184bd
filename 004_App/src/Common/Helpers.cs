/*
 * Holds a log-file flag that starts false, and two static methods whose bodies are empty.
 */
using System.Diagnostics;

namespace Common
{
	class Helpers
	{

		static bool enableLogFile = false;

		static internal void Execute() {
		}

		#region Write To Debug functions
		internal static void Process(string e) {
		}
		#endregion

	}
}
