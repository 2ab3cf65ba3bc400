/*
 * Bit flags for running tasks; combine them with |, e.g. 1 | 2 gives 3.
 */
using System;

namespace ElteVan.Mimicry.Utility.Async
{
	[Flags]
	public enum TaskRunOptions
	{
		Default = 0,
		PauseOnComponentDisabled = 1,
		DiagnosticLogging = 2
	}
}
