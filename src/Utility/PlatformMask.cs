/*
 * Platform bit flags; Mobile is 3, which is Android 1 and IOS 2 combined.
 */
using System;

namespace ElteVan.Mimicry.Utility
{
	[Flags]
	public enum PlatformMask
	{
		None = 0,
		Android = 1,
		IOS = 2,
		Mobile = 3,
		Standalone = 4
	}
}
