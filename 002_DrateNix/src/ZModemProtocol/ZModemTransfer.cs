using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;

using DrateNix.nrCommLib;
using DrateNix.nrCommLib.Protocols;

namespace ZModemProtocol {
  /// <summary>
  /// This class enable send/receive files using Zmodem protocol by nonblocking programming style.
  /// </summary>
  [System.ComponentModel.ToolboxItem(false),
   System.ComponentModel.LicenseProvider(typeof(Licensing.DecryptingLicenseProvider)),
   ToolboxBitmap(typeof(DrateNix.nrCommLib.Protocols.NrKermit), "Resources.nrZmodem.bmp")]
  internal class ZModemTransfer : NrBaseFileTransfer {
    private const char ZPAD = '*';  /* 052 Padding character begins frames */
    private const char ZDLE = '\x18';  /* Ctrl-X Zmodem escape - `ala BISYNC DLE */
    private const char ZBIN = 'A';  /* Binary frame indicator (CRC16) */
    private const char ZHEX = 'B';  /* HEX frame indicator */
    private const char ZBIN32 = 'C';  /* Binary frame with 32 bit FCS */

    /* Frame end types */
    private const byte ZCRCE = 104;  /* crc next, frame ends, header packet follows */
    private const byte ZCRCG = 105;  /* crc next, frame continues nonstop */
    private const byte ZCRCQ = 106;  /* crc next, frame continuing, ZACK expected */
    private const byte ZCRCW = 107;  /* crc next, ZACK expected, end of frame */
    private const byte ZRUB0 = 108;  /* Translate to rubout 0x7f */
    private const byte ZRUB1 = 109;  /* Translate to rubout 0xff */

    /* Frame types */
    private const byte ZRQINIT = 0;  /* Request receive init */
    private const byte ZRINIT = 1;  /* Receive init */
    private const byte ZSINIT = 2;  /* Send init sequence (optional) */
    private const byte ZACK = 3;  /* ACK to above */
    private const byte ZFILE = 4;  /* File name from sender */
    private const byte ZSKIP = 5;  /* To sender: skip this file */
    private const byte ZNAK = 6;  /* Last packet was garbled */
    private const byte ZABORT = 7;  /* Abort batch transfers */
    private const byte ZFIN = 8;  /* Finish session */
    private const byte ZRPOS = 9;  /* Resume data trans at this position */
    private const byte ZDATA = 10;  /* Data packet(s) follow */
    private const byte ZEOF = 11;  /* End of file */
    private const byte ZFERR = 12;  /* Fatal Read or Write error Detected */
    private const byte ZCRC = 13;  /* Request for file CRC and response */
    private const byte ZCHALLENGE = 14;  /* Receiver's Challenge */
    private const byte ZCOMPL = 15;  /* Request is complete */
    private const byte ZCAN = 16;  /* Pseudo frame; force out ZCAN chars */
    private const byte ZFREECNT = 17;  /* Request for free bytes on filesystem */
    private const byte ZCOMMAND = 18;  /* Command from sending program */
    private const byte ZSTDERR = 19;  /* Output to standard error, data follows */

    /* ZRINIT capability flags (ZF0) */
    /* bit 0 CANFDX   Rx can send and receive true FDX*/
    private const ushort CANFDX = 0x0001;
    /* bit 1 CANOVIO  Rx can receive data during disk I/O */
    private const ushort CANOVIO = 0x0002;
    /* bit 2 CANBRK   Rx can send a break signal */
    private const ushort CANBRK = 0x0004;
    /* bit 3 CANCRY   Receiver can decrypt */
    private const ushort CANCRY = 0x0008;
    /* bit 4 CANLZW   Receiver can uncompress */
    private const ushort CANLZW = 0x0010;
    /* bit 5 CANFC32  Receiver can use 32 bit Frame Check */
    private const ushort CANFC32 = 0x0020;
    /* bit 6 ESCCTL   Receiver expects ctl characters to be escaped */
    private const ushort ESCCTL = 0x0040;
    /* bit 7 ESC8     Receiver expects 8th bit to be escaped */
    private const ushort ESC8 = 0x0080;

