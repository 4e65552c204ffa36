/*
 * Data structures for messages and conditions. One is a fixed byte layout for a data string sent
 * to the terminal; the others pair a time with a function name, or an ID, port, operand and value
 * into a condition.
 */
using System.Runtime.InteropServices;

namespace JalnoNia
{
    /// <summary>
    /// Struktur för en datasträng som ska skickas till terminalen
    /// </summary>
    /// 
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_ADSXTERN_DATA
    {
        public uint ulCmdCode;
        /// <summary>
        /// Length byte followed by 32 individually named data bytes.
        /// </summary>
        public byte btLength;
        public byte byte1;
        public byte byte2;
        public byte byte3;
        public byte byte4;
        public byte byte5;
        public byte byte6;
        public byte byte7;
        public byte byte8;
        public byte byte9;
        public byte byte10;
        public byte byte11;
        public byte byte12;
        public byte byte13;
        public byte byte14;
        public byte byte15;
        public byte byte16;
        public byte byte17;
        public byte byte18;
        public byte byte19;
        public byte byte20;
        public byte byte21;
        public byte byte22;
        public byte byte23;
        public byte byte24;
        public byte byte25;
        public byte byte26;
        public byte byte27;
        public byte byte28;
        public byte byte29;
        public byte byte30;
        public byte byte31;
        public byte byte32;

    };
    /// <summary>
    /// A long time value paired with a function name.
    /// </summary>
    public struct tidsdata
    {
        public long tid;
        public string funktion;
    };
    /// <summary>
    /// A condition on one ID and port, compared against Value with the given operand.
    /// </summary>
    public struct TVillkor
    {
        public EVillkor Villkor;
        public byte ID;
        public byte Port;
        public ETriggVal Operand;
        public byte Value;
    };
}
