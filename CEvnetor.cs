/*
 * Drives a device on COM1 at 2400 baud from a background thread. Each pass reads incoming bytes,
 * looks for a run of five equal bytes that maps to an ID from 1 to 12, and publishes it with
 * WB.SetDataToSend(2,2,…). It then sends the five-byte pattern for SkyltUt, which WB_InChanged
 * takes from WhiteBoard output data, repeating it while the received ID differs. The constructor
 * starts the thread at once, and STOP clears run so the loop ends and closes the port.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.IO.Ports;

namespace JalnoNia
{
	/// <summary>
	/// Summary description for Evnetor.
	/// </summary>
	public class CEvnetor
	{
		WhiteBoard WB;
		byte SkyltUt, SkyltIn;
		/// <summary>
		/// Volatile because STOP writes it from another thread while SerialPortThread polls it on
		/// every pass.
		/// </summary>
		public volatile bool run;
		ThreadStart EvnetorDelegate;
		Thread EvnetorThread;

		private delegate void TextDelegate(string s); 

		
		public CEvnetor() 
		{
			WB = WhiteBoard.GetInstance();
			WB.setAktivaUt(2, true);
			WB.setAktivaUt(3, true);
			
			WB.COM.InDataChanged += new EventInDataChanged(this.WB_InChanged);  

			EvnetorDelegate = new ThreadStart(SerialPortThread);
			EvnetorThread = null;
			EvnetorThread = new Thread(EvnetorDelegate);
			EvnetorThread.Name = "EvnetorThread";
			EvnetorThread.Priority = ThreadPriority.Normal;
			// A background thread does not keep the process alive if STOP is never called.
			EvnetorThread.IsBackground = true;
			Start();
		}
		
		public void SerialPortThread() 
		{
			byte oldlavieID = 0;
			int i = 0;
            int antalTecken = 0;
            Queue<byte> pdata = new Queue<byte>();
            Queue<byte> pdata_dump = new Queue<byte>();
			byte[] pril = new byte[5];
            SerialPort serialPort1 = new SerialPort("COM1");
			serialPort1.Parity = Parity.None;
			serialPort1.StopBits = StopBits.One;
			serialPort1.DataBits = 8;
			serialPort1.BaudRate = 2400;
			serialPort1.Handshake = Handshake.XOnXOff;
			serialPort1.ReadBufferSize = 4096;
			serialPort1.WriteBufferSize = 4096;

			try
			{
				if (!serialPort1.IsOpen) serialPort1.Open();
			}
			catch (Exception e)
			{
				// If the port cannot be opened, the error is shown and the thread ends for good;
				// nothing retries.
				MessageBox.Show("Evnetor COM FEL: " + e.Message);
				return;
			}

			while (run)
			{
				try 
				{
					antalTecken = serialPort1.BytesToRead; // lser av antal teckan som koms in fra skylt
					if (antalTecken > 0) 
					{
						for (i = 0; i < antalTecken; i++) 
						{
							byte nextByte = Convert.ToByte(serialPort1.ReadByte());
							pdata.Enqueue(nextByte);
							pdata_dump.Enqueue(nextByte);
						}
		
						// Bytes stay queued across reads so that a pattern split between two reads
						// can still be found. With qCount 7, windows starting at 0, 1 and 2 are
						// tested and three bytes are dequeued, leaving the last 4 for the next
						// pass.
						byte[] temp = pdata.ToArray();
						int qCount = pdata.Count;
						if (qCount > 4)
						{
							for (i = 0; i < (qCount-4); i++) 
							{
								// Each window is tested against every pattern, and later windows
								// overwrite earlier ones, so the last match in the buffer sets
								// SkyltIn. With no match, it keeps its previous value.
								if ((temp[i] == 127) && (temp[i+1] == 127) && (temp[i+2] == 127) 
									&& (temp[i+3] == 127) && (temp[i+4] == 127)) {SkyltIn = 1;}
								if ((temp[i] == 63 ) && (temp[i+1] == 63)  && (temp[i+2] == 63) 
									&& (temp[i+3] == 63)  && (temp[i+4] == 63)) {SkyltIn = 2;}
								if ((temp[i] == 126) && (temp[i+1] == 126) && (temp[i+2] == 126) 
									&& (temp[i+3] == 126) && (temp[i+4] == 126)) {SkyltIn = 3;}
								if ((temp[i] == 31 ) && (temp[i+1] == 31)  && (temp[i+2] == 31) 
									&& (temp[i+3] == 31)  && (temp[i+4] == 31)) {SkyltIn = 4;}
								if ((temp[i] == 125) && (temp[i+1] == 125) && (temp[i+2] == 125) 
									&& (temp[i+3] == 125) && (temp[i+4] == 125)) {SkyltIn = 5;}
								if ((temp[i] == 62 ) && (temp[i+1] == 62)  && (temp[i+2] == 62) 
									&& (temp[i+3] == 62)  && (temp[i+4] == 62)) {SkyltIn = 6;}
								if ((temp[i] == 124) && (temp[i+1] == 124) && (temp[i+2] == 124) 
									&& (temp[i+3] == 124) && (temp[i+4] == 124)) {SkyltIn = 7;}
								if ((temp[i] == 15 ) && (temp[i+1] == 15)  && (temp[i+2] == 15) 
									&& (temp[i+3] == 15)  && (temp[i+4] == 15)) {SkyltIn = 8;}
								if ((temp[i] == 123) && (temp[i+1] == 123) && (temp[i+2] == 123) 
									&& (temp[i+3] == 123) && (temp[i+4] == 123)) {SkyltIn = 9;}
								if ((temp[i] == 61 ) && (temp[i+1] == 61)  && (temp[i+2] == 61) 
									&& (temp[i+3] == 61)  && (temp[i+4] == 61)) {SkyltIn = 10;}
								if ((temp[i] == 122) && (temp[i+1] == 122) && (temp[i+2] == 122) 
									&& (temp[i+3] == 122) && (temp[i+4] == 122)) {SkyltIn = 11;}
								if ((temp[i] == 30 ) && (temp[i+1] == 30)  && (temp[i+2] == 30) 
									&& (temp[i+3] == 30)  && (temp[i+4] == 30)) {SkyltIn = 12;}
								pdata.Dequeue(); 
							}
						}
					}
					// Published on every pass, even when no bytes arrived.
					this.WB.SetDataToSend(2,2,SkyltIn);
				}
				catch (Exception) {}
        
				try 
				{
					// The outgoing pattern is rebuilt from SkyltUt. For 0 or values above 12, pril
					// keeps its last contents, which start as five zeros.
					if (SkyltUt == 1) 
					{
						pril[0]=127; pril[1]=127; pril[2]=127; pril[3]=127; pril[4]=127;
					}
					if (SkyltUt == 2) 
					{
						pril[0]=191; pril[1]=191; pril[2]=191; pril[3]=191; pril[4]=63;
					}
					if (SkyltUt == 3) 
					{
						pril[0]=126; pril[1]=126; pril[2]=126; pril[3]=126; pril[4]=126;
					}
					if (SkyltUt == 4) 
					{
						pril[0]=223; pril[1]=223; pril[2]=223; pril[3]=223; pril[4]=31;
					}
					if (SkyltUt == 5) 
					{
						pril[0]=125; pril[1]=125; pril[2]=125; pril[3]=125; pril[4]=125;						
					}
					if (SkyltUt == 6) 
					{
						pril[0]=190; pril[1]=190; pril[2]=190; pril[3]=190; pril[4]=62;
					}
					if (SkyltUt == 7) 
					{
						pril[0]=124; pril[1]=124; pril[2]=124; pril[3]=124; pril[4]=124;
					}
					if (SkyltUt == 8) 
					{
						pril[0]=239; pril[1]=239; pril[2]=239; pril[3]=239; pril[4]=15;
					}
					if (SkyltUt == 9) 
					{
						pril[0]=123; pril[1]=123; pril[2]=123; pril[3]=123; pril[4]=123;
					}
					if (SkyltUt == 10) 
					{
						pril[0]=189; pril[1]=189; pril[2]=189; pril[3]=189; pril[4]=61;
					}
					if (SkyltUt == 11) 
					{
						pril[0]=122; pril[1]=122; pril[2]=122; pril[3]=122; pril[4]=122;
					}
					if (SkyltUt == 12) 
					{
						pril[0]=222; pril[1]=222; pril[2]=222; pril[3]=222; pril[4]=30;
					}

					// Sending goes on while the device reports an ID different from the one
					// requested, or while both are still zero.
					if ((SkyltIn != SkyltUt) || (SkyltIn == 0 && SkyltUt == 0))   // ska det vara ( om skylt ar tom i bada) 
					{
						// A new ID is sent five times with growing pauses of 10, 50, 100 and 200
						// ms. A repeated ID is sent three times back to back, followed by a 700 ms
						// wait that slows the loop until the device matches.
						if (SkyltUt != oldlavieID) 
						{			
							oldlavieID = SkyltUt;
							serialPort1.Write(pril,0,5);
							Thread.Sleep(10);
							serialPort1.Write(pril,0,5);
							Thread.Sleep(50);
							serialPort1.Write(pril,0,5);
							Thread.Sleep(100);
							serialPort1.Write(pril,0,5);
							Thread.Sleep(200);
							serialPort1.Write(pril,0,5);
						} 
						else
						{
							serialPort1.Write(pril,0,5);
							serialPort1.Write(pril,0,5);
							serialPort1.Write(pril,0,5);
							Thread.Sleep(700); 
						}
					}
				}
				catch (Exception) {};
				
				Thread.Sleep(50);
			} // end while
			serialPort1.Close();
		} 

		private void Start() 
		{
			this.run = true;
			this.EvnetorThread.Start();
		} 

		public void STOP() 
		{
			this.run = false; 
		}

		private void WB_InChanged(bool[] nyIndataID)
		{
			try
			{
				// A zero is ignored, so SkyltUt keeps the last nonzero ID and output continues for
				// it.
				byte ID = WB.getUtData(2,1);
				if(ID >0)
					SkyltUt = ID;
 
			}
			catch (Exception e)
			{
				MessageBox.Show("Evnetor auto FEL: " +  e.Message);
			}
		}
	}
}
