namespace QA_App
{
    /// <summary>
    /// Requests and responses are 16-bit word arrays. The transmit counter comes first, then the
    /// command code, then any parameters, with the checksum at the end.
    /// </summary>
    public interface IControllerProtocolCommProvider
    {
       
       
        /// <summary>
        /// This function creates a SSL protocol socket object with a specific TIcomm object.
        /// </summary>
        ///  ControllerOpenSSLSocket(string IpAddress)
        ///<param name="[input]">IpAddress- IP address e.g.192.168.0.1</param>
        ///
        ///<returns> TRUE- IF success FALSE- IF failure </returns>
        bool ControllerOpenSSLSocket(string strIpAddress);



        /// <summary>
        /// This function create Close a SSL protocl socket connections
        /// </summary>
        /// ControllerCloseSSLSocket(string IpAddress);
        ///   
        ///<param name="ip">IP address e.g.192.168.0.1</param>
        ///
        /// <returns>TRUE- if success or FALSE- When failure</returns>
        bool ControllerCloseSSLSocket(string strIpAddress);


        /// <summary>
        /// This method is use for verifing the checksum of the response form PVMI Controllers
        /// The Strucutrue of a Response packet from a PVMI Controllers has 3 parts
        /// Transmit Counter | CMD Response |  Check Sum
        /// The last two words of response array is check sum for that particular packet
        /// </summary>
        /// VerifyChecksum(ushort[] resp);
        /// <param name="resp">The Response Packet from the PVMi Controllers ushort[]</param>
        /// <returns>True if successful, false for failure.</returns>
        bool VerifyChecksum(ushort[] resp);


        /// <summary>
        /// ControllerCmdWrite, This function allows the application to send a command from the command table listed above 
        /// to the device without parameters
        /// </summary>
        /// ControllerCmdWrite(string strIpAddress, ushort[] anCmdBuffer, out ushort[] anCmdResponse)
        /// <param name="[input]">strIpAddress: e.g. 192.168.0.1</param>
        /// <param name="[Input]">anCmdBuffer: 
        /// This is an array of 16 bit CMD values from the CMD description table where the first position 
        /// is the transmit counter, the second position is the CMD value and the last position is 
        /// the Check Sum
        /// </param>
        /// <param name="[Output]">anCmdResponse:
        /// This is an array of 16 bit CMD values from the CMD description table where the first position 
        /// is the transmit counter, the second position is the CMD value and the last position is 
        /// the Check Sum
        /// </param>
        ///
        /// <returns>TRUE- If success FALSE - If failure </returns>
        bool ControllerCmdWrite(string strIpAddress, ushort[] anCmdBuffer, out ushort[] anCmdResponse);


        /// ControllerCmdWriteWithParams(string strIpAddress, ushort[] anCmdBuffer, out ushort[] anCmdResponse, int cmdType, int len)
        /// <param name="strIpAddress">IP address e.g.192.168.0.1</param>
        /// <param name="anCmdBuffer">ushort[] anCmdBuffer : This is array of 16 bit CMD values from the CMD description table where the first position 
        /// is the transmit counter, the second position is the CMD value,  the last position is 
        /// the Check Sum and the rest are parameter values from the CMD description table. </param>
        /// <param name="anCmdResponse">ushort[] anCmdResponse This is an array of 16 bit CMD values from the CMD description table where the first position 
        /// is the transmit counter, the second position is the CMD value and the last position is 
        /// the Check Sum</param>
        /// <param name="cmdType">cmdType There are currently 4 types of CMD Calls so the cmdType will be set to 1 for type 1 CMD,
        /// 2 for type 2 CMD and so on</param>
        /// <param name="len">Length of a CMD</param>
        /// <returns>TRUE- if success and FALSE - when failure</returns>
        bool ControllerCmdWrite(string strIpAddress, ushort[] anCmdBuffer, out ushort[] anCmdResponse, int cmdType, int len);
    }
}
