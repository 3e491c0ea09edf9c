namespace Telerik.JustMock.VS.Tracking
{
    /// <summary>
    /// Told of each option that changes.
    /// </summary>
    public interface IOptionsTracker
    {
        void TrackOption(string optionName, string value);
    }
}
