/*
 * Holds the identifying parameters of one inverter as get/set properties over private fields, with
 * no checks; a new instance keeps the language defaults of zero and null.
 */
namespace QA_App
{
	/// <summary>
	/// InverterInfo is used by the file and IP read/write processes to
	/// store the parameters that identify the inverter.
	/// </summary>
	public class InverterInfo
	{
		#region Private Variable

		private int nInvType;
		private string strModel;
		private string strSerial;
		private string strFWVersion;
		private string strIpAddress;
		/// <summary>
		/// XmlInverter is a class, so the setter stores a shared reference and later changes made
		/// through another reference show up here; XmlInverter.Copy takes values instead.
		/// </summary>
		private XmlInverter scaleFactors;
		/// <summary>
		/// Raw 16-bit value from 0 to 65535; no bits are interpreted in this class.
		/// </summary>
		private ushort sConfigBits;

		#endregion

		#region Constructor

		public InverterInfo()
		{
		}
		
		#endregion

		#region Public Properties
		
		public int InvType
		{
			get { return nInvType; }
			set { nInvType = value; }
		}
		
		public string Model
		{
			get { return strModel;}
			set { strModel = value;}
		}
		
		public string FwVersion
		{
			get { return strFWVersion;}
			set { strFWVersion = value;}
		}
		
		public string IpAddress
		{
			get { return strIpAddress;}

			set { strIpAddress = value;}
		}
		
		public string SerialNumber
		{
			get { return strSerial;}

			set { strSerial = value;}
		}
		
		public XmlInverter ScaleFactors
		{
			get { return scaleFactors; }
			set { scaleFactors = value; }
		}
		
		public ushort ConfigBits
		{
			get { return sConfigBits; }
			set { sConfigBits = value; }
		}

		#endregion
	}
}
