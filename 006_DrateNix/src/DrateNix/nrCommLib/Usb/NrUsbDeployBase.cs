/*
 * Writes embedded resources out as files and sends messages to an optional log. A subclass
 * registers file-to-resource pairs with AddFileReference and sets resManager; DeployFiles then
 * creates the folder if needed, writes each resource, and releases cached resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using System.Resources;

namespace DrateNix.nrCommLib.Usb
{
	[LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
	[ToolboxItem(false)]
	public class NrUsbDeployBase: System.ComponentModel.Component, InrLogging
	{
		private NrBaseLogFile fLogFile;
		/// <summary>
		/// Keys are output file names and values are resource names; Add throws on a duplicate file
		/// name.
		/// </summary>
		private Dictionary<string, string> fFileReference;
		protected ResourceManager resManager;

		/// <summary>
		/// This constructor used by the Windows Form
		/// </summary>
		public NrUsbDeployBase()
			: base()
		{
			fFileReference = new Dictionary<string, string>();
		}

		#region InrLogging Members

		public void Logging(DetailLevel level, String message)
		{
			if (fLogFile != null)
			{
				// A null or empty message records system info; any other message is prefixed with
				// the runtime type name.
				if (String.IsNullOrEmpty(message)) fLogFile.AddSysInfo();
				else fLogFile.Add(level, this.GetType().Name+". "+message);
			}
		}

		/// <summary>
		/// Gets and sets the associated Log File object.
		/// </summary>
		/// <seealso cref="NrBaseLogFile"/>
		public NrBaseLogFile Log
		{
			get { return fLogFile; }
			set { fLogFile = value; }
		}
		#endregion

		protected void AddFileReference(string fileName, string resourceName)
		{
			fFileReference.Add(fileName, resourceName);
		}

		public virtual void DeployFiles(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			foreach (KeyValuePair<string, string> item in fFileReference)
			{
				// Each resource must be a byte array, and resManager must already be set; existing
				// files are overwritten.
				File.WriteAllBytes(Path.Combine(path, item.Key), (byte[])resManager.GetObject(item.Value));
			}
			resManager.ReleaseAllResources();
		}
	}
}
