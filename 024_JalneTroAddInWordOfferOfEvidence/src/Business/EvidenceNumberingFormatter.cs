/*
 * Converts evidence numbers between decimal and letter labels in bijective base 26 (1→a, 26→z,
 * 27→aa), where Alpha gives upper case and other non-numeric types lower case, and wraps a
 * formatted number in an evidence's prefix and suffix.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
	public static class EvidenceNumberingFormatter
	{
		private const int ACharcode = 97;

		public static string Format(int number, NumberingType type)
		{
			if (type == NumberingType.Numeric || number < 1)
			{
				return number.ToString();
			}

			// Shift to zero-based so each letter position uses 0–25; e.g. 28 becomes 27, needs two
			// digits and yields 'a','b', giving "ab".
			number--;

			// how many digits do we need to represent the current number?
			var digits = 1;
			for (var rest = number; rest >= 26; rest = rest / 26 - 1)
			{
				digits++;
			}

			var chars = new char[digits];
			for (var i = digits - 1; i >= 0; i--)
			{
				chars[i] = (char)((number % 26) + ACharcode);
				number = ((number / 26) - 1);
			}

			if (type == NumberingType.Alpha)
			{
				return new string(chars).ToUpper();
			}

			return new string(chars);
		}
		public static int Unformat(string number, NumberingType type)
		{
			if (type == NumberingType.Numeric)
			{
				return int.Parse(number);
			}
			number = number.ToLower();
			if (number == "0")
				return 0;
			int result = 0;
			int pos = 1;
			for (int i = number.Length - 1; i >= 0; i--)
			{
				if (!char.IsLetter(number, i))
				{
					throw new ArgumentOutOfRangeException();
				}
				// Letters count from 1, so "ab" sums 1*26 + 2 = 28.
				result += pos * ((int)(number[i]) - ACharcode + 1);
				pos *= 26;
			}
			return result;
		}

		public static string Format(Evidence ev, NumberingType numberingType)
		{
			return ev.Prefix + Format(ev.Number, numberingType) + ev.Suffix;
		}
	}
}
