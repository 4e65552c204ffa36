namespace JalnoNia
{
        /// <summary>
        /// Eight 16-bit fields in calendar order, from year down to milliseconds.
        /// </summary>
        public struct SYSTEMTIME
        {
            public ushort wYear; // alla 16 bits
            public ushort wMonth; // alla 16 bits
            public ushort wDayOfWeek; // alla 16 bits
            public ushort wDay; // alla 16 bits
            public ushort wHour; // alla 16 bits
            public ushort wMinute; // alla 16 bits
            public ushort wSecond; // alla 16 bits
            public ushort wMilliseconds; // alla 16 bits


        }
    
}
