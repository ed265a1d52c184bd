/*
 * Runs the Kermit file transfer protocol on top of NrBaseFileTransfer, as either sender or
 * receiver. The base framing delivers each packet that starts with START_CHAR to DoHandlePacket.
 * That method copies the packet into fRcvPacket, checks its checksum and dispatches it by State
 * (Listen, Receive or Send). A sender goes S, F, A, then D packets until the file ends, then Z,
 * and moves to the next file or ends with B; each step waits for the peer's ACK, and a NAK
 * triggers a resend. Every outgoing packet is built in the shared fSndPacket buffer, numbered from
 * fSequence and checked with the negotiated CrcSession.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DrateNix.nrCommLib.Protocols
{
	/// <summary>
	/// Kermit Class.
	/// </summary>
	[DescriptionAttribute("Kermit file transfer protocol"), LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider)), global::System.Drawing.ToolboxBitmap(typeof(NrDataProcessor), "Resources.nrKermit.bmp"), ToolboxItem(true)]
	public class NrKermit : NrBaseFileTransfer
	{
		#region Class
		/// <summary>
		/// Raw Kermit packet in a 256-byte buffer: [0] mark, [1] length character, [2] sequence
		/// character, [3] type, data from [4], then checksumType+1 check characters.
		/// </summary>
		[LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
		private class KermitPacket	//  Base Packet
		{
			#region Const
			internal const int HeaderSize = 4;
			#endregion

			#region Variables

			/// <summary>
			/// Its integer value is used both as the number of check characters minus one and as an
			/// addend in the length character, so it must be set before SetDataLength or SetData.
			/// </summary>
			internal KermitCrc checksumType;
			internal byte[] buffer;
			/// <summary>
			/// GetData returns this same 256-byte array on every call, so callers must take the
			/// length from GetDataLength and not from the array.
			/// </summary>
			internal byte[] dataCopy;

			#endregion

			#region Constructor

			/// <summary>
			/// Validates the license once before the type is first used; construction fails if
			/// LicenseManager.Validate throws.
			/// </summary>
			static KermitPacket()
			{
				LicenseManager.Validate(typeof(KermitPacket));
			}

			/// <summary>
			/// Starts as an empty packet with a 6-bit check: SetData(null) writes length character
			/// 35 and one check character.
			/// </summary>
			internal KermitPacket()
			{
				buffer = new byte[256];	//  Max Kermit Packet
				dataCopy = new byte[256];	//  Max Kermit Packet

				SetType(START_CHAR);
				SetSequence(0);
				checksumType = KermitCrc.crc6bit;
				SetData(null);
			}

			#endregion

			#region Accessors

			/// <summary>
			/// Start Of Header. Set buffer[0]
			/// </summary>
			internal void SetType(byte pValue)
			{
				buffer[0] = pValue;
			}

			/// <summary>
			/// Start Of Header. Get buffer[0]
			/// </summary>
			internal byte ReadType()
			{
				return (buffer[0]);
			}

			/// <summary>
			/// Sequence. Set buffer[2]
			/// </summary>
			internal void SetSequence(int pValue)
			{
				// Sequence numbers wrap modulo 64 and are sent as printable characters, e.g. 65
				// becomes 1+32 = 33.
				buffer[2] = (byte)((pValue % 64) + 32);
			}

			/// <summary>
			/// Sequence. Get buffer[2]
			/// </summary>
			internal int GetSequence()
			{
				return (buffer[2] - 32);
			}

			/// <summary>
			/// Packet Type. Set buffer[3]
			/// </summary>
			internal void SetPacketType(byte pValue)
			{
				buffer[3] = pValue;
			}

			/// <summary>
			/// Packet Type. Get buffer[3]
			/// </summary>
			internal byte GetPacketType()
			{
				return (buffer[3]);
			}

			internal byte GetByte(int pIndex)
			{
				return (buffer[pIndex]);
			}

			internal void SetByte(int pIndex, byte pValue)
			{
				buffer[pIndex] = pValue;
			}

			/// <summary>
			/// Data length. Set buffer[1]
			/// </summary>
			internal void SetDataLength(int pValue)
			{
				// The length character counts the sequence, type and check characters as well as
				// the data: 10 data bytes with checksumType 0 give 10+35 = 45. The checksum is
				// rewritten because it covers this byte.
				buffer[1] = (byte)(pValue + 32 + 2 + 1 + (int)checksumType);
				WriteChecksum();
			}

			/// <summary>
			/// Data length. Get from buffer[1]
			/// </summary>
			internal int GetDataLength()
			{
				return (buffer[1] - 32 - 2 - 1 - (int)checksumType);
			}

			internal int GetTotalLength()
			{
				// Bytes from the mark to the last check character, e.g. 10 data bytes with one
				// check character give 10+4+1 = 15.
				return (GetDataLength() + HeaderSize + 1 + (int)checksumType);
			}

			/// <summary>
			/// Set Data.
			/// </summary>
			internal void SetData(byte[] pValue)
			{
				// Data goes in at offset 4. The length is set after the copy so that WriteChecksum
				// sees the new bytes.
				if (pValue != null)
				{
					Array.Copy(pValue, 0, buffer, HeaderSize, pValue.Length);
					SetDataLength((byte)pValue.Length);
				}
				else
					SetDataLength(0);
				WriteChecksum();
			}

			/// <summary>
			/// Get Data.
			/// </summary>
			internal byte[] GetData()
			{
				// An empty data field returns null rather than an empty array.
				int dataLen = GetDataLength();
				if (dataLen == 0)
					return (null);
				Array.Copy(buffer, HeaderSize, dataCopy, 0, GetDataLength());
				return (dataCopy);
			}

			#endregion

			#region Function

			/// <summary>
			/// Covers the bytes from the length character to the end of the data; with 10 data
			/// bytes and checksumType 0, len = 45-32 = 13, i.e. buffer[1..13].
			/// </summary>
			internal int ComputeChecksum()
			{
				int nCrc = 0;
				int t, t1;
				int len = buffer[1] - 32 - (int)checksumType;

				if (checksumType != KermitCrc.crc16bit)
				{
					for (int i = 1; i <= len; i++)
						nCrc += buffer[i];

					if (checksumType == KermitCrc.crc6bit)
						nCrc = (nCrc + (nCrc & 192) / 64) & 63;
					else
						nCrc &= 4095;
				}
				else
				{
					// Processes each byte as its low nibble and then its high nibble, and keeps 16
					// bits.
					for (int i = 1; i <= len; i++)
					{
						t = buffer[i];
						t1 = (nCrc ^ t) & 15;
						nCrc = (nCrc / 16) ^ ((t1) * 4225);
						t1 = (nCrc ^ (((t - (t % 16)) / 16))) & 15;
						nCrc = (nCrc / 16) ^ ((t1) * 4225);
					}
					nCrc &= 65535;
				}
				return (nCrc);
			}

			internal void WriteChecksum()
			{
				int nCrc = ComputeChecksum();
				int nPos = GetTotalLength();

				// Splits the check value into 6-bit groups, lowest group in the last check
				// character, each offset by 32 (a sum of 11 becomes 43).
				for (int i = 0; i <= (int)checksumType; i++)
					buffer[nPos - 1 - i] = (byte)(32 + ((nCrc >> ((i) * 6)) & 63));
			}

			internal bool VerifyChecksum(KermitCrc crcType)
			{
				// Also switches the packet's checksumType, so GetTotalLength and later
				// GetDataLength calls use the session's type.
				checksumType = crcType;
				int nCrc = ComputeChecksum();
				int nPos = GetTotalLength();

				for (int i = 0; i <= (int)checksumType; i++)
					if (buffer[nPos - 1 - i] != (byte)(32 + ((nCrc >> ((i) * 6)) & 63)))
						return (false);

				return (true);
			}

			#endregion
		}
		#endregion

		#region Class
		/// <summary>
		/// S packet whose ten data bytes [4..13] hold the session parameters exchanged by both
		/// sides during the init handshake.
		/// </summary>
		[LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
		private class InitPacket : KermitPacket
		{
			#region Accessors

			/// <summary>
			/// MaxLength. The maximum length of packets this station is willing to receive.
			/// </summary>
			internal byte GetMaxLength()
			{
				return (buffer[4]);
			}

			internal void SetMaxLength(byte pValue)
			{
				buffer[4] = pValue;
			}

			/// <summary>
			/// Timeout. Time requested by this station for Timeouts.
			/// </summary>
			internal byte GetTimeout()
			{
				return (buffer[5]);
			}

			internal void SetTimeout(byte pValue)
			{
				buffer[5] = pValue;
			}

			/// <summary>
			/// PadCount.
			/// </summary>
			internal byte GetPadCount()
			{
				return (buffer[6]);
			}

			internal void SetPadCount(byte pValue)
			{
				buffer[6] = pValue;
			}

			/// <summary>
			/// PadChar.
			/// </summary>
			internal byte GetPadChar()
			{
				return (buffer[7]);
			}

			internal void SetPadChar(byte pValue)
			{
				buffer[7] = pValue;
			}

			/// <summary>
			/// Eol.
			/// </summary>
			internal byte GetEol()
			{
				return (buffer[8]);
			}

			internal void SetEol(byte pValue)
			{
				buffer[8] = pValue;
			}

			/// <summary>
			/// QuoteChar. Control prefix.
			/// </summary>
			internal byte GetQuoteChar()
			{
				return (buffer[9]);
			}

			internal void SetQuoteChar(byte pValue)
			{
				buffer[9] = pValue;
			}

			/// <summary>
			/// EightBitQuote.
			/// </summary>
			internal byte GetEightBitQuote()
			{
				return (buffer[10]);
			}

			internal void SetEightBitQuote(byte pValue)
			{
				buffer[10] = pValue;
			}

			/// <summary>
			/// CheckType.
			/// </summary>
			internal byte GetCheckType()
			{
				return (buffer[11]);
			}

			internal void SetCheckType(byte pValue)
			{
				buffer[11] = pValue;
			}

			/// <summary>
			/// RepeatChar.
			/// </summary>
			internal byte GetRepeatChar()
			{
				return (buffer[12]);
			}

			internal void SetRepeatChar(byte pValue)
			{
				buffer[12] = pValue;
			}

			/// <summary>
			/// Capabilities.
			/// </summary>
			internal byte GetCapabilities()
			{
				return (buffer[13]);
			}

			internal void SetCapabilities(byte pValue)
			{
				buffer[13] = pValue;
			}

			/// <summary>
			/// Timeout in seconds.
			/// </summary>
			internal int GetTimeoutSeconds()
			{
				return GetTimeout() - 32;
			}

			internal void SetTimeoutSeconds(int pValue)
			{
				// Stores the printable form of the seconds, capped at MAX_LEN_MAX: 5 becomes 37,
				// 100 becomes 32+60 = 92, and 0 or less is treated as 5.
				SetTimeout((byte)(pValue < 1 ? 5 : pValue));
				int nVal = 32;
				if (GetTimeout() <= MAX_LEN_MAX)
					nVal += GetTimeout();
				else
					nVal += MAX_LEN_MAX;
				SetTimeout((byte)nVal);
			}

			#endregion

			#region Constructor

			internal InitPacket()
			{
				SetPacketType((byte)'S');
				SetMaxLength((byte)'~');
				SetTimeoutSeconds(5);
				SetPadCount((byte)' ');
				SetPadChar((byte)'@');
				SetEol((byte)'-');
				SetQuoteChar((byte)'#');
				SetEightBitQuote((byte)'Y');
				SetCheckType((byte)'1');
				// The setters above bypass SetDataLength, so the length character for ten data
				// bytes is written here directly.
				buffer[1] = (byte)(45 + (int)checksumType);
			}

			static InitPacket()
			{
				LicenseManager.Validate(typeof(InitPacket));
			}
			#endregion
		}


		#endregion

		#region Contants
		/// <summary>
		/// Packet type letters carried in buffer[3].
		/// </summary>
		private const byte FILE_HEADER = (byte)'F';
		private const byte FILE_ATTRIB = (byte)'A';
		private const byte DATA = (byte)'D';
		private const byte END_OF_FILE = (byte)'Z';
		private const byte NAK = (byte)'N';
		private const byte ACK = (byte)'Y';
		private const byte INIT = (byte)'S';
		private const byte BREAK = (byte)'B';
		private const byte ERROR = (byte)'E';
		private const byte ATTRIBUTE_SIZE = (byte)'!';

		/// <summary>
		/// Mark byte that starts every packet; the base framing also uses it to find packet starts.
		/// </summary>
		private const byte START_CHAR = 1;

		/// <summary>
		/// DoSendInit clamps the requested timeout in seconds to this range.
		/// </summary>
		private const int MAX_LEN_MIN = 5;
		private const int MAX_LEN_MAX = 60;
		private const int SIZE_OF_DATA = 4;
		/// <summary>
		/// Four header bytes plus the ten init parameters.
		/// </summary>
		private const int INIT_PACKET_LENGTH = 14;

		private const byte CHECK_CHAR = (byte)'#';
		private const byte ESCAPE_CHAR = (byte)'^';
		private const byte FILE_ATTRIBUTE_SIZE_POSITIONS = 94;
		#endregion

		#region Members

		/// <summary>
		/// Sequence of the last handled packet; DoHandlePacket_Data uses it to drop a repeated D
		/// packet.
		/// </summary>
		private int fOldSeqWhileListen;
		private KermitPacket fRcvPacket, fSndPacket;
		private InitPacket fSndInitPacket;
		/// <summary>
		/// Next sequence number to send; reset to 0 by ChangeState and set to the received number
		/// before ACK/NAK replies.
		/// </summary>
		private int fSequence;
		/// <summary>
		/// Type of the last packet sent, which tells the ACK/NAK handlers what to do next.
		/// </summary>
		private int fCurrentType;

		/// <summary>
		/// Stream position where the current D packet started, so a NAK can rebuild it.
		/// </summary>
		private long fDataPosition;
		/// <summary>
		/// Optional data for the next ACK ('X' or 'Z' set by SkipFile); cleared after one use.
		/// </summary>
		private byte[] fAckData;

		private KermitCrc mCrc;
		private KermitCrc fCrcSession;
		#endregion

		#region Properties

		/// <summary>
		/// Kermit Crc Type.
		/// </summary>
		public KermitCrc Crc
		{
			// Check type this side requests in its own S packet.
			get { return (mCrc); }
			set { mCrc = value; }
		}

		/// <summary>
		/// Session Kermit Crc.
		/// </summary>
		public KermitCrc CrcSession
		{
			// Check type in use for the session; S packets and their ACKs always use the 6-bit
			// type.
			get { return (fCrcSession); }
			protected set { fCrcSession = value; }
		}

		/// <summary>
		/// File progress bar.
		/// </summary>
		public System.Windows.Forms.ProgressBar ProgressBarFile
		{
			get { return (progressBarFile); }
			set { progressBarFile = value; }
		}

		/// <summary>
		/// Total progress bar.
		/// </summary>
		public System.Windows.Forms.ProgressBar ProgressBarTotal
		{
			get { return (progressBarTotal); }
			set { progressBarTotal = value; }
		}
		#endregion

		#region constructor, event DataPacketLength
		static NrKermit()
		{
			LicenseManager.Validate(typeof(NrKermit));
		}

		/// <summary>
		///     Constructor. Kermit Class create.
		/// </summary>
		public NrKermit()
		{
			// Registers a framing packet that begins with START_CHAR and whose length comes from
			// mPacket_OnPacketLength; defaultTimeout is in milliseconds, as DoSendInit divides
			// Timeout by 1000.
			fRcvPacket = new KermitPacket();
			fSndPacket = new KermitPacket();
			fSndInitPacket = new InitPacket();

			State = FileTransferState.Listen;
			NrDataPacket mPacket = new NrDataPacket();
			mPacket.Caption = "Kermit Packet";
			mPacket.Active = true;
			mPacket.PacketBegin = "" + (char)START_CHAR;
			mPacket.OnPacketLength += new DataPacketLengthHandler(mPacket_OnPacketLength);
			fPackets.Add(mPacket);

			defaultTimeout = 5000;
		}

		private void mPacket_OnPacketLength(object sender, PacketLengthEventArgs e)
		{
			// Takes the length character minus 32, adds e.DataLength, and marks the event handled
			// so the base uses this length.
			e.Packet.PacketLength = e.Data - 32 + e.DataLength;
			e.IsHandled = true;
		}
		#endregion

		#region Packet Handlers+

		/// <summary>
		///     DoHandlePacket Override.
		/// </summary>
		/// <param name="pPacketNum"> Id of ReceivedPackets container.Pass to base.</param>
		protected override void DoHandlePacket(int pPacketNum)
		{
			base.DoHandlePacket(pPacketNum);

			int DataLen = fPackets[0].DataLength;
			Array.Copy(fPackets[0].Data, fRcvPacket.buffer, DataLen);
			// An S packet is always checked with the 6-bit type, whatever an earlier session used.
			if (fRcvPacket.GetPacketType() == INIT)
				CrcSession = KermitCrc.crc6bit;

			if (fRcvPacket.VerifyChecksum(CrcSession) == false)
			{
				DoHandlePacket_BadCrc();
				return;
			}

			//.Erroneous packet received, handle right away else process
			if (fRcvPacket.GetPacketType() == ERROR)
			{
				// Error packets are ignored while listening, so no transfer is aborted.
				if (State != FileTransferState.Listen)
					DoHandlePacket_Error();
				return;
			}

			//.Acknowledge the Break packet and go to listen
			if (fRcvPacket.GetPacketType() == BREAK)
			{
				// The B packet is acknowledged before ChangeState resets the sequence, so the ACK
				// carries the received number.
				DoSend_Ack();
				DoHandlePacket_Break();
				return;
			}

			switch (State)
			{
				case FileTransferState.Listen:
					if (fRcvPacket.GetPacketType() == INIT)
					{
						DoHandlePacket_Init();
						DoSend_Ack();
					}
					break;
	
				case FileTransferState.Receive:
					switch (fRcvPacket.GetPacketType())
					{
						case FILE_HEADER:
							DoHandlePacket_FileHeader();
							break;
						case FILE_ATTRIB:
							DoHandlePacket_FileAttrib();
							break;
						case DATA:
							DoHandlePacket_Data();
							break;
						case END_OF_FILE:
							DoHandlePacket_Eof();
							break;
						case ERROR:
							break;
					}
					// Not acknowledged if a handler left the Receive state, e.g. through DoAbort.
					if (State == FileTransferState.Receive)
						DoSend_Ack();
					break;
	
				case FileTransferState.Send:
					switch (fRcvPacket.GetPacketType())
					{
						case NAK:
							DoHandlePacket_Nak();
							break;
						case ACK:
							DoHandlePacket_Ack();
							break;
						default:
							Logging(DetailLevel.Detail, "UNAHNDLED packet: " + fRcvPacket.GetPacketType());
							break;
					}
					break;
			}
			// Also recorded in Send and Listen states, so a receive session compares against
			// whatever packet came last.
			fOldSeqWhileListen = fRcvPacket.GetSequence();
		}

		/// <summary>
		/// DoHandlePacket_Nak. NAK packet received.
		/// </summary>
		private void DoHandlePacket_Nak()
		{
			Logging(DetailLevel.Debug, "NACK [N] Packet");

			if (State == FileTransferState.Listen)
				return;

			// Resends whatever fCurrentType says was last sent.
			switch (fCurrentType)
			{
				case INIT:
					DoSendInit();
					break;
				case FILE_HEADER:
				case FILE_ATTRIB:
				case END_OF_FILE:
					// DoSendKermitPacket1 increments fSequence, so stepping back resends
					// fSndPacket with its original number.
					fSequence--;
					DoSendKermitPacket1(fSndPacket);
					break;
				case DATA:
					Do_Data(false);
					break;
				case BREAK:
				case ERROR:
					break;
			}
		}

		/// <summary>
		/// DoHandlePacket_Ack. ACK packet received
		/// </summary>
		private void DoHandlePacket_Ack()
		{
			Logging(DetailLevel.Debug, "ACK [Y] Packet! ");
			switch (fCurrentType)
			{
				case INIT:
					// Adopts the ten parameters from the receiver's ACK, so its max length, quote
					// character and check type govern the data packets.
					Array.Copy(fRcvPacket.buffer, 4, fSndInitPacket.buffer, 4, 10);
					CrcSession = (KermitCrc)(fSndInitPacket.GetCheckType() - '1');
					DoSend_FileHeader();
					break;
				case FILE_HEADER:
					DoSend_FileAttrib();
					break;
				case FILE_ATTRIB:
					Do_Data(true);
					break;	
				case DATA:
					// An ACK with 'X' skips this file and one with 'Z' skips the rest; SkipFile
					// then sends Z itself.
					if (fRcvPacket.GetDataLength() > 0)
						if ((fRcvPacket.GetData()[0] == 'X') || (fRcvPacket.GetData()[0] == 'Z'))	//next File 
						{
							SkipFile((fRcvPacket.GetByte(KermitPacket.HeaderSize) == 'Z'), true);
							break;
						}
					Do_Data(true);
					break;
				case END_OF_FILE:
					// Do_Eof has already advanced fileIndex, so this picks the next file or ends
					// the batch with B.
					if (fileIndex < listFiles.Count)
						DoSend_FileHeader();
					else
						DoSendBreak();
					break;
				case BREAK:
					DoHandlePacket_Break();
					break;
				case 'C':
				case ERROR:
					break;
			}
		}

		/// <summary>
		/// DoHandlePacket_Break. Go back to listen state.
		/// </summary>
		private void DoHandlePacket_Break()
		{
			ChangeState(FileTransferState.Listen);
			Logging(DetailLevel.Debug, "BREAK [B] Packet.");
		}

		/// <summary>
		/// DoHandlePacket_Eof. Close the file, delete it if the sender asks for it.
		/// </summary>
		private void DoHandlePacket_Eof()
		{
			// Name is read before CloseFile; a Z packet whose data starts with 'D' deletes the
			// received file.
			string fileName = CurrentFileName;
			string msg = "EOF [Z] Packet. Close File:  " + fileName;
			CloseFile();

			if (fRcvPacket.GetDataLength() > 0)
				if (fRcvPacket.GetByte(KermitPacket.HeaderSize) == 'D')
					if (File.Exists(fileName))
					{
						msg = msg + " with deletion!";
						File.Delete(fileName);
					}

			Logging(DetailLevel.Debug, msg);
		}

		/// <summary>
		/// DoHandlePacket_Data.
		/// </summary>
		private void DoHandlePacket_Data()
		{
			// A repeat of the last sequence, such as a resend after a lost ACK, is not written
			// again but is still acknowledged.
			if (fOldSeqWhileListen == fRcvPacket.GetSequence())
				return;

			int iStart = 4;
			int iEnd = iStart + fRcvPacket.GetDataLength();
			byte b = 0;
			int le = 0;
			for(int i = iStart; i < iEnd; i++)
			{
				b = fRcvPacket.GetByte(i);
				// A quote character followed by another quote character gives the quote character
				// itself; otherwise the next byte is XORed with 64, e.g. '#' 'M' (77) gives 13.
				if (b == fSndInitPacket.GetQuoteChar())
				{
					i++;
					b = fRcvPacket.GetByte(i);
					if (b != fSndInitPacket.GetQuoteChar())
						if (b != 163)
							b = (byte) (b ^ 64);
				}
				try
				{
					streamFile.WriteByte(b);
					le++;
				}
				catch (Exception e)
				{
					DoAbort(e.Message);
					return;
				}
			}
			ProgressAdd(le);
			Logging(DetailLevel.Debug, "DATA [D] Packet!");
		}

		//file attribute: '!' file size in KB
		//				  '#' date
		private string AttributeValue(byte pInfo)
		{
			string sRet = string.Empty;
			// Walks tag/length/value entries from offset 4: tag byte, length character (value
			// length + 32), value; e.g. "!#123" gives tag '!' and value "123". Returns empty if
			// the tag is absent.
			int i = KermitPacket.HeaderSize;
			while(i < fRcvPacket.GetTotalLength())
			{
				int w = fRcvPacket.GetByte(i + 1) - 32;
				if (fRcvPacket.GetByte(i) == pInfo)
				{
					sRet = System.Text.Encoding.ASCII.GetString(fRcvPacket.buffer, i + 2, w);
					break;
				}
				i = i + w + 2;
			}
			return(sRet);
		}
		

		/// <summary>
		/// DoHandlePacket_FileAttrib
		/// </summary>
		private void DoHandlePacket_FileAttrib()
		{	
			string sTmp = AttributeValue(ATTRIBUTE_SIZE);
			// The '!' attribute is in KB, so "123" gives 125952 bytes; 0 is the default. Both
			// progress maxima are set to it.
			int len = 1024 * NrUtils.StrToIntDef(sTmp, 0);
			SetProgressMaxFile((uint)len);
			SetProgressMaxTotal((uint)len);

			Logging(DetailLevel.Detail, "FILE ATTRIBUTES [A] Packet! " + len.ToString() + 
				" " + AttributeValue((byte)'#') + "  s=" + sTmp);
		}
		
		
		/// <summary>
		/// DoHandlePacket_FileHeader. Receiver open file.
		/// </summary>
		private void DoHandlePacket_FileHeader()
		{	
			string sTmp = System.Text.Encoding.ASCII.GetString(fRcvPacket.GetData(), 
				0, fRcvPacket.GetDataLength());
			Logging(DetailLevel.Debug, "FILE HEADER [F] Packet! " + sTmp);

			// Only the last component of the sent path is used, and an existing file of that name
			// is overwritten.
			OpenFile(Path.GetFileName(sTmp), FileMode.Create);
		}

		/// <summary>
		///  Init packet received. Start receive session.
		/// </summary>
		private void DoHandlePacket_Init()
		{	
			// Copies the header and the sender's parameters, so the quote character and check type
			// used in decoding are the sender's; DoSend_Ack echoes them back.
			Array.Copy (fRcvPacket.buffer, fSndInitPacket.buffer, INIT_PACKET_LENGTH);
			Logging(DetailLevel.Debug, "INIT [S] Packet: "+ (fSndInitPacket.GetCheckType()).ToString());

			CrcSession = (KermitCrc)(fSndInitPacket.GetCheckType() - '1');
			EnterState(FileTransferState.Receive);
		}
		#endregion

		#region Packet Handlers-

		/// <summary>
		/// DoHandlePacket_CrcError. Process CRC Error
		/// </summary>
		private void DoHandlePacket_BadCrc()
		{
			// DoError decides whether to act; only a receiver asks for a resend with NAK.
			if (DoError (ErrorDetails.BadCrc))
			{
				Logging(DetailLevel.Detail, "Bad CRC: " + CrcSession.ToString());
				if (State == FileTransferState.Receive)
					DoSend_Nak();
			}
		}
			
	
		/// <summary>
		/// DoHandlePacket_Error. Error packet received. Abort with error code.
		/// </summary>
		private void DoHandlePacket_Error()
		{
			int len = fRcvPacket.GetDataLength();
			string sTmp = string.Empty;
			if (len > 0)
				sTmp = System.Text.Encoding.ASCII.GetString(fRcvPacket.GetData(),
					0, len);
			// Listen is entered first so that DoAbort does not send an error packet back for the
			// peer's own error.
			ChangeState(FileTransferState.Listen);
			DoAbort(string.Format(nrCommLib.Resources.Resource.ErrorRemote, sTmp));
		}

		#endregion

		#region Packet Senders

		/// <summary>
		/// DoAbort
		/// </summary>
		/// <param name="reason"></param>
		protected override void DoAbort(string reason)
		{
			// Sends E only during a transfer, so aborting from Listen or from a received error
			// sends nothing.
			if (State != FileTransferState.Listen)	//not to recursive
				DoSendError(reason);

			base.DoAbort(reason);

			//in any way
			CloseFile();
		}

		#endregion

		#region General Methods

		/// <summary>
		/// DoSend_Data. Send Data. Restore if needed.
		/// </summary>
		/// <param name="pTry"></param>
		private void Do_Data(bool pTry)
		{
			//restore on file pointer and sequence number
			if (!pTry)
			{
				streamFile.Position = fDataPosition;
				fSequence--;
			}

			int bi;
			int i = 0;
			byte b;
			// Data capacity is the peer's max length minus the sequence, type and check
			// characters: '~' (126) with one check character gives 126-35 = 91.
			int nMax = fSndInitPacket.GetMaxLength() - 32 - 1 - 2 - (int)fCrcSession;

			// Saved before reading so a later NAK can rewind here.
			fDataPosition = streamFile.Position;
			for (; (streamFile.Position < streamFile.Length) && (i < nMax); i++)
			{
				try 
				{
					bi = streamFile.ReadByte();
					if (bi < 0)
					{
						i = 0;
						break;
					}
					b = (byte) bi;
				}
				catch
				{
					i = 0;
					break;
				}

				// Control bytes, DEL, 255 and the quote character take two slots: the quote, then
				// the byte XORed with 64 (13 becomes '#','M'; the quote character stays itself).
				if(
					(b < 32) ||
					(b == fSndInitPacket.GetQuoteChar()) ||
					(b == 255) ||
					(b == 127))
				{
					// A prefixed byte cannot fit in the last slot, so it is pushed back for the
					// next packet.
					if (i == (nMax - 1))	//last byte in the packet, the prefix needs 2
					{
						streamFile.Position -= 1;
						break;
					}
					fSndPacket.SetByte(4 + i, fSndInitPacket.GetQuoteChar());
					i++;
					if (b != fSndInitPacket.GetQuoteChar())
						b = (byte) (b ^ 64);
				}
				if (b == 255)
					b = 127;
				else
					if(b  == 127)
					b = 255;
				
				fSndPacket.SetByte(4 + i, b);
			}
			// i counts packet bytes, prefixes included. Zero means end of file or a read failure,
			// which ends the file with Z.
			if (i > 0)
			{
				fSndPacket.SetPacketType(DATA);
				fSndPacket.SetDataLength(i);
				DoSendKermitPacket1(fSndPacket);

				if (pTry)
					ProgressAdd(i);

				Logging(DetailLevel.Debug, "Answer Data Packet len = " + i.ToString());
			}
			else
				Do_Eof(false);
		}

		/// <summary>
		/// DoSend_Error. Send error packet
		/// </summary>
		/// <param name="pMsg">Error message</param>
		private void DoSendError(string pMsg)
		{
			DoSendKermitPacket2((byte)ERROR, System.Text.Encoding.ASCII.GetBytes(pMsg));
			Logging(DetailLevel.Debug, "Answer ERROR:" + pMsg);
		}
		#endregion

		#region Send Specific Methods

		/// <summary>
		/// Send. Start sending and calls DoSendInit
		/// </summary>
		/// <param name="fileName">File Name to send</param>
		public override void Send(string fileName)
		{
			base.Send(fileName);

			if (listFiles.Count > 0)
				DoSendInit();
		}
		
		/// <summary>
		/// SkipFile.
		/// </summary>
		/// <param name="skipAll">if true (Z)</param>
		/// <param name="deleteFile">if true the file is deleted after transfer</param>
		public override void SkipFile(bool skipAll, bool deleteFile)
		{
			base.SkipFile (skipAll, deleteFile);

			if (State == FileTransferState.Send)
			{
				Do_Eof(deleteFile);
				if (skipAll)
					listFiles.Clear();
			}
			else if (State == FileTransferState.Receive)
			{
				if (skipAll)
					fAckData = new byte[]{(byte)'Z'};	//skip group
				else
					fAckData = new byte[]{(byte)'X'};		//X = here for kermit: skip file
			}
		}
		#endregion

		#region DataPacket Senders/Restorers

		/// <summary>
		/// DoSendInit. Start send session with the S packet.
		/// </summary>
		private void DoSendInit()
		{
			// The S packet itself always uses the 6-bit check; the requested type only takes
			// effect after the ACK.
			CrcSession = KermitCrc.crc6bit;
			fSndInitPacket.SetPacketType(INIT);
			// Timeout in milliseconds becomes seconds clamped to 5..60, e.g. 5000 gives 5.
			int nTimeout = (int)Timeout / 1000;
			if (nTimeout < MAX_LEN_MIN)
				nTimeout = MAX_LEN_MIN;
			else if (nTimeout > MAX_LEN_MAX)
				nTimeout = MAX_LEN_MAX;
			fSndInitPacket.SetMaxLength((byte)'~');
			fSndInitPacket.SetTimeoutSeconds(nTimeout);
			fSndInitPacket.SetPadCount((byte)' ');
			fSndInitPacket.SetPadChar((byte)'@');
			fSndInitPacket.SetEol((byte)'-');
			fSndInitPacket.SetQuoteChar((byte)'#');
			fSndInitPacket.SetEightBitQuote((byte)'Y');
			// Check type '1', '2' or '3' is derived from the Crc value.
			fSndInitPacket.SetCheckType((byte)('1' + (int)Crc));
			fSndInitPacket.SetRepeatChar((byte)' ');
			fSndInitPacket.SetCapabilities((byte)'(');
			// Entering Send resets fSequence to 0, so the S packet goes out as number 0.
			EnterState(FileTransferState.Send);
			DoSendKermitPacket1(fSndInitPacket);
			Logging(DetailLevel.Debug, "Init Reply");
		}

		/// <summary>
		/// DoSend_Nak - Negative Acknowlege. Call when error in recived packet-resend
		/// </summary>
		private void DoSend_Nak()
		{
			// The NAK carries the number of the packet that failed.
			fSequence = fRcvPacket.GetSequence();
			DoSendKermitPacket2((byte)NAK, null);
			Logging(DetailLevel.Debug, "NACK Reply");
		}

		/// <summary>
		/// DoSend_Ack. Acknowlege - Sends ACK Packet in response to valid packet.
		/// An init packet is answered with the init parameters.
		/// </summary>
		private void DoSend_Ack()
		{
			fSequence = fRcvPacket.GetSequence();
			if (fRcvPacket.GetPacketType() == INIT)
			{
				// The reply to S is fSndInitPacket as a Y packet with ten data bytes, sent with a
				// 6-bit check; the negotiated CrcSession is restored afterwards.
				KermitCrc sv = CrcSession;
				CrcSession = KermitCrc.crc6bit;
				fSndInitPacket.SetDataLength(10);
				fSndInitPacket.SetPacketType(ACK);
				fSndInitPacket.SetRepeatChar((byte)' ');
				DoSendKermitPacket1(fSndInitPacket);
				CrcSession = sv;
			}
			else
			{
				// fAckData is attached once and cleared, so a skip request reaches only the next
				// ACK.
				DoSendKermitPacket2((byte)ACK, fAckData);
				fAckData = null;
			}
			Logging(DetailLevel.Debug, "ACK Reply");
		}

		/// <summary>
		/// DoSendEof
		/// </summary>
		/// <param name="pDeleteOriginal">if true send D in Eof Packet and file will be
		/// deleted after transfer</param>
		private void Do_Eof(bool pDeleteOriginal)
		{
			// fileIndex advances here, which DoHandlePacket_Ack checks when Z is acknowledged.
			CloseFile();
			fileIndex++;
			if (pDeleteOriginal)
				DoSendKermitPacket2(END_OF_FILE, new byte[]{(byte)'D'});
			else
				DoSendKermitPacket2(END_OF_FILE, null);

			Logging(DetailLevel.Debug, "EOF Reply with deletion = " + pDeleteOriginal.ToString());
		}

		/// <summary>
		/// DoSendBreak
		/// </summary>
		private void DoSendBreak()
		{
			// Moving to Listen also resets the sequence and file index for the next session.
			DoSendKermitPacket2(BREAK, null);
			Logging(DetailLevel.Debug, "BREAK Reply");
			ChangeState(FileTransferState.Listen);
		}

		/// <summary>
		/// DoSend_FileHeader. F packet.
		/// </summary>
		private void DoSend_FileHeader()
		{
			// Opens the file at fileIndex for reading and sends its name, cut to 90 characters if
			// longer.
			OpenFile();
			string tmp = listFiles[fileIndex].Name;
			if (tmp.Length > 90)
				tmp = tmp.Substring(0, 90);
			DoSendKermitPacket2((byte)FILE_HEADER, System.Text.Encoding.ASCII.GetBytes(tmp));
			Logging(DetailLevel.Debug, "File Header Reply");
		}

		/// <summary>
		/// Get_FileAttribute. File size attribute.
		/// </summary>
		private string Get_FileAttribute()
		{
			// Size in KB is length/1024 + 1, so 1500 bytes gives "2" and 2048 gives "3"; the
			// result for 1500 is "!" + '!' (33) + "2".
			string fileSizeS = ((long)(listFiles[fileIndex].Length / 1024 + 1)).ToString();
			int len = fileSizeS.Length;

			if (len > FILE_ATTRIBUTE_SIZE_POSITIONS)
			{
				len = FILE_ATTRIBUTE_SIZE_POSITIONS;
				fileSizeS = new string('9', len);
			}
			len = len + 32;

			return (((char)ATTRIBUTE_SIZE).ToString() + (char)len + fileSizeS);	//If you need more attributes make here
		}

		/// <summary>
		/// DoSend_FileAttrib. Send File Attribute. A Packet.
		/// </summary>
		private void DoSend_FileAttrib()
		{
			string tmp = Get_FileAttribute();
			DoSendKermitPacket2((byte)FILE_ATTRIB, System.Text.Encoding.ASCII.GetBytes(tmp));
			Logging(DetailLevel.Debug, "File Attribute Reply");
		}
		#endregion

		#region DataPacket Senders Core

		/// <summary>
		/// DoSendKermitPacket1
		/// </summary>
		/// <param name="pPaket"></param>
		private void DoSendKermitPacket1(KermitPacket pPaket)
		{
			// Every outgoing packet passes here: the mark and next sequence are stamped, and
			// fCurrentType records what an ACK or NAK will refer to.
			pPaket.SetType(START_CHAR);
			pPaket.SetSequence(fSequence);
			fSequence++;
			fCurrentType = pPaket.GetPacketType();
			// The packet is copied into fSndPacket, so a NAK for F, A or Z can resend it from
			// there.
			if (pPaket != fSndPacket)
				Array.Copy(pPaket.buffer, fSndPacket.buffer, pPaket.GetTotalLength());
			fSndPacket.checksumType = CrcSession;
			fSndPacket.WriteChecksum();
			// A carriage return follows the last check character and is included in the bytes
			// written.
			fSndPacket.SetByte(pPaket.GetTotalLength(), 13);
			DataWrite(fSndPacket.buffer, 0, pPaket.GetTotalLength() + 1, true);
			ResetTimeout(Timeout);
		}

		
		/// <summary>
		/// DoSendKermitPacket2. Fills fSndPacket with type and data and sends it.
		/// </summary>
		/// <param name="pType"></param>
		/// <param name="pData"></param>
		private void DoSendKermitPacket2(byte pType, byte[] pData)
		{
			// The check type is set before SetData because the length character and check
			// positions depend on it.
			fSndPacket.checksumType = CrcSession;
			fSndPacket.SetPacketType(pType);
			fSndPacket.SetData(pData);
			DoSendKermitPacket1(fSndPacket);
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// EnterState.
		/// </summary>
		/// <param name="pState"> The next state in Kermit State chain</param>
		private void EnterState(FileTransferState pState)
		{
			// Every transition resets the sequence number to 0.
			ChangeState (pState);
		}

		/// <summary>
		/// ChangeState. Change State, reset variables.
		/// </summary>
		/// <param name="pState"></param>
		private void ChangeState(FileTransferState pState)
		{
			// Resets sequence, last type, data position and file index before the base changes the
			// state; the timeout is reset to 0.
			fSequence = 0;
			fCurrentType = 0;
			fDataPosition = 0L;
			fileIndex = 0;

			DoChangeState(pState);
			ResetTimeout(0);
		}
		#endregion
	}
}
