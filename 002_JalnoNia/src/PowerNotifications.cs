/*
 * Listens for Windows CE power notifications on a background thread. The constructor creates a
 * message queue, registers it with RequestPowerNotifications and prepares a thread. After Start,
 * the thread loops: sleep 200 ms, wait up to one second for the queue, read one message and decode
 * its flag word. "Power On", "Power Resuming", "Power Suspend" and "Unattended" send E_StopCom to
 * the main form, while the other flags are only written to the console. Stop sets the loop flag
 * and aborts the thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace JalnoNia
{
   public class PowerNotifications
    {
       Thread t;
       /// <summary>
       /// Checked once per loop pass. Stop sets it, and the catch block sets it when the worker
       /// ends with an exception.
       /// </summary>
       bool done;

        WhiteBoard WB;
        #region imports

       [DllImport("coredll.dll")]
       private static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, uint Flags);
       
       [DllImport("coredll.dll")]
       private static extern uint WaitForSingleObject(IntPtr hHandle, Int32 wait);

       [DllImport("coredll.dll")]
       private static extern IntPtr CreateMsgQueue(string name, ref MsgQOptions options);

       [DllImport("coredll.dll")]
       private static extern bool ReadMsgQueue(
           IntPtr hMsgQ, 
           byte[] lpBuffer, 
           uint cbBufSize, 
           ref uint lpNumRead,
           int dwTimeout,
           ref uint pdwFlags
       );

       /// <summary>
       /// Layout passed to CreateMsgQueue. dwSize must hold the size of this structure, and the
       /// constructor fills it in last.
       /// </summary>
       public struct MsgQOptions {
       public uint dwSize;
       public uint dwFlags;
       public uint dwMaxMessages;
       public uint cbMaxMessage;
       public bool bReadAccess;
        }

       #endregion



        IntPtr ptr = IntPtr.Zero;
        public PowerNotifications()
        {
             WB = WhiteBoard.GetInstance();
             MsgQOptions MOptions = new MsgQOptions();
             MOptions.dwFlags = 0;
             MOptions.dwMaxMessages = 20;
             // DoWork reads into a buffer of the same size, so one read can hold the largest
             // message the queue accepts.
             MOptions.cbMaxMessage = 10000;
             MOptions.bReadAccess = true;
             MOptions.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(MOptions);

             ptr = CreateMsgQueue("Test", ref MOptions);
             // A flag mask with every bit set asks for all notification types.
             RequestPowerNotifications(ptr, uint.MaxValue);

             // The thread is created here but runs only after Start. Calling Start twice throws,
             // because a thread can be started only once.
             t = new Thread(new ThreadStart(DoWork));
        }
        public void Start()
        {
            t.Start();
        }
        public void Stop()
        {
            done = true;
            t.Abort();
           
        }
        private void DoWork()
        {
           
            byte[] buffer = new byte[10000];
            uint dwReadBytes = 0;
            uint pdwFlags = 0;
            uint PMstatus = 0;

           Console.WriteLine("starting loop");
            try
            {
                while (!done)
                {
                    System.Threading.Thread.Sleep(200);
                    //wait for result
                    PMstatus = WaitForSingleObject(ptr, 1000);
                    if (PMstatus == 0)
                    {
                        // A timeout of -1 waits without limit, but the queue has just been
                        // signalled, so a message is ready.
                        ReadMsgQueue(ptr, buffer, (uint)buffer.Length, ref dwReadBytes, -1, ref pdwFlags);
                        // The flag word is the second 32-bit value of the message, at byte offset
                        // 4.
                        uint flags = ConvertByteArray(buffer, 4);
                        string message = null;

                        switch (flags)
                        {
                            case 0x10010000: message = "Power On"; //received by powerstate power on
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case 0x00020000: message = "Reboot"; break;
                            case 0x10000000: message = "Power Resuming";
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case 0x00200000: message = "Power Suspend"; //received bevor powerstate power off
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case 0x00400000: message = "Unattended"; //received bevor powerstate power off
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case 0x01000000: message = "User Idle"; break;
                            case 0x0: break; // nichts
                            // The flags print in decimal. For example, 0x00100000 gives "Unknown
                            // Flag: 1048576".
                            default: message = "Unknown Flag: " + flags; break;

                        }
                        if (message != null) Console.WriteLine(message);
                    }
                }

            }
            catch (Exception e)
            {
                this.done = true;
                
            }
        }
        /// <summary>
        /// Assembles four bytes starting at offset into a little-endian unsigned integer. For
        /// example, the bytes 01 02 00 00 give 1 + 2 * 256 = 513.
        /// </summary>
        private uint ConvertByteArray(byte[] array, int offset)
        {
            uint retval = 0;
            retval += array[offset + 0];
            retval += array[offset + 1] * 256u;
            retval += array[offset + 2] * 256u * 256u;
            retval += array[offset + 3] * 256u * 256u * 256u;
            return retval;
        }

    }
}
