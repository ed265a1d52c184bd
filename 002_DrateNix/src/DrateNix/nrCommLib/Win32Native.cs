/*
 * Wraps Win32 file, event, overlapped I/O and registry calls for talking to a device opened by
 * name, plus text and byte conversion helpers. A caller opens a handle with OpenHandle and
 * allocates an unmanaged OVERLAPPED block with OverlappedNew. Both are passed to Read and Write
 * for each request, then released with CloseHandle and OverlappedFree. Read and Write clear the
 * block's status and position fields before each request but keep its event, so one block serves
 * many requests. The registry helpers size their buffers with a first query, then decode the
 * result as ASCII or UTF-16 text.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace DrateNix.nrCommLib
{
	[System.ComponentModel.LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	public class Win32Native
	{
		public const string kernel32 = "kernel32.dll";
		public const string user32 = "user32.dll";
		public const string shell32 = "shell32.dll";

		public const uint FILE_FLAG_OVERLAPPED = 0x40000000;
		internal const string LongPathPrefix = @"\\?\";
		public const uint MAX_PATH = 260;

		public const UInt32 GENERIC_READ = 0x80000000;
		public const UInt32 GENERIC_WRITE = 0x40000000;

		public const UInt32 FILE_SHARE_READ = 0x00000001;
		public const UInt32 FILE_SHARE_WRITE = 0x00000002;
		public const UInt32 FILE_SHARE_DELETE = 0x00000004;

		/// <summary>
		/// The CreateFile arguments as flag enums (dwDesiredAccess, dwShareMode,
		/// dwCreationDisposition, dwFlagsAndAttributes), with the values of the constants above.
		/// </summary>
		[Flags]
		public enum FileAccessFlags : uint
		{
			GENERIC_READ = 0x80000000,
			GENERIC_WRITE = 0x40000000
		}

		[Flags]
		public enum FileShareFlags : uint
		{
			FILE_SHARE_READ = 0x00000001,
			FILE_SHARE_WRITE = 0x00000002
		}

		public enum CreationDispositionsFlags : uint
		{
			OPEN_EXISTING = 3
		}

		[Flags]
		public enum FileAttributesFlags : uint
		{
			FILE_FLAG_OVERLAPPED = 0x40000000
		}

		public const UInt32 FILE_ANY_ACCESS = 0;
		public const UInt32 FILE_SPECIAL_ACCESS = FILE_ANY_ACCESS;
		public const UInt32 FILE_READ_ACCESS = 0x0001;    // file & pipe
		public const UInt32 FILE_WRITE_ACCESS = 0x0002;    // file & pipe

		public const UInt32 METHOD_BUFFERED = 0;
		public const UInt32 METHOD_IN_DIRECT = 1;
		public const UInt32 METHOD_OUT_DIRECT = 2;
		public const UInt32 METHOD_NEITHER = 3;

		public const UInt32 STATUS_WAIT_0 = 0x00000000;
		public const UInt32 WAIT_OBJECT_0 = STATUS_WAIT_0 + 0;

		/// <summary>
		/// IntPtr cannot be a const, so these are static fields. CreateFile returns
		/// INVALID_HANDLE_VALUE when it fails.
		/// </summary>
		public static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
		public static IntPtr NULL = IntPtr.Zero;

		public const uint OPEN_EXISTING = 3;
		public const uint INFINITE = 0xFFFFFFFF;

		public const uint FILE_DEVICE_UNKNOWN = 0x00000022;
		public const uint FILE_DEVICE_USB = FILE_DEVICE_UNKNOWN;

		public const UInt32 ERROR_IO_PENDING = 997;
		public const UInt32 ERROR_SUCCESS = 0;

		public const UInt32 WM_USER = 0x400;
		// progress bar messages
		public const UInt32 PBM_SETPOS = WM_USER + 2;
		public const UInt32 PBM_DELTAPOS = WM_USER + 3;
		public const UInt32 PBM_SETRANGE32 = WM_USER + 6;

		public const uint FORMAT_MESSAGE_FROM_HMODULE = 0x800;
		public const uint ERROR_INSUFFICIENT_BUFFER = 122;

		internal const uint StatusBreakpoint = 0x80000003;
		internal const uint StatusSingleStep = 0x80000004;
		internal const uint StatusBufferOverflow = 0x80000005;
		internal const uint StatusNoMoreFiles = 0x80000006;

		/// <summary>
		/// The unchecked int cast makes each value negative, so in a 64-bit process the pointer is
		/// sign-extended: 0x80000002 becomes 0xFFFFFFFF80000002.
		/// </summary>
		internal static readonly IntPtr HkeyClassesRoot = new IntPtr(unchecked((int)(0x80000000)));
		internal static readonly IntPtr HkeyCurrentUser = new IntPtr(unchecked((int)(0x80000001)));
		public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)(0x80000002)));

		public const UInt32 READ_CONTROL = 0x00020000;
		public const UInt32 STANDARD_RIGHTS_READ = (READ_CONTROL);
		internal const UInt32 FileReadFlag = 0x1;

		public const UInt32 KEY_ENUMERATE_SUB_KEYS = (0x0008);
		public const UInt32 KEY_NOTIFY = (0x0010);
		public const UInt32 SYNCHRONIZE = 0x00100000;
		/// <summary>
		/// 0x20000 | 0x1 | 0x8 | 0x10 gives 0x20019; SYNCHRONIZE is not among those bits, so
		/// masking it out leaves 0x20019.
		/// </summary>
		public const UInt32 KEY_READ = ((STANDARD_RIGHTS_READ | 0x0001 | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY) & (~SYNCHRONIZE));

		/// <summary>
		/// Validation runs once, before the type is first used; a rejected license throws and
		/// leaves the type unusable.
		/// </summary>
		static Win32Native()
		{
			System.ComponentModel.LicenseManager.Validate(typeof(Win32Native));
		}

		/// <summary>
		/// Pack = 1 adds no padding here. In a 64-bit process the fields sit at offsets 0, 8, 16,
		/// 20 and 24; in a 32-bit one at 0, 4, 8, 12 and 16. OverlappedClear and OverlappedGetEvent
		/// depend on these offsets.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct OVERLAPPED
		{
			[MarshalAs(UnmanagedType.SysUInt)]
			public IntPtr Internal;
			[MarshalAs(UnmanagedType.SysUInt)]
			public IntPtr InternalHigh;
			public uint Offset;
			public uint OffsetHigh;
			[MarshalAs(UnmanagedType.SysUInt)]
			public IntPtr hEvent;

			static OVERLAPPED()
			{
				System.ComponentModel.LicenseManager.Validate(typeof(OVERLAPPED));
			}
		};

		[DllImport(kernel32, SetLastError = true)]
		public static extern IntPtr CreateFile(
			string lpFileName,                         // file name
			UInt32 dwDesiredAccess,                    // access mode
			UInt32 dwShareMode,                        // share mode
			IntPtr lpSecurityAttributes,               // SD
			UInt32 dwCreationDisposition,              // how to create
			UInt32 dwFlagsAndAttributes,               // file attributes
			UInt32 hTemplateFile                       // handle to template file
			);

		[DllImport(kernel32, SetLastError = false)]
		public static extern bool CloseHandle(UInt32 Hanle);

		[DllImport(kernel32, SetLastError = false)]
		public static extern bool CloseHandle(IntPtr Hanle);

		[DllImport(kernel32, SetLastError = true)]
		public static extern bool GetOverlappedResult(UInt32 Hanle, ref NativeOverlapped Ovl, out UInt32 dwReady, bool Wait);

		[DllImport(kernel32, SetLastError = true)]
		public static extern bool GetOverlappedResult(UInt32 Hanle, IntPtr Ovl, out UInt32 dwReady, bool Wait);

		/// <summary>
		/// This is the overload Read and Write call with the unmanaged OVERLAPPED pointer; with
		/// Wait true it blocks until the request finishes.
		/// </summary>
		[DllImport(kernel32, SetLastError = true)]
		public static extern bool GetOverlappedResult(IntPtr Hanle,
							IntPtr Ovl, out Int32 dwReady, bool Wait);

		[DllImport(kernel32, SetLastError = true)]
		internal static extern IntPtr CreateEvent(IntPtr p0, bool p1, bool p2, IntPtr p3);

		[DllImport(kernel32)]
		internal static extern uint WaitForSingleObject(IntPtr p0, uint p1);

		[DllImport(kernel32)]
		public static extern uint LoadLibrary(string fileName);

		[DllImport(kernel32)]
		public static extern uint FreeLibrary(uint hModule);

		[DllImport(kernel32, CharSet = CharSet.Unicode)]
		public static extern uint FormatMessage(uint dwFlags, uint lpSource,
		   uint dwMessageId, uint dwLanguageId, byte[] lpBuffer, uint nSize, IntPtr Arguments);

		[DllImport(kernel32)]
		public static extern uint OutputDebugString(string message);

		[DllImport(kernel32, SetLastError = true)]
		public static extern bool WriteFile(IntPtr Handle, IntPtr Buffer, UInt32 nNumberOfBytesToWrite, out Int32 lpNumberOfBytesWritten, ref NativeOverlapped lpOverlapped);

		[DllImport(kernel32, SetLastError = true)]
		public static extern bool WriteFile(IntPtr Handle, IntPtr Buffer, UInt32 nNumberOfBytesToWrite, out Int32 lpNumberOfBytesWritten, IntPtr lpOverlapped);

		[DllImport(kernel32, SetLastError = true)]
		public static extern bool ReadFile(IntPtr Handle, IntPtr Buffer, UInt32 nNumberOfBytesToWrite, out Int32 lpNumberOfBytesWritten, ref NativeOverlapped lpOverlapped);

		[DllImport(kernel32, SetLastError = true)]
		public static extern bool ReadFile(IntPtr Handle, IntPtr Buffer, Int32 nNumberOfBytesToWrite, out Int32 lpNumberOfBytesWritten, IntPtr lpOverlapped);

		[DllImport(kernel32, SetLastError = true)]
		public static extern bool ReadFile(IntPtr Handle, byte[] Buffer, Int32 nNumberOfBytesToWrite, out Int32 lpNumberOfBytesWritten, IntPtr lpOverlapped);

		[DllImport(kernel32)]
		public static extern bool CancelIo(IntPtr Handle);

		[DllImport(user32, SetLastError = true)]
		public static extern bool PostMessage(UInt32 hWnd, UInt32 Msg, UInt32 wParam, UInt32 lParam);

		[DllImport(user32, SetLastError = true)]
		public static extern bool SendMessage(UInt32 hWnd, UInt32 Msg, UInt32 wParam, UInt32 lParam);

		[DllImport(user32, SetLastError = true)]
		public static extern bool DestroyIcon(IntPtr hIcon);

		[DllImport("ntdll.dll")]
		internal static extern UInt32 ZwQueryKey(
			  IntPtr KeyHandle,
			  UInt32 KeyInformationClass,
			  UInt32 KeyInformation,
			  UInt32 Length,
			  ref UInt32 ResultLength);

		[DllImport("ntdll.dll")]
		internal static extern UInt32 ZwQueryKey(
			  IntPtr KeyHandle,
			  UInt32 KeyInformationClass,
			  byte[] KeyInformation,
			  UInt32 Length,
			  ref UInt32 ResultLength);

		[DllImport("Advapi32.dll", SetLastError = true)]
		internal static extern UInt32 RegOpenKeyEx(IntPtr hKey, string subKey, UInt32 options, UInt32 sam, out IntPtr phkResult);

		[DllImport("Advapi32.dll", SetLastError = true)]
		internal static extern UInt32 RegQueryValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, out UInt32 lpType, byte[] lpData, out UInt32 lpcbData);

		[DllImport("Advapi32.dll")]
		internal static extern UInt32 RegCloseKey(IntPtr hKey);

		public static string SysErrorMessage(int ErrorCode)
		{
			return new Win32Exception(ErrorCode).Message;
		}

		public static string GetLastSysErrorString()
		{
			// The parameterless Win32Exception takes Marshal.GetLastWin32Error. The text therefore
			// reflects only the last failure, on this thread, of a call declared with SetLastError
			// = true.
			return new Win32Exception().Message;
		}

		public static UInt32 GetMainWindowHandle()
		{
			// Returns zero when the process has no main window. The handle is narrowed to 32 bits
			// through ToInt32.
			return (uint)(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle.ToInt32());
		}

		public static IntPtr OpenHandle(string FileName)
		{
			// Share mode 0 opens the device exclusively. FILE_FLAG_OVERLAPPED makes I/O on the
			// handle asynchronous, so Read and Write pass an OVERLAPPED block. On failure the
			// result is INVALID_HANDLE_VALUE; test it with IsHandleValid.
			return CreateFile(FileName,
				GENERIC_READ | GENERIC_WRITE,
				0,
				NULL,
				OPEN_EXISTING,
				FILE_FLAG_OVERLAPPED,
				0);
		}

		public static bool IsHandleValid(System.IntPtr handle)
		{
			// Rejects both failure forms: -1 from CreateFile and zero from APIs that return a null
			// handle.
			return handle != INVALID_HANDLE_VALUE && handle != IntPtr.Zero;
		}

		/// <summary>
		/// Returns the byte count. When flWait is false a pending read is cancelled, and only the
		/// bytes already read are counted. A negative
		/// index is treated as 0. The caller must keep index + len within Data.
		/// </summary>
		public static int Read(IntPtr Handle, Byte[] Data, int index, int len,
			IntPtr pov, bool flWait)
		{
			Int32 res = 0;
			bool fSuccess;
			// allocate pinned managed buffer
			GCHandle GCDataBuffer;
			IntPtr DataBuffer;

			// Pinning keeps Data from moving while the kernel writes into it. The handle is freed
			// in the finally block on every path, including a thrown error.
			GCDataBuffer = GCHandle.Alloc(Data, GCHandleType.Pinned);
			// The offset is added to the pinned address, so index 4 makes the read land at
			// Data[4].
			DataBuffer = IntPtr.Add(GCDataBuffer.AddrOfPinnedObject(), Math.Max(index, 0));

			OverlappedClear(pov);

			try
			{
				// When ReadFile finishes at once it returns true and res already holds the count,
				// so the branch below is skipped.
				fSuccess = ReadFile(Handle, DataBuffer, len, out res, pov);

				if (!fSuccess)
				{
					int err = Marshal.GetLastWin32Error();

					// Pending means the request is still running; any other error is thrown.
					if (err != ERROR_IO_PENDING)
						throw new Win32Exception(err);

					if (flWait)
					{
						try
						{
							// Blocks until the read completes and puts the byte count in res.
							fSuccess = GetOverlappedResult(Handle, pov, out res, true);
						}
						catch (ThreadAbortException e)
						{
							Win32Native.OutputDebugString("Read() skips ThreadAbortException on GetOverlappedResult() call " + e.ToString());
						}
						// A failed wait reports zero bytes instead of throwing.
						if (!fSuccess)
							res = 0;
					}
					else
					{
						// Data is unpinned below, so the request must not outlive this call.
						CancelIo(Handle);
						// Waiting after CancelIo lets the cancelled request settle, leaving in res
						// the bytes that arrived before cancellation.
						if (!GetOverlappedResult(Handle, pov, out res, true))
							res = 0;
					}
				}


			}
			finally
			{
				GCDataBuffer.Free();
			}
			return res;
		}

		public static int Write(IntPtr Handle, Byte[] Data, int index, int len, IntPtr pov, bool flWait)
		{
			// A zero or -1 handle returns 0 without writing anything.
			if (Handle == IntPtr.Zero || Handle.ToInt32() == -1) return 0;

			Int32 res = 0;
			bool fSuccess;
			// Allocate hGlobal storage for the data in the unmanaged code heap. 
			IntPtr APIBuffer;

			// Copy the thread parameters to the APIBuffer memory location.
			APIBuffer = Marshal.AllocHGlobal(len);
			// The bytes are copied into unmanaged memory that does not move during the
			// asynchronous write; index 2 and len 3 copy Data[2], Data[3] and Data[4].
			Marshal.Copy(Data, index, APIBuffer, len);

			OverlappedClear(pov);

			// A true result means the write finished at once and res holds its count.
			fSuccess = WriteFile(Handle, APIBuffer, (uint)len, out res, pov);
			try
			{

				if (!fSuccess)
				{
					int err = Marshal.GetLastWin32Error();
					// Pending is the only false result that is not treated as an error.
					fSuccess = err == ERROR_IO_PENDING;

					if (!fSuccess)
						throw new Win32Exception(err);

					if (flWait)
					{
						try
						{
							// Blocks until the write completes and puts the byte count in res.
							fSuccess = GetOverlappedResult(Handle, pov, out res, true);
						}
						catch (ThreadAbortException )
						{
							Win32Native.OutputDebugString("Write() skips ThreadAbortException on GetOverlappedResult() call");
						}
					}
					else
					{
						// APIBuffer is freed below, so the request must not outlive this call.
						CancelIo(Handle);
						// Waits for the cancelled request to settle, leaving in res the bytes
						// written before cancellation.
						GetOverlappedResult(Handle, pov, out res, true);
					}
				}
			}
			finally { Marshal.FreeHGlobal(APIBuffer); }
			return res;
		}

		public static byte SwappedBCDToByte(byte aBCD)
		{
			// The low nibble is the tens digit and the high nibble the ones: 0x21 gives 1 * 10 + 2
			// = 12.
			return (byte)((aBCD & 0x0F) * 10 + ((aBCD & 0xF0) >> 4));
		}

		public static byte ReturnByte(string s, int i)
		{
			try
			{
				// Parses the two hex characters at position i: ReturnByte("1A2B", 2) gives 0x2B =
				// 43. Bad digits or a position past the end return 0.
				return Convert.ToByte(s.Substring(i, 2), 16);
			}
			catch
			{
				return 0;
			}
		}

		static byte StrToHex(char ch)
		{
			// Accepts only upper-case digits, so HexDumpToArray upper-cases first; anything else
			// throws FormatException.
			if ((ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'F'))
				return (byte)(ch <= '9' ? ch - '0' : ch - 'A' + 0xA);
			else
				throw new System.FormatException();
		}

		public static byte[] HexDumpToArray(string hexDump)
		{
			string hx = hexDump.ToUpper();
			// Half the length, rounded down, so an odd trailing character is ignored: "0a1" gives
			// the single byte 0x0A.
			byte[] res = new byte[hx.Length >> 1];

			for (int i = 0; i < res.Length; i++)
				res[i] = (byte)((StrToHex(hx[i * 2]) << 4)
					+ StrToHex(hx[i * 2 + 1]));

			return res;
		}

		public static string UnicodeToOctets(string aTxt)
		{
			UInt16 l1;
			string res = "";
			foreach (char ch in aTxt)
			{
				l1 = ch;
				// Each UTF-16 code unit becomes four hex digits: "A" becomes "0041".
				res += l1.ToString("X4");
			}
			return res;
		}

		public static string StrToOctets(string aTxt)
		{
			UInt16 l1;
			string res = "";
			foreach (char ch in aTxt)
			{
				l1 = ch;
				res += l1.ToString("X2");
			}
			return res;
		}

		public static string StrToSeptets(string aTxt, int shiftBits)
		{
			System.Text.StringBuilder res = new System.Text.StringBuilder();
			int l, tail;
			byte left, right;
			int N = aTxt.Length;

			for (int i = 1; i <= N; i++)
			{
				// l is the position of character i within its group of eight. At 0 the character's
				// bits were already packed into the previous byte, so nothing is emitted.
				l = (i + shiftBits) & 0x7;
				left = (byte)(((byte)aTxt[i - 1]) & 0x7F);
				if (l != 0)
				{
					if (i < N)
						tail = (byte)aTxt[i] & 0x7F;
					else
						tail = 0;

					// Drops the bits already used and fills the top with low bits of the next
					// 7-bit character; tail << 8 - l means tail << (8 - l). For "AB" with
					// shiftBits 0, i = 1 gives 0x41 | 0x42 << 7, cut to the byte 0x41. Then i = 2
					// gives 0x42 >> 1 = 0x21, so the result is "4121".
					left = (byte)((left >> (l - 1)) | tail << 8 - l);
					res.AppendFormat("{0:X2}", left);
				}
			}
			return res.ToString();
		}

		public static int StrToIntDef(string s, int i)
		{
			int r;
			// The default i is returned whenever NrUtils.TryParse reports failure.
			if (NrUtils.TryParse(s, out r))
				return r;
			else
				return i;
		}

		internal static string ReadRegistryKeyName(IntPtr Key, out IntPtr RootKey)
		{
			string res = "";
			uint cb = 0;
			// The first call passes an empty buffer only to learn the needed size in cb. Two bytes
			// are added before the second call fills the buffer.
			ZwQueryKey(Key, 3,
				0, 0, ref cb);
			cb += 2;
			byte[] buf = new byte[cb];
			ZwQueryKey(Key, 3,
				buf, cb, ref cb);
			// The first 4 bytes of the result are skipped and the rest is decoded as UTF-16.
			res = Encoding.Unicode.GetString(buf, 4, (int)cb - 4);
			RootKey = IntPtr.Zero;
			// For \REGISTRY\MACHINE\SOFTWARE\X, \MACHINE\ starts at index 9, and Substring(18)
			// leaves SOFTWARE\X, relative to HKEY_LOCAL_MACHINE.
			if (res.IndexOf(@"\MACHINE\") == 9)
			{
				RootKey = HKEY_LOCAL_MACHINE;
				return res.Substring(18);
			}
			if (res.IndexOf(@"\USER\") == 9)
			{
				// Substring(15) drops the text through \USER\, and the next IndexOf drops one more
				// path segment. The rest is taken relative to HKEY_CURRENT_USER.
				RootKey = HkeyCurrentUser;
				res = res.Substring(15);
				return res.Substring(res.IndexOf(@"\") + 1);
			}
			// Any other name comes back whole, with RootKey left as IntPtr.Zero.
			return res;
		}

		public static string RegReadString(IntPtr Key, string KeyName, string valueName)
		{
			string res = string.Empty;
			IntPtr subKey;
			if (RegOpenKeyEx(Key, KeyName, 0, KEY_READ, out subKey) == 0)
			{
				UInt32 type, cb;
				// With a null buffer the query only reports the value's size in cb, which sizes
				// the buffer for the second query.
				if (RegQueryValueEx(subKey, valueName, System.IntPtr.Zero,
					out type, null, out cb) == 0)
				{
					byte[] buf = new byte[cb];
					if (RegQueryValueEx(subKey, valueName, System.IntPtr.Zero,
						out type, buf, out cb) == 0)
					{
						// The whole buffer is decoded as ASCII, so any zero bytes stored with the
						// value stay in the string.
						res = Encoding.ASCII.GetString(buf, 0, buf.Length);
					}
				}
				// The subkey is closed only when it was opened; any failure leaves the result
				// empty.
				RegCloseKey(subKey);
			}
			return res;
		}

		public static string[] BytesToStrArray(byte[] Buffer)
		{
			int j = 0;
			List<string> res = new List<string>();
			// Splits at zero bytes. An empty segment, from a leading zero or two zeros in a row,
			// ends the scan, and bytes after the last zero are dropped. "ab\0c\0\0x" gives ["ab",
			// "c"].
			for (int i = 0; i < Buffer.Length; i++)
				if (Buffer[i] == 0)
				{
					if (j >= i)
					{
						// If array ends up with zeroes only
						break;
					}
					res.Add(Encoding.ASCII.GetString(Buffer, j, i - j));
					j = i + 1;
				}

			return res.ToArray();
		}

		public static IntPtr OverlappedNew(bool manualReset)
		{
			IntPtr lp;

			OVERLAPPED Overlap = new OVERLAPPED();
			// The event starts non-signaled; manualReset decides whether it stays signaled after a
			// wait releases.
			Overlap.hEvent = Win32Native.CreateEvent(NULL, manualReset, false, NULL);
			// The caller owns this unmanaged block and must release it with OverlappedFree, which
			// also closes the event.
			lp = Marshal.AllocHGlobal(Marshal.SizeOf(Overlap));
			Marshal.StructureToPtr(Overlap, lp, true);

			return lp;
		}

		public static void OverlappedFree(IntPtr p)
		{
			if (p == IntPtr.Zero)
				return;
			// The structure is read back only to find the event handle to close before the memory
			// is freed.
			Win32Native.OVERLAPPED Overlap = (Win32Native.OVERLAPPED)Marshal.PtrToStructure(p, typeof(Win32Native.OVERLAPPED));
			if (Overlap.hEvent != IntPtr.Zero)
				CloseHandle(Overlap.hEvent);
			Marshal.FreeHGlobal(p);
		}

		public static void OverlappedClear(IntPtr p)
		{

			if (p == IntPtr.Zero)
				return;
			// Zeroes Internal and InternalHigh, then Offset and OffsetHigh with one 64-bit write,
			// leaving hEvent untouched.
			Marshal.WriteIntPtr(p, IntPtr.Zero);
			Marshal.WriteIntPtr(p, Marshal.SizeOf(typeof(IntPtr)), IntPtr.Zero);
			Marshal.WriteInt64(p, Marshal.SizeOf(typeof(IntPtr)) * 2, 0);
		}

		public static IntPtr OverlappedGetEvent(IntPtr p)
		{
			if (p == IntPtr.Zero)
				return IntPtr.Zero;
			// Marshal.SizeOf of an IntPtr is the pointer size. The event therefore sits after two
			// pointers and two 32-bit fields: offset 24 in a 64-bit process, 16 in a 32-bit one.
			return Marshal.ReadIntPtr(p,
				Marshal.SizeOf(p.GetType()) * 2
			+ sizeof(UInt32) * 2);
		}
	}
}
