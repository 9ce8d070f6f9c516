using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banned-word list for nicknames, loaded from XML into a static list that all instances share.
/// </summary>
public class NicknameValidation : MonoBehaviour
{
	// ==================Local Vars===========================

	XDocument xmlBanList;

	public static List<string> data;

	IEnumerable<XElement> items;

	// ========================================================

	public void LoadXMLBanList(TextAsset xmldoc)
	{
		// Children of every "bannedlist" element, converted by string cast to their text value.
		data = new List<string> { };

        xmlBanList = XDocument.Parse(xmldoc.text);

        items =
			(from el in xmlBanList.Descendants("bannedlist")
			select el).Elements();

		foreach (string item in items)
		{
			data.Add(item);
		}
	}

	/// <summary>
	/// Si retorna verdadero la cadena contiene una palabra no apta, si retorna falso la cadena es correcta.
	/// </summary>
	/// <param name="targetNick">Cadena a verificar.</param>
	public bool ContainingWords(string targetNick)
	{
		// Upper-cases the nickname and compares it with Contains, so it matches only against list
		// entries written in upper case.
		string nick = targetNick.ToUpper();

        for (int i = data.Count - 1; i >= 0; i--)
        {
			// recorre la lista de forma inversa, para priorizar palabras más ofensivas. Ya que no hay diferenciación de ellas en la lista
			if (nick.Contains(data[i])) 
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Si retorna verdadero la cadena está en la lista y no es apta, si retorna falso la cadena es correcta.
	/// </summary>
	/// <param name="targetNick">Cadena a verificar.</param>
	public bool BinarySearch(string targetNick)
	{
		// The comparison uses the upper-cased modifiedNick, as ContainingWords does, and ordinal
		// order. It works correctly only if data is sorted ordinally.
		var modifiedNick = targetNick.ToUpper();
		{
			int lowerBound = 0, upperBound = data.Count - 1, midpoint = 0;
			while (lowerBound <= upperBound)
			{
				midpoint = (lowerBound + upperBound) / 2;
				if (string.CompareOrdinal(modifiedNick, data[midpoint]) == 0)
				{
					return true;
				}
				else
				{
					if (string.CompareOrdinal(modifiedNick, data[midpoint]) < 0)
					{
						upperBound = midpoint - 1;
					}
					else
					{
						lowerBound = midpoint + 1;
					}
				}
			}
		}
		return false;
	}
}
