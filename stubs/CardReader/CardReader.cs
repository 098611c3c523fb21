// Stand-in for the card readers (T5557, Decard and Minghua IC readers on a serial port), which
// are devices that cannot be attached here. Each serial port holds at most one card, kept as a
// file named COM<n>.card (n = port index + 1) in the folder named by the environment variable
// COMMONCARD_CARD_DIR (default: the "cards" folder beside the program). No file means no card in
// the reader, an empty file is a blank card, and a read-only file is a write-protected card.
// See README, "What runs in place of what".
using System;
using System.IO;

namespace Dev.Reader
{
	/// <summary>
	/// Reads and writes the memory of the card held by a reader.
	/// </summary>
	public static class CardReader
	{
		/// <summary>
		/// The file that holds the card of the reader on the serial port.
		/// </summary>
		public static string CardFile(int iSerialPort)
		{
			string sDir = Environment.GetEnvironmentVariable("COMMONCARD_CARD_DIR");
			if (string.IsNullOrEmpty(sDir))
			{
				sDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cards");
			}
			return Path.Combine(sDir, "COM" + (iSerialPort + 1) + ".card");
		}

		/// <summary>
		/// The card's memory, or null when the reader holds no card.
		/// </summary>
		public static byte[] Read(int iReaderKind, int iSerialPort)
		{
			string sFile = CardFile(iSerialPort);
			return File.Exists(sFile) ? File.ReadAllBytes(sFile) : null;
		}

		/// <summary>
		/// Writes the card's memory; false when the reader holds no card or the card is
		/// write-protected.
		/// </summary>
		public static bool Write(int iReaderKind, int iSerialPort, byte[] byteData)
		{
			string sFile = CardFile(iSerialPort);
			if (!File.Exists(sFile) || (File.GetAttributes(sFile) & FileAttributes.ReadOnly) != 0)
			{
				return false;
			}
			File.WriteAllBytes(sFile, byteData);
			return true;
		}
	}
}
