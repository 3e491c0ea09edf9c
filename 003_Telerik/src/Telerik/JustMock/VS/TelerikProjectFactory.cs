/*
 * Empty type whose only role here is its Guid, referenced by ProvideProjectFactory.
 */
using System.Runtime.InteropServices;

namespace Telerik.JustMock.VS
{
    [Guid("92826CF5-812A-4f7d-82A4-31096AFAA915")]
    internal class TelerikProjectFactory
    {
    }
}
