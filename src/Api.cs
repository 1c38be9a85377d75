using System;
using System.Text;
using System.Windows.Forms;


namespace DaltaRia
{
	internal static class Api
    {
		/// <summary>
		/// Mimics the Chr function in Visual Basic.
		/// </summary>
		/// <param name="p_intByte">The number between 0 and 255 to use to retrieve the character.</param>
		/// <returns>Returns a string containing a single character.</returns>
		public static string Chr(int p_intByte)
		{
			if(p_intByte < 0 || p_intByte > 255)
			{
				throw new System.ArgumentOutOfRangeException("p_intByte", "Must be between 0 and 255.");
			}

			byte[] byteArray = { (byte)p_intByte };

			return Encoding.GetEncoding(1252).GetString(byteArray, 0, 1);
		}


		/// <summary>
		/// Mimics the Asc function in Visual Basic.
		/// </summary>
		/// <param name="p_strChar">The character to get the code from.</param>
		public static int Asc(string p_strChar)
		{
			if(p_strChar.Length != 1)
			{
				throw new System.ArgumentOutOfRangeException("p_strChar", "Must be a single character.");
			}

			char[] charByte = { System.Convert.ToChar(p_strChar)};
			byte[] retval = Encoding.GetEncoding(1252).GetBytes(charByte);

			// Characters without a code page 1252 byte come back as the replacement byte.
			return retval[0];
		}


		/// <summary>
		/// Method to return ASCII code for a character.
		/// </summary>
		/// <param name="p_char">Character that should be passed.</param>
		/// <returns>ASCII code.</returns>
		public static int Asc(char p_char)
		{
			return Asc(p_char.ToString());
		}


		/// <summary>
		/// Converts chaine1 to the ascii code, and applies a modification
		/// to each character based on chaine2 to create an encrypted
		/// string.
		/// </summary>
		public static string CryptStr(string chaine1, string chaine2)
		{
			int nbr, i;
			string newch = "";
			// pad right chaine2 so it has the same length
			// as chaine1, but the last characters in chaine2
			// will be used for the longer chaine1.
			chaine2 = chaine2.PadRight(chaine1.Length);
			for(i = 1; i <= chaine1.Length; i++)
			{
				// chaine2 is read backwards, so chaine1's last character pairs with chaine2's
				// first, and the 1-based position is added. E.g. "A" (65) at i=1 with "B" (66)
				// gives 132.
				nbr = Asc(chaine1[i - 1]) + i + Asc(chaine2[chaine1.Length - i]);
				// Sums of 1 or less, or 255 and up, are dropped, so the result can be shorter than
				// chaine1.
				if(nbr > 1 && nbr < 255)
				{
					newch = newch + Chr(nbr);
				}// if(nbr > 1 && nbr < 255)...
			}// for(i = 1...
			return newch;
		}// CryptStr...
	}// class api...
}
