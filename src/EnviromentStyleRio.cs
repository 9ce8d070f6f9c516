/*
 * Rio environment style flags, one bit per piece from bit 0 to bit 31, combinable into masks.
 */
using System;

[Flags]
public enum EnviromentStyleRio
{
	None = 0,

    Moderno = 1 << 0, 
	ModernoInicial = 1 << 1, 
	ModernoCopa = 1 << 2, 

	Colonial = 1 << 3, 
	ColonialInicial = 1 << 4, 
	ColonialCopa = 1 << 5, 

	Jungla = 1 << 6,

	Tutorial = 1 << 7,

	ModernoEntrada = 1 << 8, 
	ColonialEntrada = 1 << 9, 

	ColonialBifurcacionEntrada = 1 << 10,
	ModernoBifurcacionEntrada = 1 << 11,

	ColonialCambio3a5 = 1 << 12,
	ModernoCambio3a5 = 1 << 13,
	ColonialCambio3a5Jetpack = 1 << 14,
	ModernoCambio3a5Jetpack = 1 << 15,

	Transitions3 = 1 << 16,

	ModernoTubo = 1 << 17,
	ColonialTubo = 1 << 18,

	TutorialTuboColonial = 1 << 19,
	TutorialTuboModerno = 1 << 20,

	EntradaSubteModerno = 1 << 21,
	MedioSubte = 1 << 22,
	SalidaSubte = 1 << 23,
    TransicionSubte = 1 << 24,

	EntradaAlcantarilla = 1 << 25,
	SalidaAlcantarilla = 1 << 26,
	MedioAlcantarilla = 1 << 27,
	PozoAlcantarilla = 1 << 28,
	VaporAlcantarilla = 1 << 29,

	EntradaSubteColonial = 1 << 30,
	/// <summary>
	/// Bit 31 on an int-backed enum makes this value negative, int.MinValue.
	/// </summary>
	Unclassified = 1 << 31,

	/// <summary>
	/// ~0 is -1, with all 32 bits set, so it includes Unclassified.
	/// </summary>
	All = ~0 
}
