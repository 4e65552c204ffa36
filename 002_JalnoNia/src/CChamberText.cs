/*
 * Label that shows the product chosen for its chamber type, filled from the shared WhiteBoard
 * instance. The constructor subscribes to input-data, online and product-change events, and starts
 * with WB.Empty as its text and Chamber1 as its chamber. After that, a product change copies
 * Product_Chosen_A or Product_Chosen_B into Text according to ChamberType. Going online calls
 * WB_InChanged with all 25 flags set.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CChamberText : Label
    {
        public String cName;

        private WhiteBoard WB;

        private Chamber cChamber;
        private ChamberType cChamberType;

        public CChamberText()
        {
            InitializeComponent();

            WB = WhiteBoard.GetInstance();
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            WB.COM.Online += new EventOnline(COM_Online);
            WB.ProductChamberChanged += new CProductChamberChanged(WB_ProductChamberChanged);

            cChamber = Chamber.Chamber1;

            this.Text = WB.Empty;
        }

        /// <summary>
        /// Only TypeA and TypeB are handled, so any other ChamberType leaves the current text
        /// unchanged.
        /// </summary>
        void WB_ProductChamberChanged(object sender, EventArgs e)
        {
            switch (cChamberType)
            {
                case ChamberType.TypeA:
                    this.Text = WB.Product_Chosen_A;
                    break;
                case ChamberType.TypeB:
                    this.Text = WB.Product_Chosen_B;
                    break;
            }
        }

        /// <summary>
        /// Scans chamber positions 1 to 32 of window Win_pos and returns the first one whose Name
        /// equals InName, or 0 when none matches, so 0 means not found.
        /// </summary>
        private int GetChamberPos(Int32 Win_pos, String InName)
        {
            for (Int32 Chamber_pos = 1; Chamber_pos <= 32; Chamber_pos++)
            {
                if (WB.P.getWindow(Win_pos).getChamber(Chamber_pos).Name == InName) return Chamber_pos;
            }
            return 0;
        }

        private void COM_Online(Object sender, EventArgs e)
        {
            // Sized to 25 entries, one per input-data flag passed to WB_InChanged.
            Boolean[] _nyIndataID = new Boolean[25];

            for (Byte i = 0; i < 25; i++)
            {
                _nyIndataID[i] = true;  // on init, allways redraw...
            }
            WB_InChanged(_nyIndataID);
        }

        public String Name
        {
            get { return cName; }
            set { cName = value; }   
        }
        public Chamber Chamber
        {
            get { return cChamber; }
            set { cChamber = value; }
        }
        public ChamberType ChamberType
        {
            get { return cChamberType; }
            set { cChamberType = value; }
        }

        

        private void InitializeComponent()
        {

        }

        private void WB_InChanged(bool[] nyIndataID)
        {


        }

    }
}
