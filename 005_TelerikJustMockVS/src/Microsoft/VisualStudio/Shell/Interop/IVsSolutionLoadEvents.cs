/*
 * Declares the shell's solution-load event interface locally for COM type equivalence; it covers
 * callbacks for solution opening, background loading and project batches.
 */
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
	[ComImport]
	[Guid("6ACFF38A-0D6C-4792-B9D2-9469D60A2AD7")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	public interface IVsSolutionLoadEvents
	{
		/// <summary>
		/// PreserveSig keeps the HRESULT as the int return value instead of turning failures into
		/// exceptions.
		/// </summary>
		[PreserveSig]
		int OnBeforeOpenSolution([In][MarshalAs(UnmanagedType.LPWStr)] string pszSolutionFilename);

		[PreserveSig]
		int OnBeforeBackgroundSolutionLoadBegins();

		[PreserveSig]
		int OnQueryBackgroundLoadProjectBatch(out bool pfShouldDelayLoadToNextIdle);

		[PreserveSig]
		int OnBeforeLoadProjectBatch([In] bool fIsBackgroundIdleBatch);

		[PreserveSig]
		int OnAfterLoadProjectBatch([In] bool fIsBackgroundIdleBatch);

		[PreserveSig]
		int OnAfterBackgroundSolutionLoadComplete();
	}
}
