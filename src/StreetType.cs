/*
 * Street piece flags, one bit each from bit 0 to bit 29, combinable into masks.
 */
using System;

[Flags]
public enum StreetType
{
    None = 0,
    
    InitialModerno = 1 << 0, 
	City3Moderno = 1 << 1, 
	City5Moderno = 1 << 2, 
	CityLeftModerno = 1 << 3, 
	CityRightModerno = 1 << 4, 
	ZCityPreBifModerno = 1 << 5, 
	CityBifModerno = 1 << 6, 
	
	Tutorial0 = 1 << 7, 
	Beachforest = 1 << 8,
	B = 1 << 9, 
	C = 1 << 10, 
	ZCityEntrada = 1 << 11, 
	
	ZFrom3to5mountainless = 1 << 12, 
	ZFrom3to5 = 1 << 13, 
	
	ZTransitions3 = 1 << 14, 
	
	Forest3 = 1 << 15,
	
	City3CopaModerno = 1 << 16,
	City3CopaColonial = 1 << 17, 

	Park = 1 << 18, 
	D = 1 << 19, 
	E = 1 << 20,
	
	City3Colonial = 1 << 21, 
	City5Colonial = 1 << 22, 
	

	F = 1 << 23, 
	
	Jungle = 1 << 24,

	CityLeftColonial = 1 << 25, 
	CityRightColonial = 1 << 26, 
	ZCityPreBifColonial = 1 << 27, 
	CityBifColonial = 1 << 28,
	
	InitialColonial = 1 << 29,

	/// <summary>
	/// Sets bits 0 through 29, value 1073741823, covering InitialColonial at bit 29; a piece at bit
	/// 30 would fall outside.
	/// </summary>
	All = (1 << 30)-1
}
