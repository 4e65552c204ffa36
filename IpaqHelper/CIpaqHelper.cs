/*
 * Wraps native iPAQUtil.dll functions through P/Invoke for Bluetooth radio control, battery and
 * charger status, screen brightness and the serial number. Each public method calls one native
 * function, passing a value by reference, and turns the result into a bool, int or string.
 * Exceptions from the calls, such as a missing DLL, are caught and replaced by a fallback: false,
 * 0, -1 or an empty string, and the setters drop them silently. The class holds no state, so its
 * methods can be called in any order.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IpaqHelper
{
	class CIpaqHelper
	{
		// Calling IpaqUtil functions

		// Use DLLImport to call native functions in the IpaqUtil dll.
		[DllImport("iPAQUtil.dll")]
		public static extern bool iPAQSetWLANRadio(ref int lpdwValue);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		public static extern bool iPAQGetModelID ([Out] StringBuilder lpszModelID);
		[DllImport("ipaqutil.dll",SetLastError=true)]
		static extern bool iPAQSetBlueToothRadio(ref int status);
		[DllImport("ipaqutil.dll",SetLastError=true)]
		public static extern bool iPAQGetBlueToothRadioStatus(ref UInt32 lpdwValue);
		[DllImport("ipaqutil.dll",SetLastError=true)]
		public static extern bool iPAQGetBlueToothRadioPresent(ref UInt32 lpdwValue);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		static extern bool iPAQGetMainBatteryLevel(ref uint lpdwLevel);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		static extern bool iPAQGetAcAdapterPresent(ref uint lpdwACPresent);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		static extern bool iPAQGetUSBChargingPresent(ref uint lpdwACPresent);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		static extern bool iPAQSetOnPowerBrightnessLevel(ref uint brightness);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		static extern bool iPAQSetOnBatteryBrightnessLevel(ref uint brightness);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		static extern bool iPAQGetOnPowerBrightnessLevel(ref uint brightness);
		[DllImport("iPAQUtil.dll",SetLastError=true)]
		static extern bool iPAQGetOnBatteryBrightnessLevel(ref uint brightness);
		[DllImport("iPAQUtil.dll")]
		static extern bool iPAQGetSerialNumber([Out] StringBuilder SerialNumber);

		// We want to bring bluetooth up and down, we'll handle it with use of 
		// two passed functions
		public bool BluetoothOn()
		{
			try
			{
				// true converts to 1; the method returns what the native call reports, and an
				// exception also gives false.
				int bon = System.Convert.ToInt32(true);
			  
				if (! iPAQSetBlueToothRadio (ref bon) )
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
				int boff = System.Convert.ToInt32(false);
				if (! iPAQSetBlueToothRadio (ref boff) )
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

		public bool isBluetoothOn ()
		{
			UInt32 BTStatus = 0;
			try
			{
				iPAQGetBlueToothRadioStatus (ref BTStatus);
				// Only a status of exactly 1 reads as on; the call's boolean result is not used,
				// so a status left at its initial 0 also reads as off.
				if (BTStatus == 1)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		public bool isBluetoothPresent()
		{
			UInt32 BTPresent = 0;
			try
			{
				iPAQGetBlueToothRadioPresent (ref BTPresent);
				// Same rule as isBluetoothOn: present only when the native call writes exactly 1.
				if (BTPresent==1)
				{
					return true;
				}
				else
				{
					return false;
				}

			}
			catch
			{
				return false;
			}
		}

		public int getMainBatteryRemainingInPercent()
		{
			uint batteryremaining = 0;
			try 
			{	
				iPAQGetMainBatteryLevel (ref batteryremaining);
				// The level is passed through unscaled; a value above int.MaxValue would make
				// Convert throw, and the catch turns that into 0.
				return Convert.ToInt32(batteryremaining);
			}
			catch
			{
				return 0;
			}
		}

		public bool isACAdapterPresent()
		{
			uint ac = 0;
			try 
			{
				iPAQGetAcAdapterPresent(ref ac);
				if ( ac == 1 )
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
			uint usb=0;
			try 
			{
				// This getter checks the native return first, so a failed call gives false
				// whatever usb holds.
				if (iPAQGetUSBChargingPresent(ref usb))
				{
					if ( usb == 1 ) return true; else return false;
				} else return false;
			}
			catch
			{
				return false;
			}
		}

		public void setOnPowerBrightnessLevel (int level)
		{
			// The initial 10 is always overwritten. Input is clamped to 0..20 before the call: -5
			// sends 0, 25 sends 20 and 12 sends 12.
			uint bright = 10;
			try
			{
				if (level < 0)
				{
					bright = 0;
					iPAQSetOnPowerBrightnessLevel (ref bright);
				}
				else if (level > 20)
				{
					bright = 20;
					iPAQSetOnPowerBrightnessLevel (ref bright);
				}
				else 
				{
					bright = Convert.ToUInt32(level);
					iPAQSetOnPowerBrightnessLevel (ref bright);
				}
			}
			catch 
			{
			}
		}

		public void setOnBatteryBrightnessLevel (int level)
		{
			// Same 0..20 clamping as setOnPowerBrightnessLevel, applied to the on-battery level.
			uint bright = 10;
			try
			{
				if (level < 0)
				{
					bright = 0;
					iPAQSetOnBatteryBrightnessLevel (ref bright);
				}
				else if (level > 20)
				{
					bright = 20;
					iPAQSetOnBatteryBrightnessLevel (ref bright);
				}
				else 
				{
					bright = Convert.ToUInt32(level);
					iPAQSetOnBatteryBrightnessLevel (ref bright);
				}
			}
			catch 
			{
			}
		}

		public int getOnPowerBrightnessLevel()
		{
			uint level = 0;
			try
			{
				iPAQGetOnPowerBrightnessLevel(ref level);
				return Convert.ToInt32(level);
			}
			catch
			{
				// -1 marks an exception, which keeps it apart from a real level of 0.
				return -1;
			}
		}

		public int getOnBatteryBrightnessLevel()
		{
			uint level = 0;
			try
			{
				iPAQGetOnBatteryBrightnessLevel(ref level);
				return Convert.ToInt32(level);
			}
			catch
			{
				return -1;
			}
		}
	
		public string getSerialNumber()
		{
			try
			{
				// The buffer starts with room for 40 characters. A native false returns null and
				// an exception returns an empty string, so callers can tell the two apart.
				StringBuilder sb = new StringBuilder(40);
				if (!iPAQGetSerialNumber(sb))
				{
					return null;
				}
				else
				{
					return sb.ToString();
				}
			}
			catch
			{
				return "";
			}
		}
	}
}
