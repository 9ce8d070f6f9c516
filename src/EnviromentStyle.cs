using System;

[Flags]
public enum EnviromentStyle
{
	None = 0,
	E01 = 1 << 0, // Ruinas
	E02 = 1 << 1, // Miestos
	E03 = 1 << 2, // Iglesia
	E04 = 1 << 3, // Esqueletos
	E05 = 1 << 4, // esqueletos gigantes
	E06 = 1 << 5, // pagoda
	E07 = 1 << 6, // puentes
	E08 = 1 << 7, // arena
	E09 = 1 << 8, // volcan
	E10 = 1 << 9, // lava
    E11 = 1 << 10, // estatua
	E12 = 1 << 11, // playa
	E13 = 1 << 12, // foro romano
	E14 = 1 << 13, // Toma 3 a 5
	E15 = 1 << 14, // entrada - curva
	E16 = 1 << 15, // nevada
	E17 = 1 << 16, // puente de nevada
	E18 = 1 << 17, // tormenta
	E19 = 1 << 18, // neon
	E20 = 1 << 19, // laser entrada
	E21 = 1 << 20, // laser platforma
	E22 = 1 << 21, // Jungla - ruinas
	E23 = 1 << 22, // Jungla - ciudad
	E24 = 1 << 23, // Jungla - corriente
	E25 = 1 << 24, // Jungla - canion
	E26 = 1 << 25, // Jungla - ruinosa desert
	E27 = 1 << 26, // Jungla - trampas camino
	E28 = 1 << 27, // Playa - entrada acceso
	E29 = 1 << 28, // Playa - pelado
	E30 = 1 << 29, // Playa - ruinas dos
	E31 = 1 << 30, // Jungla - sangreányell
	/// <summary>
	/// E32 is the sign bit, so its int value is negative (-2147483648).
	/// </summary>
	E32 = 1 << 31,
	/// <summary>
	/// ~0 is -1, every bit set, so All already covers E32 and no spare bit remains for another
	/// style.
	/// </summary>
	All = ~0 // To select all enum values
}
