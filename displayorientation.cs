/*
 * Reads, queries and sets screen rotation on a Windows CE device through ChangeDisplaySettingsEx
 * in coredll.dll. All three public methods go through DisplaySettings, which fills a DEVMODE with
 * the requested field flag and orientation, makes the call and copies dmDisplayOrientation back. A
 * failed call is turned into an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace JalnoNia
{
	public static class DisplayOrientation
	{
		#region DllImports and Constants

		[DllImport("coredll.dll", EntryPoint = "ChangeDisplaySettingsEx", SetLastError=true)]
		private static extern int ChangeDisplaySettingsEx(string deviceName, ref DEVMODE deviceMode, IntPtr hwnd, int flags, IntPtr param);

		private const int DM_DISPLAYQUERYORIENTATION = 0x01000000;
		private const int DM_DISPLAYORIENTATION = 0x00800000;
		private const int CDS_TEST = 0x00000002;
		private const int CDS_RESET = 0x40000000;
		private const int CCHDEVICENAME = 32;
		private const int CCHFORMNAME = 32;

		#endregion

		public static Orientation GetOrientation()
		{
			int displayOrientation = 0;
			// CDS_TEST changes nothing; the current orientation comes back in dmDisplayOrientation
			// and is cast to the flag enum.
			if (!DisplaySettings(DM_DISPLAYORIENTATION,
								 CDS_TEST,
								 ref displayOrientation))
				throw new Exception("Unexpected exception");

			return (Orientation)displayOrientation;
		}

		public static void SetOrientation(Orientation displayOrientation)
		{
			int displayOrientationInt = (int)displayOrientation;

			// CDS_RESET applies the new orientation; a nonzero result is reported as unsupported
			// rotation.
			if (!DisplaySettings(DM_DISPLAYORIENTATION,
								 CDS_RESET,
								 ref displayOrientationInt))
				throw new Exception("Rotation not supported");
		}

		public static Orientation GetSupportedOrientation()
		{
			int displayOrientation = 0;
			// The returned value may combine several flags; for example, DO90 | DO180 gives 3.
			if (!DisplaySettings(DM_DISPLAYQUERYORIENTATION,
								 CDS_TEST,
								 ref displayOrientation))
				throw new Exception("Unexpected exception");

			return (Orientation)displayOrientation;
		}

		/// <summary>
		/// DO0 is zero, so in a combined value its presence never shows as a set bit.
		/// </summary>
		[FlagsAttribute]
		public enum Orientation
		{
			DO0 = 0,
			DO90 = 1,
			DO180 = 2,
			DO270 = 4,
		}


		#region Private Helpers

		private static bool DisplaySettings(
			int devModeFields,
			int cdsFlags,
			ref int displayOrientation)
		{
			DEVMODE devMode = new DEVMODE();
			devMode.dmSize = (short)Marshal.SizeOf(devMode);
			devMode.dmFields = devModeFields;
			devMode.dmDisplayOrientation = displayOrientation;

			// A null device name and zero handle act on the default display. A result of 0 means
			// success, and the driver's orientation is copied back into the ref argument.
			int result = ChangeDisplaySettingsEx(null, ref devMode, IntPtr.Zero, cdsFlags, IntPtr.Zero);
			displayOrientation = devMode.dmDisplayOrientation;
			return (result == 0);
		}

		/// <summary>
		/// Field order and types must match the native DEVMODE layout because it is marshalled
		/// sequentially. The two strings are fixed 32-character buffers.
		/// </summary>
		internal struct DEVMODE
		{
			// These fields are explained in MSDN: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/prntspol_0q0w.asp
			[MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
			public string dmDeviceName;
			public short dmSpecVersion;
			public short dmDriverVersion;
			public short dmSize;
			public short dmDriverExtra;
			public int dmFields;
			public short dmOrientation;
			public short dmPaperSize;
			public short dmPaperLength;
			public short dmPaperWidth;
			public short dmScale;
			public short dmCopies;
			public short dmDefaultSource;
			public short dmPrintQuality;
			public short dmColor;
			public short dmDuplex;
			public short dmYResolution;
			public short dmTTOption;
			public short dmCollate;
			[MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
			public string dmFormName;
			public short dmLogPixels;
			public int dmBitsPerPel;
			public int dmPelsWidth;
			public int dmPelsHeight;
			public int dmDisplayFlags;
			public int dmDisplayFrequency;

			// These fields are explained in MSDN: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/display/display/devmode_str.asp
			public int dmDisplayOrientation;
		}

		#endregion
	}
}
