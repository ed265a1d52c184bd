/*
 * Holds license state as plain fields with accessors, and persists license text to three places: a
 * registry key in the hive chosen by SelectHive, a store file beside the assembly, and a file
 * under common application data. A read takes the record with the highest Sequence across those
 * places. A write loads that newest record, replaces its license text, and saves the same record
 * to all three places. Both paths run under a lock on KeyTokenLicenseProvider.SyncRoot after
 * EnsureInitialized. Each place is tried in its own try block, so one failing place never stops
 * the others.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Microsoft.Win32;
using App.Licensing2;
using OKe;
using Ooe;
using fe;

namespace App.Licensing
{
	internal class LicenseManager2
	{
		#region Miembros privados
		/// <summary>
		/// Within this class these values are only stored and returned through the accessors below.
		/// Nothing here interprets or enforces them.
		/// </summary>
		bool floatingLicense;
		string licenseServer;
		DateTime expirationDate;
		bool activated;
		bool registered;
		int expirationDays;
		int maxRuns;
		int executions;
		int checkLevel;
		int timeBudget;
		bool offline;
		bool demo;
		int runtime;
		bool locked;
		int globalTime;
		int instanceCounter;
		int instances;
		bool tampered;
		bool blocked;
		bool dirty;
		string hardwareId;
		string productKey;
		
		/// <summary>
		/// GetLicenseCache hands out this same instance, so a caller that changes the returned list
		/// changes this manager's cache.
		/// </summary>
		SortedList licenseCache;
		/// <summary>
		/// Null until set. LicenseProvider2.GetActiveRecord reads primaryRecord through
		/// GetPrimaryRecord.
		/// </summary>
		ActivationRecord primaryRecord;
		ActivationRecord backupRecord;
		ActivationRecord fallbackRecord;
		ValidationState stateInfo;
		bool isExternal;

		bool synced;
		bool retried;
		bool shadowed;
		bool verified;
		bool networkChecked;
		bool remoteAllowed;
		bool floatingChecked;
		#endregion

		#region Constructores y destructores
		/// <summary>
		/// Expiration defaults to the moment of construction and the cache starts empty. The server
		/// and product key come from LicenseGuard.DecryptString with fixed ids.
		/// </summary>
		internal LicenseManager2()
		{
			App.Diagnostics.TraceHelper.Reset();

			expirationDate	= DateTime.Now;
			hardwareId		= KeyTokenLicenseProvider.StoreNames.DefaultHardwareId;
			licenseCache	= new SortedList();
		    licenseServer   = LicenseGuard.DecryptString( 12650 );
			productKey		= LicenseGuard.DecryptString( 12668 );
		}
		#endregion

		#region Propiedades y accesores
		/// <summary>
		/// The property and the GetFloatingLicense/SetFloatingLicense pair all read and write the
		/// same field.
		/// </summary>
		public bool FloatingLicense
		{
			set
			{
				floatingLicense=value;
			}
			get
			{
				return floatingLicense;
			}
		}

		public bool GetFloatingLicense()
		{
			return FloatingLicense;
		}

		public void SetFloatingLicense(bool value)
		{
			FloatingLicense=value;
		}

		public string GetProductKey()
		{
			return productKey;
		}

		public void SetProductKey(string value)
		{
			productKey=value;
		}

		public ActivationRecord GetPrimaryRecord()
		{
			return primaryRecord;
		}

		public void SetPrimaryRecord(ActivationRecord value)
		{
			primaryRecord=value;
		}

		public ActivationRecord GetBackupRecord()
		{
			return backupRecord;
		}

		public void SetBackupRecord(ActivationRecord value)
		{
			backupRecord=value;
		}

		public ActivationRecord GetFallbackRecord()
		{
			return fallbackRecord;
		}

		public void SetFallbackRecord(ActivationRecord value)
		{
			fallbackRecord=value;
		}

		public ValidationState GetStateInfo()
		{
			return stateInfo;
		}

		public void SetStateInfo(ValidationState value)
		{
			stateInfo=value;
		}

		public bool GetIsExternal()
		{
			return isExternal;
		}

		public void SetIsExternal(bool value)
		{
			isExternal=value;
		}

		public string LicenseServer
		{
			set
			{
				licenseServer=value;
			}
			get
			{
				return licenseServer;
			}
		}

		public DateTime ExpirationDate
		{
			set
			{
				expirationDate=value;
			}
			get
			{
				return expirationDate;
			}
		}

		public bool GetActivated()
		{
			return activated;
		}

		public void SetActivated(bool value)
		{
			activated=value;
		}

		public bool GetRegistered()
		{
			return registered;
		}

		public void SetRegistered(bool value)
		{
			registered=value;
		}

		public int ExpirationDays
		{
			set
			{
				expirationDays=value;
			}
			get
			{
				return expirationDays;
			}
		}

		public int GetMaxRuns()
		{
			return maxRuns;
		}

		public void SetMaxRuns(int value)
		{
			maxRuns=value;
		}

		public int Executions
		{
			set
			{
				executions=value;
			}
			get
			{
				return executions;
			}
		}

		public int GetTimeBudget()
		{
			return timeBudget;
		}

		public void SetTimeBudget(int value)
		{
			timeBudget=value;
		}

		public bool GetOffline()
		{
			return offline;
		}

		public void SetOffline(bool value)
		{
			offline=value;
		}

		public bool GetDemo()
		{
			return demo;
		}

		public void SetDemo(bool value)
		{
			demo=value;
		}

		public int Runtime
		{
			set
			{
				runtime=value;
			}
			get
			{
				return runtime;
			}
		}

		public bool GetLocked()
		{
			return locked;
		}

		public void SetLocked(bool value)
		{
			locked=value;
		}

		public int GlobalTime
		{
			set
			{
				globalTime=value;
			}
			get
			{
				return globalTime;
			}
		}

		public int GetInstanceCounter()
		{
			return instanceCounter;
		}

		public void SetInstanceCounter(int value)
		{
			instanceCounter=value;
		}

		public int Instances
		{
			set
			{
				instances=value;
			}
			get
			{
				return instances;
			}
		}

		public bool GetTampered()
		{
			return tampered;
		}

		public void SetTampered(bool value)
		{
			tampered=value;
		}

		public bool GetBlocked()
		{
			return blocked;
		}

		public void SetBlocked(bool value)
		{
			blocked=value;
		}

		public bool GetDirty()
		{
			return dirty;
		}

		public void SetDirty(bool value)
		{
			dirty=value;
		}

		public string HardwareID
		{
			set
			{
				hardwareId=value;
			}
			get
			{
				return hardwareId;
			}
		}

		public SortedList GetLicenseCache()
		{
			return licenseCache;
		}

		public void SetLicenseCache(SortedList value)
		{
			licenseCache=value;
		}

		public bool GetSynced()
		{
			return synced;
		}

		public void SetSynced(bool value)
		{
			synced=value;
		}

		public bool GetRetried()
		{
			return retried;
		}

		public void SetRetried(bool value)
		{
			retried=value;
		}

		public bool GetShadowed()
		{
			return shadowed;
		}

		public void SetShadowed(bool value)
		{
			shadowed=value;
		}

		public bool GetVerified()
		{
			return verified;
		}

		public void SetVerified(bool value)
		{
			verified=value;
		}

		public bool GetNetworkChecked()
		{
			return networkChecked;
		}

		public void SetNetworkChecked(bool value)
		{
			networkChecked=value;
		}

		public bool GetRemoteAllowed()
		{
			return remoteAllowed;
		}

		public void SetRemoteAllowed(bool value)
		{
			remoteAllowed=value;
		}

		public bool GetFloatingChecked()
		{
			return floatingChecked;
		}

		public void SetFloatingChecked(bool value)
		{
			floatingChecked=value;
		}

		public int GetCheckLevel()
		{
			return checkLevel;
		}

		public void SetCheckLevel(int value)
		{
			checkLevel=value;
		}
		#endregion

		#region Almacenamiento de la licencia
		/// <summary>
		/// Returns the LicenseText of the newest stored record. If nothing loads, it returns the
		/// text of a fresh default record, and it returns "" if anything throws.
		/// </summary>
		public string ReadLicenseFromStore()
		{
			try
			{
				// The lock serializes this read with WriteLicenseToStore and with any other code
				// that locks SyncRoot.
				lock (KeyTokenLicenseProvider.SyncRoot)
				{
					KeyTokenLicenseProvider.EnsureInitialized();
					KeyTokenLicenseProvider.LicenseRecord record = LoadNewestRecord( 12686, 12692 );
					return record.LicenseText;
				}
			}
			catch
			{
			}
			return "";
		}

		public void WriteLicenseToStore(string value)
		{
			try
			{
				lock (KeyTokenLicenseProvider.SyncRoot)
				{
					KeyTokenLicenseProvider.EnsureInitialized();
					// Starting from the newest existing record means only LicenseText changes, and
					// the record's other fields are carried into every place written below.
					KeyTokenLicenseProvider.LicenseRecord record = LoadNewestRecord( 12698, 12704 );
					record.LicenseText = value;

					try
					{
						// The registry write targets only the primary root, although reads also
						// fall back to the secondary root.
						string root		= KeyTokenLicenseProvider.StoreNames.RegistryRootPrimary;
						string subKey	= KeyTokenLicenseProvider.ProductKeyName + LicenseGuard.DecryptString( 12710 );
						RegistryKey hive = SelectHive();
						// A read-only open tests whether the key exists and creates it if not. It
						// then reopens the key writable, because SetValue needs write access.
						RegistryKey key = hive.OpenSubKey(root + subKey, false);
						if (key == null)
						{
							hive = SelectHive();
							key = hive.CreateSubKey(root + subKey);
						}
						hive = SelectHive();
						key = hive.OpenSubKey(root + subKey, true);
						if (key != null)
						{
							// The value holds the record saved with the provider's key and IV,
							// which is the same form LoadNewestRecord reads back.
							key.SetValue(LicenseGuard.DecryptString( 12716 ), record.Save(KeyTokenLicenseProvider.EncryptionKey, KeyTokenLicenseProvider.EncryptionIv));
							key.Close();
						}
					}
					catch
					{
					}

					try
					{
						string location = LicenseGuard.GetAssemblyLocation(GetType().Assembly).ToString();
						// The file beside the assembly is written only when the assembly location
						// is known and exists on disk.
						if (location.Length > 0 && File.Exists(location))
						{
							KeyTokenLicenseProvider.WriteStoreFile(Path.GetDirectoryName(location), KeyTokenLicenseProvider.StoreFileName, record.Save(KeyTokenLicenseProvider.EncryptionKey, KeyTokenLicenseProvider.EncryptionIv));
						}
					}
					catch
					{
					}

					try
					{
						// FileMode.Create truncates any existing file. The bytes are UTF-16
						// (Encoding.Unicode), matching the decoding in LoadNewestRecord. If the
						// folder is missing, the exception is swallowed.
						using (FileStream stream = new FileStream(GetCommonStorePath(), FileMode.Create, FileAccess.ReadWrite))
						{
							byte[] data = Encoding.Unicode.GetBytes(record.Save(KeyTokenLicenseProvider.EncryptionKey, KeyTokenLicenseProvider.EncryptionIv));
							stream.Write(data, 0, data.Length);
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The method checks the registry, the file beside the assembly, and the common file in
		/// that order, passing each loaded record through PickNewest. For example, with sequences
		/// 3, 5 and 4, the file beside the assembly wins. It never returns null.
		/// </summary>
		private KeyTokenLicenseProvider.LicenseRecord LoadNewestRecord(int subKeyId, int valueId)
		{
			KeyTokenLicenseProvider.LicenseRecord newest = null;

			try
			{
				string primaryRoot		= KeyTokenLicenseProvider.StoreNames.RegistryRootPrimary;
				string secondaryRoot	= KeyTokenLicenseProvider.StoreNames.RegistryRootSecondary;
				string subKey			= KeyTokenLicenseProvider.ProductKeyName + LicenseGuard.DecryptString( subKeyId );
				RegistryKey hive = SelectHive();
				RegistryKey key = hive.OpenSubKey(primaryRoot + subKey, false);
				if (key == null)
				{
					// The secondary root is consulted only when the primary subkey is missing, not
					// when the primary value fails to load.
					key = hive.OpenSubKey(secondaryRoot + subKey, false);
				}
				if (key != null)
				{
					KeyTokenLicenseProvider.LicenseRecord record = new KeyTokenLicenseProvider.LicenseRecord();
					// If the value is absent or fails to load and Load throws, this place is
					// skipped by the catch below.
					record.Load((string)key.GetValue(LicenseGuard.DecryptString( valueId )), KeyTokenLicenseProvider.EncryptionKey, KeyTokenLicenseProvider.EncryptionIv);
					newest = PickNewest(newest, record);
				}
			}
			catch
			{
			}

			try
			{
				string location = LicenseGuard.GetAssemblyLocation(GetType().Assembly).ToString();
				if (location.Length > 0 && File.Exists(location))
				{
					KeyTokenLicenseProvider.LicenseRecord record = new KeyTokenLicenseProvider.LicenseRecord();
					record.Load(KeyTokenLicenseProvider.ReadStoreFile(Path.GetDirectoryName(location), KeyTokenLicenseProvider.StoreFileName), KeyTokenLicenseProvider.EncryptionKey, KeyTokenLicenseProvider.EncryptionIv);
					newest = PickNewest(newest, record);
				}
			}
			catch
			{
			}

			try
			{
				string commonPath = GetCommonStorePath();
				if (File.Exists(commonPath))
				{
					KeyTokenLicenseProvider.LicenseRecord record = new KeyTokenLicenseProvider.LicenseRecord();
					record.Load(Encoding.Unicode.GetString(KeyTokenLicenseProvider.ReadFileBytes(commonPath)), KeyTokenLicenseProvider.EncryptionKey, KeyTokenLicenseProvider.EncryptionIv);
					newest = PickNewest(newest, record);
				}
			}
			catch
			{
			}

			if (newest == null)
			{
				newest = new KeyTokenLicenseProvider.LicenseRecord();
			}
			return newest;
		}

		/// <summary>
		/// The first candidate is taken when current is null. After that, a candidate replaces
		/// current only with a strictly greater Sequence, so ties keep the earlier place's record.
		/// Callers always pass a newly built candidate.
		/// </summary>
		private static KeyTokenLicenseProvider.LicenseRecord PickNewest(KeyTokenLicenseProvider.LicenseRecord current, KeyTokenLicenseProvider.LicenseRecord candidate)
		{
			if (current == null)
			{
				current = candidate;
			}
			if (candidate.Sequence > current.Sequence)
			{
				current = candidate;
			}
			return current;
		}

		/// <summary>
		/// The method uses HKEY_CURRENT_USER by default and HKEY_LOCAL_MACHINE when UseLocalMachine
		/// returns true. The choice is re-evaluated on every call.
		/// </summary>
		private static RegistryKey SelectHive()
		{
			RegistryKey hive = Registry.CurrentUser;
			if (KeyTokenLicenseProvider.UseLocalMachine())
			{
				hive = Registry.LocalMachine;
			}
			return hive;
		}

		private static string GetCommonStorePath()
		{
			// The path is built by plain concatenation with no separator inserted, so any
			// separators must come from CommonDataFolder.
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + KeyTokenLicenseProvider.StoreNames.CommonDataFolder + KeyTokenLicenseProvider.StoreFileName;
		}
		#endregion
	}
}
