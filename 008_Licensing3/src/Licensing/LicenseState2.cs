/*
 * Holds license status as a set of plain fields, and reads or writes a single text note kept in
 * three encrypted copies of a license token. LoadLicenseData and SaveLicenseData each take
 * LicenseKeyProvider.LicenseLock, call GetLicenseKey, then gather candidate tokens from a registry
 * key, from TryReadAlternateStream beside the running assembly, and from a file under
 * CommonApplicationData. Among the tokens that parse without throwing, the one with the highest
 * ProductCode wins. Load returns that token's Note; Save replaces its Note and writes the payload
 * back to all three places. Failures at any one source are swallowed so the other sources still
 * count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace Licensing
{
    /// <summary>
    /// The properties store and return values unchanged, with no checks or change notification, so
    /// any relation between, for example, Executions and MaxExecutions or Instances and
    /// MaxInstances is up to callers.
    /// </summary>
    internal class LicenseState2
    {
        #region Variables
        /// <summary>
        /// Set to the construction time by the constructor, so a fresh instance carries the current
        /// moment rather than DateTime.MinValue until a caller assigns a date.
        /// </summary>
        private DateTime _expirationDate;
        /// <summary>
        /// Fields the constructor does not set start at their CLR defaults: false for the flags and
        /// 0 for the counters.
        /// </summary>
        private bool _isActivated;
        private bool _isTrial;
        private Int32 _expirationDays;
        private Int32 _maxExecutions;
        private Int32 _executions;
        private Int32 _attemptCount;
        private Int32 _gracePeriod;
        private bool _isOffline;
        private bool _isServerChecked;
        private int _runtime;
        private bool _isLicensed;
        private int _globalTime;
        private int _maxInstances;
        private int _instances;
        private bool _isBlocked;
        private bool _isExpired;
        private bool _isHardwareChecked;
        private string _hardwareId;
        /// <summary>
        /// Created empty in the constructor so LicenseEntries is non-null until a caller replaces
        /// it; SortedList keeps entries ordered by key and rejects a duplicate key on Add.
        /// </summary>
        private SortedList _licenseEntries;
        /// <summary>
        /// Three De.ActionKind values are kept side by side; nothing in this class relates them or
        /// falls back from one to another.
        /// </summary>
        private De.ActionKind _primaryLicense;
        private De.ActionKind _secondaryLicense;
        private De.ActionKind _tertiaryLicense;
        private Ve.EntryItem _licenseType;
        private bool _isRemote;
        private string _licenseServer;
        private bool _floatingLicense;
        private string _storageKey;
        private bool _isVerified;
        private bool _isUpgraded;
        /// <summary>
        /// Only backs the IsDebugMode property; the hive choice in LoadLicenseData and
        /// SaveLicenseData asks LicenseKeyProvider.IsDebugMode() instead, so setting this flag does
        /// not move where license data is read or written.
        /// </summary>
        private bool _isDebugMode;
        private bool _isAdmin;
        private bool _isCached;
        private bool _isNetworkLicense;
        private bool _isLocked;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Seeds the few fields that need more than a default value; it does not call
        /// LoadLicenseData, so stored license data is read only when a caller asks for it.
        /// </summary>
        internal LicenseState2()
        {
            this._expirationDate = DateTime.Now;
            // The hardware id starts as a fixed setting string from LicenseStrings rather than
            // anything measured here; HardwareID can replace it later.
            this._hardwareId = Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey13;
            this._licenseEntries = new SortedList();            
            // Server name and storage key come from LoadDecryptedString by numeric id, once at
            // construction rather than on each property read; their setters can overwrite them.
            this._licenseServer = ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12650);
            this._storageKey = ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12668);
            return;
        }
        
        #endregion
        
        #region Properties
        /// <summary>
        /// Alias of FloatingLicense: both read and write the same _floatingLicense field, so a
        /// change made through either name is seen through the other.
        /// </summary>
        public bool IsFloating
        {
            get
            {
                return this.FloatingLicense;
            }
            set
            {
                this.FloatingLicense = value;
            }
        }
        
        public string StorageKey
        {
            get
            {
                return this._storageKey;
            }
            set
            {
                this._storageKey = value;
            }
        }
        
        public De.ActionKind PrimaryLicense
        {
            get
            {
                return this._primaryLicense;
            }
            set
            {
                this._primaryLicense = value;
            }
        }
        
        public De.ActionKind SecondaryLicense
        {
            get
            {
                return this._secondaryLicense;
            }
            set
            {
                this._secondaryLicense = value;
            }
        }
        
        public De.ActionKind TertiaryLicense
        {
            get
            {
                return this._tertiaryLicense;
            }
            set
            {
                this._tertiaryLicense = value;
            }
        }
        
        public Ve.EntryItem LicenseType
        {
            get
            {
                return this._licenseType;
            }
            set
            {
                this._licenseType = value;
            }
        }
        
        public bool IsRemote
        {
            get
            {
                return this._isRemote;
            }
            set
            {
                this._isRemote = value;
            }
        }
        
        public bool FloatingLicense
        {
            get
            {
                return this._floatingLicense;
            }
            set
            {
                this._floatingLicense = value;
            }
        }
        
        public string LicenseServer
        {
            get
            {
                return this._licenseServer;
            }
            set
            {
                this._licenseServer = value;
            }
        }
        
        public DateTime ExpirationDate
        {
            get
            {
                return this._expirationDate;
            }
            set
            {
                this._expirationDate = value;
            }
        }
        
        public bool IsActivated
        {
            get
            {
                return this._isActivated;
            }
            set
            {
                this._isActivated = value;
            }
        }
        
        public bool IsTrial
        {
            get
            {
                return this._isTrial;
            }
            set
            {
                this._isTrial = value;
            }
        }
        
        public Int32 ExpirationDays
        {
            get
            {
                return this._expirationDays;
            }
            set
            {
                this._expirationDays = value;
            }
        }
        
        public Int32 MaxExecutions
        {
            get
            {
                return this._maxExecutions;
            }
            set
            {
                this._maxExecutions = value;
            }
        }
        
        public Int32 Executions
        {
            get
            {
                return this._executions;
            }
            set
            {
                this._executions = value;
            }
        }
        
        public Int32 GracePeriod
        {
            get
            {
                return this._gracePeriod;
            }
            set
            {
                this._gracePeriod = value;
            }
        }
        
        public bool IsOffline
        {
            get
            {
                return this._isOffline;
            }
            set
            {
                this._isOffline = value;
            }
        }
        
        public bool IsServerChecked
        {
            get
            {
                return this._isServerChecked;
            }
            set
            {
                this._isServerChecked = value;
            }
        }
        
        public Int32 Runtime
        {
            get
            {
                return this._runtime;
            }
            set
            {
                this._runtime = value;
            }
        }
        
        public bool IsLicensed
        {
            get
            {
                return this._isLicensed;
            }
            set
            {
                this._isLicensed = value;
            }
        }
        
        public Int32 GlobalTime
        {
            get
            {
                return this._globalTime;
            }
            set
            {
                this._globalTime = value;
            }
        }
        
        public Int32 MaxInstances
        {
            get
            {
                return this._maxInstances;
            }
            set
            {
                this._maxInstances = value;
            }
        }
        
        public Int32 Instances
        {
            get
            {
                return this._instances;
            }
            set
            {
                this._instances = value;
            }
        }
        
        public bool IsBlocked
        {
            get
            {
                return this._isBlocked;
            }
            set
            {
                this._isBlocked = value;
            }
        }
        
        public bool IsExpired
        {
            get
            {
                return this._isExpired;
            }
            set
            {
                this._isExpired = value;
            }
        }
        
        public bool IsHardwareChecked
        {
            get
            {
                return this._isHardwareChecked;
            }
            set
            {
                this._isHardwareChecked = value;
            }
        }
        
        public string HardwareID
        {
            get
            {
                return this._hardwareId;
            }
            set
            {
                this._hardwareId = value;
            }
        }
        
        /// <summary>
        /// The setter accepts any list, including null, which replaces the one made in the
        /// constructor; code reading LicenseEntries afterwards has to handle null.
        /// </summary>
        public SortedList LicenseEntries
        {
            get
            {
                return this._licenseEntries;
            }
            set
            {
                this._licenseEntries = value;
            }
        }
        
        public bool IsVerified
        {
            get
            {
                return this._isVerified;
            }
            set
            {
                this._isVerified = value;
            }
        }
        
        public bool IsUpgraded
        {
            get
            {
                return this._isUpgraded;
            }
            set
            {
                this._isUpgraded = value;
            }
        }
        
        public bool IsDebugMode
        {
            get
            {
                return this._isDebugMode;
            }
            set
            {
                this._isDebugMode = value;
            }
        }
        
        public bool IsAdmin
        {
            get
            {
                return this._isAdmin;
            }
            set
            {
                this._isAdmin = value;
            }
        }
        
        public bool IsCached
        {
            get
            {
                return this._isCached;
            }
            set
            {
                this._isCached = value;
            }
        }
        
        public bool IsNetworkLicense
        {
            get
            {
                return this._isNetworkLicense;
            }
            set
            {
                this._isNetworkLicense = value;
            }
        }
        
        public bool IsLocked
        {
            get
            {
                return this._isLocked;
            }
            set
            {
                this._isLocked = value;
            }
        }
        
        public Int32 AttemptCount
        {
            get
            {
                return this._attemptCount;
            }
            set
            {
                this._attemptCount = value;
            }
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Read-only: nothing is written back. If no source yields a token, the Note of a freshly
        /// constructed KeyTokenVerifier is returned; if an exception escapes the per-source guards,
        /// the result is an empty string.
        /// </summary>
        public string LoadLicenseData()
        {
            // Stays empty unless control reaches the Note assignment, so any exception that lands
            // in the outer catch yields an empty string.
            string result = "";
            try
            {
                // The same lock guards SaveLicenseData, so within this process a load cannot run
                // while a save is between its three writes.
                Monitor.Enter(Licensing3.LicenseKeyProvider.LicenseLock);
                try
                {
                    // Runs before any source is read; its return value is not used, so only its
                    // effect inside LicenseKeyProvider matters here.
                    Licensing3.LicenseKeyProvider.GetLicenseKey();
                    // Tracks the winning token across the three sources; a later source replaces
                    // it only with a strictly higher ProductCode, so on a tie the earlier source
                    // wins (registry, then assembly stream, then shared file). Example: registry
                    // ProductCode 2, stream 3, file 3 yields the stream token.
                    Licensing3.LicenseKeyProvider.KeyTokenVerifier best = null;
                    try
                    {
                        string primaryRoot = Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey01;
                        string secondaryRoot = Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey03;
                        string subPath = Licensing3.LicenseKeyProvider.ProductVersion + ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12686);
                        RegistryKey baseKey = null;
                        // Hive is HKEY_CURRENT_USER normally and HKEY_LOCAL_MACHINE when
                        // LicenseKeyProvider.IsDebugMode() returns true.
                        baseKey = Registry.CurrentUser;                    
                        if(Licensing3.LicenseKeyProvider.IsDebugMode() == true)
                        {
                            baseKey = Registry.LocalMachine;
                        }
                        // Opened read-only under the primary root first; the secondary root is
                        // tried only when the primary key is absent, so a key present under both
                        // roots is read from the primary one.
                        RegistryKey licenseKey = baseKey.OpenSubKey(primaryRoot + subPath, false);
                        if (licenseKey == null)
                        {
                            licenseKey = baseKey.OpenSubKey(secondaryRoot + subPath, false);
                        }
                        if (licenseKey != null)
                        {
                            Licensing3.LicenseKeyProvider.KeyTokenVerifier token = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                            // A non-string registry value throws on the cast and, like any
                            // exception from DecryptAndParse, falls to the empty catch so this
                            // source contributes nothing; if DecryptAndParse returns normally, the
                            // token becomes a candidate judged only by ProductCode.
                            token.DecryptAndParse(((string)(licenseKey.GetValue(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12692)))), Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob);
                            if (best == null)
                            {
                                best = token;
                            }
                            else if (token.ProductCode > best.ProductCode)
                            {
                                best = token;
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // The stream source is tried only when the assembly location text is
                        // non-empty and names an existing file; the directory holding that file is
                        // passed to TryReadAlternateStream together with LicenseKey2.
                        if ((ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString().Length > 0) && (File.Exists(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString())))
                        {
                            Licensing3.LicenseKeyProvider.KeyTokenVerifier fileToken = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                            fileToken.DecryptAndParse(Licensing3.LicenseKeyProvider.TryReadAlternateStream(Path.GetDirectoryName(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString()), Licensing3.LicenseKeyProvider.LicenseKey2), Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob);
                            if (best == null)
                            {
                                best = fileToken;
                            }
                            else if (fileToken.ProductCode > best.ProductCode)
                            {
                                best = fileToken;
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // The path is built by plain concatenation of the CommonApplicationData
                        // folder, SettingKey04 and LicenseKey2, without Path.Combine, so any
                        // separators must come from those strings; SaveLicenseData writes to the
                        // same expression.
                        if (File.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey04 + Licensing3.LicenseKeyProvider.LicenseKey2))
                        {
                            Licensing3.LicenseKeyProvider.KeyTokenVerifier token = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                            // File bytes are decoded as UTF-16 (Encoding.Unicode), matching how
                            // SaveLicenseData encodes the payload before writing it.
                            token.DecryptAndParse(System.Text.Encoding.Unicode.GetString(Licensing3.LicenseKeyProvider.ReadAllFileBytes(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey04 + Licensing3.LicenseKeyProvider.LicenseKey2)), Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob);
                            if (best == null)
                            {
                                best = token;
                            }
                            else if (token.ProductCode > best.ProductCode)
                            {
                                best = token;
                            }
                        }
                    }
                    catch
                    {
                    }
                    // With no usable source, a new KeyTokenVerifier stands in, so the result is
                    // its default Note rather than a null dereference on best.
                    if (best == null)
                    {
                        best = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                    }
                    // Note is the only part of the chosen token this method exposes.
                    result = best.Note;
                }
                finally
                {
                    // Released in finally so an exception after Enter cannot leave the lock held
                    // for the next load or save.
                    Monitor.Exit(Licensing3.LicenseKeyProvider.LicenseLock);
                }
            }
            catch
            {
            }
            return result;
        }
        
        /// <summary>
        /// Replaces the Note in the best stored token with e and writes the token to the registry,
        /// the assembly's alternate stream and the shared file. Every other part of the written
        /// token comes from the highest-ProductCode source, and each copy is built from that one
        /// token. All exceptions are swallowed, so the caller gets no signal when some or all
        /// writes fail.
        /// </summary>
        public void SaveLicenseData(string e)
        {
            try
            {
                Monitor.Enter(Licensing3.LicenseKeyProvider.LicenseLock);
                try
                {
                    Licensing3.LicenseKeyProvider.GetLicenseKey();
                    // Same selection as in LoadLicenseData: registry, assembly stream, then shared
                    // file, with only a strictly higher ProductCode replacing the current winner.
                    Licensing3.LicenseKeyProvider.KeyTokenVerifier best = null;
                    try
                    {
                        string primaryRoot = Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey01;
                        string secondaryRoot = Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey03;
                        string subPath = Licensing3.LicenseKeyProvider.ProductVersion + ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12698);
                        RegistryKey baseKey = null;
                        baseKey = Registry.CurrentUser;                    
                        if(Licensing3.LicenseKeyProvider.IsDebugMode() == true)
                        {
                            baseKey = Registry.LocalMachine;
                        }
                        RegistryKey licenseKey = baseKey.OpenSubKey(primaryRoot + subPath, false);
                        if (licenseKey == null)
                        {
                            licenseKey = baseKey.OpenSubKey(secondaryRoot + subPath, false);
                        }
                        if (licenseKey != null)
                        {
                            Licensing3.LicenseKeyProvider.KeyTokenVerifier token = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                            token.DecryptAndParse(((string)(licenseKey.GetValue(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12704)))), Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob);
                            if (best == null)
                            {
                                best = token;
                            }
                            else if (token.ProductCode > best.ProductCode)
                            {
                                best = token;
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if ((ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString().Length > 0) && (File.Exists(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString())))
                        {
                            Licensing3.LicenseKeyProvider.KeyTokenVerifier fileToken = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                            fileToken.DecryptAndParse(Licensing3.LicenseKeyProvider.TryReadAlternateStream(Path.GetDirectoryName(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString()), Licensing3.LicenseKeyProvider.LicenseKey2), Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob);
                            if (best == null)
                            {
                                best = fileToken;
                            }
                            else if (fileToken.ProductCode > best.ProductCode)
                            {
                                best = fileToken;
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (File.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey04 + Licensing3.LicenseKeyProvider.LicenseKey2))
                        {
                            Licensing3.LicenseKeyProvider.KeyTokenVerifier token = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                            token.DecryptAndParse(System.Text.Encoding.Unicode.GetString(Licensing3.LicenseKeyProvider.ReadAllFileBytes(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey04 + Licensing3.LicenseKeyProvider.LicenseKey2)), Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob);
                            if (best == null)
                            {
                                best = token;
                            }
                            else if (token.ProductCode > best.ProductCode)
                            {
                                best = token;
                            }
                        }
                    }
                    catch
                    {
                    }
                    // If nothing was readable, a fresh token receives the note, so saving also
                    // creates license data where none existed before.
                    if (best == null)
                    {
                        best = new Licensing3.LicenseKeyProvider.KeyTokenVerifier();
                    }
                    // Only Note changes; the rest of the chosen token is written back as it was
                    // parsed.
                    best.Note = e;
                    try
                    {
                        // Writes always go under the primary root, even when the token was read
                        // from the secondary root.
                        string primaryRoot = Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey01;
                        string subPath = Licensing3.LicenseKeyProvider.ProductVersion + ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12710);
                        RegistryKey baseKey = Registry.CurrentUser;
                        if(Licensing3.LicenseKeyProvider.IsDebugMode() == true)
                        {
                            baseKey = Registry.LocalMachine;
                        }
                        // Probes read-only first and creates the key only when it is missing; the
                        // handle from CreateSubKey is not kept because the key is reopened below.
                        RegistryKey targetKey = baseKey.OpenSubKey(primaryRoot + subPath, false);
                        if (targetKey == null)
                        {
                            // The hive is picked again by the same IsDebugMode() test, so the
                            // created key sits in the hive just probed.
                            baseKey = Registry.CurrentUser;
                            if(Licensing3.LicenseKeyProvider.IsDebugMode() == true)
                            {
                                baseKey = Registry.LocalMachine;
                            }
                            targetKey = baseKey.CreateSubKey(primaryRoot + subPath);
                        }
                        baseKey = Registry.CurrentUser;
                        if(Licensing3.LicenseKeyProvider.IsDebugMode() == true)
                        {
                            baseKey = Registry.LocalMachine;
                        }
                        // Reopened with write access in every case, since the probe above was
                        // read-only; if this returns null the registry copy is skipped while the
                        // other two writes still go ahead.
                        targetKey = baseKey.OpenSubKey(primaryRoot + subPath, true);
                        if (targetKey != null)
                        {
                            // Each destination calls BuildEncryptedPayload separately, with the
                            // same LicenseBlob and SignatureBlob used when parsing.
                            targetKey.SetValue(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12716), best.BuildEncryptedPayload(Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob));
                            targetKey.Close();
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Same existence check as on the read side; with an empty or missing
                        // assembly location no stream copy is written.
                        if ((ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString().Length > 0) && (File.Exists(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString())))
                        {
                            Licensing3.LicenseKeyProvider.TryWriteAlternateStream(Path.GetDirectoryName(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation(GetType().Assembly).ToString()), Licensing3.LicenseKeyProvider.LicenseKey2, best.BuildEncryptedPayload(Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob));
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // FileMode.Create truncates an existing file or makes a new one, so
                        // earlier content is fully replaced; a missing parent folder makes the
                        // constructor throw and only this copy is skipped.
                        System.IO.FileStream stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + Licensing3.LicenseKeyProvider.LicenseStrings.SettingKey04 + Licensing3.LicenseKeyProvider.LicenseKey2, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                        // Encoded as UTF-16 so that Encoding.Unicode.GetString on the read side
                        // recovers the same payload text.
                        byte[] data = System.Text.Encoding.Unicode.GetBytes(best.BuildEncryptedPayload(Licensing3.LicenseKeyProvider.LicenseBlob, Licensing3.LicenseKeyProvider.SignatureBlob));
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // The lock is held across the selection and all three writes, so a
                    // LoadLicenseData in this process sees either the old note or the new one.
                    Monitor.Exit(Licensing3.LicenseKeyProvider.LicenseLock);
                }
            }
            catch
            {
            }
            return;
        }
        
        #endregion
    }
}
