using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Fra.Files
{
	/// <summary>
	/// Reads and writes one INI file ([section] lines followed by key=value lines), UTF-8.
	/// Sections and keys are matched without regard to case, as Windows profile files are.
	/// </summary>
	public sealed class IniFile
	{
		private string m_sFileName;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="sFileName">INI文件的完整路径</param>
		public IniFile(string sFileName)
		{
			m_sFileName = sFileName;
		}

		/// <summary>
		/// The value of key in section, or "" when the file, section or key is missing.
		/// </summary>
		public string ReadFile(string sSection, string sKey)
		{
			return ReadFile(sSection, sKey, "");
		}

		/// <summary>
		/// The value of key in section, or sDefault when the file, section or key is missing.
		/// </summary>
		public string ReadFile(string sSection, string sKey, string sDefault)
		{
			List<string> lstLines = ReadLines();
			int iLine = FindKey(lstLines, sSection, sKey);
			if (iLine < 0)
			{
				return sDefault;
			}
			return lstLines[iLine].Substring(lstLines[iLine].IndexOf('=') + 1);
		}

		/// <summary>
		/// Sets key in section to sValue, adding the section and key when they are missing.
		/// </summary>
		public void WriteFile(string sSection, string sKey, string sValue)
		{
			List<string> lstLines = ReadLines();
			int iLine = FindKey(lstLines, sSection, sKey);
			if (iLine >= 0)
			{
				lstLines[iLine] = sKey + "=" + sValue;
			}
			else
			{
				int iSection = FindSection(lstLines, sSection);
				if (iSection < 0)
				{
					lstLines.Add("[" + sSection + "]");
					lstLines.Add(sKey + "=" + sValue);
				}
				else
				{
					// The key goes after the last key line of its section.
					int iEnd = iSection + 1;
					while (iEnd < lstLines.Count && !IsSection(lstLines[iEnd]))
					{
						iEnd++;
					}
					while (iEnd > iSection + 1 && lstLines[iEnd - 1].Trim().Length == 0)
					{
						iEnd--;
					}
					lstLines.Insert(iEnd, sKey + "=" + sValue);
				}
			}
			File.WriteAllLines(m_sFileName, lstLines.ToArray(), new UTF8Encoding(false));
		}

		private List<string> ReadLines()
		{
			if (!File.Exists(m_sFileName))
			{
				return new List<string>();
			}
			return new List<string>(File.ReadAllLines(m_sFileName, Encoding.UTF8));
		}

		private static bool IsSection(string sLine)
		{
			string s = sLine.Trim();
			return s.StartsWith("[") && s.EndsWith("]");
		}

		private static int FindSection(List<string> lstLines, string sSection)
		{
			for (int i = 0; i < lstLines.Count; i++)
			{
				if (IsSection(lstLines[i]) && string.Equals(lstLines[i].Trim().Trim('[', ']').Trim(), sSection, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		private static int FindKey(List<string> lstLines, string sSection, string sKey)
		{
			int iSection = FindSection(lstLines, sSection);
			if (iSection < 0)
			{
				return -1;
			}
			for (int i = iSection + 1; i < lstLines.Count && !IsSection(lstLines[i]); i++)
			{
				int iEqual = lstLines[i].IndexOf('=');
				if (iEqual > 0 && !lstLines[i].TrimStart().StartsWith(";")
					&& string.Equals(lstLines[i].Substring(0, iEqual).Trim(), sKey, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}
	}
}
