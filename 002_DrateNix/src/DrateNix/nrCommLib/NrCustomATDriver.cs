/*
 * Builds command, setting and response lists from text lines whose first comma-separated field is
 * HKR. Loading runs from LoadFromFile (bytes read as ASCII) to LoadFromString (split on newlines)
 * to LoadFromList, which strips comments, expands include= lines through LoadInclude and
 * dispatches each HKR line on its second field. LoadInclude feeds its text back into
 * LoadFromString, so includes nest and append to the same three lists. The lists keep growing
 * across loads until Clear empties them, and one IncludeArgs instance is reused for every
 * OnInclude request.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DrateNix.nrCommLib.Protocols;

namespace DrateNix.nrCommLib
{
	[System.ComponentModel.LicenseProviderAttribute(typeof(Licensing.DecryptingLicenseProvider))]
    public class NrCustomATDriver
    {
        public NrCustomATDriver()
        {
			// Created once here and reused by every LoadInclude call, so handlers must not keep a
			// reference expecting its values to stay.
			this.arg = new IncludeArgs();

            Commands = new List<NrATCommand>();
            Settings = new List<NrATCommand>();
            Responses = new List<NrDataPacket>();
        }

        public string Caption;

        public List<NrATCommand> Commands
        {
            get { return _Commands; }
            private set { _Commands = value; }
        }

        public List<NrATCommand> Settings
        {
            get { return _Settings; }
            private set { _Settings = value; }
        }

        public List<NrDataPacket> Responses
        {
            get { return _Responses; }
            private set { _Responses = value; }
        }



        /// <summary>
        /// Очищаем все
        /// </summary>
        protected void Clear()
        {
            Commands.Clear();
            Settings.Clear();
            Responses.Clear();
        }

        private NrDataPacket GetResponse(int index)
        {
            return Responses[index];
        }

        private NrATCommand GetCommand(int index)
        {
            return Commands[index];
        }

        private NrATCommand GetSetting(int index)
        {
            return Settings[index];
        }

        /// <summary>
        /// Turns the literal markers "&lt;cr&gt;" and "&lt;lf&gt;" into real control characters,
        /// case-sensitively; for example "OK&lt;cr&gt;&lt;lf&gt;" becomes "OK\r\n".
        /// </summary>
        private string CRLFNorm(string sline)
        {
            string tmp = sline.Replace("<cr>", "\r");
            return tmp.Replace("<lf>", "\n");
        }



        /// <summary>
        /// Метод сбрасывает состояния всех ответов
        /// </summary>
        public void ResponsesResetState()
        {
            foreach (NrDataPacket packet in Responses)
                packet.Reset();
        }

        /// <summary>
        /// Returns the position of the first command whose idCmd and idOrder both match, or -1 when
        /// none does or the list is empty.
        /// </summary>
        public int IndexOf2(List<NrATCommand> aSl, int CmdId, int idxLine)
        {
            int I = 0;
            foreach (NrATCommand cmd in aSl)
            {
                if (cmd.idCmd == CmdId && cmd.idOrder == idxLine)
                    return I;
                I++;
            }
            return -1;
        }

        private int GetSettingIndexOf(int CmdId, int idxLine)
        {
            return IndexOf2(Settings, CmdId, idxLine);
        }

        /// <summary>
        /// Returns the 1-based comma-separated field idx, trimmed, or an empty string when the line
        /// has fewer fields. Commas inside double quotes or parentheses do not split, and the
        /// opening and closing quote or parenthesis are dropped. Scanning stops at '\r'. Example:
        /// GetToken("A, \"x,y\", B", 2) skips 'A', counts the comma (stPos 2), keeps " x,y" while
        /// oldch is '"', then the next comma raises stPos to 3 and breaks, giving "x,y".
        /// </summary>
        private string GetToken(string sl, int idx)
        {
            string outVal = "";
            sl = sl.Trim();
            int stPos = 1;

            char oldch = ',';
            foreach (char scurr in sl)
            {
                if (scurr == '\r')
                    break;

                if (scurr == oldch)
                {
                    if (oldch == ',')
                    {
                        stPos++;
                        if (stPos > idx)
                            break;
                        continue;
                    }
                    oldch = ',';
                }
                else if (oldch == ',')
                {
                    if (scurr == '(')
                        oldch = ')';
                    else if (scurr == '"')
                        oldch = '"';
                    else if (stPos == idx)
                        outVal += scurr;
                }
                else if (stPos == idx)
                    outVal += scurr;
            }
            return outVal.Trim();
        }

        /// <summary>
        /// The OnInclude handler is asked first. The "Resources" resources of the runtime type's
        /// assembly are used only when the handler is absent or leaves the content empty.
        /// </summary>
        protected virtual void LoadInclude(string nameInclude)
        {
			try
			{
				string content = string.Empty;

				if (this.OnInclude != null)
				{
					// InclueContent is nulled first because arg is shared, so a value left by an
					// earlier include cannot be taken for this one.
					arg.InclueName = nameInclude;
					arg.InclueContent = null;
					this.OnInclude(this, arg);
					content = arg.InclueContent;
				}

				if (string.IsNullOrEmpty(content))
				{
					System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Resources", this.GetType().Assembly);
					content = rm.GetString(nameInclude, System.Globalization.CultureInfo.CurrentCulture);
				}

				if (string.IsNullOrEmpty(content))
					throw new DrateNix.nrCommLib.IncludeException(nameInclude);

				// Included text goes through the same parser, so it may itself contain include=
				// lines and adds to the same lists.
				this.LoadFromString(content);
			}
			catch
			{
				throw new IncludeException(nameInclude).InnerException;
			}


        }

        public bool LoadFromList(string[] sLines)
        {
            if (sLines == null) return false;
            string line, tmpStr, token = "";
            try
            {
                foreach (string s in sLines)
                {
                    line = s.Trim();
                    // Lines are trimmed first, so a trailing '\r' left by LoadFromString's split
                    // on '\n' is removed here.
                    if (string.IsNullOrEmpty(line))
                        continue;

                    // Text from ';' onward is a comment; a line starting with ';' is skipped
                    // entirely.
                    int pos = line.IndexOf(';');
                    if (pos == 0) continue;
                    else if (pos > 0) line = line.Substring(0, pos);

                    pos = line.IndexOf("//");
                    if (pos == 0) continue;
                    else if (pos > 0) line = line.Substring(0, pos);

                    // Spaces are removed only for include detection; "include=" is matched
                    // anywhere in the line, ignoring case, and everything after its 8 characters
                    // is the name, so "Include = common" yields "common".
                    tmpStr = line.Replace(" ", "");

                    pos = tmpStr.IndexOf("include=", StringComparison.OrdinalIgnoreCase);
                    if (pos >= 0)
                    {
                        tmpStr = tmpStr.Substring(pos + 8).Trim();
                        try
                        {
                            LoadInclude(tmpStr);
                        }
                        catch
                        {
                            // A failing include is skipped and parsing goes on with the next line,
                            // so it never makes the load return false.
                            continue;
                        }
						

                        continue;
                    }

                    if (string.IsNullOrEmpty(line))
                        continue;

                    // Only lines whose first field is HKR, in any case, produce entries; every
                    // other line is ignored.
                    token = GetToken(line, 1);
					if (string.Compare(token, "HKR", true) == 0)
					{
						token = GetToken(line, 2);
						// Drops the HKR field, so token 1 is now the original second field.
						line = line.Substring(line.IndexOf(',') + 1);

						if (string.Compare(token, "Responses", true) == 0)
						{
							// For responses the "Responses" field is dropped too: token 1 is the
							// reply text with markers normalized, token 3 becomes Tag, and token 2
							// is not read.
							line = line.Substring(line.IndexOf(',') + 1).Trim();
							NrATReply rep;
							rep = new NrATReply(CRLFNorm(GetToken(line, 1)));
							rep.Caption = "Response";
							rep.Tag = Win32Native.StrToIntDef(GetToken(line, 3), 0);

							NrDataPacket r = rep;
							Responses.Add(r);
						}
						else if (string.Compare(token, "Settings", true) == 0)
						{
							line = line.Substring(line.IndexOf(',') + 1).Trim();
							NrATCommand cmd;
							cmd = new NrATCommand();

							// Settings fields: 1 Name, 2 idOrder, 3 Command, 4 through 11 into
							// Data[0] through Data[7].
							cmd.Name = GetToken(line, 1);
							cmd.idOrder = Win32Native.StrToIntDef(GetToken(line, 2), 0);
							cmd.Command = GetToken(line, 3);

							cmd.Data[0] = (byte)Win32Native.StrToIntDef(GetToken(line, 4), 0);
							cmd.Data[1] = (byte)Win32Native.StrToIntDef(GetToken(line, 5), 0);
							cmd.Data[2] = (byte)Win32Native.StrToIntDef(GetToken(line, 6), 0);
							cmd.Data[3] = (byte)Win32Native.StrToIntDef(GetToken(line, 7), 0);
							cmd.Data[4] = (byte)Win32Native.StrToIntDef(GetToken(line, 8), 0);
							cmd.Data[5] = (byte)Win32Native.StrToIntDef(GetToken(line, 9), 0);
							cmd.Data[6] = (byte)Win32Native.StrToIntDef(GetToken(line, 10), 0);
							cmd.Data[7] = (byte)Win32Native.StrToIntDef(GetToken(line, 11), 0);

							Settings.Add(cmd);
						}
						else
						{
							// Any other second field becomes a command whose Name is that field
							// itself; unlike settings, Command comes before idOrder, field 4 is
							// idExpectedReply and Data takes fields 5 through 12.
							NrATCommand cmd;
							cmd = new NrATCommand();

							cmd.Name = GetToken(line, 1);
							cmd.Command = GetToken(line, 2);
							cmd.idOrder = Win32Native.StrToIntDef(GetToken(line, 3), 0);
							cmd.idExpectedReply = Win32Native.StrToIntDef(GetToken(line, 4), 0);
							cmd.Data[0] = (byte)Win32Native.StrToIntDef(GetToken(line, 5), 0);
							cmd.Data[1] = (byte)Win32Native.StrToIntDef(GetToken(line, 6), 0);
							cmd.Data[2] = (byte)Win32Native.StrToIntDef(GetToken(line, 7), 0);
							cmd.Data[3] = (byte)Win32Native.StrToIntDef(GetToken(line, 8), 0);
							cmd.Data[4] = (byte)Win32Native.StrToIntDef(GetToken(line, 9), 0);
							cmd.Data[5] = (byte)Win32Native.StrToIntDef(GetToken(line, 10), 0);
							cmd.Data[6] = (byte)Win32Native.StrToIntDef(GetToken(line, 11), 0);
							cmd.Data[7] = (byte)Win32Native.StrToIntDef(GetToken(line, 12), 0);
							Commands.Add(cmd);
						}
					}
                }
                // Any exception while parsing stops the load and returns false, but entries added
                // before it stay in the lists.
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool LoadFromString(string text)
        {
            return LoadFromList(text.Split('\n'));
        }

        public bool LoadFromFile(string fileName)
        {
            try
            {
                // The whole file is taken in one Read call; any I/O error, such as a missing file,
                // makes the method return false.
                System.IO.FileStream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                byte[] buff = new byte[stream.Length];
                int readed = stream.Read(buff, 0, (int)stream.Length);

                return LoadFromString(Encoding.ASCII.GetString(buff, 0, readed));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Moves every response with the given Tag to index pos. It does nothing when pos is at or
        /// past Count or the entry already at pos has that Tag, and a negative pos throws from the
        /// indexer. Example with tags [A,B,X,C,X], tag X, pos 1: index 2 moves to 1 giving
        /// [A,X,B,C,X], then index 4 moves to 1 giving [A,X,X,B,C], so later matches end up ahead
        /// of earlier ones.
        /// </summary>
        public void SetResponsePriority(int tag, int pos)
        {
            if (pos >= Responses.Count)
                return;
            if (Responses[pos].Tag == tag)
                return;

            int moved = 0;
            for (int I = 0; I < Responses.Count; I++)
                if (Responses[I].Tag == tag)
                {
                    // Matches that have already been moved to just before pos are skipped, and the
                    // count in moved keeps them from being moved again.
                    if (I == pos || (I < pos && I > pos - moved))
                        continue;

                    NrDataPacket it = Responses[I];
                    Responses.RemoveAt(I);
                    Responses.Insert(pos, it);
                    if (I < pos)
                    {
                        moved++;
                        I--;
                    }
                }

        }

		/// <summary>
		/// Raised by LoadInclude with this driver as sender; a handler supplies the text by setting
		/// InclueContent, and leaving it empty falls back to the assembly resources.
		/// </summary>
		public event System.EventHandler<IncludeArgs> OnInclude;

		private IncludeArgs arg;
		private List<NrATCommand> _Commands;
		private List<NrATCommand> _Settings;
		private List<NrDataPacket> _Responses;

		static NrCustomATDriver()
		{
			// Runs once before the first instance or static access; if validation throws, the type
			// cannot be used.
			System.ComponentModel.LicenseManager.Validate(typeof(NrCustomATDriver));
		}
    }
}
