/*
 * Event argument types: one carries a read-only window ID, the other a public integer value that
 * starts at 0.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia
{
  // Can contain the ID of the Window
  public class MyEventArgs : EventArgs
  {
    private int ID;

    public MyEventArgs(int WinID)
    {

      ID = WinID;

    }

    public int WinID
    {

      get
      {
        return ID;
      }
    }
  }

  public class MyComboboxEventArgs : EventArgs
  {
    public int value;

    /// <summary>
    /// Fetched only so that a failure in the constructor can be reported.
    /// </summary>
    private WhiteBoard WB;

    public MyComboboxEventArgs()
    {
      try
      {
        WB = WhiteBoard.GetInstance();
        value = 0;
      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("MyComboboxEventArgs()", exc.Message);
      }
    }
  }
}
