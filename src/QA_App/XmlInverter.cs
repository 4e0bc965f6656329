namespace QA_App
{
  /// <summary>
  /// This class is used to store the data definitions when
  /// read from the INV_ID.xml file.
  /// </summary>
	public class XmlInverter
	{
    public int Id;
		public bool SF_From_Inv;
		public string Name;
		public string Serial_Head;
		public double DCVoltage;
		public double DCCurrent;
		public double ACPower;
		public double Temp;
		public double ACVoltage;
		public double ACCurrent;
		public double Frequency;
    public double Power;

    /// <summary>
    /// Initialize variables and default scale factors to 1, since a
    /// value of 0 indicates that there was a problem reading information
    /// from the XML file.
    /// </summary>
		public XmlInverter()
		{
      // An Id of -1 never triggers the halving in Copy.
      Id = -1;
			SF_From_Inv = false;
			Name = "unknown";
			Serial_Head = "";
			DCVoltage = 1;
			DCCurrent = 1;
			ACPower = 1;
			Temp = 1;
			ACVoltage = 1;
			ACCurrent = 1;
			Frequency = 1;
		}
		
    /// <summary>
    /// Copy the scale factors from one instance of XmlInverter class
    /// to another.
    /// </summary>
    /// <param name="inv">XmlInverter object that is to be copied to "this".</param>
		public void Copy(XmlInverter inv)
		{
			// Only the scale factors and SF_From_Inv are copied. Id, Name, Serial_Head and Power
			// keep this instance's values. The halving below tests this Id, not inv.Id, so set Id
			// before calling Copy. Ids 200 to 299 are halved: 0.2 copied into Id 250 gives
			// 0.1. Repeat calls don't compound, because ACVoltage is reassigned first.
			DCVoltage = inv.DCVoltage;
			DCCurrent = inv.DCCurrent;
			ACPower = inv.ACPower;
			Temp = inv.Temp;
			ACVoltage = inv.ACVoltage;
			ACCurrent = inv.ACCurrent;
			Frequency = inv.Frequency;
			SF_From_Inv = inv.SF_From_Inv;

			// This is a one-off to handle the YC-400. Based on the inverter id # range of
			// 200 to 299, it appears that the firmware presumes that there are two sets of
			// identical analog data, at least as far as the AC Voltage is concerned.
			// this results in an error of 1V, which is pretty damn significant.
			if(Id >= 200 && Id <= 299)
				ACVoltage /= 2;
		}
	}
}
