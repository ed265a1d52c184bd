using System;


namespace DrateNix.nrCommLib
{
    /// <summary>
    /// DateTime as represent in win32 API.
    /// </summary>
    public struct SYSTEMTIME
    {
        /// <summary>
        /// The year.
        /// </summary>
        public ushort Year;
        /// <summary>
        /// The month.
        /// </summary>
        public ushort Month;
        /// <summary>
        /// The day of the week.
        /// </summary>
        public ushort DayOfWeek;
        /// <summary>
        /// The day.
        /// </summary>
        public ushort Day;
        /// <summary>
        /// The hour.
        /// </summary>
        public ushort Hour;
        /// <summary>
        /// The minute.
        /// </summary>
        public ushort Minute;
        /// <summary>
        /// The second.
        /// </summary>
        public ushort Second;
        /// <summary>
        /// The millisecond.
        /// </summary>
        public ushort Milliseconds;
    }
}