    /* Parameters for ZFILE frame */
    /* Conversion options one of these in f0 */
    private const uint ZCBIN = 16777216u;   /* Binary transfer - inhibit conversion */
    private const uint ZCNL = 33554432u;    /* Convert NL to local end of line convention */
    private const uint ZCRESUM = 50331648u; /* Resume interrupted file transfer */
    /* Management options one of these */
    private const uint ZMCLOBBER = 64u; /* Overwrite file */
    private const uint ZMNEWER = 65536u;  /* Overwrite file if new is newer */
    private const uint ZMDIFF = 131072u;  /* Overwrite file if new is different */
    private const uint ZMPROTECT = 196608u; /* Overwrite file if new is newer and different */
    private const uint ZMRESUME = 262144u;  /* Resume interrupted file transfer */
    private const uint ZMCHANGE = 327680u;  /* Transfer if destination file has different length */
    private const uint ZMDIFFERENT = 393216u;
    private const uint ZMPROTECTED = 458752u;
    /* Transport options */
    private const uint ZTLZW = 256u;  /* Lempel-Ziv compression */
    private const uint ZTCRYPT = 512u;  /* Encryption */
    private const uint ZTFLUSH = 768u;  /* Flush data before disk update */

    private string defaultAbortString;
    private int packetZmodemPrompt;
    private int packetBinaryPacketZCRCE;
    private int packetBinaryPacketZCRCG;
    private int packetBinaryPacketZCRCQ;
    private int packetBinaryPacketZCRCW;
    private int packetAbort;
    private int packetZBIN;
    private int packetZHEX;
    private int packetZBIN32;

