/*
 * Splits an incoming byte stream into packets by handing each byte to a list of packet matchers
 * and raising OnDataPacket for each completed one. DataReadHandler passes every received byte
 * through DecodeEscSequence and then IsPacket. On a match it stops the timer, raises the event and
 * resets that matcher. Packets that end by timeout rely on the base class timer: DataReadHandler
 * re-arms it, and DoAsyncTimeout asks the matchers whether a timed packet has ended, raising
 * OnTimeout when none has. Reset must run after the list is filled, because it records whether any
 * packet ends by timeout.
 */
namespace DrateNix.nrCommLib.Protocols
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using DrateNix.nrCommLib;
    using DrateNix.nrCommLib.Resources;
    using System.Runtime.CompilerServices;

    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrDataProtocol : NrBaseDataProcessor
    {
        protected List<NrDataPacket> fPackets;
        public event DataPacketEventHandler OnDataPacket;
        public event EventHandler OnTimeout;

        /// <summary>
        /// Any exception from an OnDataPacket subscriber is wrapped with the packet caption and
        /// passed to HandleFatalError, which rethrows it unless an OnFatalError subscriber marks it
        /// handled.
        /// </summary>
        protected virtual void DoHandlePacket(int indexPacket) 
        {
            try
            {
                Logging(DetailLevel.Debug, "DataPacket is detected: " + fPackets[indexPacket].Caption);
                if (OnDataPacket != null)
                    OnDataPacket(this, fPackets[indexPacket]);
            }
            catch (Exception e)
            {
                HandleFatalError(new DataPacketHandlerException(fPackets[indexPacket].Caption, e));
            }
        }
        private void HandleOnTimeout()
        {
            if (OnTimeout != null)
                try
                {
                    OnTimeout(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    HandleFatalError(new TimeoutHandlerException(e));
                }
        }

        /// <summary>
        /// Detects the packet.
        /// </summary>
        /// <param name="ch">The ch.</param>
        /// <returns>Index of detected packet, if exisits any packet. -1 (otherwise)</returns>
        protected int IsPacket(byte ch) 
        {
            // The flag is rebuilt for every byte, but the loop returns on the first match, so
            // after a match it reflects only the matchers checked before that one.
            IsPacketPossible = false;
            for (int i = 0; i < fPackets.Count; i++)
            {
                if (fPackets[i].IsPacket((char)ch))
                {
                    if (fPackets[i].ResetOthers)
                        ResetOthers(i);
                    return i;
                }
                IsPacketPossible |= fPackets[i].IsPossible();
            }
            return -1;
        }

        private bool fIsPacketPossible;
        protected bool IsPacketPossible 
        {
            get { return fIsPacketPossible; }
            private set { fIsPacketPossible = value; }
        }
        /// <summary>
        /// Called from the timer callback. It returns the index of the first matcher whose timed
        /// end has been reached, or -1 if there is none.
        /// </summary>
        private int CheckTimeoutPackets()
        {
            for (int i = 0; i < fPackets.Count; i++)
                if (fPackets[i].CheckTimeoutEnd())
                {
                    if (fPackets[i].ResetOthers)
                        ResetOthers(i);
                    return i;
                }
            return -1;
        }

        private void ResetOthers(int indexPacket)
        {
            for (int i = 0; i < fPackets.Count; i++)
                if (i != indexPacket)
                    fPackets[i].Reset();
        }

        protected bool ExistsTimeoutPacket;
        protected virtual void Reset() 
        {
            // Becomes true if at least one matcher has PacketEndByTimeout set, and DataReadHandler
            // re-arms the timer only in that case.
            ExistsTimeoutPacket = false;
            for (int i = 0; i < fPackets.Count; i++)
            {
                if (!ExistsTimeoutPacket)
                    ExistsTimeoutPacket = fPackets[i].PacketEndByTimeout;
                fPackets[i].Reset();
            }
        }

        /// <summary>
        /// Scratch output for DecodeEscSequence, sized 2 in the constructor, so a decoder can emit
        /// at most two bytes per input byte.
        /// </summary>
        protected byte[] decodedBuffer;

        public override bool DataReadHandler(byte[] Data, int index, int count, bool flWait)
        {
            int packetIndex, decodedCount;
            byte ch;
            uint test = defaultTimeout;
            for (int i = index; i < index + count && Active; i++)
            {
                ch = Data[i];
                decodedCount = DecodeEscSequence(ch, decodedBuffer);
                if (decodedCount > 0)
                {
                    for (int j = 0; j < decodedCount; ++j)
                    {
                        packetIndex = IsPacket(decodedBuffer[j]);
                        if (packetIndex >= 0)//packet detected
                        {
                            // The pending timeout is cancelled before the handler runs. It is
                            // re-armed after the loop when a timed packet exists.
                            ResetTimeout(0);
                            DoHandlePacket(packetIndex);
                            fPackets[packetIndex].Reset();
                        }
                    }
                }
            }
            // If the loop stopped because Active went false, test is 0, so ResetTimeout stops the
            // timer instead of arming it with defaultTimeout.
            if (!Active)
                test = 0;
            if (ExistsTimeoutPacket)
                ResetTimeout(test);
            return base.DataReadHandler(Data, index, count, flWait);
        }

        /// <summary>
        /// The default passes the byte through unchanged and returns 1. A return of 0 makes
        /// DataReadHandler skip matching for that input byte.
        /// </summary>
        protected virtual int DecodeEscSequence(byte input, byte[] output)
        {
            output[0] = input;
            return 1;
        }

        #region NrMedium events handlers
        public override void MediumOpenedHandler()
        {
            Reset();
            base.MediumOpenedHandler();
        }

        protected override void DoAsyncTimeout(object stateInfo)
        {
            base.DoAsyncTimeout(stateInfo);
            int packetIndex = CheckTimeoutPackets();
            if (packetIndex >= 0)
            {
                // A timed-out packet is reported only when OnDataPacket has subscribers. When no
                // matcher has timed out, OnTimeout is raised instead.
                if (OnDataPacket != null)
                    DoHandlePacket(packetIndex);
            }
            else HandleOnTimeout();
        }
        #endregion
        public NrDataProtocol()
            : base()
        {
            fPackets = new List<NrDataPacket>();
            decodedBuffer = new byte[2];
        }

        static NrDataProtocol()
        {
            LicenseManager.Validate(typeof(NrDataProtocol));
        }
    }

    
}
