/*
 * City flags: Generic is 0, Rio is bit 0, and Max is 2.
 */
using System;

[Flags]
public enum EnviromentCity
{	
	
	Generic = 0,
	Rio = 1 << 0,

	Max = 2,
}
