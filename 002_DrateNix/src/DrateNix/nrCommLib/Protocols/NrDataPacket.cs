using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DrateNix.nrCommLib.Protocols {
  /// <summary>
  /// This class implements the functionality of nrCommLib's Data Packets.
  /// This can use on <see cref="NrBaseFileTransfer"/> file transfer protocol classes to create an user's defined  
  /// Packet definition.
  /// </summary>
  [Serializable,
   System.ComponentModel.LicenseProvider(typeof(global::Licensing.DecryptingLicenseProvider))]
  public class NrDataPacket : ISerializable {
    private const int BUFFER_LENGTH = 16 * 1024;           // first size of the buffer; it grows for longer packets

    NrCommEvent CommEvent = new NrCommEvent();
    private PacketState cState;
    private byte[] fData;
    private int idx;
    private PacketLengthEventArgs LengthEventArgument = new PacketLengthEventArgs();
    private int fDataStart;
    private bool fLengthOnly;
    private byte[] fBeginByte;
    private DataPacketLengthHandler onPacketLength;
    private byte[] fDataOnly;

    /// <summary>
    /// Creates a new instance of <see cref="NrDataPacket"/> class.
    /// </summary>
    public NrDataPacket() {
      fData = new byte[BUFFER_LENGTH];
      fBeginByte = new System.Byte[0];
      fPacketBegin = "";
      fPacketEnd = "";
      WildChar = '\0';
      Active = true;              // Associated packet are active
      ResetOthers = true;         // Associated packet are reseted if this packet parsed
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="NrDataPacket"/> class with serialized data.
    /// </summary>
    protected NrDataPacket(SerializationInfo info, StreamingContext context) {
      fData = new byte[BUFFER_LENGTH];
      fBeginByte = new System.Byte[0];
      fPacketBegin = "";
      fPacketEnd = "";
      if (info == null)
        throw new System.ArgumentNullException("info");
      Active = (bool)info.GetValue("Active", typeof(bool));
      ResetOthers = (bool)info.GetValue("ResetOthers", typeof(bool));
      PacketEndByTimeout = (bool)info.GetValue("PacketEndByTimeout", typeof(bool));
      Caption = (string)info.GetValue("Caption", typeof(string));
      PacketBegin = (string)info.GetValue("PacketBegin", typeof(string));
      fPacketEnd = (string)info.GetValue("PacketEnd", typeof(string));
      PacketLength = (int)info.GetValue("PacketLength", typeof(int));
    }

    #region ISerializable interface
    /// <summary>
    /// Fills a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    /// <param name="info">The SerializationInfo to populate with data.</param>
    /// <param name="context">The destination for this serialization.</param>
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
      if (info == null) {
        throw new System.ArgumentNullException("info");
      }
      info.AddValue("Active", Active);
      info.AddValue("ResetOthers", ResetOthers);
      info.AddValue("PacketEndByTimeout", PacketEndByTimeout);
      info.AddValue("Caption", Caption);
      info.AddValue("PacketBegin", fPacketBegin);
      info.AddValue("PacketEnd", fPacketEnd);
      info.AddValue("PacketLength", PacketLength);
    }
    #endregion ISerializable interface

    private PacketState DefinePacketType() {
      if (!String.IsNullOrEmpty(fPacketEnd)) {
        CommEvent.Str = fPacketEnd;
        return PacketState.inBinaryData;
      } else if (PacketLength > 0 || fLengthOnly) {
        // there is an specified length
        return PacketState.inBinaryDefinedLength;
      } else if (PacketEndByTimeout) {
        return PacketState.inBinaryTimeout;
      }
      return PacketState.inEmpty;
    }

    /// <summary>
    /// Resets this <see cref="NrDataPacket"/> to its initial state.
    /// </summary>
    public void Reset() {
      idx = 0;
      fLengthOnly = onPacketLength != null;
      if (!String.IsNullOrEmpty(fPacketBegin)) {
        CommEvent.Str = fPacketBegin;
        cState = PacketState.inBegin;
      } else {
        cState = DefinePacketType();
      }
    }
    /// <summary>
    /// Processes a specified character.
    /// </summary>
    /// <param name="ch">The character to process.</param>
    /// <returns>A value that indicates whether the packet is fully received.
    ///	<returns>true</returns> 
    /// if the packet is fully received;
    ///	otherwise false</returns>
    public bool IsPacket(char ch) {
      bool isParsed = false;
      if (!Active || cState == PacketState.inEmpty)
        return false;
      if (cState != PacketState.inBegin) {
        if (idx == fData.Length)
          Array.Resize(ref fData, fData.Length * 2);
        fData[idx++] = (byte)ch;
      }
      if (cState == PacketState.inBinaryTimeout) {
        return false;
      }
      if (cState == PacketState.inBinaryDefinedLength) {
        if (fLengthOnly) {
          LengthEventArgument.Data = (byte)ch;
          LengthEventArgument.IsHandled = false;
          LengthEventArgument.Packet = this;
          LengthEventArgument.DataLength = idx;
          onPacketLength(this, LengthEventArgument);
          fLengthOnly = !LengthEventArgument.IsHandled;
        }
        if (!fLengthOnly) {
          isParsed = idx >= PacketLength;
        }
      } else {
        isParsed = CommEvent.IsEvent(ch, WildChar);
        // packet definition changed?
        if (isParsed && cState == PacketState.inBegin) {
          Array.Copy(fBeginByte, fData, fBeginByte.Length);
          idx = fBeginByte.Length;
          cState = DefinePacketType();
          isParsed = cState == PacketState.inEmpty
           || (cState == PacketState.inBinaryDefinedLength && idx == PacketLength && PacketLength > 0);
        }
      }
      if (isParsed) {
        SetData();
        Reset();
      }
      return isParsed;
    }

    /// <summary>
    /// Specifies whether another character can be added to packet or not in this time
    ///	for reach the true value
    /// </summary>
    /// <returns>A value that indicates whether the another char can added to
    /// the packet in this time.
    ///	<returns>true</returns> 
    /// if the reception of the packet is unknown at now;
    ///	otherwise false</returns>
    public bool IsPossible() {
      if (idx <= 0)
        return CommEvent.IsPossible();
      else
        return true;
    }

    private void SetData() {
      int n = idx;
      fDataStart = 0;
      if (cState != PacketState.inBinaryDefinedLength && fPacketBegin.Length <= 0 && PacketLength > 0 && PacketLength < idx) {
        fDataStart = idx - PacketLength;
        n -= fDataStart;
        Array.Copy(fData, fDataStart, fData, 0, n);
      }
      DataLength = n;
      fDataStart = fPacketBegin.Length;
      fDataOnly = null;
    }
    internal bool CheckTimeoutEnd() {
      bool result = false;
      if (PacketEndByTimeout) {
        SetData();
        result = DataLength > 0;
        Reset();
      }
      return result;
    }

    /// <summary>
		/// Occures for every byte in the packet if the packet is specified with length
		/// </summary>
    public event DataPacketLengthHandler OnPacketLength {
      add {
        DataPacketLengthHandler handler = onPacketLength;
        DataPacketLengthHandler now; //assigned in loop
        do {
          now = handler;
          var update = (DataPacketLengthHandler)Delegate.Combine(now, value);
          handler = System.Threading.Interlocked.CompareExchange(
              ref onPacketLength, update, now);
        } while (handler != now);
      }
      remove {
        DataPacketLengthHandler handler = onPacketLength;
        DataPacketLengthHandler now; // assigned in loop
        do {
          now = handler;
          var update = (DataPacketLengthHandler)Delegate.Remove(now, value);
          handler = System.Threading.Interlocked.CompareExchange(
              ref onPacketLength, update, now);
        } while (handler != now);
      }
    }

    /// <summary>
    /// Represents the DataLength property
    /// </summary>
    public int DataLength {
      get { return fDataLength; }
      protected set { fDataLength = value; }
    }
    private int fDataLength;

    /// <summary>
    /// If this is not '\0' and there is packetBegin or packetEnd definition then handled as
    /// if this char is encoutered in packet definition then it is identical with any char
    /// </summary>
    public char WildChar {
      get { return wildChar; }
      set { wildChar = value; }
    }
    private char wildChar;

    /// <summary>
    /// This property presents the parsed data on this packet
    /// </summary>
    public byte[] Data {
      get { return fData; }
    }
    /// <summary>
    /// This property presents the parsed data without the packet begin and end
    /// </summary>
    public byte[] DataOnly {
      get {
        if (fDataOnly == null) {
          int n = DataLength - (fPacketBegin.Length + fPacketEnd.Length);
          fDataOnly = new byte[n];
          if (n > 0) {
            Array.Copy(Data, fDataStart, fDataOnly, 0, n);
          }
        }
        return fDataOnly;
      }
    }

    /// <summary>
    /// This property specify if this packet is work or not
    /// </summary>
    public bool Active {
      get { return active; }
      set { active = value; }
    }
    private bool active;

    /// <summary>
    /// This property specify if timeout expired for this packet only
    /// or all other packet resets for this event
    /// </summary>
    public bool ResetOthers {
      get { return resetOthers; }
      set { resetOthers = value; }
    }
    private bool resetOthers;

    /// <summary>
    /// This property shows the caption of packet
    /// </summary>
    public string Caption {
      get { return caption; }
      set { caption = value; }
    }
    private string caption;

    /// <summary>
    /// This property specify the byte or bytes which before begin the packet
    /// </summary>
    public string PacketBegin {
      get { return fPacketBegin; }
      set {
        fPacketBegin = value;
        if (!String.IsNullOrEmpty(fPacketBegin)) {
          fBeginByte = new System.Byte[fPacketBegin.Length];
          for (int i = 0; i < fPacketBegin.Length; i++) {
            fBeginByte[i] = (byte)fPacketBegin[i];
          }
        } else {
          fBeginByte = new System.Byte[0];
        }
      }
    }
    private string fPacketBegin;

    /// <summary>
    /// This property specify the byte or bytes wich ends the packet
    /// </summary>
    public string PacketEnd {
      get { return fPacketEnd; }
      set { fPacketEnd = value; }
    }
    private string fPacketEnd;

    /// <summary>
    /// This property specify the length of packet if length is known before receive all data
    /// from packet or if packet has not start and not ends
    /// </summary>
    public int PacketLength {
      get { return fPacketLength; }
      set { fPacketLength = value; }
    }
    private int fPacketLength;

    /// <summary>
    /// This property specify the packet ends only if timeout is occured
    /// </summary>
    public bool PacketEndByTimeout {
      get { return fPacketEndByTimeout; }
      set { fPacketEndByTimeout = value; }
    }
    private bool fPacketEndByTimeout = false;

    /// <summary>
    /// This property can be used to identify packets by numbers
    /// </summary>
    public int Tag {
      get { return tag; }
      set { tag = value; }
    }
    private int tag;

    /// <summary>
    /// This property can be used to get additional information for packet
    /// </summary>
    public object Info {
      get { return info; }
      set { info = value; }
    }
    private object info;

    private enum PacketState {   // status of received packet
      inEmpty = 0, inBegin = 1, inBinaryTimeout = 4, inBinaryDefinedLength = 2, inBinaryData = 3
    }
    static NrDataPacket() {
      System.ComponentModel.LicenseManager.Validate(typeof(NrDataPacket));
    }
  }
}
