/*
 * Options page that shows a settings model built by BaseSettingsModel<T>.Create as its automation
 * object. It forwards the page's load and save calls to the model's registry-backed Load and Save.
 */
using Microsoft.VisualStudio.Shell;

namespace Telerik.JustMock.VS.Async.Settings
{
    public class BaseSettingsPage<T> : DialogPage where T : BaseSettingsModel<T>, new()
    {
        private readonly BaseSettingsModel<T> settingsModel;

        public BaseSettingsPage() : base()
        {
            // Create already calls Load, so values are read once at construction as well.
            settingsModel = (BaseSettingsModel<T>)BaseSettingsModel<T>.Create();
        }

        public override object AutomationObject
        {
            get
            {
                return settingsModel;
            }
        }
        public override void LoadSettingsFromStorage()
        {
            settingsModel.Load();
        }

        public override void SaveSettingsToStorage()
        {
            settingsModel.Save();
        }
    }
}