    [System.ComponentModel.LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    private class ZModemHeader {
      private byte[] sBuf;
      public void SetType(byte value) {
        Clear();
        sBuf[0] = value;
      }
      public new byte GetType() {
        return sBuf[0];
      }
      public void SetFlags1(byte value) {
        sBuf[1] = value;
      }
      public byte GetFlags1() {
        return sBuf[1];
      }
      public void SetFlags2(byte value) {
        sBuf[2] = value;
      }
      public byte GetFlags2() {
        return sBuf[2];
      }
      public void SetFlags3(byte value) {
        sBuf[3] = value;
      }
      public byte GetFlags3() {
        return sBuf[3];
      }
      public void SetFlags4(byte value) {
        sBuf[4] = value;
      }
      public byte GetFlags4() {
        return sBuf[4];
      }
      public byte[] GetBuffer() {
        return sBuf;
      }
      public void SetPosition(uint value) {
        sBuf[1] = (byte)(value & 255);
        sBuf[2] = (byte)((value >> 8) & 255);
        sBuf[3] = (byte)((value >> 16) & 255);
        sBuf[4] = (byte)((value >> 24) & 255);
      }
      public uint GetPosition() {
        uint result = sBuf[4];
        result = (result << 8) | sBuf[3];
        result = (result << 8) | sBuf[2];
        result = (result << 8) | sBuf[1];
        return result;
      }
      public void SetCrc32(uint value) {
        sBuf[5] = (byte)(value & 255);
        sBuf[6] = (byte)((value >> 8) & 255);
        sBuf[7] = (byte)((value >> 16) & 255);
        sBuf[8] = (byte)((value >> 24) & 255);
      }
      public uint GetCrc32() {
        uint result = sBuf[8];
        result = (result << 8) | sBuf[7];
        result = (result << 8) | sBuf[6];
        result = (result << 8) | sBuf[5];
        return result;
      }
      public void SetCrc16(ushort value) {
        sBuf[5] = (byte)((value >> 8) & 255);
        sBuf[6] = (byte)(value & 255);
        sBuf[7] = 0;
        sBuf[8] = 0;
      }
      public ushort GetCrc16() {
        ushort result = sBuf[5];
        result = (ushort)((result << 8) | sBuf[6]);
        return result;
      }
      public void Clear() {
        Array.Clear(sBuf, 0, sBuf.Length);
      }
      public bool IsCrc16Valid() {
        return ComputeCrc16() == GetCrc16();
      }
      public ushort ComputeCrc16() {
        return NrCrc16.GetCrc(sBuf, 0, 5);
      }
      public bool IsCrc32Valid() {
        return ComputeCrc32() == GetCrc32();
      }
      public uint ComputeCrc32() {
        uint crc = 0xFFFFFFFF;  // seed value
        for (int i = 0; i < 5; i++)
          crc = NrCrc32.UpdateCrc(sBuf[i], crc);
        return ~crc;
      }
      public void WriteCrc16() {
        SetCrc16(ComputeCrc16());
      }
      public void WriteCrc32() {
        SetCrc32(ComputeCrc32());
      }
      public ZModemHeader() {
        sBuf = new byte[9];
      }
      static ZModemHeader() {
        System.ComponentModel.LicenseManager.Validate(typeof(ZModemHeader));
      }
    }

    private ZModemHeader FileHeader;
    private ZModemHeader DataHeader;
    private uint offset;
    private byte[] binHeader;
    private byte tempByte;
    private long readPos;
    private byte DecodeSavedByte;
    private bool EscapeUnprintables;
    private int dataPacketPromp;
    private byte[] tempArray;
    private byte[] DataArray;
    private byte[] binArray;

    public ZModemTransfer() {
      defaultAbortString = new string(ZDLE, 5);
      FileHeader = new ZModemHeader();
      DataHeader = new ZModemHeader();
      binHeader = new byte[3] { 0x72, 0x7A, 0x0D };
      tempArray = new byte[2048];
      DataArray = new byte[2048];
      binArray = new byte[2048];
      State = FileTransferState.Listen;

      NrDataPacket work;
      // Predefined packets
      work = new NrDataPacket() {
        Caption = "Abort",
        Active = true,
        PacketBegin = defaultAbortString,
        PacketLength = defaultAbortString.Length,
      };
      fPackets.Add(work);
      packetAbort = fPackets.Count - 1;
      // zmodem prompt
      work = new NrDataPacket() {
        Caption = "ZModem prompt",
        Active = true,
        PacketBegin = "rz\r",
        PacketLength = 3
      };
      fPackets.Add(work);
      packetZmodemPrompt = fPackets.Count - 1;
      // ZBIN
      work = new NrDataPacket() {
        Caption = "ZBIN",
        Active = true,
        PacketBegin = ZPAD + "" + ZDLE + ZBIN,
        PacketLength = 10
      };
      fPackets.Add(work);
      packetZBIN = fPackets.Count - 1;
      // ZHEX
      work = new NrDataPacket() {
        Caption = "ZHEX",
        Active = true,
        PacketBegin = ZPAD + "" + ZPAD + ZDLE + ZHEX,
        PacketEnd = "\x0d"
      };
      fPackets.Add(work);
      packetZHEX = fPackets.Count - 1;
      // ZBIN32
      work = new NrDataPacket() {
        Caption = "ZBIN32",
        Active = true,
        PacketBegin = ZPAD + "" + ZDLE + ZBIN32,
        PacketLength = 12
      };
      fPackets.Add(work);
      packetZBIN32 = fPackets.Count - 1;
      // ZCRCE: crc next, frame ends, header packet follows
      work = new NrDataPacket() {
        Caption = "Binary packet ZCRCE",
        Active = false,
        WildChar = '?',
        PacketEnd = ZDLE + "" + (char)ZCRCE + "??"
      };
      fPackets.Add(work);
      packetBinaryPacketZCRCE = fPackets.Count - 1;
      // ZCRCG: crc next, frame continues nonstop
      work = new NrDataPacket() {
        Caption = "Binary packet ZCRCG",
        Active = false,
        WildChar = '?',
        PacketEnd = ZDLE + "" + (char)ZCRCG + "??"
      };
      fPackets.Add(work);
      packetBinaryPacketZCRCG = fPackets.Count - 1;
      // ZCRCQ: crc next, frame continuing, ZACK expected
      work = new NrDataPacket() {
        Caption = "Binary packet ZCRCQ",
        Active = false,
        WildChar = '?',
        PacketEnd = ZDLE + "" + (char)ZCRCQ + "??"
      };
      fPackets.Add(work);
      packetBinaryPacketZCRCQ = fPackets.Count - 1;
      // ZCRCW: crc next, ZACK expected, end of frame
      work = new NrDataPacket() {
        Caption = "Binary packet ZCRCW",
        Active = false,
        WildChar = '?',
        PacketEnd = ZDLE + "" + (char)ZCRCW + "??"
      };
      fPackets.Add(work);
      packetBinaryPacketZCRCW = fPackets.Count - 1;
      defaultTimeout = 60000;
    }

    protected override void DoHandlePacket(int idx) {
      base.DoHandlePacket(idx);

      NrDataPacket dp = fPackets[idx];
      FileHeader.Clear();
      if (idx == packetAbort) {
        // abort packet received so close file transfer, too
        zmodemAbort();
        return;
      } else if (idx == packetZmodemPrompt) {
        Logging(DetailLevel.Debug, "Prompt rz<cr> is detected. Wait for ZRQINIT now ...");
        return;
      }
      if (idx == packetZHEX) {
        #region ZHEX
        if (dp.DataLength < 18)
          return;
        int i = 4;
        int j = 0;
        while (i < 18) {
          byte b = (byte)(dp.Data[i] - 48);
          if (b > 9)
            b -= 39;
          FileHeader.GetBuffer()[j >> 1] = (byte)(((i & 1) == 0) ? (b << 4) : (FileHeader.GetBuffer()[j >> 1] | b));
          ++i;
          ++j;
        }
        #endregion ZHEX
      } else if (idx == packetZBIN || idx == packetZBIN32)
        Array.Copy(dp.Data, 3, FileHeader.GetBuffer(), 0, dp.PacketLength - 3);
      else {
        #region binary packetX
        dataPacketPromp = dp.DataLength - 4;
        ushort crc = NrCrc16.GetCrc(dp.Data, 0, dataPacketPromp);
        if (crc != dp.Data[dp.DataLength - 1] + (dp.Data[dp.DataLength - 2] << 8)) {
          // CRC failed
          cerror();
          return;
        }
        // crc ok then save packet in buffer
        Array.Copy(dp.Data, 0, tempArray, 0, dataPacketPromp);
        ManageIncomingPacket();
        return;
        #endregion binary packetX
      }
      // get frame data
      bool crcOk = idx == packetZBIN32 ? FileHeader.IsCrc32Valid() : FileHeader.IsCrc16Valid();
      if (!crcOk) {
        cerror();
        return;
      }
      switch (FileHeader.GetType()) {
        case ZRQINIT:
          handleZRQINIT();
          break;
        case ZRINIT:
          handleZRINIT();
          break;
        case ZFILE:
          handleZFILE();
          break;
        default:
          break;
      }
    }

    private void zmodemAbort() {
      Abort();
    }

    private void cerror() {
      if (DoError(ErrorDetails.BadCrc))
        Logging(DetailLevel.Detail, "Bad CRC");
    }

    /// <summary>
    /// file information
    /// </summary>
    private void handleZFILE() {
      Logging(DetailLevel.Debug, "ZFILE handled");
      offset = FileHeader.GetPosition();
    }

    private void ReceiveFileInfo() {
      string info = Encoding.Default.GetString(tempArray, 0, dataPacketPromp);
      string[] parts = info.Split(new[] { '\0' });
      string fileName = parts[0].Trim();
      int separator = fileName.LastIndexOfAny(new[] { '/', '\\', ':' });
      if (separator >= 0)
        fileName = fileName.Substring(separator + 1).Trim();
      if (fileName == "." || fileName == "..")
        fileName = String.Empty;
      if (String.IsNullOrEmpty(fileName)) {
        Logging(DetailLevel.Warning, "ZFILE info contains file name with zero length.");
        SendZskip();
        return;
      }
      OpenFile(fileName, FileMode.OpenOrCreate);
      if (streamFile == null) {
        Logging(DetailLevel.Info, "Incoming file is skipped.");
        return;
      }
    }

    private void handleZRINIT() {
      Logging(DetailLevel.Debug, "ZRINIT handled");
      SendFileInfo();
    }

    private void handleZRQINIT() {
      if (State != FileTransferState.Listen)
        return;
      Logging(DetailLevel.Debug, String.Format("ZRQINIT handled [{0}h]", FileHeader.GetFlags4().ToString("X")));
      if (FileHeader.GetFlags4() == ZCOMMAND)
        changeStatus(FileTransferState.Command);
      else
        changeStatus(FileTransferState.Receive);
      SendZrinit();
    }

    private void SendZrinit() {
      Logging(DetailLevel.Debug, "Reply ZRINIT");

      DataHeader.SetType(ZRINIT);
      DataHeader.SetFlags4(CANFDX | CANOVIO | CANBRK | CANFC32);  // zf0
      SendZHEX();
    }

    private void SendZskip() {
      Logging(DetailLevel.Debug, "Reply ZSKIP");

      DataHeader.SetType(ZSKIP);
      SendZHEX();
    }

    private void ManageIncomingPacket() {
      switch (FileHeader.GetType()) {
        case ZFILE:
          ReceiveFileInfo();
          break;
      }
    }

    private void SendZHEX() {
      tempByte = DataHeader.GetType();
      DataHeader.WriteCrc16();
      StringBuilder S = new StringBuilder();
      S.Append(ZPAD + "" + ZPAD + ZDLE + ZHEX);
      for (int i = 0; i < 7; i++)
        S.Append(DataHeader.GetBuffer()[i].ToString("x2"));
      S.Append("\r\n\x11");
      DataWrite(Encoding.Default.GetBytes(S.ToString()), 0, S.Length, true);
    }

    private void SendFileHeader() {
      tempByte = DataHeader.GetType();
      DataHeader.WriteCrc16();
      byte[] header = new byte[24];
      int binDataIdx = 0;
      header[binDataIdx++] = (byte)ZPAD;
      header[binDataIdx++] = (byte)ZDLE;
      header[binDataIdx++] = (byte)ZBIN;
      for (int i = 0; i < 7; i++) {
        binSet2(DataHeader.GetBuffer()[i], ref header, ref binDataIdx);
      }
      DataWrite(header, 0, binDataIdx, true);
    }

    #region binary functions

    protected override int DecodeEscSequence(byte b, byte[] buffer) {
      int outputIndex = 0;
      switch (b) {
        // XOFF
        case 0x13:
        case 0x93:
        // XON
        case 0x11:
        case 0x91:
        // CAN
        case 0x18:
          {
            break;
          }

        // frame end sequence
        case ZCRCE:
        case ZCRCG:
        case ZCRCQ:
        case ZCRCW:
          {
            if (DecodeSavedByte == 0x18) {
              buffer[outputIndex++] = 0x18;
              buffer[outputIndex++] = b;
            }
            break;
          }
        // rubout 0x7f
        case ZRUB0:
          {
            if (DecodeSavedByte == 0x18) {
              buffer[outputIndex++] = (byte)(0x7f);
            }
            break;
          }
        // rubout 0xff
        case ZRUB1:
          {
            if (DecodeSavedByte == 0x18) {
              buffer[outputIndex++] = (byte)(0xff);
            }
            break;
          }
        default:
          {
            if (!EscapeUnprintables || (b & 0x60) != 0) {
              if ((b & 0x60) == 0x40 && DecodeSavedByte == 0x18) {
                buffer[outputIndex++] = (byte)(b ^ 0x40);
              }
            }
            break;
          }
      }
      DecodeSavedByte = b;
      return outputIndex;
    }

    private void binSet2(byte ch, ref byte[] output, ref int outputIndex) {
      switch (ch) {
        case 0x10:
        case 0x11:
        case 0x91:
        case 0x13:
        case 0x93:
        case 0x18:
          {
            output[outputIndex++] = 0x18;
            output[outputIndex++] = (byte)(ch ^ 0x40);
            break;
          }
        case 0xff:
          {
            if (EscapeUnprintables) {
              output[outputIndex++] = 0x18;
              output[outputIndex++] = 0x6d;
            } else {
              output[outputIndex++] = ch;
            }
            break;
          }
        default:
          {
            if ((ch & 0x60) == 0 && EscapeUnprintables) {
              output[outputIndex++] = 0x18;
              output[outputIndex++] = (byte)(ch ^ 0x40);
            } else {
              output[outputIndex++] = ch;
            }
            break;
          }
      }
    }

    #endregion binary functions

    //************* state-functins ****************
    private void changeStatus(FileTransferState state) {
      fPackets[packetZmodemPrompt].Active = state == FileTransferState.Listen;
      tempByte = 0;
      readPos = 0;
      fileIndex = 0;
      DoChangeState(state);
      ResetTimeout(0);
    }

    public override void Send(string aFileName) {
      base.Send(aFileName);
      if (listFiles.Count > 0)
        sendZrqinitPacket();
    }

    private void sendZrqinitPacket() {
      Logging(DetailLevel.Debug, "Reply 'rz'");
      DataWrite(binHeader, 0, binHeader.Length, false);

      Logging(DetailLevel.Debug, "Reply ZRQINIT");
      DataHeader.SetType(ZRQINIT);   // Header type
      SendZHEX();
    }

    private void SendFileInfo() {
      DataHeader.SetType(ZFILE);  // Header type
      DataHeader.SetFlags4(1);    // zf0: binary transfer
      SendFileHeader();
      OpenFile();

      ulong totalLength = 0;
      //looking for other files
      for (int I = fileIndex; I < listFiles.Count; I++) {
        totalLength += (ulong)listFiles[I].Length;
      }

      FileInfo fileDescriptor = listFiles[fileIndex];
      // file name + null byte + file size + ASCII space + mode
      string txt = String.Format("{0}\0{1:D} {2} 0 0 {3:D} {4:D}'\0",
          fileDescriptor.Name.ToLower(),
          fileDescriptor.Length,
          NrUtils.IntToOct((int)fileDescriptor.CreationTime.Subtract(new DateTime(1970, 1, 1)).TotalSeconds),
          listFiles.Count - fileIndex,
          totalLength);
      Logging(DetailLevel.Debug, "Reply ZFILE: " + txt);

      Array.Copy(Encoding.Default.GetBytes(txt), DataArray, txt.Length);
      SendZDLEb1(ZCRCW, txt.Length);
    }

    /// <summary>
    /// Send ZDLEb1
    /// </summary>
    /// <param name="bytesCount">The lenght of part which behave crc calculation</param>
    private void SendZDLEb1(byte type, int bytesCount) {
      int binDataIdx = 0;
      ushort crc = 0;
      for (int i = 0; i < bytesCount; i++) {
        binSet2(DataArray[i], ref binArray, ref binDataIdx);
        crc = NrCrc16.UpdateCrc(DataArray[i], crc);
      }
      crc = NrCrc16.UpdateCrc(0, NrCrc16.UpdateCrc(0, crc));
      binArray[binDataIdx++] = (byte)ZDLE;
      binArray[binDataIdx++] = type;
      binSet2((byte)(crc >> 8), ref binArray, ref binDataIdx);
      binSet2((byte)(crc & 0xff), ref binArray, ref binDataIdx);
      DataWrite(binArray, 0, binDataIdx, true);
    }

    static ZModemTransfer() {
      System.ComponentModel.LicenseManager.Validate(typeof(ZModemTransfer));
    }
  }
}
