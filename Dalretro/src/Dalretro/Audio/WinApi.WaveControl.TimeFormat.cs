/*
 * Units for expressing positions; the values 1, 2 and 4 are distinct single bits.
 */
using System;

namespace Dalretro.Audio
{
	[CLSCompliant(true)]
	public enum TimeFormat:int
	{
		Milliseconds = 1,
		Samples = 2,
		Bytes = 4
	}
}
