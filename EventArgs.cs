/*
 * Defines two EventArgs subclasses: MyEventArgs carries an integer window ID that is fixed at
 * construction and read-only afterwards, and MyComboboxEventArgs carries a public writable value
 * that starts at 0.
 */
namespace JalnoNia
{
	using System;

	public class MyEventArgs : EventArgs
	{
		int ID;
		public MyEventArgs(int WinID) {ID = WinID;}
		public int WinID
		{
			get{return ID;}
		}
	}

	public class MyComboboxEventArgs : System.EventArgs
	{
		public int value;
		WhiteBoard WB;

		public MyComboboxEventArgs()
		{
			try
			{
				WB = WhiteBoard.GetInstance();
				value = 0;
			}
			catch (Exception exc) {WB.NotifyAboutError("MyComboboxEventArgs()", exc.Message);}
		}

	}
}
