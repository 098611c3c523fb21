using Microsoft.Win32;

namespace Fra.Files
{
	/// <summary>
	/// Values under HKEY_LOCAL_MACHINE (on Mono, its own file-backed registry).
	/// </summary>
	public sealed class RegEdit
	{
		/// <summary>
		/// The named value under the key, or sDefault when the key or value is missing.
		/// </summary>
		public static string ReadLocalMachine(string sKeyName, string sValueName, string sDefault)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(sKeyName))
			{
				if (key == null)
				{
					return sDefault;
				}
				object objValue = key.GetValue(sValueName);
				return objValue == null ? sDefault : objValue.ToString();
			}
		}

		/// <summary>
		/// Stores the named value under the key, creating the key when it is missing.
		/// </summary>
		public static void WirteLocalMachine(string sKeyName, string sValueName, string sValue)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(sKeyName))
			{
				key.SetValue(sValueName, sValue);
			}
		}
	}
}
