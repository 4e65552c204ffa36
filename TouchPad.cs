using System;
namespace JalnoNia
{
	/// <summary>
	/// Summary description for TouchPad.
	/// </summary>
	public class TouchPad
	{
		//Flags for GetSystemMetrics to indicate digitizer properties; documented in winuser.h        
		private const int SM_DIGITIZER = 0x0000005E; // 94

		//Properties of the digitizer; documented in winuser.h        
		private const int NID_INTEGRATED_TOUCH = 0x00000001;
		private const int NID_EXTERNAL_TOUCH = 0x00000002;
		private const int NID_READY = 0x00000080;

		// Process wm_touch messages
		private const int TWF_WANTPALM = 0x00000002;

		// Data and module management        
		private static bool win7TouchExists;
		private static bool win7TouchChecked;


		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern int GetSystemMetrics(int nIndex);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern bool RegisterTouchWindow(IntPtr handle, uint flags);

		//-------------------------------
		// Public version of the class
		// Check for system support of WM_Touch events and register the object for touch events if allowed        
		public static void RegisterControl(System.Windows.Forms.Control c)
		{
			// The digitizer is queried once per process; the result is reused for every control.
			if (! win7TouchChecked) {
				// Determine Windows 7 Touch support and availability
				int value = GetSystemMetrics(SM_DIGITIZER);
				// Touch is used only when the digitizer is integrated or external and also reports
				// ready.
				win7TouchExists = ((value & (NID_INTEGRATED_TOUCH | NID_EXTERNAL_TOUCH)) != 0 && (value & NID_READY) != 0);
				win7TouchChecked = true;
			}

			// Reading Handle creates the control's window if it does not exist yet.
			if (win7TouchExists) RegisterTouchWindow(c.Handle, TWF_WANTPALM);
		} // RegisterControl


		public static void RegisterControls(System.Windows.Forms.Control ctrl)
		{
			// Registers the control and then its children, depth-first; an error stops the rest of
			// that branch and is ignored.
			try {
				RegisterControl(ctrl);
				foreach (System.Windows.Forms.Control childCtrl in ctrl.Controls) {
					RegisterControls(childCtrl);
				}
			}
			catch {} // do nothing
		}
	}
}
