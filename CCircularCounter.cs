/*
 * Counts edges of one input channel and writes the count, as a byte, to an output channel through
 * WB.SetDataToSend. Every InDataChanged event from WB.COM reads the input, and the counter steps
 * by Step in the INCDEC direction only once per crossing of TriggValue. It falls back to
 * StartValue when the next step would pass ResetAt. A second input resets it whenever that input
 * is at or above ResetTriggValue.
 */
using System;


namespace JalnoNia
{
	public enum E_INCDEC
	{
		INC = 1,
		DEC = 2,
	};


	public class CCircularCounter
	{
		public byte IndataID;
		public byte IndataPort;
		public byte TriggValue;

		public byte UtdataID;
		public byte UtdataPort;

		private byte Räknare;
		private byte cStartValue;
		public byte Step;
		public byte ResetAt;
		public E_INCDEC INCDEC;
		/// <summary>
		/// Edge latch: set when a count is made and cleared once the input drops below TriggValue,
		/// so an input that stays high counts only once.
		/// </summary>
		private bool WaitForNull;
        
		public byte ResetID;
		public byte ResetPort;
		public byte ResetTriggValue;

		private WhiteBoard WB;

		/// <summary>
		/// Setting StartValue also sets the counter and sends it right away; the field default of
		/// INCDEC is 0, which matches neither switch case, so nothing counts until it is set.
		/// </summary>
		public byte StartValue
		{
			get
			{
				return this.cStartValue;
			}
			set
			{
				cStartValue = value;
				Räknare = value;
				WB.SetDataToSend(UtdataID, UtdataPort, Räknare);
			}
		}

		public CCircularCounter()
		{
			try
			{
				WB = WhiteBoard.GetInstance();
				WB.COM.InDataChanged+=new EventInDataChanged(WB_InChanged);
			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("CC.CirkularCounter",ex.Message);
			}
		}

		#region Eventhandlers
		private void WB_InChanged(bool[] nyIndataID)
		{
			try
			{
				StopWatch sw = new StopWatch("CircularCounter");
				sw.Start();
				// IDs must be 1 to 25 and ports 1 to 8; the default of 0 leaves this input
				// switched off.
				if(this.IndataID >0 && this.IndataID <26 && this.IndataPort>0 && this.IndataPort<9)
				{
					byte indata = WB.getInData(IndataID,IndataPort);
					if(this.WaitForNull && indata< this.TriggValue  )
					{
						WaitForNull = false;
					}
					if(!this.WaitForNull && indata >= this.TriggValue)
					{
						this.WaitForNull = true;
						switch(INCDEC)
						{
							case E_INCDEC.INC:
							{
								this.Inc();
								break;
							}
							case E_INCDEC.DEC:
							{
								this.Dec();
								break;
							}
						}

					}
				}
				// Checked after counting, so while the reset input is at or above its trigger a
				// count made in the same event is undone.
				if(this.ResetID >0 && this.ResetID <26 && this.ResetPort>0 && this.ResetPort<9)
				{
					byte indata = WB.getInData(ResetID,ResetPort);
					if(indata >= this.ResetTriggValue)
					{
						this.Reset();
					}

				}
				sw.Stop();
				sw = null;
			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("CC.WB_InChanged",ex.Message);
			}
		}
		#endregion

		#region Metoder
		public void Inc()
		{
			try
			{
				// The sum is computed as int, so it cannot wrap; for example counter 8, Step 3,
				// ResetAt 10 gives 11, which is not below 10, so it resets.
				if(Räknare + this.Step < ResetAt)
				{
					Räknare = Convert.ToByte(this.Räknare + this.Step);
				}
				else
				{
					Reset();
				}
				WB.SetDataToSend(this.UtdataID, this.UtdataPort, this.Räknare);

			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("CC.INC",ex.Message);
			}

		}
		public void Dec()
		{
			try
			{
				// ResetAt is a lower bound here; for example counter 5, Step 2, ResetAt 4 gives 3,
				// below 4, so it resets, and a negative difference never reaches Convert.ToByte.
				if(Räknare - this.Step >= this.ResetAt)
				{
					Räknare = Convert.ToByte(this.Räknare - this.Step);
				}
				else
				{
					Reset();
				}
				WB.SetDataToSend(this.UtdataID, this.UtdataPort, this.Räknare);
			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("CC.DEC",ex.Message);
			}
		}
		public void Reset()
		{

			try
			{
				if(this.Räknare != this.StartValue)
				{
					Räknare = this.StartValue;

				}
				// Only sends when the value read back for the output channel differs from the
				// counter.
				if(WB.getInData(UtdataID,UtdataPort)!=Räknare)
				{
					WB.SetDataToSend(this.UtdataID, this.UtdataPort, this.Räknare);
				}
			}
				catch(Exception ex)
			{
				WB.NotifyAboutError("CC.Reset",ex.Message);
			}
		}
		#endregion

	}
}
