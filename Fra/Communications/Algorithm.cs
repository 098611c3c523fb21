namespace Fra.Communications
{
	/// <summary>
	/// 通讯算法
	/// </summary>
	public sealed class Algorithm
	{
		/// <summary>
		/// CRC-16 of the first iLength bytes of data, most significant bit first (no reflection),
		/// starting from iInit with the generator polynomial iPoly and no final XOR.
		/// </summary>
		public static ushort Cal_Crc16(byte[] data, ushort iLength, ushort iInit, ushort iPoly)
		{
			ushort iCrc = iInit;
			for (int i = 0; i < iLength; i++)
			{
				iCrc ^= (ushort)(data[i] << 8);
				for (int iBit = 0; iBit < 8; iBit++)
				{
					iCrc = (iCrc & 0x8000) != 0 ? (ushort)((iCrc << 1) ^ iPoly) : (ushort)(iCrc << 1);
				}
			}
			return iCrc;
		}
	}
}
