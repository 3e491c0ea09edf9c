/*
 * Declares one operation that takes an assembly name and returns a bool.
 */
namespace Telerik.JustMock.VS.Core
{
    public interface IRuntime
    {
        bool Run(string assemblyName);
    }
}
