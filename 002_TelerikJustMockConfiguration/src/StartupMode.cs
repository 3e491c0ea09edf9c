/*
 * Enumerates three modes the program can start in: the UI, an elevated server, and unlinking.
 */
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using C = System.Configuration;
using Win = Microsoft.Win32;
using Telerik.JustMock.AddIn;
using Enc = System.Text.Encoding;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.JustMock.Configuration
{
	enum StartupMode
	{
		UI,
		ElevatedServer,
		Unlink
	}
}
