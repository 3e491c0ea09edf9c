using Telerik.JustMock.VS;

namespace Telerik.JustMock.AddIn
{
    /// <summary>
    /// The state that the commands and dialogs read and change.
    /// </summary>
    public interface IStateAddIn
    {
        bool Enabled { get; set; }

        JustMockSolutionConfiguration SolutionConfiguration { get; }
    }
}
