namespace App.Licensing2
{
	internal partial class KeyTokenLicenseProvider : System.ComponentModel.LicenseProvider
	{
		internal static string BuildLicenseKey()
		{
			// The return value is discarded. The call runs first so that LicenseKey2 and the
			// cached identifier fields are filled before the license key is built.
			KeyTokenLicenseProvider.BuildMachineCode();
			// HardwareId is a static field that is overwritten at every step. It only holds the
			// finished key once this method returns.
			KeyTokenLicenseProvider.HardwareId = Support.StringCodec.MVe(2404);
			if (KeyTokenLicenseProvider.ProductName.Length > 0)
			{
				KeyTokenLicenseProvider.HardwareId = KeyTokenLicenseProvider.ProductName + KeyTokenLicenseProvider.HardwareId;
			}
			KeyTokenLicenseProvider.HardwareId = KeyTokenLicenseProvider.DecryptString(KeyTokenLicenseProvider.HardwareId);
			byte[] key = System.Text.Encoding.Unicode.GetBytes(KeyTokenLicenseProvider.HardwareId);
			KeyTokenLicenseProvider.HardwareId = "";
			// Only the first 16 bytes are used. This is 8 UTF-16 characters of the DecryptString
			// result. A shorter result makes key[i] throw IndexOutOfRangeException, and nothing in
			// this method catches it.
			for (int i = 0; i < 16; i++)
			{
				KeyTokenLicenseProvider.HardwareId += key[i].ToString(Support.StringCodec.MVe(2488));
			}
			KeyTokenLicenseProvider.HardwareId = Support.StringCodec.MVe(2496) + KeyTokenLicenseProvider.HardwareId + Support.StringCodec.MVe(2502);
			// Each Insert counts its position in the string as it stands after the earlier
			// insertions, so the four inserts depend on one another. Reordering them, or changing
			// the length of any inserted piece, moves every later separator.
			KeyTokenLicenseProvider.HardwareId = KeyTokenLicenseProvider.HardwareId.Insert(9, Support.StringCodec.MVe(2508));
			KeyTokenLicenseProvider.HardwareId = KeyTokenLicenseProvider.HardwareId.Insert(14, Support.StringCodec.MVe(2514));
			KeyTokenLicenseProvider.HardwareId = KeyTokenLicenseProvider.HardwareId.Insert(19, Support.StringCodec.MVe(2520));
			KeyTokenLicenseProvider.HardwareId = KeyTokenLicenseProvider.HardwareId.Insert(24, Support.StringCodec.MVe(2526));
			return KeyTokenLicenseProvider.HardwareId;
		}

		internal static string BuildMachineCode()
		{
			KeyTokenLicenseProvider.LicenseKey2 = "";
			try
			{
				KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.GetWmiIdentifiers();
			}
			catch
			{
				try
				{
					KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.GetDiskSerial();
				}
				catch
				{
					try
					{
						KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.GetWmiProperty();
					}
					catch
					{
						KeyTokenLicenseProvider.LicenseKey2 = "";
					}
				}
			}
			// The suffix is always appended, so the input to DecryptString is never empty, even
			// when every identifier source failed.
			KeyTokenLicenseProvider.LicenseKey2 += Support.StringCodec.MVe(2532);
			if (KeyTokenLicenseProvider.ProductName.Length > 0)
			{
				KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.ProductName + KeyTokenLicenseProvider.LicenseKey2;
			}
			KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.DecryptString(KeyTokenLicenseProvider.LicenseKey2);
			byte[] key = System.Text.Encoding.Unicode.GetBytes(KeyTokenLicenseProvider.LicenseKey2);
			KeyTokenLicenseProvider.LicenseKey2 = "";
			// As in BuildLicenseKey, DecryptString must return at least 8 characters here, or the
			// 16-byte loop throws.
			for (int i = 0; i < 16; i++)
			{
				KeyTokenLicenseProvider.LicenseKey2 += key[i].ToString(Support.StringCodec.MVe(2616));
			}
			KeyTokenLicenseProvider.LicenseKey2 = Support.StringCodec.MVe(2624) + KeyTokenLicenseProvider.LicenseKey2 + Support.StringCodec.MVe(2630);
			KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.LicenseKey2.Insert(9, Support.StringCodec.MVe(2636));
			KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.LicenseKey2.Insert(14, Support.StringCodec.MVe(2642));
			KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.LicenseKey2.Insert(19, Support.StringCodec.MVe(2648));
			KeyTokenLicenseProvider.LicenseKey2 = KeyTokenLicenseProvider.LicenseKey2.Insert(24, Support.StringCodec.MVe(2654));
			return KeyTokenLicenseProvider.LicenseKey2;
		}

