/*
 * Contract for the version-specific package logic; JustMockPackage forwards its disposal, its
 * solution option persistence and its initialization to it.
 */
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using OleInterop = Microsoft.VisualStudio.OLE.Interop;

namespace Telerik.JustMock.VS
{
    internal interface IJustMockPackageImplementation : IDisposable, IVsPersistSolutionOpts
    {
        void Initialize(IVsShell shellService, IMenuCommandService menuCommandService);
    }
}
