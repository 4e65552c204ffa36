/*
 * A label that shows the product chosen for its chamber. It takes the shared WhiteBoard instance,
 * subscribes to its serial and product events, and on each product change shows Product_Chosen_A
 * or Product_Chosen_B according to its ChamberType.
 */
using System;

namespace JalnoNia
{

	/// <summary>
	/// Summary description for CChamberText.
	/// </summary>
	public class CChamberText: System.Windows.Forms.Label
	{
		public string cName;
		private WhiteBoard WB;
		private Chamber cChamber;
		private ChamberType cChamberType;
		
		/// <summary>
		/// The handlers are attached to a shared singleton, so that publisher keeps a reference to
		/// every label created.
		/// </summary>
		public CChamberText()
		{
			InitializeComponent();
			
			WB = WhiteBoard.GetInstance();
			WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
			WB.COM.Online += new EventOnline(COM_Online);
			WB.ProductChamberChanged += new CProductChamberChanged(WB_ProductChamberChanged);
			cChamber = Chamber.Chamber1;
			this.Text = WB.Empty;

            TouchPad.RegisterControls(this);
		}

	
		/// <summary>
		/// Only TypeA and TypeB change the text; any other type leaves whatever is shown, which
		/// after construction is WB.Empty.
		/// </summary>
		private void WB_ProductChamberChanged(object sender, EventArgs e)
		{
			if(cChamberType == ChamberType.TypeA)
				this.Text = WB.Product_Chosen_A;
			else if(cChamberType == ChamberType.TypeB)
				this.Text = WB.Product_Chosen_B;
		}


		private int GetChamberPos(int Win_pos, string InName)
		{
			for(int i = 1; i <= 32; i++)
				if(WB.P.getWindow(Win_pos).getChamber(i).Name == InName)
					return i;
			return 0;
		}

		private void COM_Online(object sender, EventArgs e)
		{
			bool[] InChanged = new bool[25];
			for(byte i = 0; i < 25;i++)
				InChanged[i] = true;
			this.WB_InChanged(InChanged);
		}


		public string Name
		{
			get{return cName;}
			set{cName = value;}
		}

		public Chamber Chamber
		{
			get{return cChamber;}
			set{cChamber = value;}
		}

		public ChamberType ChamberType
		{
			get{return cChamberType;}
			set{cChamberType = value;}
		}

		private void InitializeComponent()
		{
		}

		private void WB_InChanged(bool[] nyIndataID)
		{		
			
		}

		

	}
}
