/*
 * Registers a fixed set of key codes as hotkeys for one window through coredll. Each key is first
 * released with UnregisterFunc1 and then registered with the Windows modifier, using the key code
 * as the hotkey ID.
 */
using System;
using System.Runtime.InteropServices;

namespace HKCatcher
{
    public class iPAQ
    {
        // Definition of various key modifiers that may be used in conjunction with a hotkey combination
        public enum KeyModifiers
        {
                None = 0,
                Alt = 0x0001,
                Control = 0x0002,
                Shift = 0x0004,
                Windows = 0x0008,
                Modkeyup = 0x1000,
            }

            //unregister hotkey not in the hotkey list
        [DllImport("coredll.dll", EntryPoint="UnregisterFunc1")]
        static extern bool UnregisterFunc1(KeyModifiers modifiers, int keyID);

            /// <summary>
            /// SetLastError lets Marshal.GetLastWin32Error report why a registration returned
            /// false.
            /// </summary>
            [DllImport("coredll.dll", SetLastError=true)]
            public static extern bool RegisterHotKey(
                IntPtr hWnd,
                int id,
                KeyModifiers Modifiers,
                int key);

        #region Private methods


        /// <summary>
        /// register hardware buttons
        /// </summary>
        public static bool HardwareButtons(IntPtr hWnd)
        {
            try
            {
                // The ID equals the key code, so the hotkey message sent to hWnd identifies the
                // key directly.
                UnregisterFunc1(KeyModifiers.Windows, 193);
                RegisterHotKey(hWnd, 193, KeyModifiers.Windows, 193);
                UnregisterFunc1(KeyModifiers.Windows, 194);
                RegisterHotKey(hWnd, 194, KeyModifiers.Windows, 194);
                UnregisterFunc1(KeyModifiers.Windows, 195);
                RegisterHotKey(hWnd, 195, KeyModifiers.Windows, 195);
                UnregisterFunc1(KeyModifiers.Windows, 196);
                RegisterHotKey(hWnd, 196, KeyModifiers.Windows, 196);
                UnregisterFunc1(KeyModifiers.Windows, 197);
                RegisterHotKey(hWnd, 197, KeyModifiers.Windows, 197);
                UnregisterFunc1(KeyModifiers.Windows, 198);
                RegisterHotKey(hWnd, 198, KeyModifiers.Windows, 198);
                UnregisterFunc1(KeyModifiers.Windows, 199);
                RegisterHotKey(hWnd, 199, KeyModifiers.Windows, 199);
                UnregisterFunc1(KeyModifiers.Windows, 200);
                RegisterHotKey(hWnd, 200, KeyModifiers.Windows, 200);
                UnregisterFunc1(KeyModifiers.Windows, 201);
                RegisterHotKey(hWnd, 201, KeyModifiers.Windows, 201);
                UnregisterFunc1(KeyModifiers.Windows, 91);
                RegisterHotKey(hWnd, 91, KeyModifiers.Windows, 91);
                UnregisterFunc1(KeyModifiers.Windows, 92);
                RegisterHotKey(hWnd, 92, KeyModifiers.Windows, 92);
                UnregisterFunc1(KeyModifiers.Windows, 117);
                RegisterHotKey(hWnd, 117, KeyModifiers.Windows, 117);

                // True whenever every call returns without throwing, whatever each native call
                // reported. False only when an exception is caught.
                return true;
            }
            catch
            {
            }
            return false;
        }

        #endregion
    }
}
