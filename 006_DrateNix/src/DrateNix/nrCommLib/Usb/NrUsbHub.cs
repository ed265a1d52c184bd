using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Collections;
using System.ComponentModel;
using DeviceInterop;

namespace DrateNix.nrCommLib.Usb
{
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrUsbHub : NrUsbDevice
    {
        #region Private

        private NrUsbHost host;
        private List<NrUsbPort> lstPorts;

        private KernelDeviceIo.NodeInformation portsInfo;

        #endregion

        #region Constructors.

        public NrUsbHub(NrUsbHost aHost, NrUsbPort aPort) : base(aPort)
        {
            global::Utilities.Coordinator.Initialize();
            lstPorts = new List<NrUsbPort>();
            this.host = aHost;
        }

        static NrUsbHub()
        {
            LicenseManager.Validate(typeof(NrUsbHub));
        }

        #endregion

        #region Public - Properties

        [IndexerName("Port")]
        public NrUsbPort this[int index]
        {
            get { return lstPorts[index]; }
        }

        public int PortCount
        {
            get { return lstPorts.Count; }
        }

        public IEnumerable<NrUsbPort> Ports
        {
            get { return lstPorts; }
        }

        /// <summary>
        /// Gets the host witch the hub is attached.
        /// </summary>
        public NrUsbHost Host { get { return host; } }

        /// <summary>
        /// Gets a value indicating whether the hub is self powered.
        /// </summary>
        public bool IsPowered { get { return !portsInfo.HubInformation.HubIsBusPowered; } }

        #endregion

        #region Public - Methods

        internal override uint GetMaxPower()
        {
            return portsInfo.HubInformation.HubDescriptor.HubControlCurrent;
        }

        /// <summary>
        /// The hub descriptor gives this value in 2 ms units. For example, a descriptor value of 50
        /// gives 100 ms.
        /// </summary>
        public uint StartDelay { get { return portsInfo.HubInformation.HubDescriptor.PowerOnToPowerGood * 2u; } }

        #endregion
        /// <summary>
        /// Ports are numbered from 1 to NumberOfPorts. The list is rebuilt each time and each port
        /// refreshes its own connection through hubHandle.
        /// </summary>
        internal void EnumeratePorts(IntPtr hubHandle)
        {
            lstPorts.Clear();
            portsInfo = KernelDeviceIo.GetNodeInformation(hubHandle);
            NrUsbPort aHost;
            for (int portNumber = 1; portNumber <= portsInfo.HubInformation.HubDescriptor.NumberOfPorts; portNumber++)
            {
                aHost = new NrUsbPort(this, portNumber);
                aHost.RefreshConnection(hubHandle);
                lstPorts.Add(aHost);
            }
        }
    }
}
