using System;
using System.IO;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Holds the medium of a data processor (InrDataProcessor) and writes the processor's data to
    /// the medium's stream. A component medium (NrBaseIO) brings its own stream (BaseStream); a
    /// Stream may also be given directly as the medium or through DataStream.
    /// </summary>
    public class DataStreamHelper
    {
        private object fOwner;
        private Stream fDataStream;
        private bool fActive;
        private object fMediumObject;

        public DataStreamHelper(object owner)
        {
            fOwner = owner;
        }

        /// <summary>
        /// The stream the data is written to
        /// </summary>
        public Stream DataStream
        {
            get { return fDataStream; }
            set { fDataStream = value; }
        }

        /// <summary>
        /// Whether the owner processes data
        /// </summary>
        public bool Active
        {
            get { return fActive; }
            set { fActive = value; }
        }

        /// <summary>
        /// The transmission medium; setting it takes over the medium's stream
        /// </summary>
        public object MediumObject
        {
            get { return fMediumObject; }
            set
            {
                fMediumObject = value;
                if (value is NrBaseIO)
                    fDataStream = ((NrBaseIO)value).BaseStream;
                else if (value is Stream)
                    fDataStream = (Stream)value;
            }
        }

        /// <summary>
        /// Writes count bytes of data from index to the stream; with flWait the stream is flushed
        /// before the call returns. Without a writable stream nothing is written.
        /// </summary>
        public void DataWrite(byte[] data, int index, int count, bool flWait)
        {
            if (!IsDeviceEnable())
                return;
            fDataStream.Write(data, index, count);
            if (flWait)
                fDataStream.Flush();
        }

        /// <summary>
        /// True while there is a stream that can be written to (for a component: while it is open)
        /// </summary>
        public bool IsDeviceEnable()
        {
            return fDataStream != null && fDataStream.CanWrite;
        }
    }
}
