/*
 * Wraps native functions from iPAQUtil.dll, reached through P/Invoke, in instance methods that
 * return plain managed values for radio, battery, charger, display brightness and serial number
 * queries. The class keeps no state, so the methods can be called in any order. Every wrapper
 * catches all exceptions, such as a failure to load the DLL, and returns a fallback instead:
 * false, 0, -1, null or an empty string. Most readers ignore the native bool result and judge only
 * the value written back through the ref argument. The WLAN, model and Bluetooth status externs
 * are public and bypass these fallbacks when called directly.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace IpaqHelper
{
    class CIpaqHelper
    {
        // WLAN
        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQSetWLANRadio")]
        public static extern bool iPAQSetWLANRadio(ref Int32 lpdwValue);

        // Model
        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQGetModelID", SetLastError = true)]
        public static extern bool iPAQGetModelID([Out] StringBuilder lpszModelID);

        // Bluetooth
        [DllImport("ipaqutil.dll", EntryPoint = "iPAQSetBlueToothRadio", SetLastError = true)]
        private static extern bool iPAQSetBlueToothRadio(ref Int32 status);

        /// <summary>
        /// The native call reports through the ref argument; the wrappers below treat only the
        /// value 1 as on or present.
        /// </summary>
        [DllImport("ipaqutil.dll", EntryPoint = "iPAQGetBlueToothRadioStatus", SetLastError = true)]
        public static extern bool iPAQGetBlueToothRadioStatus(ref UInt32 lpdwValue);

        [DllImport("ipaqutil.dll", EntryPoint = "iPAQGetBlueToothRadioPresent", SetLastError = true)]
        public static extern bool iPAQGetBlueToothRadioPresent(ref UInt32 lpdwValue);

        // Akku
        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQGetMainBatteryLevel", SetLastError = true)]
        private static extern bool iPAQGetMainBatteryLevel(ref UInt32 lpdwLevel);

        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQGetAcAdapterPresent", SetLastError = true)]
        private static extern bool iPAQGetAcAdapterPresent(ref UInt32 lpdwACPresent);    

        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQGetUSBChargingPresent", SetLastError = true)]
        private static extern bool iPAQGetUSBChargingPresent(ref UInt32 lpdwACPresent);    

        // Display
        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQSetOnPowerBrightnessLevel", SetLastError = true)]
        private static extern bool iPAQSetOnPowerBrightnessLevel(ref UInt32 brightness);

        /// <summary>
        /// Brightness values are passed by ref. The public setters clamp them to 0..20 before
        /// calling.
        /// </summary>
        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQSetOnBatteryBrightnessLevel", SetLastError = true)]
        private static extern bool iPAQSetOnBatteryBrightnessLevel(ref UInt32 brightness);

        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQGetOnPowerBrightnessLevel", SetLastError = true)]
        private static extern bool iPAQGetOnPowerBrightnessLevel(ref UInt32 brightness);

        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQGetOnBatteryBrightnessLevel", SetLastError = true)]
        private static extern bool iPAQGetOnBatteryBrightnessLevel(ref UInt32 brightness);

        // Serial Number
        [DllImport("iPAQUtil.dll", EntryPoint = "iPAQGetSerialNumber")]
        private static extern bool iPAQGetSerialNumber([Out] StringBuilder SerialNumber);

        /// <summary>
        /// Convert.ToInt32(true) yields 1, which is the value handed to the native setter. The
        /// native bool result is returned as-is, and any exception gives false.
        /// </summary>
        public bool BluetoothOn()
        {
            try
            {
                Int32 blue = Convert.ToInt32(true);
                if (!iPAQSetBlueToothRadio(ref blue)) 
                {
                    
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {   
                return false;
            }
        }

        public bool BluetoothOff()
        {
            try
            {
                // Convert.ToInt32(false) yields 0, which asks the native setter to switch the
                // radio off.
                Int32 blue = Convert.ToInt32(false);
                if (!iPAQSetBlueToothRadio(ref blue)) 
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public bool isBluetoothOn()
        {
            try
            {
                // The local starts at 0 and the native return value is not checked, so a reading
                // that is never written back counts as off.
                UInt32 blue = 0;
                iPAQGetBlueToothRadioStatus(ref blue);
                // Only exactly 1 counts as on. A value of 2, for example, returns false.
                if (blue == 1)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        public bool isBluetoothPresent()
        {
            try
            {
                UInt32 blue = 0;
                iPAQGetBlueToothRadioPresent(ref blue);
                if (blue == 1)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        public int getMainBatteryRemainingInPercent()
        {
            try
            {
                UInt32 level = 0;
                // The native result is ignored, so 0 is returned both for an empty battery and for
                // an unwritten reading.
                iPAQGetMainBatteryLevel(ref level);
                // Convert.ToInt32 throws OverflowException for a UInt32 above int.MaxValue. The
                // catch below then turns that into 0 as well.
                return  Convert.ToInt32(level);       
            }
            catch
            {
                return 0;
            }
        }


        public bool isACAdapterPresent()
        {
            try
            {
                UInt32 ACadapterPresent = 0;
                // The native result is ignored here too, so only a written-back 1 reports an
                // adapter.
                iPAQGetAcAdapterPresent(ref ACadapterPresent);
                if (ACadapterPresent == 1)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        public bool isUSBAdapterPresent()
        {
            try
            {
                UInt32 USBadapterPresent = 0;

                bool err = false;

                // Unlike the other readers, this one checks the native result first. On false it
                // returns false no matter what value was written.
                err = iPAQGetUSBChargingPresent(ref USBadapterPresent);

                if (err)
                {

                    if (USBadapterPresent == 1)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        public void setOnPowerBrightnessLevel(int level)
        {
            try
            {
                // The initial 10 is overwritten in every branch below.
                UInt32 brightness = 10;
                // The level is clamped to 0..20 before the native call. For example, -5 sends 0,
                // 25 sends 20 and 12 sends 12.
                if (level < 0)
                {         
                    brightness = 0;
                    iPAQSetOnPowerBrightnessLevel(ref brightness);
                }
                else if (level > 20)
                { 
                    brightness = 20;
                    iPAQSetOnPowerBrightnessLevel(ref brightness);
                }
                else
                {
                    brightness = Convert.ToUInt32(level);
                    iPAQSetOnPowerBrightnessLevel(ref brightness);
                }
                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same clamping as the on-power setter. Native failures and exceptions are swallowed, so
        /// the caller cannot tell whether the level was applied.
        /// </summary>
        public void setOnBatteryBrightnessLevel(int level)
        {
            try
            {
                UInt32 brightness = 10;
                if (level < 0)
                {
                    brightness = 0;
                    iPAQSetOnBatteryBrightnessLevel(ref brightness);
                }
                else if (level > 20)
                {
                    brightness = 20;
                    iPAQSetOnBatteryBrightnessLevel(ref brightness);
                }
                else
                {
                    brightness = Convert.ToUInt32(level);
                    iPAQSetOnBatteryBrightnessLevel(ref brightness);
                }
            }
            catch
            {
            }
        }

        public int getOnPowerBrightnessLevel()
        {
            try
            {
                UInt32 brightness = 0;
                iPAQGetOnPowerBrightnessLevel(ref brightness);
                // Returns -1 only when an exception occurs, including overflow for a native value
                // above int.MaxValue. A failed native call that leaves the local untouched returns
                // 0.
                return Convert.ToInt32(brightness);
            }
            catch
            {
                return -1;
            }
        }

        public int getOnBatteryBrightnessLevel()
        {
            try
            {
                UInt32 brightness = 0;
                iPAQGetOnBatteryBrightnessLevel(ref brightness);
                return Convert.ToInt32(brightness);
            }
            catch
            {
                return -1;
            }
        }

        public String getSerialNumber()
        {
            try
            {
                // The buffer capacity is 40 characters. The [Out] attribute makes the marshaller
                // copy the native text back into the builder.
                StringBuilder SerialBuilder = new StringBuilder(40);
                if (!iPAQGetSerialNumber(SerialBuilder))
                {                    
                    // A false native result gives null, while an exception gives an empty string,
                    // so callers must check for both.
                    return null;
                }
                else
                {
                    return SerialBuilder.ToString();                   
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
