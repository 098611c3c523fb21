/*
 * Turns a card entity into UTF-8 text and back, one "name=value" line per primitive or DateTime
 * field. Encode walks public fields recursively and prefixes nested fields with their owner's name
 * and a dot. Decode follows that dotted path back and converts each value using the invariant
 * culture.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using Bus.Entity;

namespace Bus.Card
{
	/// <summary>
	/// The meters' IC card (card system 1). Its memory holds every field of the card entity as a
	/// "name=value" line, parameter blocks as "block.name=value", in UTF-8.
	/// </summary>
	public sealed class Card_IC : Card_Base
	{
		protected override CardEntity Decode(byte[] byteData)
		{
			CardEntity clsCardEntity = new CardEntity();
			foreach (string sLine in Encoding.UTF8.GetString(byteData).Split('\n'))
			{
				int iEqual = sLine.IndexOf('=');
				// A line with no '=', or with '=' first, has no name and is skipped, so a trailing
				// newline is harmless.
				if (iEqual <= 0)
				{
					continue;
				}
				object objOwner = clsCardEntity;
				string[] saPath = sLine.Substring(0, iEqual).Trim().Split('.');
				// This walks all path parts but the last, so "block.name" first reads the field
				// "block". An unknown part gives null and the line is dropped.
				for (int i = 0; i < saPath.Length - 1 && objOwner != null; i++)
				{
					FieldInfo fiBlock = objOwner.GetType().GetField(saPath[i]);
					objOwner = fiBlock == null ? null : fiBlock.GetValue(objOwner);
				}
				FieldInfo fiValue = objOwner == null ? null : objOwner.GetType().GetField(saPath[saPath.Length - 1]);
				if (fiValue != null)
				{
					// The text after the first '=' is trimmed and converted to the field's own
					// type. For example, "12.5" stored into a double becomes 12.5.
					fiValue.SetValue(objOwner, Convert.ChangeType(sLine.Substring(iEqual + 1).Trim(), fiValue.FieldType, CultureInfo.InvariantCulture));
				}
			}
			return clsCardEntity;
		}

		protected override byte[] Encode(CardEntity clsCardEntity)
		{
			StringBuilder sb = new StringBuilder();
			AppendFields(sb, "", clsCardEntity);
			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		private static void AppendFields(StringBuilder sb, string sPrefix, object objOwner)
		{
			foreach (FieldInfo fi in objOwner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object objValue = fi.GetValue(objOwner);
				// Only primitives and DateTime become lines, and any other field is treated as a
				// nested block.
				if (fi.FieldType.IsPrimitive || fi.FieldType == typeof(DateTime))
				{
					sb.Append(sPrefix).Append(fi.Name).Append('=').Append(Convert.ToString(objValue, CultureInfo.InvariantCulture)).Append('\n');
				}
				else
				{
					AppendFields(sb, sPrefix + fi.Name + ".", objValue);
				}
			}
		}
	}
}
