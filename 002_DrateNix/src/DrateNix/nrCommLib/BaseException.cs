using System;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Common base of the exceptions that the components raise and pass to HandleFatalError
    /// </summary>
    public class BaseException : Exception
    {
        public BaseException()
        {
        }

        public BaseException(string message)
            : base(message)
        {
        }

        public BaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
