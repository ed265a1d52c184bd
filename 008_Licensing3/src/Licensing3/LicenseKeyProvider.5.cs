using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;


namespace Licensing3
{
  internal partial class LicenseKeyProvider : LicenseProvider
  {
    private partial class ExpiryWatcher
    {
      internal void CheckExpiry(object timerState)
      {
        // All three watcher callbacks take the same lock, so counter changes and the three stored
        // copies are written one callback at a time.
        lock (LicenseKeyProvider.LicenseLock)
        {
          // The persist block runs only when the clock is at or after the stored CreatedDate. If
          // the clock is set earlier, CreatedDate keeps its later value and is not rewritten, so
          // the expiry test below still sees that later date.
          if (System.DateTime.Compare(System.DateTime.Now, this.state.CreatedDate) >= 0)
          { 
            this.state.CreatedDate = System.DateTime.Now;
            // Each store has its own empty catch, so a failure in one still lets the others run
            // and never escapes the timer callback.
            try
            {
              string rootPath = LicenseStrings.SettingKey01;
              string subPath = ProductVersion + ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11360);
              var hive = Registry.CurrentUser;
              if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
              // The read-only open only tests whether the key exists. The key is created when
              // missing and then reopened writable, because a read-only handle cannot be written.
              // The hive is CurrentUser unless IsDebugMode selects LocalMachine.
              var key = hive.OpenSubKey(rootPath + subPath, false);
              if (key == null)
              {
                hive = Registry.CurrentUser;
                if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
                key = hive.CreateSubKey(rootPath + subPath);
              }
              hive = Registry.CurrentUser;
              if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
              key = hive.OpenSubKey(rootPath + subPath, true);
              if (key != null)
              {
                key.SetValue(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11366), (object)this.state.BuildEncryptedPayload(this.key, this.iv));
                key.Close();
              }
            }
            catch
            {
            }
            // A second copy goes next to the assembly through TryWriteAlternateStream, but only
            // when the assembly location is non-empty and points to an existing file.
            try
            {
              if (ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString().Length > 0)
              {
                if (System.IO.File.Exists(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString()))
                {
                  LicenseKeyProvider.TryWriteAlternateStream(System.IO.Path.GetDirectoryName(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString()), LicenseKeyProvider.LicenseKey2, this.state.BuildEncryptedPayload(this.key, this.iv));
                }
              }
            }
            catch
            {
            }
            // FileMode.Create truncates any existing file, so no bytes from a longer earlier
            // payload remain. Encoding.Unicode.GetBytes writes UTF-16LE without a BOM, so readers
            // must decode it that way.
            try
            {
              System.IO.FileStream stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + LicenseKeyProvider.LicenseStrings.SettingKey04 + LicenseKeyProvider.LicenseKey2, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
              byte[] data = System.Text.Encoding.Unicode.GetBytes(this.state.BuildEncryptedPayload(this.key, this.iv));
              stream.Write(data, 0, data.Length);
              stream.Close();
            }
            catch
            {
            }
          }


