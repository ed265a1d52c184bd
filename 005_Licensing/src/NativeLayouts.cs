/*
 * Holds a shared string-to-integer table and four empty private structs of fixed size: 32, 16, 18
 * and 15 bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

internal class NativeLayouts
{
	internal static Dictionary<string, Int32> LookupTable;
	/// <summary>
	/// Explicit layout with Pack=1 makes the struct exactly Size bytes, with no added padding.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack=1, Size=32)]
	private struct Block32
	{
	}
	[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
	private struct Block16
	{
	}
	[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 18)]
	private struct Block18
	{
	}
	[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 15)]
	private struct Block15
	{
	}
}
