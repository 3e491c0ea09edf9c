// Stand-in for the product's licence check. It always answers that the trial has expired; no
// setting, date or test passes it.
namespace Telerik.JustMock
{
    public static class TrialVersionManager
    {
        public static bool IsExpired()
        {
            return true;
        }

        public static bool ShouldShowTrialDialog()
        {
            return IsExpired();
        }
    }
}
