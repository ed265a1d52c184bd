using System;
using System.IO;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Stream over a component (NrBaseIO.BaseStream): Read and Write go to the component's Read
    /// and Write; the stream cannot seek.
    /// </summary>
    public class NrBaseIOStream : Stream
    {
        private NrBaseIO fOwner;

        public NrBaseIOStream(NrBaseIO owner)
        {
            fOwner = owner;
        }

        public override bool CanRead
        {
            get { return fOwner.Active; }
        }

        public override bool CanWrite
        {
            get { return fOwner.Active; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return fOwner.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            fOwner.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
