/*
 * Per-user data that packs the player's level and high score into one int for the score service,
 * and unpacks it for friends. GetData puts the level in the top 10 bits and the score in the low
 * 22 bits of a binary string, and SetData splits them back. UpdateData reloads both from player
 * prefs before an upload.
 */
using UnityEngine;
using System.Linq;
using Facebook;

namespace BR.Facebook
{
	/// <summary>
	/// Bus user data.
	/// </summary>
	[System.Serializable]
	public class BusUserData : AUserData
	{
		int m_highScore;

		public int highScore
		{
			get
			{
				return m_highScore;
			}
		}

		int m_currentLevel;

		public int currentLevel
		{
			get
			{
				return m_currentLevel;
			}
		}

		protected internal override int GetData()
		{
			int data = 0;
			string dataBin = string.Empty;
			string dataBinLevel = string.Empty;

			if (m_highScore < Mathf.Pow(2, 22))
                dataBin = ToBin(m_highScore, 22);

            if (m_currentLevel < Mathf.Pow(2, 10))
                dataBinLevel = ToBin(m_currentLevel, 10);

			// Example: level 3 and score 5 give 3 * 2^22 + 5 = 12582917.
			dataBin = dataBinLevel + dataBin;
			data = BitStringToInt(dataBin);

			return data;
		}

		protected internal override void SetData(int data)
		{
			var dataBin = ToBin(data, 32);
			dataBin = dataBin.Substring(10, 22);
			var levelsBin = ToBin(data, 32);
			levelsBin = levelsBin.Substring(0, 10);
			m_highScore = BitStringToInt(dataBin);
			m_currentLevel = BitStringToInt(levelsBin);

			// A decoded level of 0 is stored as 1, matching the default that UpdateData uses.
			if (m_currentLevel == 0)
				m_currentLevel = 1;
		}

		protected internal override void UpdateData()
		{
			m_highScore = System.Convert.ToInt32(FilePlayerPrefs.GetFloat("HighScore"));
			m_currentLevel = FilePlayerPrefs.GetInt("LastLevelComplete", 1);
		}

		private static string ToBin(int value, int len)
		{
			// Builds len characters, most significant bit first; for example, ToBin(5, 3) is
			// "101".
			return (len > 1 ? ToBin(value >> 1, len - 1) : null) + "01"[value & 1];
		}

		private static int BitStringToInt(string bits)
		{
		
			int returnValue = 0;
			// Reversed so that index i matches the bit weight 2^i.
			var ar = bits.Reverse().ToArray();
			for (int i = 0; i < ar.Count(); i++)
			{
				var b = ar[i];
				if (b == '1')
				{
					int value = ((int)System.Math.Pow(2, i));
					returnValue += value;
				}
			}
			return returnValue;
		}
	}
}
