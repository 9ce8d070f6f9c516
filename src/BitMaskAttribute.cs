using System;
using UnityEngine;

/// <summary>
/// Shows an int or enum field as a set of flags of enumType in the inspector.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
	public Type enumType;

	public BitMaskAttribute(Type enumType)
	{
		this.enumType = enumType;
	}
}
