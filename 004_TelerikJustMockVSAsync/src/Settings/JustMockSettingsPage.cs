/*
 * Options page bound to JustMockSettingsModel. All of its behavior comes from BaseSettingsPage.
 */
namespace Telerik.JustMock.VS.Async.Settings
{
    public class JustMockSettingsPage : BaseSettingsPage<JustMockSettingsModel>
    {

    }
}