		internal static uint SafeDeviceControl(string idx, string user, string code)
		{
			uint result;
			try
			{
				// The arguments are passed in a different order than received. code becomes the
				// written text, and idx and user form the path.
				result = KeyTokenLicenseProvider.DeviceControlOrThrow(code, idx, user);
			}
			catch
			{
				// Any failure returns 0, which cannot be told apart from a successful write of
				// zero bytes.
				result = 0u;
			}
			return result;
		}

		internal static string SafeReadNativeString(string path, string pp)
		{
			string result;
			try
			{
				result = KeyTokenLicenseProvider.ReadNativeString(path, pp);
			}
			catch
			{
				result = "";
			}
			return result;
		}

		internal static KeyTokenLicenseProvider.CustomRsa LoadKeyFromXml(string sPrivKey)
		{
			KeyTokenLicenseProvider.CustomRsa rsa = new KeyTokenLicenseProvider.CustomRsa();
			rsa.FromXmlString(sPrivKey);
			return rsa;
		}

		/// <summary>
		/// HashAlgorithm.Create returns null for an unrecognised algorithm name.
		/// </summary>
		internal static bool VerifySignature(KeyTokenLicenseProvider.CustomRsa csp, byte[] data, byte[] sig)
		{
			return csp.hVe(data, System.Security.Cryptography.HashAlgorithm.Create(Support.StringCodec.MVe(2660)), sig);
		}

