/*
 * Declares an empty internal type whose only content is a fixed GUID attribute.
 */
using System;
using System.Runtime.InteropServices;

namespace Telerik.JustMock.VS.Async
{
    using Microsoft.VisualStudio.TemplateWizard;
    using System.ComponentModel.Composition;
    using Telerik.JustMock.VS.Async.Settings;


    [Guid("92826CF5-812A-4f7d-82A4-31096AFAA915")]
    internal class TelerikProjectFactory { }
}
