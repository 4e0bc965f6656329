using System.IO;
using System.Threading;
using System.Collections;

namespace QA_App
{
	#region Flash Firmware params class
/// <summary>
	/// This inner class is used as a repository for the
	///  input parameters to the Firmware Flash process.
	/// </summary>
	internal class FlashFirmwareParams
	{
		private string strIpAddress;
		/// <summary>
		/// A stream's position is shared state. Give each flash job its own stream unless access is
		/// serialized.
		/// </summary>
		private Stream fwStream;
		/// <summary>
		/// Each flash job gets its own event, so a waiter can track one address at a time.
		/// </summary>
		private ManualResetEvent doneEvent;
		
		public FlashFirmwareParams()
		{
		}
		
		public string IPAddress
		{
			get { return strIpAddress; }
			set { strIpAddress = value; }
		}
		
		public Stream FWStream
		{
			get { return fwStream; }
			set { fwStream = value; }
		}
		
		public ManualResetEvent DoneEvent
		{
			get { return doneEvent; }
			set { doneEvent = value; }
		}

	}
	#endregion

	#region Find Inverter params class
	/// <summary>
	/// This inner class is used as a repository for the
	///  input parameters to the FindInverter process.
	/// </summary>
	internal class FindInverterParams
	{
		private string strIpAddress;
		/// <summary>
		/// Hashtable allows many readers but only one writer at a time. If several finder jobs
		/// share this table, their writes need a lock.
		/// </summary>
		private Hashtable tblHashTable;
		private ManualResetEvent doneEvent;
		
		public FindInverterParams()
		{
		}
		
		public string IPAddress
		{
			get { return strIpAddress; }
			set { strIpAddress = value; }
		}
		
		public Hashtable InverterTable
		{
			get { return tblHashTable; }
			set { tblHashTable = value; }
		}
		
		public ManualResetEvent DoneEvent
		{
			get { return doneEvent; }
			set { doneEvent = value; }

		}
	}
	#endregion

}