		internal static byte[] ReadAllBytes(string fpath)
		{
			byte[] array;
			using (System.IO.FileStream fileStream = new System.IO.FileStream(fpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
			{
				int num = 0;
				long num2 = fileStream.Length;
				// The length is cast to int, so this cannot represent files of 2 GB or more.
				int num3 = (int)num2;
				array = new byte[num3];
				// FileStream.Read may return fewer bytes than requested, so the loop keeps reading
				// until the whole buffer is filled.
				while (num3 > 0)
				{
					int num4 = fileStream.Read(array, num, num3);
					num += num4;
					num3 -= num4;
				}
			}
			return array;
		}

		public static void WriteAllBytes(string fpath, byte[] data)
		{
			// FileMode.Create truncates an existing file. FileShare.Read lets other readers open
			// it while the write is in progress.
			using (System.IO.FileStream fileStream = new System.IO.FileStream(fpath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
			{
				fileStream.Write(data, 0, data.Length);
			}
		}

		private static string ReadNativeString(string path, string pp)
		{
			// Share mode 1 is FILE_SHARE_READ and disposition 3 is OPEN_EXISTING, so a missing
			// file fails instead of being created.
			uint num = KeyTokenLicenseProvider.CreateFile(path + Support.StringCodec.MVe(2670) + pp, KeyTokenLicenseProvider.SignBitMask, 1u, System.IntPtr.Zero, 3u, 0u, System.IntPtr.Zero);
			string result;
			// 4294967295 is INVALID_HANDLE_VALUE (0xFFFFFFFF) for a handle held as uint.
			if (num != 4294967295u)
			{
				uint nNumberOfBytesToRead = KeyTokenLicenseProvider.GetFileSize(num, System.IntPtr.Zero);
				byte[] array = new byte[(long)((ulong)nNumberOfBytesToRead)];
				uint num2 = 0u;
				KeyTokenLicenseProvider.ReadFile(num, array, nNumberOfBytesToRead, ref num2, System.IntPtr.Zero);
				KeyTokenLicenseProvider.CloseHandle(num);
				// Bytes are decoded as ASCII, so any byte above 0x7F becomes '?'.
				result = System.Text.Encoding.ASCII.GetString(array, 0, array.Length);
			}
			else
			{
				// The exception message is only the path. SafeReadNativeString turns this into an
				// empty string.
				throw new System.Exception(path);
			}
			return result;
		}

		private static uint DeviceControlOrThrow(string txt, string idx, string user)
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(txt);
			uint result = 0u;
			// Share mode 2 is FILE_SHARE_WRITE and disposition 2 is CREATE_ALWAYS, so any existing
			// target is truncated before the write.
			uint num = KeyTokenLicenseProvider.CreateFile(idx + Support.StringCodec.MVe(2676) + user, KeyTokenLicenseProvider.HighBitMask30, 2u, System.IntPtr.Zero, 2u, 0u, System.IntPtr.Zero);
			bool flag = KeyTokenLicenseProvider.WriteFile(num, bytes, (uint)bytes.Length, ref result, System.IntPtr.Zero);
			KeyTokenLicenseProvider.CloseHandle(num);
			if (!flag)
			{
				throw new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
			// This is the number of bytes WriteFile reported as written.
			return result;
		}

		/// <summary>
		/// The lookup runs once per process, behind hasLicense. The flag is set even when the query
		/// fails, so a failed lookup is not retried.
		/// </summary>
		private static string GetWmiProperty()
		{
			if (!KeyTokenLicenseProvider.hasLicense)
			{
				try
				{
					string text = string.Empty;
					System.Management.ManagementClass managementClass = new System.Management.ManagementClass(Support.StringCodec.MVe(2682));
					System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
					// This returns the first non-empty value in instance order. Instances whose
					// property read throws are skipped.
					foreach (System.Management.ManagementObject managementObject in instances)
					{
						if (text == string.Empty)
						{
							try
							{
								text = managementObject.Properties[Support.StringCodec.MVe(2716)].Value.ToString();
								if (text.Length == 0)
								{
									text = string.Empty;
								}
								else
								{
									break;
								}
							}
							catch
							{
							}
						}
					}
					KeyTokenLicenseProvider.licenseOwner = text;
				}
				catch
				{
				}
				KeyTokenLicenseProvider.hasLicense = true;
			}
			if (KeyTokenLicenseProvider.licenseOwner == string.Empty)
			{
				KeyTokenLicenseProvider.licenseOwner = "";
			}
			return KeyTokenLicenseProvider.licenseOwner;
		}

		/// <summary>
		/// The flag is set before the query, so a failing query is not retried. A later call
		/// returns whatever activationUrl held.
		/// </summary>
		private static string GetWmiIdentifiers()
		{
			if (!KeyTokenLicenseProvider.isActivated)
			{
				KeyTokenLicenseProvider.isActivated = true;
				try
				{
					System.Management.ManagementObjectCollection managementObjectCollection = KeyTokenLicenseProvider.QueryInstances(Support.StringCodec.MVe(2742));
					// Three properties are read from the first usable instance for each property.
					// A missing property contributes an empty string instead of failing the whole
					// value.
					KeyTokenLicenseProvider.activationUrl = KeyTokenLicenseProvider.GetFirstPropertyValue(managementObjectCollection, Support.StringCodec.MVe(2776)) + KeyTokenLicenseProvider.GetFirstPropertyValue(managementObjectCollection, Support.StringCodec.MVe(2794)) + KeyTokenLicenseProvider.GetFirstPropertyValue(managementObjectCollection, Support.StringCodec.MVe(2822));
				}
				catch
				{
				}
				if (KeyTokenLicenseProvider.activationUrl == string.Empty)
				{
					KeyTokenLicenseProvider.activationUrl = "";
				}
			}
			return KeyTokenLicenseProvider.activationUrl;
		}

		/// <summary>
		/// The first source is GetFirmwareUuid. The WMI scan below runs only when that source is
		/// empty. The result is cached behind hasError, even when empty.
		/// </summary>
		private static string GetPhysicalMacAddress()
		{
			if (!KeyTokenLicenseProvider.hasError)
			{
				try
				{
					string text = KeyTokenLicenseProvider.GetFirmwareUuid();
					if (text.Length == 0)
					{
						text = string.Empty;
						System.Management.ManagementClass managementClass = new System.Management.ManagementClass(Support.StringCodec.MVe(2850));
						System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
						foreach (System.Management.ManagementObject managementObject in instances)
						{
							if (!(text == string.Empty))
							{
								break;
							}
							try
							{
								// The instance must have the boolean property set to true and a
								// non-empty value. A non-bool value throws on the cast, is
								// swallowed, and that instance is skipped.
								if (managementObject[Support.StringCodec.MVe(2920)] != null && (bool)managementObject[Support.StringCodec.MVe(2942)] && managementObject[Support.StringCodec.MVe(2964)] != null && managementObject[Support.StringCodec.MVe(2988)].ToString().Length > 0)
								{
									text = managementObject[Support.StringCodec.MVe(3012)].ToString().ToUpper();
									text = text.Replace(Support.StringCodec.MVe(3036), "");
								}
							}
							catch
							{
							}
						}
					}
					KeyTokenLicenseProvider.lastError = text;
				}
				catch
				{
				}
				KeyTokenLicenseProvider.hasError = true;
			}
			if (KeyTokenLicenseProvider.lastError == string.Empty)
			{
				KeyTokenLicenseProvider.lastError = "";
			}
			return KeyTokenLicenseProvider.lastError;
		}

		/// <summary>
		/// The result is computed once and cached behind userNameSet. Later calls return the cached
		/// value even if it is empty.
		/// </summary>
		private static string GetNetworkMacAddress()
		{
			if (!KeyTokenLicenseProvider.userNameSet)
			{
				try
				{
					System.Collections.Generic.List<string> hs = new System.Collections.Generic.List<string>();
					System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(Support.StringCodec.MVe(3042));
					foreach (System.Management.ManagementObject managementObject in managementObjectSearcher.Get())
					{
						// Only adapters whose value contains the marker are kept. The separator is
						// stripped from each one so it can be compared with
						// PhysicalAddress.ToString, which has no separators.
						if (managementObject[Support.StringCodec.MVe(3270)].ToString().Contains(Support.StringCodec.MVe(3296)))
						{
							string item = managementObject[Support.StringCodec.MVe(3308)].ToString().Replace(Support.StringCodec.MVe(3332), "");
							hs.Add(item);
						}
					}
					string text = "";
					int num = 2147483647;
					foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
					{
						if (networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet || networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetFx || networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetT)
						{
							if (networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
							{
								string text2 = networkInterface.GetPhysicalAddress().ToString();
								if (hs.Contains(text2))
								{
									System.Net.NetworkInformation.IPv4InterfaceProperties iPv4Properties = networkInterface.GetIPProperties().GetIPv4Properties();
									// Among matching Ethernet interfaces that support IPv4, the
									// lowest IPv4 interface index wins. This makes the choice
									// independent of enumeration order.
									if (iPv4Properties != null && iPv4Properties.Index < num)
									{
										num = iPv4Properties.Index;
										text = text2;
									}
								}
							}
						}
					}
					string text3 = "";
					if (text.Length > 0)
					{
						// A separator is placed between each pair of characters. For example, 12
						// characters give 6 pairs joined by 5 separators. With an odd length, the
						// last character is dropped.
						for (int i = 0; i < text.Length / 2; i++)
						{
							if (i > 0)
							{
								text3 += Support.StringCodec.MVe(3338);
							}
							text3 += text.Substring(i * 2, 2);
						}
						KeyTokenLicenseProvider.userName = text3;
					}
					else
					{
						// If no adapter matched, or the lookup threw, the value from
						// GetPhysicalMacAddress is used instead.
						KeyTokenLicenseProvider.userName = KeyTokenLicenseProvider.GetPhysicalMacAddress();
					}
				}
				catch
				{
					KeyTokenLicenseProvider.userName = KeyTokenLicenseProvider.GetPhysicalMacAddress();
				}
				KeyTokenLicenseProvider.userNameSet = true;
			}
			if (KeyTokenLicenseProvider.userName == string.Empty)
			{
				KeyTokenLicenseProvider.userName = "";
			}
			return KeyTokenLicenseProvider.userName;
		}

		/// <summary>
		/// The first instance whose property can be read wins, even if its value is empty, because
		/// the loop breaks right after the read. A null property throws inside ToString and moves
		/// on to the next instance.
		/// </summary>
		internal static string GetWmiPropertyValue(string c, string p)
		{
			string result = "";
			try
			{
				System.Management.ManagementClass managementClass = new System.Management.ManagementClass(c);
				System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (System.Management.ManagementObject managementObject in instances)
				{
					if (result == "")
					{
						try
						{
							result = managementObject[p].ToString();
							break;
						}
						catch
						{
							result = "";
						}
					}
				}
			}
			catch
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// This behaves like GetWmiPropertyValue over an existing collection. Callers that read
		/// several properties enumerate the same collection once per property.
		/// </summary>
		internal static string GetFirstPropertyValue(System.Management.ManagementObjectCollection moc, string p)
		{
			string result = "";
			try
			{
				foreach (System.Management.ManagementObject managementObject in moc)
				{
					if (result == "")
					{
						try
						{
							result = managementObject[p].ToString();
							break;
						}
						catch
						{
							result = "";
						}
					}
				}
			}
			catch
			{
				result = "";
			}
			return result;
		}

		internal static System.Management.ManagementObjectCollection QueryInstances(string c)
		{
			System.Management.ManagementClass managementClass = new System.Management.ManagementClass(c);
			return managementClass.GetInstances();
		}

		/// <summary>
		/// Four properties are concatenated in a fixed order. Changing that order changes every
		/// derived key. The flag is set before the query, so it runs at most once.
		/// </summary>
		private static string GetBoardIdentifiers()
		{
			if (!KeyTokenLicenseProvider.replyReceived)
			{
				try
				{
					KeyTokenLicenseProvider.replyReceived = true;
					System.Management.ManagementObjectCollection managementObjectCollection = KeyTokenLicenseProvider.QueryInstances(Support.StringCodec.MVe(3344));
					KeyTokenLicenseProvider.serverReply = KeyTokenLicenseProvider.GetFirstPropertyValue(managementObjectCollection, Support.StringCodec.MVe(3368)) + KeyTokenLicenseProvider.GetFirstPropertyValue(managementObjectCollection, Support.StringCodec.MVe(3396)) + KeyTokenLicenseProvider.GetFirstPropertyValue(managementObjectCollection, Support.StringCodec.MVe(3434)) + KeyTokenLicenseProvider.GetFirstPropertyValue(managementObjectCollection, Support.StringCodec.MVe(3460));
				}
				catch
				{
					KeyTokenLicenseProvider.serverReply = "";
				}
			}
			return KeyTokenLicenseProvider.serverReply;
		}

		/// <summary>
		/// This is cached behind trialShown and queried at most once per process.
		/// </summary>
		private static string GetBiosSerial()
		{
			if (!KeyTokenLicenseProvider.trialShown)
			{
				try
				{
					KeyTokenLicenseProvider.trialShown = true;
					KeyTokenLicenseProvider.trialMessage = KeyTokenLicenseProvider.GetWmiPropertyValue(Support.StringCodec.MVe(3478), Support.StringCodec.MVe(3524));
				}
				catch
				{
					KeyTokenLicenseProvider.trialMessage = "";
				}
			}
			return KeyTokenLicenseProvider.trialMessage;
		}

		/// <summary>
		/// This uses two queries. The first collects keys from objects that pass the null and
		/// excluded-value filters. The second looks up those keys in order, and the first usable
		/// match is returned trimmed.
		/// </summary>
		private static string GetDiskSerial()
		{
			string result;
			if (KeyTokenLicenseProvider.expiryKnown)
			{
				result = KeyTokenLicenseProvider.expiryText;
			}
			else
			{
				// The cache flag is set before querying, so failures are cached as an empty
				// string.
				KeyTokenLicenseProvider.expiryKnown = true;
				KeyTokenLicenseProvider.expiryText = "";
				try
				{
					System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
					System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(Support.StringCodec.MVe(3552));
					foreach (System.Management.ManagementObject managementObject in managementObjectSearcher.Get())
					{
						if (managementObject[Support.StringCodec.MVe(3614)] != null && managementObject[Support.StringCodec.MVe(3634)] != null && managementObject[Support.StringCodec.MVe(3664)].ToString() != Support.StringCodec.MVe(3694) && managementObject[Support.StringCodec.MVe(3704)].ToString() != Support.StringCodec.MVe(3734))
						{
							arrayList.Add(managementObject[Support.StringCodec.MVe(3746)].ToString());
						}
					}
					managementObjectSearcher = new System.Management.ManagementObjectSearcher(Support.StringCodec.MVe(3766));
					System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
					foreach (string text in arrayList)
					{
						foreach (System.Management.ManagementObject managementObject2 in managementObjectCollection)
						{
							if (managementObject2[Support.StringCodec.MVe(3836)] != null)
							{
								string text2 = managementObject2[Support.StringCodec.MVe(3846)].ToString();
								if (text2 == text && managementObject2[Support.StringCodec.MVe(3856)] != null)
								{
									object obj = managementObject2[Support.StringCodec.MVe(3884)];
									// A value that is empty or starts with the U+001F control
									// character is rejected. The break only leaves the inner loop,
									// so the next key is still tried.
									if (obj == null || obj.ToString() == string.Empty || obj.ToString()[0] == System.Convert.ToChar(31))
									{
										break;
									}
									KeyTokenLicenseProvider.expiryText = obj.ToString().Trim();
									result = KeyTokenLicenseProvider.expiryText;
									return result;
								}
							}
						}
					}
				}
				catch
				{
					KeyTokenLicenseProvider.expiryText = "";
				}
				result = "";
			}
			return result;
		}

		/// <summary>
		/// This follows the same two-query pattern as GetDiskSerial. Here the returned value comes
		/// from the first query's dictionary, and the second query only confirms that the key
		/// exists.
		/// </summary>
		private static string GetDiskSerialMap()
		{
			string result;
			if (KeyTokenLicenseProvider.machineChecked)
			{
				result = KeyTokenLicenseProvider.machineName;
			}
			else
			{
				KeyTokenLicenseProvider.machineChecked = true;
				KeyTokenLicenseProvider.machineName = "";
				try
				{
					System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
					System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
					System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(Support.StringCodec.MVe(3912));
					foreach (System.Management.ManagementObject managementObject in managementObjectSearcher.Get())
					{
						if (managementObject[Support.StringCodec.MVe(3974)] != null && managementObject[Support.StringCodec.MVe(3994)] != null && managementObject[Support.StringCodec.MVe(4024)].ToString() != Support.StringCodec.MVe(4054) && managementObject[Support.StringCodec.MVe(4064)].ToString() != Support.StringCodec.MVe(4094))
						{
							arrayList.Add(managementObject[Support.StringCodec.MVe(4106)].ToString());
							if (managementObject[Support.StringCodec.MVe(4126)] != null && managementObject[Support.StringCodec.MVe(4154)].ToString().Trim().Length > 0)
							{
								// Only trimmed, non-empty values are stored. On duplicate keys,
								// the indexer keeps the last one seen.
								dictionary[managementObject[Support.StringCodec.MVe(4182)].ToString()] = managementObject[Support.StringCodec.MVe(4202)].ToString().Trim();
							}
						}
					}
					managementObjectSearcher = new System.Management.ManagementObjectSearcher(Support.StringCodec.MVe(4230));
					System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
					foreach (string text in arrayList)
					{
						foreach (System.Management.ManagementObject managementObject2 in managementObjectCollection)
						{
							if (managementObject2[Support.StringCodec.MVe(4300)] != null)
							{
								string text2 = managementObject2[Support.StringCodec.MVe(4310)].ToString();
								if (text2 == text && dictionary.ContainsKey(text2))
								{
									KeyTokenLicenseProvider.machineName = dictionary[text2];
									result = KeyTokenLicenseProvider.machineName;
									return result;
								}
							}
						}
					}
				}
				catch
				{
				}
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The first instance that has a non-null value and survives the exclusion checks below is
		/// used. Instances that fail these checks leave the text empty, and the scan continues.
		/// </summary>
		private static string GetDeviceName()
		{
			if (!KeyTokenLicenseProvider.signatureValid)
			{
				KeyTokenLicenseProvider.signatureValid = true;
				try
				{
					string text = string.Empty;
					System.Management.ManagementClass managementClass = new System.Management.ManagementClass(Support.StringCodec.MVe(4320));
					System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (System.Management.ManagementObject managementObject in instances)
					{
						try
						{
							if (text == string.Empty && managementObject.Properties[Support.StringCodec.MVe(4354)] != null && managementObject.Properties[Support.StringCodec.MVe(4380)].Value != null)
							{
								text = managementObject.Properties[Support.StringCodec.MVe(4406)].Value.ToString();
								if (text.Length > 0 && text.IndexOf(Support.StringCodec.MVe(4432)) >= 0)
								{
									text = "";
								}
								if (managementObject.Properties[Support.StringCodec.MVe(4450)] != null && managementObject.Properties[Support.StringCodec.MVe(4480)].Value != null)
								{
									if (managementObject.Properties[Support.StringCodec.MVe(4510)].Value.ToString() == Support.StringCodec.MVe(4540))
									{
										text = "";
									}
									if (managementObject.Properties[Support.StringCodec.MVe(4550)].Value.ToString() == Support.StringCodec.MVe(4580))
									{
										text = "";
									}
								}
								if (text.Length == 0)
								{
									text = string.Empty;
								}
								else
								{
									break;
								}
							}
						}
						catch
						{
						}
					}
					if (text == string.Empty)
					{
						text = "";
					}
					KeyTokenLicenseProvider.signature = text;
					if (KeyTokenLicenseProvider.signature.Length > 0)
					{
						// Only the part after the last backslash is kept. For example, "A\B\C"
						// becomes "C", and a value with no backslash is kept whole.
						string[] array = KeyTokenLicenseProvider.signature.Split(new char[]
						{
							'\\'
						});
						KeyTokenLicenseProvider.signature = array[array.Length - 1];
					}
				}
				catch
				{
					KeyTokenLicenseProvider.signature = "";
				}
			}
			return KeyTokenLicenseProvider.signature;
		}

		/// <summary>
		/// This reads the first structure returned by GetAdaptersInfo and formats Size bytes of its
		/// Digest. It returns an empty string on any failure.
		/// </summary>
		internal static string GetFirmwareUuid()
		{
			string text = string.Empty;
			string result;
			try
			{
				long size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(KeyTokenLicenseProvider.FirmwareTableBuffer));
				System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(new System.IntPtr(size));
				int num = KeyTokenLicenseProvider.GetAdaptersInfo(intPtr, ref size);
				// 111 is ERROR_BUFFER_OVERFLOW. The call has updated size to the required length,
				// so the buffer is grown and the call is retried once.
				if (num == 111)
				{
					intPtr = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(intPtr, new System.IntPtr(size));
					num = KeyTokenLicenseProvider.GetAdaptersInfo(intPtr, ref size);
				}
				// 0 is NO_ERROR. Only then does the buffer hold valid data.
				if (num == 0)
				{
					KeyTokenLicenseProvider.FirmwareTableBuffer buffer = (KeyTokenLicenseProvider.FirmwareTableBuffer)System.Runtime.InteropServices.Marshal.PtrToStructure(intPtr, typeof(KeyTokenLicenseProvider.FirmwareTableBuffer));
					// Size comes from the native data. It must not exceed the Digest array length,
					// or indexing throws. That exception is caught, and the result is an empty
					// string.
					for (int i = 0; i < (long)((ulong)buffer.Size); i++)
					{
						text += buffer.Digest[i].ToString(Support.StringCodec.MVe(4592));
					}
					System.Runtime.InteropServices.Marshal.FreeHGlobal(intPtr);
				}
				else
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(intPtr);
				}
			}
			catch
			{
			}
			if (text == string.Empty)
			{
				text = "";
			}
			result = text;
			return result;
		}
		private uint bitsRemaining = 1u;
		public KeyTokenLicenseProvider()
		{
		}

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.DateTime GetCurrentTime()
		{
			// This is local time, so it can jump when the clock or daylight saving changes.
			return System.DateTime.Now;
		}

		/// <summary>
		/// The object-typed wrappers below cast their arguments back to the expected type. Any
		/// other type throws InvalidCastException. NoInlining keeps each one as a separate call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddElapsedHandler(object obj, object tmr)
		{
			((System.Timers.Timer)obj).Elapsed += (System.Timers.ElapsedEventHandler)tmr;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTimerEnabled(object obj, bool s)
		{
			((System.Timers.Timer)obj).Enabled = s;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyFullName(object obj)
		{
			return ((System.Reflection.Assembly)obj).FullName;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSortedListValue(object dic, object key)
		{
			return ((System.Collections.SortedList)dic)[key];
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle rth)
		{
			return System.Type.GetTypeFromHandle(rth);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetReferencedAssemblies2(object obj)
		{
			return ((System.Reflection.Assembly)obj).GetReferencedAssemblies();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyName(object obj)
		{
			return ((System.Reflection.Assembly)obj).GetName();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyNameText(object o)
		{
			return ((System.Reflection.AssemblyName)o).FullName;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object s1, object s2)
		{
			// Strings are compared by value using ordinal comparison. Two nulls compare as equal.
			return (string)s1 == (string)s2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetManifestResource(object obj, object name)
		{
			return ((System.Reflection.Assembly)obj).GetManifestResourceStream((string)name);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBinaryReaderStream(object obj)
		{
			return ((System.IO.BinaryReader)obj).BaseStream;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetStreamPosition(object obj, long pos)
		{
			((System.IO.Stream)obj).Position = pos;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static long GetStreamLength(object obj)
		{
			return ((System.IO.Stream)obj).Length;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadBinaryBytes(object obj, int count)
		{
			// ReadBytes returns fewer bytes than count when the end of the stream is reached
			// first.
			return ((System.IO.BinaryReader)obj).ReadBytes(count);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFolderPath(System.Environment.SpecialFolder sf)
		{
			return System.Environment.GetFolderPath(sf);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object obj1, object obj2)
		{
			return (string)obj1 + (string)obj2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool DirectoryExists(object obj)
		{
			return System.IO.Directory.Exists((string)obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateDirectory(object obj)
		{
			return System.IO.Directory.CreateDirectory((string)obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLicenseKey()
		{
			return KeyTokenLicenseProvider.BuildLicenseKey();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsLicenseValid()
		{
			// This returns IsLicenseRevoked's result unchanged, without negating it.
			return KeyTokenLicenseProvider.IsLicenseRevoked();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object OpenRegistrySubKey(object obj, object name, bool write)
		{
			// OpenSubKey returns null when the subkey does not exist.
			return ((Microsoft.Win32.RegistryKey)obj).OpenSubKey((string)name, write);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRegistryValue(object obj, object key)
		{
			// GetValue returns null for a missing value name.
			return ((Microsoft.Win32.RegistryKey)obj).GetValue((string)key);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool VerifyWithKey(object obj, object txt, object data, object sig)
		{
			return ((KeyTokenLicenseProvider.LicenseRecord)obj).DecryptAndParse((string)txt, (byte[])data, (byte[])sig);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object DecodeText(object obj)
		{
			return Support.StringCodec.MYe(obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetStringLength(object obj)
		{
			return ((string)obj).Length;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool FileExists(object obj)
		{
			return System.IO.File.Exists((string)obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDirectoryName(object obj)
		{
			return System.IO.Path.GetDirectoryName((string)obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadNativeStringBoxed(object obj1, object obj2)
		{
			return KeyTokenLicenseProvider.SafeReadNativeString((string)obj1, (string)obj2);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatThreeStrings(object obj1, object obj2, object obj3)
		{
			return (string)obj1 + (string)obj2 + (string)obj3;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetUnicodeEncoding2()
		{
			return System.Text.Encoding.Unicode;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadFileBytes(object obj)
		{
			return KeyTokenLicenseProvider.ReadAllBytes((string)obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object DecodeBytes(object c, object data)
		{
			return ((System.Text.Encoding)c).GetString((byte[])data);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetTickCount()
		{
			// TickCount is a signed 32-bit millisecond count. It turns negative after about 24.9
			// days of uptime.
			return System.Environment.TickCount;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateRegistrySubKey(object obj, object key)
		{
			// CreateSubKey opens the subkey if it already exists and creates it otherwise.
			return ((Microsoft.Win32.RegistryKey)obj).CreateSubKey((string)key);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object EncryptWithKey(object obj, object data, object sig)
		{
			return ((KeyTokenLicenseProvider.LicenseRecord)obj).EncryptToBase64((byte[])data, (byte[])sig);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetRegistryValue(object obj, object key, object value)
		{
			((Microsoft.Win32.RegistryKey)obj).SetValue((string)key, value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseRegistryKey(object obj)
		{
			((Microsoft.Win32.RegistryKey)obj).Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static uint DeviceControlBoxed(object txt, object user, object sig)
		{
			// The arguments are forwarded by position to SafeDeviceControl(idx, user, code). So
			// txt becomes idx and sig becomes the written text.
			return KeyTokenLicenseProvider.SafeDeviceControl((string)txt, (string)user, (string)sig);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object EncodeBytes(object obj1, object obj2)
		{
			return ((System.Text.Encoding)obj1).GetBytes((string)obj2);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteStreamBytes(object obj1, object obj2, int off, int len)
		{
			((System.IO.Stream)obj1).Write((byte[])obj2, off, len);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseStream(object obj)
		{
			((System.IO.Stream)obj).Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCipherMode(object obj, System.Security.Cryptography.CipherMode cm)
		{
			((System.Security.Cryptography.SymmetricAlgorithm)obj).Mode = cm;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateEncryptor3(object obj, object key, object iv)
		{
			return ((System.Security.Cryptography.SymmetricAlgorithm)obj).CreateEncryptor((byte[])key, (byte[])iv);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAsciiEncoding()
		{
			return System.Text.Encoding.ASCII;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateCipherOptions(bool b1, bool b2, bool b3, bool b4, bool b5, bool b6)
		{
			// The six flags are forwarded to BuildFingerprint in the same order.
			return KeyTokenLicenseProvider.BuildFingerprint(b1, b2, b3, b4, b5, b6);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void FlushCryptoStream(object obj)
		{
			((System.Security.Cryptography.CryptoStream)obj).FlushFinalBlock();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object MemoryStreamToArray(object obj)
		{
			return ((System.IO.MemoryStream)obj).ToArray();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToBase64Text(object obj)
		{
			return System.Convert.ToBase64String((byte[])obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FromBase64Text(object obj)
		{
			// This throws FormatException for text that is not valid Base64.
			return System.Convert.FromBase64String((string)obj);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateDecryptor2(object obj, object key, object iv)
		{
			return ((System.Security.Cryptography.SymmetricAlgorithm)obj).CreateDecryptor((byte[])key, (byte[])iv);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object DecodeBytesRange(object c, object data, int off, int len)
		{
			return ((System.Text.Encoding)c).GetString((byte[])data, off, len);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfText(object str, object txt)
		{
			// string.IndexOf(string) uses the current culture's comparison rules.
			return ((string)str).IndexOf((string)txt);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseBinaryReader(object obj)
		{
			((System.IO.BinaryReader)obj).Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool VerifyBlob(object sp, object data)
		{
			// This forwards to LicenseSettings.VerifyLicenseBlob.
			return ((KeyTokenLicenseProvider.LicenseSettings)sp).VerifyLicenseBlob((byte[])data);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool VerifyLicenseBlob(object sp, object sig)
		{
			// Despite its name, this forwards to LicenseSettings.LoadSettings, not
			// VerifyLicenseBlob.
			return ((KeyTokenLicenseProvider.LicenseSettings)sp).LoadSettings((byte[])sig);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ReadInt32Value(object obj)
		{
			// This reads four little-endian bytes and throws EndOfStreamException if fewer remain.
			return ((System.IO.BinaryReader)obj).ReadInt32();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetSortedListValue(object dic, object key, object val)
		{
			((System.Collections.SortedList)dic)[key] = val;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDefaultInstance()
		{
			return LicenseHost.One.GetHost();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyConfiguration(object obj, ActivationModes.ActivationMode bypass)
		{
			((App.Licensing.LicenseManager2)obj).SetStateInfo(bypass);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyRegistration(object obj, ProtectionOptions.ProtectionLevel digest)
		{
			((App.Licensing.LicenseManager2)obj).SetPrimaryRecord(digest);
		}
	}
}
