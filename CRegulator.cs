using System;

namespace JalnoNia
{
    /// <summary>
    /// Thermostat with hysteresis: the heater is switched off on reaching the setpoint and back on
    /// only below setpoint minus tolerance, and only while the boiler is at or above its minimum
    /// temperature.
    /// </summary>
    public class CRegulator
    {
        //----------------------------------------------------------------------
        // Definitioner
        //----------------------------------------------------------------------
        private const int Day_Mode = 1;
        /// <summary>
        /// Mode codes used by System_Mode; the mode inputs select between them.
        /// </summary>
        private const int Night_Mode = 2;
        private const int Auto_Mode = 3;

        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------
        public byte Temp_Tollerans;
        // Ingående byte med ID för indatadjensten
        public byte InBOILERdataID;
        // Ingående byte med Port för indatadjensten
        public byte InBOILERdataPort;
        // Minimaltemperatur i pannan för att ell får köras på
        public byte InBOILER_MIN_TEMP;
        // Ingående byte med ID för indatadjensten
        public byte InCURRENT_TEMPdataID;
        // Ingående byte med Port för indatadjensten
        public byte InCURRENT_TEMPdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InDAY_TEMPdataID;
        // Ingående byte med Port för indatadjensten
        public byte InDAY_TEMPdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InDAY_TEMP_STEPdataID;
        // Ingående byte med Port för indatadjensten
        public byte InDAY_TEMP_STEPdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InNIGHT_TEMPdataID;
        // Ingående byte med Port för indatadjensten
        public byte InNIGHT_TEMPdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InNIGHT_TEMP_STEPdataID;
        // Ingående byte med Port för indatadjensten
        public byte InNIGHT_TEMP_STEPdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InNIGHT_INTERVALLdataID;
        // Ingående byte med Port för indatadjensten
        public byte InNIGHT_INTERVALLdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InNIGHT_MODEdataID;
        // Ingående byte med Port för indatadjensten
        public byte InNIGHT_MODEdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InDAY_MODEdataID;
        // Ingående byte med Port för indatadjensten
        public byte InDAY_MODEdataPort;
        // Ingående byte med ID för indatadjensten
        public byte InAUTO_MODEdataID;
        // Ingående byte med Port för indatadjensten
        public byte InAUTO_MODEdataPort;
        // ID för utdata till värmaren
        public byte UtHEATERdataID;
        // Port för utdata till värmaren
        public byte UtHEATERdataPort;
        private byte Current_temp;
        private byte Day_temp;
        private byte Night_temp;
        private byte Boiler_temp;
        private bool Night_intervall;
        private bool Heater_on;
        private int System_Mode;
        private WhiteBoard WB;

        //***********************************************************
        //    Construktor
        //***********************************************************
        public CRegulator()
        {
            try
            {
                WB = WhiteBoard.GetInstance();
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                // Initial setpoints stay in effect only until the first input event overwrites
                // them.
                Day_temp = 10;
                Night_temp = 10;
                Boiler_temp = 0;
                Night_intervall = false;
                Heater_on = false;
                // Starts in auto, so the night interval input decides until a mode input is set.
                System_Mode = Auto_Mode;
            }
            catch (Exception ex)
            {
                // If GetInstance throws, WB is still null here and this call throws as well.
                WB.NotifyAboutError("R.Regulator", ex.Message);
            }
        }

        //***********************************************************
        //    Eventhandler för indataförändring
        //***********************************************************
        void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                byte tmp;
                byte tollerans;
				int dayTempStep = 0;
				int nightTempStep = 0;

				// Times one pass of the handler; it is stopped and released at the end of a
				// successful pass.
				StopWatch sw = new StopWatch("Regulator");
				sw.Start();

