/*
 * Exposes a settable link state and a read-only installed check for chained profilers.
 */
using Win = Microsoft.Win32;
using Telerik.JustMock.AddIn;
using C = System.Configuration;

namespace Telerik.JustMock.Configuration
{
	interface IChainedProfiler
	{
		bool IsLinked { get; set; }
		bool IsInstalled { get; }
	}
}