          // Expiry is judged from the stored CreatedDate rather than from Now, so the rule above
          // also governs this test.
          if (this.state.CreatedDate >= this.settings.ExpiryDate)
          {
            // Each watcher advances the other's counter as well as its own, so ticks from either
            // one move both towards their trigger.
            if (LicenseKeyProvider.ChangeTracker.Current != null)
            {
              LicenseKeyProvider.ChangeTracker.Current.RunCount++;
            }
            this.Limit++;
            // && binds tighter than ||. With CheckNetwork set, this fires only on the tick where
            // Limit equals Counter, not on later ticks where Limit is greater. Without
            // CheckNetwork it fires whenever Limit is positive after the increment.
            if (this.settings.CheckNetwork && this.Counter == this.Limit || !this.settings.CheckNetwork && this.Limit > 0)
            {
              try
              {
                if (this.settings != null && this.settings.UseAltNotice)
                {
                  LicenseState.LicenseStatus.GetLicense().SetAction(De.ActionKind.AltExpiredNotice);
                }
                else
                {
                  LicenseState.LicenseStatus.GetLicense().SetAction(De.ActionKind.ExpiredNotice);
                }

                // The entry item is read again before each test, so if ApplySecondary switches it
                // to Primary, ApplyPrimary also runs in the same pass.
                if (LicenseState.LicenseStatus.GetLicense().GetEntryItem() == Ve.EntryItem.Secondary)
                {
                  LicenseState.LicenseStatus.GetLicense().ApplySecondary(LicenseState.LicenseStatus.GetLicense().GetEntry());
                }
                if (LicenseState.LicenseStatus.GetLicense().GetEntryItem() == Ve.EntryItem.Primary)
                {
                  LicenseState.LicenseStatus.GetLicense().ApplyPrimary(LicenseState.LicenseStatus.GetLicense().GetEntry());
                }

                // Later ticks are stopped before the message is shown, so the notice is not raised
                // again while it is open.
                this.CheckTimer.Dispose();
                if (this.settings.EnableWatchdog)
                {
                  // ProductName is used as the message template. The two placeholders receive the
                  // expiry date and the current time, formatted with the current culture.
                  string message = this.settings.ProductName;
                  message = message.Replace(LicenseStrings.SettingKey18, this.settings.ExpiryDate.ToString());
                  message = message.Replace(LicenseStrings.SettingKey19, System.DateTime.Now.ToString());

                  if (this.settings.ExitOnExpiry)
                  {
                    // The static field keeps the timer referenced so it is not collected. It first
                    // ticks after 90 000 ms and then every 30 000 ms, and it is started before
                    // ShowMessage so it runs even while the message is open.
                    LicenseKeyProvider.BackgroundWatchdog.WatchdogTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new LicenseKeyProvider.BackgroundWatchdog().OnWatchdogTick), null, 90000, 30000);
                    try
                    {
                      // MainWindowHandle may be zero when the process has no main window. Any
                      // failure here is swallowed so the message is still shown.
                      EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                  }
                  LicenseKeyProvider.ShowMessage(message);
                }
                if (this.settings.ExitOnExpiry)
                {
                  try
                  {
                    // TerminateProcess ends the process with exit code 1 without running finally
                    // blocks or managed shutdown. When EnableWatchdog is off, this happens with no
                    // notice shown.
                    TerminateProcess(GetCurrentProcess2(), 1);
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
          }
        }
      }

      /// <summary>
      /// The assembly's public key token is transformed and compared with a fixed value. On a
      /// mismatch, type initialisation never finishes and the first thread that touches the type
      /// never returns. Signing with another key therefore requires a new expected value for every
      /// type that has this check.
      /// </summary>
      static ExpiryWatcher()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.ExpiryWatcher).Assembly.GetName().GetPublicKeyToken()), "Re") != "wLhV82h1iJv26lF+wITk+bv+NV1a+uyjEDHAmFkkHGI=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    private class ChangeTracker
    {
      internal static ChangeTracker Current;
      internal System.Threading.Timer timer;
      private LicenseSettings settings;
      private KeyTokenVerifier state;
      internal int TargetCount;
      internal int RunCount;
      private System.Type assemblyType;
      private byte[] keyBytes;
      private byte[] ivBytes;

      /// <summary>
      /// The key and IV arrays are kept by reference, so a caller that later changes them changes
      /// what later writes encrypt with.
      /// </summary>
      public ChangeTracker(LicenseSettings settings, KeyTokenVerifier state, System.Type assemblyType, byte[] keyBytes, byte[] ivBytes)
      {
        Helpers.Utility.Reset();
        this.keyBytes = new byte[0];
        this.ivBytes = new byte[0];
        this.settings = settings;
        this.state = state;
        this.assemblyType = assemblyType;
        this.keyBytes = keyBytes;
        this.ivBytes = ivBytes;
      }

      /// <summary>
      /// Current is cleared even when no timer was set, which stops ExpiryWatcher from advancing
      /// RunCount afterwards.
      /// </summary>
      public void Stop()
      {
        if (this.timer != null)
        {
          this.timer.Dispose();
        }
        Current = null;
      }
      internal void CheckUsage(object timerState)
      {
        lock (LicenseKeyProvider.LicenseLock)
        {
          int previousDays = this.state.GlobalTimeLimit;
          // Math.Abs counts the gap even when the clock has moved back, so days are only ever
          // added. For example, LastUsedDate at midnight on day 10 and Now at 15:00 on day 12
          // gives TimeSpan.Days = 2. The test is true whenever that gap is non-zero.
          if (previousDays != this.state.GlobalTimeLimit + System.Math.Abs(System.DateTime.Now.Subtract(this.state.LastUsedDate).Days))
          {
            this.state.GlobalTimeLimit = this.state.GlobalTimeLimit + System.Math.Abs(System.DateTime.Now.Subtract(this.state.LastUsedDate).Days);
            // LastUsedDate is reset to midnight rather than to Now, so part days are not lost.
            // From midnight on day 12, a check at 09:00 on day 13 still counts 1 day.
            this.state.LastUsedDate = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
            LicenseState.LicenseStatus.GetLicense().SetDaysUsed(this.state.GlobalTimeLimit);
            try
            {
              string rootPath = LicenseStrings.SettingKey01;
              string subPath = ProductVersion + ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11372);
              var hive = Registry.CurrentUser;
              if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
              var key = hive.OpenSubKey(rootPath + subPath, false);
              if (key == null)
              {
                hive = Registry.CurrentUser;
                if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
                key = hive.CreateSubKey(rootPath + subPath);
              }
              hive = Registry.CurrentUser;
              if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
              key = hive.OpenSubKey(rootPath + subPath, true);
              if (key != null)
              {
                key.SetValue(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11378), (object)this.state.BuildEncryptedPayload(this.keyBytes, this.ivBytes));
                key.Close();
              }
            }
            catch
            {
            }
            try
            {
              if (ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString().Length > 0)
              {
                if (System.IO.File.Exists(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString()))
                {
                  LicenseKeyProvider.TryWriteAlternateStream(System.IO.Path.GetDirectoryName(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString()), LicenseKeyProvider.LicenseKey2, this.state.BuildEncryptedPayload(this.keyBytes, this.ivBytes));
                }
              }
            }
            catch
            {
            }       
            try
            {
              System.IO.FileStream stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + LicenseKeyProvider.LicenseStrings.SettingKey04 + LicenseKeyProvider.LicenseKey2, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
              var data = System.Text.Encoding.Unicode.GetBytes(this.state.BuildEncryptedPayload(this.keyBytes, this.ivBytes));
              stream.Write(data, 0, data.Length);
              stream.Close();
            }
            catch
            {
            }
          }

          // The test is strictly greater than, so with ReminderIntervalDays = 30 it first fires on
          // day 31.
          if (this.state.GlobalTimeLimit > this.settings.ReminderIntervalDays)
          {
            if (ExpiryWatcher.Instance != null)
            {
              ExpiryWatcher.Instance.Limit++;
            }
            this.RunCount++;
            if (this.settings.CheckNetwork && this.TargetCount == this.RunCount || !this.settings.CheckNetwork && this.RunCount > 0)
            {
              try
              {
                if (this.settings != null && this.settings.UseAltNotice)
                {
                  LicenseState.LicenseStatus.GetLicense().SetAction(De.ActionKind.AltExpiredNotice);
                }
                else
                {
                  LicenseState.LicenseStatus.GetLicense().SetAction(De.ActionKind.ExpiredNotice);
                }
                if (LicenseState.LicenseStatus.GetLicense().GetEntryItem() == Ve.EntryItem.Secondary)
                {
                  LicenseState.LicenseStatus.GetLicense().ApplySecondary(LicenseState.LicenseStatus.GetLicense().GetEntry());
                }
                if (LicenseState.LicenseStatus.GetLicense().GetEntryItem() == Ve.EntryItem.Primary)
                {
                  LicenseState.LicenseStatus.GetLicense().ApplyPrimary(LicenseState.LicenseStatus.GetLicense().GetEntry());
                }

                this.timer.Dispose();
                if (this.settings.EnableHeartbeat)
                {
                  // Inside this branch GlobalTimeLimit exceeds ReminderIntervalDays, so the
                  // difference is negative and the clamp makes the placeholder 0.
                  var daysLeft = this.settings.ReminderIntervalDays - this.state.GlobalTimeLimit;
                  if (daysLeft < 0)
                  {
                    daysLeft = 0;
                  }
                  string message = this.settings.TitleText;
                  message = message.Replace(LicenseStrings.SettingKey14, this.state.GlobalTimeLimit.ToString());
                  message = message.Replace(LicenseStrings.SettingKey17, this.settings.ReminderIntervalDays.ToString());
                  message = message.Replace(LicenseStrings.SettingKey15, daysLeft.ToString());

                  if (this.settings.ExitOnExpiry)
                  {
                    LicenseKeyProvider.BackgroundWatchdog.WatchdogTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new LicenseKeyProvider.BackgroundWatchdog().OnWatchdogTick), null, 90000, 30000);
                    try
                    {
                      EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                    }
                    catch
                    {
                    }
                  }
                  LicenseKeyProvider.ShowMessage(message);
                }
                if (this.settings.ExitOnExpiry)
                {
                  try
                  {
                    TerminateProcess(GetCurrentProcess2(), 1);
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
          }
        }
      }
      static ChangeTracker()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.ChangeTracker).Assembly.GetName().GetPublicKeyToken()), "de") != "tFa5Us6jWcmxYqj0pc2sZlWy3V4tun5jnqEMSB1zhvb=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    private class LaunchWatcher
    {
      internal static LaunchWatcher Current;
      internal System.Threading.Timer timer;
      private LicenseSettings settings;
      private KeyTokenVerifier state;
      private System.Type assemblyType;
      private byte[] keyBytes;
      private byte[] ivBytes;

      public void Stop()
      {
        if (this.timer != null)
        {
          this.timer.Dispose();
        }
        Current = null;
      }
      public LaunchWatcher(LicenseSettings settings, KeyTokenVerifier state, System.Type assemblyType, byte[] keyBytes, byte[] ivBytes)
      {
        Helpers.Utility.Reset();
        this.keyBytes = new byte[0];
        this.ivBytes = new byte[0];
        this.settings = settings;
        this.state = state;
        this.assemblyType = assemblyType;
        this.keyBytes = keyBytes;
        this.ivBytes = ivBytes;
      }
      internal void CheckLaunch(object timerState)
      {
        lock (LicenseKeyProvider.LicenseLock)
        {
          // The launch count is incremented and persisted before the limit test, so the increment
          // is saved even when the process is terminated below.
          this.state.InstanceCount++;
          LicenseState.LicenseStatus.GetLicense().SetLaunchCount(this.state.InstanceCount);
          try
          {
            string rootPath = LicenseStrings.SettingKey01;
            string subPath = ProductVersion + ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11384);
            var hive = Registry.CurrentUser;
            if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
            var key = hive.OpenSubKey(rootPath + subPath, false);
            if (key == null)
            {
              hive = Registry.CurrentUser;
              if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
              key = hive.CreateSubKey(rootPath + subPath);
            }
            hive = Registry.CurrentUser;
            if (LicenseKeyProvider.IsDebugMode()) hive = Registry.LocalMachine;
            key = hive.OpenSubKey(rootPath + subPath, true);
            if (key != null)
            {
              key.SetValue(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11390), (object)this.state.BuildEncryptedPayload(this.keyBytes, this.ivBytes));
              key.Close();
            }
          }
          catch
          {
          }
          try
          {
            if (ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString().Length > 0)
            {
              if (System.IO.File.Exists(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString()))
              {
                LicenseKeyProvider.TryWriteAlternateStream(System.IO.Path.GetDirectoryName(ProcessMemory.ProcessMemoryHelper.GetAssemblyLocation((object)this.assemblyType.Assembly).ToString()), LicenseKeyProvider.LicenseKey2, this.state.BuildEncryptedPayload(this.keyBytes, this.ivBytes));
              }
            }
          }
          catch
          {
          }
          try
          {
            System.IO.FileStream stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + LicenseKeyProvider.LicenseStrings.SettingKey04 + LicenseKeyProvider.LicenseKey2, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
            byte[] data = System.Text.Encoding.Unicode.GetBytes(this.state.BuildEncryptedPayload(this.keyBytes, this.ivBytes));
            stream.Write(data, 0, data.Length);
            stream.Close();
          }
          catch
          {
          }
          // The limit is reached when InstanceCount equals RetryMinutes. With RetryMinutes = 5 the
          // fifth run triggers. There is no CheckNetwork gating here.
          if (this.state.InstanceCount >= this.settings.RetryMinutes)
          {
            if (this.settings != null && this.settings.UseAltNotice)
            {
              LicenseState.LicenseStatus.GetLicense().SetAction(De.ActionKind.AltExpiredNotice);
            }
            else
            {
              LicenseState.LicenseStatus.GetLicense().SetAction(De.ActionKind.ExpiredNotice);
            }
           
            if (LicenseState.LicenseStatus.GetLicense().GetEntryItem() == Ve.EntryItem.Secondary)
            {
              LicenseState.LicenseStatus.GetLicense().ApplySecondary(LicenseState.LicenseStatus.GetLicense().GetEntry());
            }
            if (LicenseState.LicenseStatus.GetLicense().GetEntryItem() == Ve.EntryItem.Primary)
            {
              LicenseState.LicenseStatus.GetLicense().ApplyPrimary(LicenseState.LicenseStatus.GetLicense().GetEntry());
            }
            
            this.timer.Dispose();
            if (this.settings.AllowCloudSync)
            {
              // The result is at most 0 in this branch and is clamped so it never shows a negative
              // value.
              var launchesLeft = this.settings.RetryMinutes - this.state.InstanceCount;
              if (launchesLeft < 0)
              {
                launchesLeft = 0;
              }
              // WebsiteUrl is used as the message template for the launch notice.
              string message = this.settings.WebsiteUrl;
              message = message.Replace(LicenseStrings.SettingKey24, this.state.InstanceCount.ToString());
              message = message.Replace(LicenseStrings.SettingKey25, this.settings.RetryMinutes.ToString());
              message = message.Replace(LicenseStrings.SettingKey16, launchesLeft.ToString());

              if (this.settings.ExitOnExpiry)
              {
                LicenseKeyProvider.BackgroundWatchdog.WatchdogTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new LicenseKeyProvider.BackgroundWatchdog().OnWatchdogTick), null, 90000, 30000);
                try
                {
                  EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                }
                catch
                {
                }
              }
              LicenseKeyProvider.ShowMessage(message);
            }
            if (this.settings.ExitOnExpiry)
            {
              try
              {
                TerminateProcess(GetCurrentProcess2(), 1);
              }
              catch
              {
              }
            }
          }
        }
      }
      static LaunchWatcher()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.LaunchWatcher).Assembly.GetName().GetPublicKeyToken()), "Ae") != "H1pbT+KhvursEHbLkKdnjJS+Wa6ZS9xaPzd2vv20xhJ=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    [LicenseProvider(typeof(LicenseKeyProvider))]
    private class LicenseChecker
    {
      private void ValidateLicense()
      {
        LicenseManager.Validate(typeof(LicenseKeyProvider));
      }
      public LicenseChecker()
      {
        Helpers.Utility.Reset();
      }
      static LicenseChecker()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.LicenseChecker).Assembly.GetName().GetPublicKeyToken()), "9e") != "FnNyR6ax89RDmI5bKUZZf7X4Me4tcCX72fUU3R6Igxx=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    private class ProviderLicense : License
    {
      private object owner;
      private string licenseKey;

      public ProviderLicense(object owner, string licenseKey)
      {
        Helpers.Utility.Reset();
        this.owner = owner;
        this.licenseKey = licenseKey;
      }
      public override string LicenseKey
      {
        get
        {
          return this.licenseKey;
        }
      }
      public override void Dispose()
      {
      }
      static ProviderLicense()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.ProviderLicense).Assembly.GetName().GetPublicKeyToken()), "ge") != "uf1c48VMBlZujP3q9q/fhk5ICTz+PiTsyExcb/6UpYj=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    internal struct AdapterInfo
    {
      public System.IntPtr Handle;
      public int Flags;
      /// <summary>
      /// These are inline fixed buffers: 260 characters for FileName and 132 for Description, ANSI
      /// by default. The field order and SizeConst values define the native layout, so they must
      /// not change.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x104)]
      public string FileName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x84)]
      public string Description;
      public uint Attributes;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
      public byte[] Signature;
      public int RecordType;
      public uint Size;
      public uint Timestamp;
      public System.IntPtr Cookie;
      public NativeRecordPair First;
      public NativeRecordPair Second;
      public NativeRecordPair Third;
      /// <summary>
      /// A bool in a struct marshals as a 4-byte BOOL by default.
      /// </summary>
      public bool Enabled;
      public NativeRecordPair Fourth;
      public NativeRecordPair Fifth;
      public int Count;
      public int Index;
      static AdapterInfo()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.AdapterInfo).Assembly.GetName().GetPublicKeyToken()), "5e") != "ncDB9Md1vhQ59Y+ORLR8W92b0Jp1KCShl2Bib+0NHC0=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    internal struct NativeRecordPair
    {
      public System.IntPtr Address;
      public NativeShortName Low;
      public NativeShortName High;
      public int Length;
      static NativeRecordPair()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.NativeRecordPair).Assembly.GetName().GetPublicKeyToken()), "1e") != "s75sglr0oNPXbBkU2WPrOHyx76V3GWkbHoUvbU6hv98=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    internal struct NativeShortName
    {
      /// <summary>
      /// This is a 16-character inline buffer that is part of the enclosing native layout.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x10)]
      public string Code;
      static NativeShortName()
      {
        if (ProcessMemory.ProcessMemoryHelper.EncryptToBase64(System.Convert.ToBase64String(typeof(LicenseKeyProvider.NativeShortName).Assembly.GetName().GetPublicKeyToken()), "te") != "T72+HmEDjBn+OSWy4gtLLgwcz2xAUP3Lxr3T+B2qto5=")
        {
          while (true) ProcessMemory.ProcessMemoryHelper.VerifyAssemblyKey();
        }
      }
    }

    internal partial class ManagedRsa : System.Security.Cryptography.RSA
    {
      private const int PrivateBlockType = 1;
      private const int PublicBlockType = 2;
      private static byte[] HashPrefixShort;
      private static byte[] HashPrefixLong;

      private int KeyByteLength;
      private BigNumber Modulus;
      private BigNumber Exponent;
      private BigNumber PrimeP;
      private BigNumber PrimeQ;
      private BigNumber ExponentP;
      private BigNumber ExponentQ;
      private BigNumber CoefficientQ;
      private BigNumber PrivateExponent;

      public ManagedRsa()
      {
        Helpers.Utility.Reset();
        // 0x100 bytes is a 2048-bit key.
        this.KeyByteLength = 0x100;
      }
      public ManagedRsa(int keySize)
      {
        Helpers.Utility.Reset();
        // keySize is in bits. For example, 1024 gives 128 bytes, and a value that is not a
        // multiple of 8 is truncated.
        this.KeyByteLength = keySize / 8;
      }
      public override void FromXmlString(string xml)
      {
        System.IO.StringReader textReader = new System.IO.StringReader(xml);
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(textReader);
        // External DTDs and entities are not resolved while the key is parsed.
        reader.XmlResolver = null;
        // Every component is cleared first so no part of a previous key survives. Elements missing
        // from the XML leave their field null.
        this.Modulus = this.Exponent = this.PrimeP = this.PrimeQ = this.ExponentP = this.ExponentQ = this.CoefficientQ = this.PrivateExponent = null;
        while (true)
        {
          System.Xml.XmlNodeType nodeType = reader.MoveToContent();
          switch (nodeType)
          {
            case System.Xml.XmlNodeType.None:
              {
                return;
              }
            case System.Xml.XmlNodeType.Element:
              {
                string name = reader.Name;
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11396), ref this.Modulus))
                {
                  continue;
                }
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11414), ref this.Exponent))
                {
                  continue;
                }
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11434), ref this.PrimeP))
                {
                  continue;
                }
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11440), ref this.PrimeQ))
                {
                  continue;
                }
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11446), ref this.ExponentP))
                {
                  continue;
                }
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11454), ref this.ExponentQ))
                {
                  continue;
                }
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11462), ref this.CoefficientQ))
                {
                  continue;
                }
                if (ReadBigNumberElement(reader, name, ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11482), ref this.PrivateExponent))
                {
                  continue;
                }
                // Unrecognised elements, including a wrapper element, are passed over with
                // ReadString so their child elements are still visited. Any other node type
                // throws.
                reader.ReadString();
                break;
              }
            case System.Xml.XmlNodeType.EndElement:
              {
                reader.ReadEndElement();
                break;
              }
            default:
              {
                throw new System.ArgumentException();
              }
          }
        }
      }
      public override void ImportParameters(System.Security.Cryptography.RSAParameters parameters)
      {
        this.Modulus = new BigNumber(parameters.Modulus);
        this.Exponent = new BigNumber(parameters.Exponent);
        // Private components are optional. When they are absent the field stays null and
        // ApplyPrivateKey throws.
        this.PrimeP = !object.ReferenceEquals(parameters.P, null) ? new BigNumber(parameters.P) : null;
        this.PrimeQ = !object.ReferenceEquals(parameters.Q, null) ? new BigNumber(parameters.Q) : null;
        this.ExponentP = !object.ReferenceEquals(parameters.DP, null) ? new BigNumber(parameters.DP) : null;
        this.ExponentQ = !object.ReferenceEquals(parameters.DQ, null) ? new BigNumber(parameters.DQ) : null;
        this.CoefficientQ = !object.ReferenceEquals(parameters.InverseQ, null) ? new BigNumber(parameters.InverseQ) : null;
        this.PrivateExponent = !object.ReferenceEquals(parameters.D, null) ? new BigNumber(parameters.D) : null;
      }
      public override System.Security.Cryptography.RSAParameters ExportParameters(bool includePrivateParameters)
      {
        System.Security.Cryptography.RSAParameters parameters;
        parameters = default(System.Security.Cryptography.RSAParameters);
        parameters.Modulus = this.Modulus.ToByteArray();
        parameters.Exponent = this.Exponent.ToByteArray();
        // Exporting private parameters needs every private field set, otherwise calling
        // ToByteArray on a null field throws.
        if (includePrivateParameters)
        {
          parameters.P = this.PrimeP.ToByteArray();
          parameters.Q = this.PrimeQ.ToByteArray();
          parameters.DP = this.ExponentP.ToByteArray();
          parameters.DQ = this.ExponentQ.ToByteArray();
          parameters.InverseQ = this.CoefficientQ.ToByteArray();
          parameters.D = this.PrivateExponent.ToByteArray();
        }
        return parameters;
      }

      public byte[] ApplyPublicKey(byte[] data)
      {
        // The input must be exactly one key length, for example 256 bytes for the default 2048-bit
        // key.
        if (data.Length != this.KeyByteLength)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11488));
        }
        if (object.ReferenceEquals(this.Modulus, null))
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11560));
        }
        BigNumber value = new BigNumber(data);
        // RSA input must be smaller than the modulus, otherwise the exponentiation would work on
        // the reduced value and the round trip would not return the original data.
        if (value >= this.Modulus)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11586));
        }
        value = value.ModPow(this.Exponent, this.Modulus);
        byte[] result = value.ToByteArray();
        // ModPow output can lose leading zero bytes. Padding back to KeyByteLength keeps block[0]
        // and block[1] at fixed positions for the unpad and verify code.
        return this.LeftPad(result, this.KeyByteLength);
      }
      public byte[] ApplyPrivateKey(byte[] data)
      {
        if (data.Length != this.KeyByteLength)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11632));
        }
        if (object.ReferenceEquals(this.PrivateExponent, null))
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11704));
        }
        BigNumber value = new BigNumber(data);
        if (value >= this.Modulus)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11746));
        }
        value = value.ModPow(this.PrivateExponent, this.Modulus);
        byte[] result = value.ToByteArray();
        return this.LeftPad(result, this.KeyByteLength);
      }
      /// <summary>
      /// This checks n = p * q and gcd(e, (p - 1)(q - 1)) = 1. It needs P and Q to be present and
      /// does not test the private exponent.
      /// </summary>
      public bool IsKeyConsistent()
      {
        BigNumber product = this.PrimeP * this.PrimeQ;
        if (product != this.Modulus)
        {
          return false;
        }
        BigNumber pMinusOne = this.PrimeP - 1;
        BigNumber qMinusOne = this.PrimeQ - 1;
        BigNumber phi = pMinusOne * qMinusOne;
        BigNumber divisor = this.Exponent.Gcd(phi);
        if (divisor != 1u)
        {
          return false;
        }
        return true;
      }

      public byte[] PadForEncryption(byte[] data, bool useOaep)
      {
        if (useOaep)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11792));
        }
        int dataLength = data.Length;
        // Type 2 block layout is 00 02, at least 8 padding bytes, 00, then the data. The data
        // therefore holds at most KeyByteLength - 11 bytes, for example 245 with a 256-byte key.
        int padLength = this.KeyByteLength - 3 - dataLength;
        if (padLength < 8)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11862));
        }
        byte[] block = new byte[this.KeyByteLength];
        block[0] = 0; block[1] = 2;
        byte[] padding = new byte[padLength];
        var random = new RNGCryptoServiceProvider();
        random.GetBytes(padding);
        for (int i = 0; i < padLength; i++)
        {
          // (byte)i is itself zero at i = 0, 256, 512 and so on, so those positions are forced to
          // 1. This leaves every padding byte non-zero, which UnpadDecrypted relies on when it
          // takes the first 00 as the separator.
          if (padding[i] == 0)
          {
            padding[i] = (byte)i;
          }
          if (i % 256 == 0)
          {
            padding[i] = 1;
          }
        }
        System.Array.Copy(padding, 0, block, 2, padLength);
        block[padLength + 2] = 0;
        System.Array.Copy(data, 0, block, padLength + 3, dataLength);
        return this.ApplyPublicKey(block);
      }
      public byte[] UnpadDecrypted(byte[] data, bool useOaep)
      {
        if (useOaep)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11894));
        }
        byte[] block = this.ApplyPrivateKey(data);
        if (block[0] != 0 || block[1] != 2)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(11964));
        }
        int blockLength = block.Length;
        // The search starts after the 00 02 header and stops one byte short of the end, so the
        // separator can leave a result of 1 byte but never of 0 bytes.
        for (int i = 2; i < blockLength - 1; i++)
        {
          if (block[i] == 0)
          {
            i++;
            int resultLength = blockLength - i;
            byte[] result = new byte[resultLength];
            System.Array.Copy(block, i, result, 0, resultLength);
            return result;
          }
        }
        throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12014));
      }

      public HashKind HashKindFromName(string oid)
      {
        HashKind kind;
        // The OID is compared without regard to case. Only the MD5 and SHA-1 OIDs are accepted,
        // and anything else throws.
        if (string.Compare(oid, System.Security.Cryptography.CryptoConfig.MapNameToOID(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12048)), true) == 0)
        {
          kind = HashKind.Md5;
        }
        else if (string.Compare(oid, System.Security.Cryptography.CryptoConfig.MapNameToOID(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12058)), true) == 0)
        {
          kind = HashKind.Sha1;
        }
        else
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12070));
        }
        return kind;
      }
      public byte[] SignHashNamed(byte[] hash, string oid)
      {
        var kind = this.HashKindFromName(oid);
        return this.PadHashForSignature(hash, kind);
      }

      /// <summary>
      /// Builds a PKCS#1 v1.5 type 1 block: 00 01, then padLength bytes of FF, then 00, then the
      /// DigestInfo prefix and the hash. The MD family takes 18 prefix bytes plus 16 hash bytes (34
      /// in total), and SHA-1 takes 15 plus 20 (35 in total). With the default 256-byte key, MD5
      /// gets 256 - 3 - 34 = 219 FF bytes and SHA-1 gets 218.
      /// </summary>
      public byte[] PadHashForSignature(byte[] hash, HashKind kind)
      {
        int hashLength = hash.Length;
        int padLength = 0;
        // A kind that is not listed leaves padLength at 0, so it is rejected by the padLength < 8
        // check below instead of producing a block.
        switch (kind)
        {
          case HashKind.None:
            padLength = this.KeyByteLength - 3 - hashLength;
            break;
          case HashKind.Md2:
          case HashKind.Md4:
          case HashKind.Md5:
            if (hashLength != 16)
            {
              throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12126));
            }
            padLength = this.KeyByteLength - 3 - 34;
            break;
          case HashKind.Sha1:
            if (hashLength != 20)
            {
              throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12194));
            }
            padLength = this.KeyByteLength - 3 - 35;
            break;
        }
        if (padLength < 8)
        {
          throw new System.ArgumentException(ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12264));
        }
        byte[] block = new byte[this.KeyByteLength];
        block[0] = 0; block[1] = 1;
        for (int i = 0; i < padLength; i++)
        {
          block[i + 2] = 0xFF;
        }
        block[padLength + 2] = 0;
        switch (kind)
        {
          case HashKind.None:
            System.Array.Copy(hash, 0, block, padLength + 3, hashLength);
            break;
          case HashKind.Md2:
          case HashKind.Md4:
          case HashKind.Md5:
            {
              System.Array.Copy(HashPrefixShort, 0, block, padLength + 3, 18);
              // Byte 13 of the shared short prefix is overwritten with the numeric value of kind,
              // so one table serves MD2, MD4 and MD5. This only works if those enum values equal
              // that identifier byte.
              block[padLength + 3 + 13] = (byte)kind;
              System.Array.Copy(hash, 0, block, padLength + 3 + 18, hashLength);
              break;
            }
          case HashKind.Sha1:
            {
              System.Array.Copy(HashPrefixLong, 0, block, padLength + 3, 15);
              System.Array.Copy(hash, 0, block, padLength + 3 + 15, hashLength);
              break;
            }
        }
        return this.ApplyPrivateKey(block);
      }
      public bool VerifyHashNamed(byte[] hash, string oid, byte[] signature)
      {
        var kind = this.HashKindFromName(oid);
        return this.VerifyPaddedSignature(hash, signature, kind);
      }
      public bool VerifyPaddedSignature(byte[] hash, byte[] signature, HashKind kind)
      {
        // A signature of the wrong length returns false rather than throwing. A signature
        // numerically at or above the modulus still throws inside ApplyPublicKey.
        int signatureLength = signature.Length;
        if (signatureLength != this.KeyByteLength)
        {
          return false;
        }
        byte[] block = this.ApplyPublicKey(signature);
        if (block[0] != 0 || block[1] != 1)
        {
          return false;
        }
        int blockLength = block.Length;
        // After 00 01 every byte must be FF up to the first 00. Any other byte ends the loop and
        // the method returns false.
        for (int i = 2; i < blockLength - 1; i++)
        {
          byte current = block[i];
          if (current == 0)
          {
            i++;
            int remaining = blockLength - i;
            // The layout is chosen by the number of bytes left after the 00 separator: 34 means
            // the MD family, 35 means SHA-1, and anything else must be a raw hash of exactly
            // hash.Length bytes with kind None.
            if (remaining == 34)
            {
              if (block[i + 13] != (byte)kind)
              {
                return false;
              }
              // The kind byte is zeroed before the prefix comparison, so HashPrefixShort must hold
              // 0 at offset 13 or every MD-family signature fails.
              block[i + 13] = 0;
              if (!this.MatchBytes(block, i, HashPrefixShort, 0, 18))
              {
                return false;
              }
              return this.MatchBytes(block, i + 18, hash, 0, 0x10);
            }
            else if (remaining == 35 && kind == HashKind.Sha1)
            {
              if (!this.MatchBytes(block, i, HashPrefixLong, 0, 15))
              {
                return false;
              }
              return this.MatchBytes(block, i + 15, hash, 0, 20);
            }
            return (remaining == hash.Length && kind == HashKind.None && this.MatchBytes(block, i, hash, 0, remaining));
          }
          if (current != 0xFF)
          {
            break;
          }
        }
        return false;
      }
      public byte[] SignDataWithHash(byte[] data, System.Security.Cryptography.HashAlgorithm hashAlgorithm)
      {
        var kind = this.HashKindFromAlgorithm(hashAlgorithm);
        byte[] hash = hashAlgorithm.ComputeHash(data);
        byte[] signature = this.PadHashForSignature(hash, kind);
        return signature;
      }
      public bool VerifyDataWithHash(byte[] data, System.Security.Cryptography.HashAlgorithm hashAlgorithm, byte[] signature)
      {
        var kind = this.HashKindFromAlgorithm(hashAlgorithm);
        byte[] hash = hashAlgorithm.ComputeHash(data);
        return this.VerifyPaddedSignature(hash, signature, kind);
      }

      public override byte[] EncryptValue(byte[] data)
      {
        return this.ApplyPublicKey(data);
      }
      public override byte[] DecryptValue(byte[] data)
      {
        return this.ApplyPrivateKey(data);
      }

      public override string KeyExchangeAlgorithm
      {
        get
        {
          return ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12296);
        }
      }

      public override string SignatureAlgorithm
      {
        get
        {
          return ProcessMemory.ProcessMemoryHelper.LoadDecryptedString(12330);
        }
      }

      public override int KeySize
      {
        get
        {
          return this.KeyByteLength * 8;
        }
        set
        {
          // The key size is fixed at construction, so any attempt to set it throws.
          throw new System.ArgumentException();
        }
      }

      protected override void Dispose(bool disposing)
      {
        this.Modulus = this.Exponent = this.PrimeP = this.PrimeQ = this.ExponentP = this.ExponentQ = this.CoefficientQ = this.PrivateExponent = null;
      }

      private bool MatchBytes(byte[] left, int leftOffset, byte[] right, int rightOffset, int count)
      {
        for (int i = 0; i < count; i++)
        {
          if (left[i + leftOffset] != right[i + rightOffset])
          {
            return false;
          }
        }
        return true;
      }
      private byte[] LeftPad(byte[] data, int length)
      {
        int dataLength = data.Length;
        // When the data is already long enough, the same array is returned rather than a copy.
        if (dataLength >= length)
        {
          return data;
        }
        byte[] result = new byte[length];
        int offset = length - dataLength;
        for (int i = 0; i < offset; i++)
        {
          result[i] = 0;
        }
        System.Array.Copy(data, 0, result, offset, dataLength);
        return result;
      }
      private string EncodeBase64Number(BigNumber number)
      {
        byte[] bytes = number.ToByteArray();
        return System.Convert.ToBase64String(bytes);
      }
      private bool ReadBigNumberElement(System.Xml.XmlReader reader, string name, string expectedName, ref BigNumber target)
      {
        // Element names are matched without regard to case, and their text must be Base64.
        if (string.Compare(name, expectedName, true) != 0)
        {
          return false;
        }
        string text = reader.ReadString();
        byte[] bytes = System.Convert.FromBase64String(text);
        var number = new BigNumber(bytes);
        target = number;
        return true;
      }
    }

  }
}