                // läs indatavariabler
                Boiler_temp = WB.getInData(InBOILERdataID, InBOILERdataPort);
                Current_temp = WB.getInData(InCURRENT_TEMPdataID, InCURRENT_TEMPdataPort);
                Day_temp = WB.getInData(InDAY_TEMPdataID, InDAY_TEMPdataPort);
				dayTempStep = WB.getInData(InDAY_TEMP_STEPdataID, InDAY_TEMP_STEPdataPort);
				switch (dayTempStep)
				{
					case 1:
						// A step code of 1, 2 or 5 rescales the raw setpoint by step*5.12, e.g.
						// raw 40 with step 5 gives 40*0.5*5.12 = 102. Any other code leaves the
						// raw value as read. A result above 255 does not fit in the byte cast.
						Day_temp = (byte)((Day_temp * 0.1) * 5.12);
						break;
					case 2:
						Day_temp = (byte)((Day_temp * 0.2) * 5.12);
						break;
					case 5:
						Day_temp = (byte)((Day_temp * 0.5) * 5.12);
						break;
				}
                Night_temp = WB.getInData(InNIGHT_TEMPdataID, InNIGHT_TEMPdataPort);
				nightTempStep = WB.getInData(InNIGHT_TEMP_STEPdataID, InNIGHT_TEMP_STEPdataPort);
				switch (nightTempStep)
				{
					case 1:
						// Same scaling as the day setpoint, e.g. raw 30 with step 2 gives
						// 30*0.2*5.12 = 30.72, truncated to 30.
						Night_temp = (byte)((Night_temp * 0.1) * 5.12);
						break;
					case 2:
						Night_temp = (byte)((Night_temp * 0.2) * 5.12);
						break;
					case 5:
						Night_temp = (byte)((Night_temp * 0.5) * 5.12);
						break;
				}
                tmp = WB.getInData(InNIGHT_INTERVALLdataID, InNIGHT_INTERVALLdataPort);
                // Only the exact value 1 selects the night interval; any other value counts as
                // day.
                if (tmp == 1)
                {
                    Night_intervall = true;
                }
                else
                {
                    Night_intervall = false;
                }

                tmp = WB.getInData(InNIGHT_MODEdataID, InNIGHT_MODEdataPort);
                // The mode inputs are read in a fixed order, so when several are set, the later
                // ones win: auto over day over night. When none is set, the mode stays as it was.
                if (tmp > 0) { System_Mode = Night_Mode; }
                tmp = WB.getInData(InDAY_MODEdataID, InDAY_MODEdataPort);
                if (tmp > 0) { System_Mode = Day_Mode; }
                tmp = WB.getInData(InAUTO_MODEdataID, InAUTO_MODEdataPort);
                if (tmp > 0) { System_Mode = Auto_Mode; }

                // Bestäm vilket temp somska styras mot
                switch (System_Mode)
                {
                    case Night_Mode:
                        tmp = Night_temp;
                        break;
                    case Day_Mode:
                        tmp = Day_temp;
                        break;
                    // Auto mode, and any unknown mode value, follow the night interval input.
                    default:
                        if (Night_intervall)
                        {
                            tmp = Night_temp;
                        }
                        else
                        {
                            tmp = Day_temp;
                        }
                        break;
                }

                // tollerans uttryckt i temp
                tollerans = (byte)((Temp_Tollerans * 5.12));

                //***********************************************
                // Värmare skall styras av
                //***********************************************
                if (Heater_on)
                {
                    // Temp uppnådd eller panntemp för låg, avbryt
                    if (Current_temp >= tmp || Boiler_temp < InBOILER_MIN_TEMP)
                    {
                        Heater_on = false;
                        // Output is sent only on a state change, never repeated on every input
                        // event.
                        WB.SetDataToSend(UtHEATERdataID, UtHEATERdataPort, 0);
                    }
                }
                else
                {
                    // tmp - tollerans is computed as int, so a tolerance larger than the setpoint
                    // gives a negative threshold and the heater never starts.
                    if (Current_temp <= (tmp - tollerans))
                    {
                        // Värma skall START
                        if (Boiler_temp >= InBOILER_MIN_TEMP)
                        {
                            Heater_on = true;
                            WB.SetDataToSend(UtHEATERdataID, UtHEATERdataPort, 1);
                        }
                    }
                }
                sw.Stop(); sw = null;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("R.WB_InChanged", ex.Message);
            }
        }
    }
}
