namespace QA_App
{
  /// <summary>
	/// FirmwareHeader breaks out the different segments of the firmware image header
	/// and allows for conversion to eventually be used in Command Classes.
	/// </summary>
	internal class FirmwareHeader
	{
		public string    Name;
		public int       Major_Version;
		public int       Minor_Version;
		public int       Length;
		public int       Settings_Count;
		public bool      Valid_Image;

		public static int HEADER_LENGTH = 32;
		public static byte[] FIRMWARE_HEADER = {0xc7,0x0f,0xc8,0x7b};

		/// <summary>
		/// The buffer needs at least 28 bytes (offsets 0–27), or indexing throws. Fields are parsed
		/// even when the magic check fails, so test Valid_Image before use.
		/// </summary>
		public FirmwareHeader(byte[] buffer)
		{
			// Valid Image Test
			Valid_Image = true;
			for(int i=0; i < FIRMWARE_HEADER.Length; i++)
				if(buffer[i] != FIRMWARE_HEADER[i]) Valid_Image = false;


			// Copy out Name
			Name = "";
			// Up to 16 single-byte chars at offsets 4–19, ending at the first zero byte.
			for(int i=0; i < 16; i++)
			{
				if(buffer[i+4] == 0)    break;
				Name += (char) buffer[i+4];
			}


			// Read Major / Minor Version
			Major_Version = buffer[20];
			Minor_Version = buffer[21];


			// Program Length
			Length = 0;
			// Little-endian: bytes 00 10 00 00 at offsets 22–25 give 4096.
			for(int i=0; i < 4; i++)
			{
				Length += buffer[22+i] << (8*i);
			}
			
			// Settings Count
			Settings_Count = 0;
			// Two little-endian bytes at 26–27; 05 00 gives 5.
			for(int i=0; i<2; i++)
			{
				Settings_Count += buffer[26+i] << (8*i);
			}

		}

	}
}
