/*
 * Label showing one of 256 stored messages, chosen by the byte value read from the input at
 * IndataID and IndataPort. It refreshes on every InDataChanged event, when the link comes online,
 * and when either address property is set. The text is changed only when the read value differs
 * from the last one seen.
 */
using System;


namespace JalnoNia
{
	/// <summary>
	/// Summary description for MessageBox.
	/// </summary>
	public class CMessageBox : System.Windows.Forms.Label
	{
		#region Variabler
		private byte cIndataID;
		private byte cIndataPort;
		private WhiteBoard WB;
		private byte Value;

		/// <summary>
		/// Indexed directly by the input byte, so every value 0 to 255 has a slot; slots never set
		/// hold null.
		/// </summary>
		private String[] messageText=new String[256];
		#endregion

		#region Constructor
        public CMessageBox() 
		{
			InitializeComponent();

			WB = WhiteBoard.GetInstance();
			WB.COM.InDataChanged += new EventInDataChanged(this.WB_InChanged);
			WB.COM.Online += new EventOnline(this.COM_Online);

		}


		private void COM_Online(object sender, System.EventArgs e)
		{
			// A 25-element all-true array is passed as if every input had changed; WB_InChanged
			// does not read it.
			bool[] nybool = new bool[25];
			for(byte i =0; i<25; i++)
			{
				nybool[i] = true;
			}
			this.WB_InChanged(nybool);
		}

		#endregion

		#region Properties
		public Byte IndataID
		{
			get
			{
				return cIndataID;
			}
			set
			{
				try
				{
					cIndataID= value;
					bool[] nybool = new bool[25];
					for(int i =0; i<25; i++)
					{
						nybool[i] = true;
					}
					this.WB_InChanged(nybool);
				}
					catch(Exception ex)
				{
					WB.NotifyAboutError("MessageBox.IndataID",ex.Message);
				}
			}

		}
		public Byte IndataPort
		{
			get
			{
				return cIndataPort;
			}
			set
			{
				try
				{
					cIndataPort = value;
					bool[] nybool = new bool[25];
					for(int i =0; i<25; i++)
					{
						nybool[i] = true;
					}
					this.WB_InChanged(nybool);
				}
					catch(Exception ex)
				{
					WB.NotifyAboutError("MessageBox.IndataPort",ex.Message);
				}
			}
		}
		/// <summary>
		/// Positions outside 0 to 255 give an empty string instead of an exception.
		/// </summary>
		public string getMessage(int pos)
		{
			try
			{                 
				if(pos>=0 && pos <=255)
				{
					return this.messageText[pos];
				}
				else
				{
					return "";
				}
			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("MessageBox.getMessage",ex.Message);
				return "";
			}
		}
		/// <summary>
		/// Out-of-range positions are ignored. A stored message is not displayed until the input
		/// changes to a different value.
		/// </summary>
		public void setMessage(int pos, string mess)
		{
			try
			{
				if(pos>=0 && pos <=255)
				{
					this.messageText[pos] = mess;
				}
			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("MessageBox.setMessage",ex.Message);
			}
		}
		#endregion

		
		private void InitializeComponent()
		{
		}

		#region Eventhandlers
		private void WB_InChanged(bool[] nyIndataID)
		{
			try
			{
				// Every input change also refreshes the watchdog.
				WB.updateWatchdog();

				StopWatch SW = new StopWatch("messageBox");
				
				byte Indata = WB.getInData(IndataID,IndataPort);
				// Value starts at 0, so an input of 0 does not update Text until some other value
				// has been seen first.
				if(Indata != Value)
				{
					Value = Indata;
					this.Text = this.messageText[Indata];
				}



				SW.Stop();
				SW = null;
			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("MessageBox.WB_InChanged",ex.Message);
			}
		}
		#endregion

		

		
	}
}
