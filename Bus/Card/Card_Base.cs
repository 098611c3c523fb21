using Fra.Files;
using Bus.Entity;
using Bus.Public;
using Dev.Reader;

namespace Bus.Card
{
	/// <summary>
	/// A card system: reads and writes cards through the reader set in the registry (ReaderKind,
	/// SerialPort, as DeviceMgtCtr stores them); each system lays out the card memory itself.
	/// </summary>
	public abstract class Card_Base
	{
		/// <summary>
		/// Reads the card in the reader into clsCardEntity; false when there is no card.
		/// </summary>
		public bool ReadCardData(ref CardEntity clsCardEntity)
		{
			byte[] byteData = CardReader.Read(ReaderKind(), SerialPort());
			if (byteData == null)
			{
				return false;
			}
			clsCardEntity = Decode(byteData);
			return true;
		}

		/// <summary>
		/// Writes clsCardEntity to the card in the reader; false when it cannot be written.
		/// </summary>
		public bool WriteCardData(CardEntity clsCardEntity)
		{
			return CardReader.Write(ReaderKind(), SerialPort(), Encode(clsCardEntity));
		}

		/// <summary>
		/// The card entity held in the card memory; a blank card gives a new card (kind 0).
		/// </summary>
		protected abstract CardEntity Decode(byte[] byteData);

		/// <summary>
		/// The card memory that holds the card entity.
		/// </summary>
		protected abstract byte[] Encode(CardEntity clsCardEntity);

		private static int ReaderKind()
		{
			IniFile clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			return int.Parse(RegEdit.ReadLocalMachine(FileOper.RegKeyName, "ReaderKind", clsIniFile.ReadFile("CustomerInfo", "DefaultReader", "0").Trim()));
		}

		private static int SerialPort()
		{
			return int.Parse(RegEdit.ReadLocalMachine(FileOper.RegKeyName, "SerialPort", "0"));
		}
	}
}
