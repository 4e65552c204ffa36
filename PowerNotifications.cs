/*
 * Listens for device power-state changes on a background thread and reacts to some of them. The
 * constructor creates a readable message queue, subscribes it to power notifications with every
 * flag bit set, and prepares a worker thread that only runs once Start is called. The worker waits
 * on the queue, reads each message and takes the 32-bit value at byte offset 4. For the values the
 * code labels power on, resuming, suspend and unattended, it asks the main form to stop
 * communication; the others are only written to the console. Stop ends the loop by setting the
 * shared flag and aborting the thread.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
namespace JalnoNia {
    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/bb340433.aspx
    /// </summary>
    public class PowerNotifications {
        private Thread t;
        private bool done;
        private WhiteBoard WB;
        /// <summary>
        /// Native layout passed by reference to CreateMsgQueue; the field order and types must stay
        /// as they are for the marshalled layout to match.
        /// </summary>
        public struct MsgQOptions {
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public bool bReadAccess;
        }

        [DllImport("coredll.dll")]
        private static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, uint Flags);

        [DllImport("coredll.dll")]
        private static extern uint WaitForSingleObject(IntPtr hHandle, int wait);

        [DllImport("coredll.dll")]
        private static extern IntPtr CreateMsgQueue(String name, ref MsgQOptions options);

        [DllImport("coredll.dll")]
        private static extern bool ReadMsgQueue(
            IntPtr hMsgQ,
            byte[] lpBuffer,
            uint cbBufSize,
            ref uint lpNumRead, int dwTimeout, ref uint pdwFlags);


        /// <summary>
        /// Handle of the notification queue, set by the constructor and read by the worker thread.
        /// </summary>
        IntPtr ptr = IntPtr.Zero;

        public PowerNotifications() {
            WB = WhiteBoard.GetInstance();
            MsgQOptions eventOptions = new MsgQOptions();
            eventOptions.dwFlags = 0;
            eventOptions.dwMaxMessages = 20;
            eventOptions.cbMaxMessage = 10000;
            eventOptions.bReadAccess = true;
            // dwSize comes from the struct's marshalled size, so it is correct whatever order the
            // other fields are set in.
            eventOptions.dwSize = (uint)Marshal.SizeOf(eventOptions);
            ptr = CreateMsgQueue("Test", ref eventOptions);
            // uint.MaxValue sets every flag bit, so the queue is subscribed to every kind of power
            // notification.
            RequestPowerNotifications(ptr, uint.MaxValue);
            t = new Thread(new ThreadStart(DoWork));
        }

        public void Start() {
            t.Start();
        }

        public void Stop() {
            done = true;
            t.Abort();
        }

        private void DoWork() {
            Byte[] buffer = new byte[10000];
            uint bytesRead = 0;
            uint flags = 0;
            uint result = 0;
            Console.WriteLine("starting loop");
            try {
                while (!done) {
                    Thread.Sleep(200);
                    // Waits at most one second, so the loop rechecks done even when no message
                    // arrives; a result of 0 means the queue handle was signalled.
                    result = WaitForSingleObject(ptr, 1000);
                    if (result == 0) {
                        // The -1 timeout lets the read block until a message is available, which
                        // here is immediate because the wait above already reported one.
                        ReadMsgQueue(ptr, buffer, (uint)buffer.Length, ref bytesRead, -1, ref flags);
                        uint PowerMessage = ConvertByteArray(buffer, 4);
                        String Message = null;
                        switch (PowerMessage) {
                            case (0x10000000 | 0x00010000):
                                Message = "Power On";
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case (0x00020000):
                                Message = "Reboot";
                                break;
                            case (0x10000000):
                                Message = "Power Resuming";
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case (0x00200000):
                                Message = "Power Suspend";
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case (0x00400000):
                                Message = "Unattended";
                                WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                                break;
                            case (0x01000000):
                                Message = "User Idle";
                                break;
                            case 0:
                                break;
                            default:
                                Message = "Unknown Flag: " + PowerMessage;
                                break;
                        }
                        if (Message != null)
                            Console.WriteLine(Message);
                    }

                }
            }
            catch (Exception) {
                // Any exception, including the abort raised by Stop, ends the loop, and the thread
                // is not started again.
                done = true;
            }
        }

        /// <summary>
        /// Reads four bytes as a little-endian unsigned integer; bytes 00 00 01 10 starting at
        /// offset 4 give 0x10010000, the value handled as "Power On". The caller must keep offset +
        /// 3 inside the array.
        /// </summary>
        private uint ConvertByteArray(Byte[] array, int offset) {
            uint ret = 0;
            ret += array[offset];
            ret += array[offset + 1] * (256u);
            ret += array[offset + 2] * (65536u);
            ret += array[offset + 3] * (16777216u);
            return ret;
        }
    }
}
